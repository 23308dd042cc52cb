/*
 * Replaces the standard invoice-line generation for contracts, since
 * NeedCustomInvoiceLinesGeneration always returns true. GenerateLines builds at most one invoice
 * line, taken from the contract's MainLine member.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Models;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Operations.Sales;
using System.Collections.Generic;


namespace Rennovel.Gescom.RenriBex.Documents.Contracts
{
    public class ContractInvoicesGeneration : IContractInvoicesGeneration
    {
        public bool NeedCustomInvoiceLinesGeneration
        {
            get
            {
                return true;
            }
        }

        public List<object> GenerateLines(object contract, object invoice)
        {
            List<object> salesDocumentLines = new List<object>();

            Contract c = (Contract)contract;
            SalesDocument sds = (SalesDocument)invoice;
            // MainLine is read by member name through XpoTool rather than through a typed
            // property. When it is null, the returned list is empty.
            var mainLine = (ContractLineXpo) XpoTool.Instance.GetMemberValue(c, "MainLine");
            if (mainLine != null)
            {
                SalesDocumentLine sdl = (SalesDocumentLine)DynamicPropertyModelHelper.CreationRuntimeProperty<SalesDocumentLineXpo>(sds, null);
                // The description is the main line's description followed by its serial number on
                // a second, indented line. For example, "Piano X" and "S123" give "Piano X", a
                // newline, then "    Numéro(s) de série : S123".
                sdl.DescriptionClear = mainLine.DescriptionClear + System.Environment.NewLine + "    Numéro(s) de série : " + mainLine.TrackingNumber;
                salesDocumentLines.Add(sdl);
            }


            return salesDocumentLines;
        }
    }
}
