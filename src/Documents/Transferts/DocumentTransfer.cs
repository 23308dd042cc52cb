/*
 * When a delivery slip is transferred into an invoice, this hook generates second-hand items for
 * the invoice's piano lines before the invoice is saved. It acts only when both objects are
 * documents, the destination is an invoice, the source is a delivery slip, and both carry the same
 * non-null contract. Both documents are then cast to SalesDocument. Each individually tracked line
 * whose item family is one of the two piano family codes goes to DocumentHelper.GenerateOccasItem.
 * That helper duplicates the item under a new code and repoints the line to the copy.
 */
using DevExpress.Data.Filtering;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.Interfaces.Parameters;
using Rennovel.Framework.API.Extensions.Misc;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Configuration;
using Rennovel.Framework.Business.Parameters;
using Rennovel.Framework.Business.Providers;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.Attributes;
using Rennovel.Framework.Commons.Logs;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Application;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Interfaces.Interfaces.Operation;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents.Interface;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Needs.FrameworkSetting;
using Rennovel.Gescom.RenriBex.Helpers;
using System;
using System.Linq;

namespace Rennovel.Gescom.RenriBex.Documents
{
    public class DocumentTransfer : IApiDocumentTransfer
    {
        public void BeforeSavingTransfer(object sourceObject, object destinationObject)
        {
            var destinationDocument = destinationObject as IDocument;
            var document = destinationDocument;

            // Any other pair of objects leaves the destination untouched.
            if (document != null && sourceObject is IDocument source)
            {
                if (document.Type == EDocumentType.Invoice && source.Type == EDocumentType.DeliverySlip)
                {
                    SalesDocument sourcePiano = (SalesDocument)source;
                    SalesDocument destinationPiano = (SalesDocument)document;

                    // A missing contract on either side, or two different contracts, ends the hook
                    // without changing any line.
                    if (sourcePiano.Contract == null || destinationPiano.Contract == null || sourcePiano.Contract != destinationPiano.Contract)
                    {
                        return;
                    }

                    // Lines without an item, or whose item is not tracked individually, are
                    // skipped before the family check.
                    foreach (ILine line in destinationPiano.LinesPoco.Where(x => x.Item != null && x.Item.TrackingType == EItemTrackingType.Individual))
                    {
                        if (line.Item.Family != null
                        && (line.Item.Family.Code == "PiaAcou" || line.Item.Family.Code == "PiaNum"))
                        {
                            // GenerateOccasItem works in its own unit of work and sets this line's
                            // ItemOid to the duplicated item. The invoice is then saved pointing
                            // at the copy.
                            DocumentHelper.GenerateOccasItem(destinationPiano.Contract, line);
                        }
                    }
                }
            }

        }
    }
}
