// Stand-in for the ERP (Rennovel.Framework): what the piano screen and list need of the ERP: document lines seen as
// ILineBase/ILine (history of a piano), the export/import contract of edit view models, XPView events, rights, enums.
using System;
using DevExpress.Xpo;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;

namespace Rennovel.Framework.Interfaces.Enums
{
    /// <summary>Sales (S), purchase (P), stock (K); the detail line screen's document kinds after them.</summary>
    public enum EDocumentCategoryType { S, P, K, Quotation, SaleDelivery, Invoice, AssetsDelivery, INTERVENTION }
    public enum EPartnerType { Client, SUP, ClientFournisseur, Customer = Client, Supplier = SUP, Bank, Partnercustomer = ClientFournisseur }
}

namespace Rennovel.Framework.Models.Entities
{
    /// <summary>What the sales, purchase and stock lines have in common, as a piano's history shows them.</summary>
    public abstract class DocumentLineXpo : EntityBase
    {
        private string _description;
        private decimal _quantity;
        private decimal? _total;
        [Size(SizeAttribute.Unlimited)] public string Description { get => _description; set => SetPropertyValue(nameof(Description), ref _description, value); }
        public decimal Quantity { get => _quantity; set => SetPropertyValue(nameof(Quantity), ref _quantity, value); }
        public decimal? TotalTTCNetDiscount { get => _total; set => SetPropertyValue(nameof(TotalTTCNetDiscount), ref _total, value); }
        protected DocumentLineXpo(Session session) : base(session) { }
    }

    public partial class SalesDocument : IDocumentBase
    {
        private DateTime? _date;
        public DateTime? Date { get => _date; set => SetPropertyValue(nameof(Date), ref _date, value); }
        public EDocumentCategoryType CategType => EDocumentCategoryType.S;
    }
    public partial class SalesDocumentLineXpo : ILine
    {
        IDocumentBase ILineBase.Document => Document;
    }
    public partial class PurchaseDocument : IDocumentBase
    {
        private DateTime? _date;
        private EDocumentType _type;
        public DateTime? Date { get => _date; set => SetPropertyValue(nameof(Date), ref _date, value); }
        public EDocumentType Type { get => _type; set => SetPropertyValue(nameof(Type), ref _type, value); }
        public EDocumentCategoryType CategType => EDocumentCategoryType.P;
    }
    public partial class PurchaseDocumentLineXpo : ILine
    {
        IDocumentBase ILineBase.Document => Document;
    }
    public partial class StockDocument : IDocumentBase
    {
        private DateTime? _date;
        public DateTime? Date { get => _date; set => SetPropertyValue(nameof(Date), ref _date, value); }
        public EDocumentCategoryType CategType => EDocumentCategoryType.K;
    }
    public partial class StockDocumentLineXpo : ILine
    {
        IDocumentBase ILineBase.Document => Document;
    }
}

namespace Rennovel.Framework.Interfaces.Interfaces.ViewModel
{
    /// <summary>A property of an imported file matched to a member.</summary>
    public interface IMatchingProperty { string PropertyName { get; } }

    /// <summary>An edit view model through which the ERP's import creates entities.</summary>
    public interface IExportImportAuthorized
    {
        void InitializeEntity();
        bool SaveImport();
        void HandleMatchedProperty(IMatchingProperty match, object value);
        XPBaseObject HandleXpoObject(XPBaseObject subObject, IMatchingProperty match, object value, out bool canWriteValue);
        void ValidateImport(Commons.CustomEventArgs.CancelWithReasonEventArgs e, object context);
    }
}

namespace Rennovel.Framework.Commons.CustomEventArgs
{
    public class XPViewGeneratedEventArgs : EventArgs
    {
        public XPViewGeneratedEventArgs(XPView view) { XpView = view; }
        public XPView XpView { get; }
    }
    public class CancelWithReasonEventArgs : System.ComponentModel.CancelEventArgs { public string Reason { get; set; } }
}

namespace Rennovel.Framework.Commons.Delegates
{
    public delegate void XPViewGenerated(object sender, Commons.CustomEventArgs.XPViewGeneratedEventArgs e);
}

namespace Rennovel.Framework.Interfaces
{
    /// <summary>A document content whose title the opener sets.</summary>
    public interface ITitle { object Title { get; set; } }
}

namespace Rennovel.Framework.Business
{
    public enum EPermissionDocumentAction { View, Add, Edit, AddOrEdit, Delete }

    /// <summary>The ERP's document screens by document type.</summary>
    public static partial class DocumentViewModelHelper
    {
        /// <summary>The edit view of a document type: the ERP's generic edit view serves every document ("&lt;Entity&gt;EditView" is chosen from the entity).</summary>
        public static string GetEditViewName(EDocumentType type) => null;
    }
}

// Namespaces that the extension imports and whose types come with later issues.
namespace Rennovel.Framework.Models.Datas { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Models.Extensions { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Delegate.ViewModelDelegate { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Delegate.WindowDelegate { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Commons.Delegates
{
    /// <summary>A view model's check of one member of its entity: sets info.ErrorText when the value is wrong.</summary>
    public delegate void ValidationPropertyDelegate(object sender, string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info);
}

namespace Rennovel.Framework.Models.Entities
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Rennovel.Framework.Commons.Delegates;
    using Rennovel.Framework.Commons.XPO;

    /// <summary>Member checks added to an entity; SingleEntityViewModel.Validate runs them on every member.</summary>
    public static class EntityValidation
    {
        private static readonly ConditionalWeakTable<PXPBaseObject, List<ValidationPropertyDelegate>> Checks = new ConditionalWeakTable<PXPBaseObject, List<ValidationPropertyDelegate>>();
        public static void AddValidationPropertyDelegate(this PXPBaseObject entity, ValidationPropertyDelegate check) => Checks.GetOrCreateValue(entity).Add(check);

        public static IEnumerable<string> GetErrors(PXPBaseObject entity)
        {
            if (!Checks.TryGetValue(entity, out var list)) yield break;
            foreach (var member in entity.ClassInfo.Members)
                foreach (var check in list)
                {
                    var info = new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo();
                    check(entity, member.Name, info);
                    if (!string.IsNullOrEmpty(info.ErrorText)) yield return info.ErrorText;
                }
        }
    }
}
