/*
 * Adds two plain references at setup: LeasingBank on Partner pointing to a Bank, and
 * LeasingPartner on Bank pointing to a Partner, each persisted in a column of the same name.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.Enums;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    public class BankExtension : EntityExtension, IBankExtension
    {
        public const string BANK_PARTNER_LEASING = "LeasingPartner";

        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {

        }

        public override void SetupNewProperties()
        {
            _ = XpoTool.Instance.CreateProperty(EModelTables.Partner, "LeasingBank", typeof(Bank), false, new PersistentAttribute("LeasingBank"));
            // No association joins the two members, so setting one does not update the other.
            _ = XpoTool.Instance.CreateProperty(EModelTables.Bank, BANK_PARTNER_LEASING, typeof(Partner), false, new PersistentAttribute(BANK_PARTNER_LEASING));
        }
    }
}
