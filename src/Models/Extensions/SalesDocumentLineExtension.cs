/*
 * Links a piano and a tune to each sales document line. Both are stored as dynamic members on the
 * wrapped entity and read or written by name through XpoTool. SetupNewProperties registers the key
 * columns and the tune association on the SAL table, and those members must exist before the
 * accessors or Clone use them. Clone moves both references onto a target line, reloading each one
 * by Oid in the target's own session.
 */
namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    using DevExpress.Xpo;
    using Framework.API.Entities;
    using Framework.API.Extensions.Interfaces;
    using Framework.Business.Enums;
    using Framework.Business.XPO;
    using Framework.Commons.Attributes;
    using Framework.Commons.XPO;
    using Framework.Models.Entities;

    /// <summary>
    ///     Représente l'instance de l'extension de la ligne du document commercial de vente.
    /// </summary>
    public class SalesDocumentLineExtension : EntityExtension, ISalesDocumentLineExtension
    {
        /// <summary>
        /// Member names that SetupNewProperties registers and that the accessors and Clone look up;
        /// renaming one changes the member they point to.
        /// </summary>
        public const string salesDocumentLineXpoPianoOid = "PianoOid";
        public const string tuneName = "Tune";
        public const string tuneOidName = "TuneOid";
        #region Members 

        /// <summary>
        ///     Donne le piano.
        /// </summary>
        [NonPersistent]
        public Piano Piano
        {
            get => (Piano)XpoTool.Instance.GetMemberValue(Entity, nameof(Piano));
            set
            {
                // Compares against the current stored piano so that an unchanged value causes no
                // write on the entity.
                if (value != Piano)
                {

                    // Set value
                    XpoTool.Instance.SetMemberValue(Entity, nameof(Piano), value);
                }
            }
        }

        /// <summary>
        /// Exposes the piano as a key: the getter gives -1 when no piano is set, and the setter
        /// resolves the key to a Piano in the entity's own session.
        /// </summary>
        [NonPersistent]
        public int PianoOid
        {
            get => Piano == null ? -1 : Piano.Oid;
            set => Piano = Entity.Session.GetObjectByKey<Piano>(value);
        }

        #endregion

        #region Methods 

        /// <summary>
        ///     Clone les données de l'extension.
        /// </summary>
        /// <param name="instanceSource">Instance source.</param>
        /// <param name="instanceTarget">Instance cible.</param>
        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
            var piano = XpoTool.Instance.GetMemberValue(instanceSource, nameof(Piano)) as Piano;

            //on réassigne notre variable si elle n'est pas null pour éuiter une exception sur la l'assignation
            if (piano != null)
            {
                // The source piano belongs to the source's session, so it is fetched again by Oid
                // in the target's session before it is assigned.
                XpoTool.Instance.SetMemberValue(instanceTarget, nameof(Piano), instanceTarget.Session.GetObjectByKey<Piano>(((PXPBaseObject)piano).Oid));
            }
            // Tune has no typed accessor here, so it is read by its member name; it gets the same
            // reload by Oid as the piano.
            Tune tune = XpoTool.Instance.GetMemberValue(instanceSource, tuneName) as Tune;
            if (tune != null)
            {
                XpoTool.Instance.SetMemberValue(instanceTarget, tuneName, instanceTarget.Session.GetObjectByKey<Tune>(((PXPBaseObject)tune).Oid));
            }
        }

        /// <summary>
        ///     Crée les propriétés spécifique de l'extension.
        /// </summary>
        public override void SetupNewProperties()
        {
            // Adds an integer column on the SAL table, shown with the caption "Piano" and a column
            // visibility of 100.
            XpoTool.Instance.CreateProperty(EModelTables.SAL, salesDocumentLineXpoPianoOid, typeof(int), true,
                new System.Attribute[] {
                    new DevExpress.Xpo.DisplayNameAttribute("Piano"),
                    new ColumnVisibleAttribute(100)
            });

            XpoTool.Instance.CreateProperty(EModelTables.SAL, tuneOidName, typeof(int), true,
                new System.Attribute[] {
                    new DevExpress.Xpo.DisplayNameAttribute("Accord"),
                    new ColumnVisibleAttribute(100)
            });
            // Both ends of the link use the name "Tune-SalesLines", which pairs a line's Tune
            // reference with the Lines collection on Tune.
            XpoTool.Instance.CreateProperty(typeof(SalesDocumentLineXpo), tuneName, typeof(Tune), false, new System.Attribute[] { new AssociationAttribute("Tune-SalesLines")});
            XpoTool.Instance.CreateProperty(typeof(Tune), "Lines", typeof(XPCollection<SalesDocumentLineXpo>), true, new System.Attribute[] { new AssociationAttribute("Tune-SalesLines") });
        }
        #endregion
    }
}
