/*
 * Refuses to delete a sales invoice that is linked to a leasing line, naming the leasing request
 * in the shown and logged message. Other document types and unlinked invoices return true.
 */
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Gescom.RenriBex.Models.NewEntities;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions.Collection
{
    public class SalesDocumentListReadOnlyViewModelExtension : ListReadOnlyViewModelExtension<SalesDocument>, ISalesDocumentExtension
    {
        public override bool DeleteCore(SalesDocument document)
        {
            if (document.Type == EDocumentType.SalesInvoice)
            {
                // The LeasingLine member is read by its name through XpoTool. Only the code of its
                // Leasing is used, to build the message.
                var linsaneLineObj = (LeasingLineXpo)XpoTool.Instance.GetMemberValue(document, "LeasingLine");
                if (linsaneLineObj != null)
                {
                    AppGescom.ValidationService.ShowAndLog("Impossible de supprimer la facture " + document.Code + " car il est lié à la demande de leasing " + linsaneLineObj.Leasing.Code + " !");
                    return false;
                }
            }
            return true;
        }
    }
}
