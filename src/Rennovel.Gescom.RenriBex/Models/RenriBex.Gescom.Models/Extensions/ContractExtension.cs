/*
 * Extends contracts with leasing and second-hand chain members created at setup, and keeps the
 * IsInActiveLeasing flag current when the server changes it. SmartRefresh walks the server-side
 * modified member names, and for the flag it re-reads the stored value from the unit of work and
 * writes it onto the extended contract.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Entities;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.Enums;
using Rennovel.Framework.Business.Extensions;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;

namespace Rennovel.Gescom.RenriBex.Models.Extensions
{
    public class ContractExtension : EntityExtension, IContractExtension
    {
        /// <summary>
        /// Unprefixed member names; the modified-name list in SmartRefresh carries them with the
        /// assembly's extension prefix in front.
        /// </summary>
        internal const string CONTRACT_IS_LEASING_USED_PROPERTY = "IsInActiveLeasing";
        internal const string CONTRACT_LAST_OCCASION_CONTRACT = "LastOccasionContract";
        internal const string CONTRACT_LEASING_LINE = "LeasingLine";
        internal const string CONTRACT_MAIN_LINE_PROPERTY = "MainLine";
        internal const string CONTRACT_NEXT_OCCASION_CONTRACT = "NextOccasionContract";
        internal const string CONTRACT_NEXT_OCCASION_INVOICE = "NextOccasionInvoice";

        public override void Clone(in PXPBaseObject instanceSource, PXPBaseObject instanceTarget)
        {


        }

        public override void SetupNewProperties()
        {
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_IS_LEASING_USED_PROPERTY, typeof(bool), false, new PersistentAttribute(CONTRACT_IS_LEASING_USED_PROPERTY), new DisplayNameAttribute("Est utilisé dans un leasing actif"));
            // LeasingLine is a plain reference with no association, separate from
            // LeasingLineXpo.Contract, so each side must be set on its own.
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_LEASING_LINE, typeof(LeasingLineXpo), false, new PersistentAttribute(CONTRACT_LEASING_LINE), new DisplayNameAttribute("Ligne de leasing"));
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_MAIN_LINE_PROPERTY, typeof(ContractLineXpo), false, new DisplayNameAttribute("Ligne principale"), new PersistentAttribute(CONTRACT_MAIN_LINE_PROPERTY));
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_NEXT_OCCASION_CONTRACT, typeof(Contract), false, new DisplayNameAttribute("Contrat suivant d'occasion"), new PersistentAttribute(CONTRACT_NEXT_OCCASION_CONTRACT));
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_NEXT_OCCASION_INVOICE, typeof(SalesDocument), false, new DisplayNameAttribute("Facture suivante d'occasion"), new PersistentAttribute(CONTRACT_NEXT_OCCASION_INVOICE));
            XpoTool.Instance.CreateProperty(EModelTables.Contract, CONTRACT_LAST_OCCASION_CONTRACT, typeof(Contract), true, new DisplayNameAttribute("Dernier contrat d'occasion"), new PersistentAttribute(CONTRACT_LAST_OCCASION_CONTRACT));
        }

        public override void SmartRefresh(PUnitOfWork uow, ObjectLockingInfo objectInfo)
        {
            base.SmartRefresh(uow, objectInfo);
            // Names in ServerSideModifiedMemberNames carry this prefix, so it is prepended before
            // comparing; SetMemberValue below takes the bare name.
            string prefix = ExtensionsHelper.GetExtensionPrefix(typeof(ContractExtension).Assembly);

            // Only IsInActiveLeasing is handled; every other modified name passes through this
            // loop untouched.
            foreach(string modifiedProperty in objectInfo.ServerSideModifiedMemberNames)
            {
                if(modifiedProperty == prefix + CONTRACT_IS_LEASING_USED_PROPERTY)
                {
                    // Evaluates the prefixed flag for the row whose Oid matches this contract,
                    // reading what the server stored rather than the in-memory value.
                    object value = uow.Evaluate<Contract>(new OperandProperty(modifiedProperty), new OperandProperty("Oid") == new OperandValue(Entity.Oid));
                    XpoTool.Instance.SetMemberValue(Entity, CONTRACT_IS_LEASING_USED_PROPERTY, (bool)value);
                }

            }

        }
    }
}
