/*
 * Refuses to delete a partner of type Bank when a bank is attached to it as its leasing partner,
 * and shows and logs the reason. Partners of any other type, and bank partners with no linked
 * bank, return true.
 */
using DevExpress.Data.Filtering;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions.Collection
{
    public class PartnerListReadOnlyViewModelExtension : ListReadOnlyViewModelExtension<Partner>, IPartnerExtension
    {
        public override bool DeleteCore(Partner focusedEntity)
        {
            if (focusedEntity.Type == EPartnerType.Bank)
            {
                // LeasingBank is read by its member name through XpoTool. A null result means no
                // bank is attached to this partner.
                var bankObj = (Bank)XpoTool.Instance.GetMemberValue(focusedEntity, "LeasingBank");
                if (bankObj != null)
                {
                    AppGescom.ValidationService.ShowAndLog("Impossible de supprimer le client "+ focusedEntity.Code + " car il est lié à la banque " + bankObj.Name + " en tant que partenaire de leasing !");
                    return false;
                }
            }
            return true;
        }
    }
}
