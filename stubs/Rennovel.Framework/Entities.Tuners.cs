// Stand-in for the ERP (Rennovel.Framework): entity members that the tuners, tunes and piano locations screens (issue 4) use.
using DevExpress.Xpo;

namespace Rennovel.Framework.Models.Entities
{
    public abstract partial class EntityBase
    {
        /// <summary>The notes part of the entity (an entity with notes holds its own).</summary>
        [NonPersistent]
        public EntityNotes EntityNotes => this as EntityNotes;
    }
}
