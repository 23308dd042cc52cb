// Stand-in for the ERP (Rennovel.Framework): the entity members the extension's accounting report reads (issue 9)
// beyond those of the other areas: a contract's last invoice.
using DevExpress.Xpo;
using Rennovel.Framework.Interfaces;

namespace Rennovel.Framework.Models.Entities
{
    public partial class Contract
    {
        private SalesDocument _lastInvoice;
        /// <summary>The last invoice made from the contract.</summary>
        public SalesDocument LastInvoice { get => _lastInvoice; set => SetPropertyValue(nameof(LastInvoice), ref _lastInvoice, value); }
    }

    public partial class CompanyParameter : ICompanyParameter { }
}
