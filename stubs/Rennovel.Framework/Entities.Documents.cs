// Stand-in for the ERP (Rennovel.Framework): the document members the extension's document jobs use (issue 7): purchase
// documents' partner and POCO lines (sales partner and prices: Entities.Leasing.cs; types, tracking: Entities.Contracts.cs).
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
    public partial class PurchaseDocument
    {
        private Partner _partner;
        private InterfaceList<PurchaseDocumentLine> _linesPoco;
        public Partner Partner { get => _partner; set => SetPropertyValue(nameof(Partner), ref _partner, value); }
        [NonPersistent] public InterfaceList<PurchaseDocumentLine> LinesPoco => _linesPoco ?? (_linesPoco = DocumentLines.Loaded<PurchaseDocumentLine>(Lines, this));
        public void SaveLinesPoco() { if (_linesPoco != null) DocumentLines.Save(Lines, _linesPoco, Session); }
        protected override void CloneCore(EntityBase newInstance) { base.CloneCore(newInstance); DocumentLines.Clone(Lines, ((PurchaseDocument)newInstance).Lines); }
    }
}
