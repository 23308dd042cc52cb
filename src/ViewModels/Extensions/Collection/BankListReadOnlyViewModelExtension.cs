/*
 * Blocks deleting a bank that any leasing still references. It shows and logs how many leasings
 * use the bank and lists the codes of up to five of them. Otherwise it returns true.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using System.Linq;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions.Collection
{
    public class BankListReadOnlyViewModelExtension : ListReadOnlyViewModelExtension<Bank>, IBankExtension
    {
        public override bool DeleteCore(Bank focusedEntity)
        {
            // A separate unit of work runs the lookup and is disposed when the method returns.
            using var session = new PUnitOfWork();
            var leasingsWithBank = new XPCollection<Leasing>(session, new BinaryOperator(nameof(Leasing.Bank), focusedEntity.Oid));
            if (leasingsWithBank != null && leasingsWithBank.Count > 0)
            {
                // Example: with 8 linked leasings the message gives the count 8 but shows only the
                // first five codes, separated by commas.
                AppGescom.ValidationService.ShowAndLog(string.Format("Impossible de supprimer la banque {0} car elle est liée à {1} leasing(s). Voici les leasings concernés :  {2}!", 
                    focusedEntity.Name,
                    leasingsWithBank.Count,
                    string.Join(",", leasingsWithBank.Take(5).Select(x => x.Code))));
                return false;
            }
            return true;
        }
    }
}
