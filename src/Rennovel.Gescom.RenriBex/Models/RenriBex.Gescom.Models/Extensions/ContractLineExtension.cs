/*
 * Adds piano, main-line and purchase-invoice members to contract lines, and exposes the line's
 * Piano member through typed Piano and PianoOid properties that read and write it by name on the
 * extended entity. Clone carries the piano over to a copied line.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.Enums;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;

namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    public class ContractLineExtension : EntityExtension, IContractLineExtension
    {
        public const string CONTRACT_DOCUMENT_LINE_XPO_PIANO_OID = "PianoOid";
        internal const string CONTRACT_LINE_PURCHASE_INVOICE = "PurchaseInvoice";
        [NonPersistent]
        public Piano Piano
        {
            get
            {
                // The member is read by name through XpoTool, so the result is untyped; null means
                // no piano.
                object piano = XpoTool.Instance.GetMemberValue(Entity, "Piano");
                if (piano == null)
                {
                    return null;
                }
                return (Piano)(piano);
            }
            set
            {
                // The write is skipped when the value equals the current piano, which avoids a
                // needless change on the entity.
                if (value != Piano)
                {
                    XpoTool.Instance.SetMemberValue(Entity, "Piano", value);
                }
            }
        }
        [NonPersistent]
        public int PianoOid
        {
            get
            {
                // -1 stands for no piano; the setter resolves a key in the line's session, and an
                // unknown key such as -1 clears Piano.
                if (Piano == null)
                {
                    return -1;
                }
                return Piano.Oid;
            }
            set
            {
                Piano = Entity.Session.GetObjectByKey<Piano>(value);
            }
        }

        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {
            Piano srcPiano = XpoTool.Instance.GetMemberValue(instanceSource, "Piano") as Piano;
            if (srcPiano != null)
            {
                // The piano is fetched again by Oid in the target's session because an XPO object
                // cannot be assigned to an object from another session; a source with no piano
                // leaves the target unchanged.
                XpoTool.Instance.SetMemberValue(instanceTarget, "Piano", instanceTarget.Session.GetObjectByKey<Piano>(srcPiano.Oid));
            }
        }
        public override void SetupNewProperties()
        {
            XpoTool.Instance.CreateProperty(EModelTables.ContractDocumentLine, CONTRACT_DOCUMENT_LINE_XPO_PIANO_OID, typeof(int), true, new DisplayNameAttribute("Piano"), new ColumnVisibleAttribute(100));
            XpoTool.Instance.CreateProperty(EModelTables.ContractDocumentLine, "MainLine", typeof(bool), true);
            XpoTool.Instance.CreateProperty(EModelTables.ContractDocumentLine, CONTRACT_LINE_PURCHASE_INVOICE, typeof(PurchaseDocument), true, new DisplayNameAttribute("Facture d'achat"));
        }
    }
}
