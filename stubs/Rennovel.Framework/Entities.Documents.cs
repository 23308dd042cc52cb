// Stand-in for the ERP (Rennovel.Framework): the document members the extension's document jobs use (issue 7): partner,
// sales line prices and descriptions, purchase documents and their POCO lines (types, tracking: Entities.Contracts.cs).
using System;
using System.Collections.Generic;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using System.Linq;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.Commons.Binding;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Classes.Documents;

namespace Rennovel.Framework.Models.Entities
{
    public partial class SalesDocument
    {
        private Partner _partner;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public int PartnerOid { get => Partner?.Oid ?? -1; set => Partner = Session.GetObjectByKey<Partner>(value); }
    }

    public partial class SalesDocumentLineXpo
    {
        private decimal _vatRate, _sellPriceTTC, _marginPercent;
        public decimal VatRate { get => _vatRate; set => SetPropertyValue(nameof(VatRate), ref _vatRate, value); }
        public decimal SellPriceTTC { get => _sellPriceTTC; set => SetPropertyValue(nameof(SellPriceTTC), ref _sellPriceTTC, value); }
        public decimal MarginPercent { get => _marginPercent; set => SetPropertyValue(nameof(MarginPercent), ref _marginPercent, value); }
    }

    public partial class PurchaseDocument
    {
        private Partner _partner;
        private InterfaceList<PurchaseDocumentLine> _linesPoco;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public InterfaceList<PurchaseDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = DocumentLines.Loaded<PurchaseDocumentLine>(Lines, this));
        public void SaveLinesPoco() { if (_linesPoco != null) DocumentLines.Save(Lines, _linesPoco, Session); }
    }
}
