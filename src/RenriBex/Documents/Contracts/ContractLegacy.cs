/*
 * Before a stock voucher tied to a contract is saved, this hook generates second-hand items for
 * the voucher's individually tracked lines in the two piano families. It uses the same
 * DocumentHelper.GenerateOccasItem as the delivery-slip-to-invoice transfer.
 */
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Business.XPO;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Entities;
using Rennovel.Framework.Models.Enums;
using System;
using System.Linq;

namespace Rennovel.Gescom.RenriBex.Documents.Contracts
{
    public class ContractLegacy : IApiLegacyContract
    {
        void IApiLegacyContract.BeforeSavingVoucher(object destinationObject)
        {
            if (destinationObject is IDocumentBase document)
            {
                if (document.Type == EDocumentType.Voucher)
                {
                    StockDocument voucher = (StockDocument)document;

                    // GenerateOccasItem needs the contract to choose the code prefix and to find
                    // the contract line, so vouchers without one are left alone.
                    if (voucher.Contract == null)
                    {
                        return;
                    }

                    foreach (var line in voucher.LinesPoco.Where(x => x.Item != null && x.Item.TrackingType == EItemTrackingType.Individual))
                    {
                        if (line.Item.Family != null
                        && (line.Item.Family.Code == "PiaAcou" || line.Item.Family.Code == "PiaNum"))
                        {
                            // Each call has its own unit of work and catches its own exceptions,
                            // so a failing line is reported and rolled back while the loop goes
                            // on.
                            DocumentHelper.GenerateOccasItem(voucher.Contract, line);
                        }
                    }

                }
            }
        }
    }
}
