// Stand-in for the ERP (Rennovel.Framework): the report list (issue 9): its tree of report nodes, to which extensions add
// theirs, the accounting report types, the data of a report (report data bases and their collection) and the extension's
// data source generators, asked by the report list for the types and the data source of a year.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Rennovel.Framework.API.Extensions.Reports;
using Rennovel.Framework.Business;
using Rennovel.Framework.Business.AppGescom;
using Rennovel.Framework.Business.Reports.ReportArchitecture;
using Rennovel.Framework.Commons.XPO;
using Rennovel.Framework.Interfaces;
using Rennovel.Framework.Interfaces.Enums;
using Rennovel.Framework.Models.Classes.Report.AccountingReports;
using Rennovel.Framework.Models.Entities;

namespace Rennovel.Framework.Interfaces
{
    /// <summary>The company's parameters as a report sees them.</summary>
    public interface ICompanyParameter { }
    /// <summary>The company's files (logos…) as a report sees them.</summary>
    public interface IBlobsParameter { }
}

namespace Rennovel.Framework.Business.AppGescom
{
    /// <summary>The documents a report prints: a query over one class.</summary>
    public class ReportXPCollection : XPCollection
    {
        public ReportXPCollection(Session session, Type objType) : base(session, objType) { }
        public ReportXPCollection(Session session, Type objType, CriteriaOperator criteria) : base(session, objType, criteria) { }
    }

    /// <summary>The parameters the ERP gives its reports.</summary>
    public class GescomParameters
    {
        public ICompanyParameter CompanyParameters { get; set; }
        public IBlobsParameter BlobsParameters { get; set; }
    }
}

namespace Rennovel.Framework.Models.Classes.Report.ReportDataBases
{
    /// <summary>What a report is bound to: the company, the documents, the files.</summary>
    public class ReportDataBase
    {
        protected ReportXPCollection _datas;
        public ReportDataBase(ICompanyParameter companyParameter, EReportsRepositoryType type, ReportXPCollection docs, IBlobsParameter blob)
        {
            CompanyParameter = companyParameter;
            Type = type;
            _datas = docs;
            Blob = blob;
        }
        public ICompanyParameter CompanyParameter { get; }
        public EReportsRepositoryType Type { get; }
        public IBlobsParameter Blob { get; }
    }

    /// <summary>The data of an extension's report: its report type and the extension's GUID besides.</summary>
    public class ReportDataBaseExtension : ReportDataBase
    {
        public ReportDataBaseExtension(ICompanyParameter companyParameter, EReportsRepositoryType type, ReportXPCollection docs, IBlobsParameter blob, int extensionType, string extensionGuid)
            : base(companyParameter, type, docs, blob)
        {
            ExtensionType = extensionType;
            ExtensionGuid = extensionGuid;
        }
        public int ExtensionType { get; }
        public string ExtensionGuid { get; }
    }
}

namespace Rennovel.Framework.Models.Classes.Report.AccountingReports
{
    /// <summary>An accounting report type offered by an extension.</summary>
    public class AccountingTypeData
    {
        public AccountingTypeData(int type, string name, string extensionGuid) { Type = type; Name = name; ExtensionGuid = extensionGuid; }
        public int Type { get; }
        public string Name { get; }
        public string ExtensionGuid { get; }
        public override string ToString() => Name;
    }
}

namespace Rennovel.Framework.API.Extensions.Reports
{
    /// <summary>An extension's accounting reports: their types and the data source of a year (or an empty one for the designer).</summary>
    public abstract class ReportDataSourceGeneratorBase
    {
        /// <summary>The GUID of the extension's assembly, set by the ERP.</summary>
        public string ExtensionGuid { get; set; }
        public GescomParameters Parameters { get; set; }
        public abstract object GenerateAccountingDataSource(int type, int selectedYear, DateTime endOfMonthDate);
        public abstract List<object> GenerateAccountingTypeData();
        public abstract object GenerateEmptyDataSource(int type);
    }
}

namespace Rennovel.Framework.Business.Reports.ReportArchitecture
{
    /// <summary>A node of the report list: a group or a report; an extension's report carries its type and the extension's GUID.</summary>
    public class ReportNode
    {
        public ReportNode(string identifier, string name, string description, ReportNode parent, int type = 0, string version = null)
        {
            Identifier = identifier; Name = name; Description = description; Parent = parent; Type = type; Version = version;
        }
        public string Identifier { get; }
        public string Name { get; }
        public string Description { get; }
        public ReportNode Parent { get; set; }
        public int Type { get; }
        /// <summary>The GUID of the extension whose report this is.</summary>
        public string Version { get; }
        public List<ReportNode> Children { get; } = new List<ReportNode>();
        public override string ToString() => Name;
    }

    /// <summary>The report list's tree.</summary>
    public class ReportTree
    {
        public List<ReportNode> Roots { get; } = new List<ReportNode>();

        public void Add(ReportNode node) => (node.Parent?.Children ?? Roots).Add(node);

        public IEnumerable<ReportNode> All() => Roots.SelectMany(Descendants);
        private static IEnumerable<ReportNode> Descendants(ReportNode node) => new[] { node }.Concat(node.Children.SelectMany(Descendants));

        public ReportNode Find(string identifier) => All().FirstOrDefault(n => n.Identifier == identifier);
    }
}

namespace Rennovel.Framework.API.Extensions.ViewModels.Interfaces
{
    /// <summary>An extension of an ERP view model, given the view model it extends.</summary>
    public interface IBaseViewModelExtension { object ViewModel { get; set; } }
}

namespace Rennovel.Framework.API.Extensions.ViewModels
{
    using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;

    /// <summary>An extension of the report list: the nodes it adds to the ERP's tree.</summary>
    public abstract class ReportListViewModelExtension : IBaseViewModelExtension
    {
        /// <summary>The report list's view model, set by the ERP.</summary>
        public object ViewModel { get; set; }
        public virtual List<object> GenerateNodes() => new List<object>();
    }
}

namespace Rennovel.Framework.Business.Controllers.Special.Reports
{
    using Rennovel.Framework.API.Extensions.ViewModels;
    using Rennovel.Framework.Getway;

    /// <summary>The report list: the ERP's tree with the extensions' nodes, the accounting report types, and the data of an extension's report.</summary>
    public partial class ReportListViewModel : BaseViewModel
    {
        public ReportListViewModel()
        {
            var sales = new ReportNode("txoVENTES0", "Ventes", string.Empty, null);
            ReportsTree.Add(sales);
            ReportsTree.Add(new ReportNode("txoHVdI0JC", "Ventes par famille", string.Empty, sales));
            ReportsTree.Add(new ReportNode("txoACHATS0", "Achats", string.Empty, null));

            string guid = Models.Entities.AppGescom.Extension?.GetCustomAttribute<GuidAttribute>()?.Value;
            var parameters = new GescomParameters { CompanyParameters = new PUnitOfWork().FindObject<CompanyParameter>(null) };
            Generators = ExtensionHost.Create<ReportDataSourceGeneratorBase>().ToList();
            foreach (ReportDataSourceGeneratorBase generator in Generators)
            {
                generator.ExtensionGuid = guid;
                generator.Parameters = parameters;
            }
            Extensions = ExtensionHost.Create<ReportListViewModelExtension>().ToList();
            foreach (ReportListViewModelExtension extension in Extensions)
            {
                extension.ViewModel = this;
                foreach (ReportNode node in extension.GenerateNodes().OfType<ReportNode>()) ReportsTree.Add(node);
            }
        }

        public ReportTree ReportsTree { get; } = new ReportTree();
        public List<ReportListViewModelExtension> Extensions { get; }
        public List<ReportDataSourceGeneratorBase> Generators { get; }

        /// <summary>The accounting report types that the extensions offer.</summary>
        public List<AccountingTypeData> AccountingTypes => Generators.SelectMany(g => g.GenerateAccountingTypeData()).OfType<AccountingTypeData>().ToList();

        public int SelectedYear { get; set; } = DateTime.Today.Year;
        public ReportNode SelectedNode { get; set; }

        private ReportDataSourceGeneratorBase GetGenerator(string extensionGuid) => Generators.FirstOrDefault(g => extensionGuid != null && g.ExtensionGuid == extensionGuid);

        /// <summary>The data of an extension's report for a year (to the end of its last month), or null for an ERP report.</summary>
        public object GenerateDataSource(ReportNode node, int year) => GetGenerator(node?.Version)?.GenerateAccountingDataSource(node.Type, year, new DateTime(year, 12, 31));
        public object GenerateDataSource(AccountingTypeData type, int year) => GetGenerator(type.ExtensionGuid)?.GenerateAccountingDataSource(type.Type, year, new DateTime(year, 12, 31));

        /// <summary>The data the report designer binds an extension's report to.</summary>
        public object GenerateEmptyDataSource(ReportNode node) => GetGenerator(node?.Version)?.GenerateEmptyDataSource(node.Type);
        public object GenerateEmptyDataSource(AccountingTypeData type) => GetGenerator(type.ExtensionGuid)?.GenerateEmptyDataSource(type.Type);
    }
}
