// Stand-in for the ERP (Rennovel.Framework): the helpers the leasing jobs call (enum descriptions, report lookup, blobs
// of a screen's file buttons, partner defaults of a document); transactions and POCO lines: Contracts.cs.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Interfaces.Interfaces.Model;
using Rennovel.Framework.Models.Classes;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Commons.Utils
{
    public static class EnumExtensions
    {
        /// <summary>The [Description] of an enum value, else its name.</summary>
        public static string GetDescription(this Enum value)
            => (value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute)?.Description ?? value.ToString();
    }
}

namespace Rennovel.Framework.Business.Reports
{
    public static class ReportsHelper
    {
        public static ReportRepository GetReportFromIdentifier(string identifier, Session uow)
            => string.IsNullOrEmpty(identifier) ? null : uow.FindObject<ReportRepository>(new BinaryOperator(nameof(ReportRepository.Identifier), identifier));

        /// <summary>The ERP's standard reports, created in an empty store: the leasing report is the default of its type.</summary>
        public static void CreateDefaultReports()
        {
            using (var uow = new PUnitOfWork())
            {
                if (uow.FindObject<ReportRepository>(new BinaryOperator(nameof(ReportRepository.Type), EReportsRepositoryType.Leasing)) != null) return;
                new ReportRepository(uow) { Identifier = "LEASING", Name = "Demande de leasing", Type = EReportsRepositoryType.Leasing, IsDefault = true };
                new ReportRepository(uow) { Identifier = "FACTURE", Name = "Facture", Type = EReportsRepositoryType.SalesDocument, IsDefault = true };
                uow.CommitChanges();
            }
        }
    }
}

namespace Rennovel.Framework.Models.Classes.Blobs
{
    /// <summary>A file chosen on a screen (file button) before it is stored.</summary>
    public class BlobEntity : IBlobEntity
    {
        private byte[] _content;
        private string _name, _technicalName;
        private EBlobType _blobType;
        public event PropertyChangedEventHandler PropertyChanged;
        public byte[] Content { get => _content; set => Set(ref _content, value); }
        public string Name { get => _name; set => Set(ref _name, value); }
        public EBlobType BlobType { get => _blobType; set => Set(ref _blobType, value); }
        public string TechnicalName { get => _technicalName; set => Set(ref _technicalName, value); }
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

namespace Rennovel.Framework.Business
{
    public static partial class DocumentViewModelHelper
    {
        /// <summary>What the ERP does when a document's partner changes: the document takes the partner's defaults (none kept here).</summary>
        public static void OnPartnerChanged(SalesDocument document, object messageBoxService, bool silent) { }
    }
}

namespace Rennovel.Framework.Business.Controllers
{
    public class BankViewModel : EntityViewModel<Bank>
    {
        protected BankViewModel(Bank entity) : base(entity) { }
        public static new BankViewModel Create(Bank entity) => new BankViewModel(entity);
    }

    // ContractViewModel: the contract screen's view model, Documents.ViewModels.cs.
}

namespace Rennovel.Framework.Models.Entities
{
    using System.Collections;
    using System.Collections.Generic;
    using Rennovel.Framework.Commons.Delegates;

    /// <summary>Member checks added to POCO lines; SingleEntityViewModel.Validate runs them on the lines of its entity (LinesPoco).</summary>
    public static class PocoValidation
    {
        private static readonly ConditionalWeakTable<BasePocoObject, List<ValidationPropertyDelegate>> Checks = new ConditionalWeakTable<BasePocoObject, List<ValidationPropertyDelegate>>();
        public static void AddValidationPropertyDelegate(this BasePocoObject line, ValidationPropertyDelegate check) => Checks.GetOrCreateValue(line).Add(check);

        public static IEnumerable<string> GetLineErrors(object entity)
        {
            if (!(entity.GetType().GetProperty("LinesPoco")?.GetValue(entity) is IEnumerable lines)) yield break;
            foreach (BasePocoObject line in lines.OfType<BasePocoObject>().ToList())
            {
                if (!Checks.TryGetValue(line, out var list)) continue;
                foreach (var property in line.GetType().GetProperties())
                    foreach (var check in list)
                    {
                        var info = new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo();
                        check(line, property.Name, info);
                        if (!string.IsNullOrEmpty(info.ErrorText)) yield return info.ErrorText;
                    }
            }
        }
    }
}

namespace Rennovel.Framework.Business.Controllers.Helper.Document { internal static class NamespaceMarker { } }
// Namespaces that LeasingViewModelHelper imports and of which it uses no type: internal markers only make them exist.
namespace Rennovel.Framework.API.Services { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.AppGeneric { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.ExcelPricingController { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Business.PContext { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.InfraStructure { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Interfaces.Classes.Intra { internal static class NamespaceMarker { } }
