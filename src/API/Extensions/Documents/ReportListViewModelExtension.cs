/*
 * Adds one report node to the report tree of a ReportListViewModel, attached under an existing
 * node found by key. Any other view model type gets an empty list.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using DevExpress.XtraReports.UI;
using Rennovel.Framework.API.Extensions.Interfaces;
using Rennovel.Framework.API.Extensions.ViewModels;
using Rennovel.Framework.Business.Controllers.Special.Reports;
using Rennovel.Framework.Business.Reports.ReportArchitecture;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions
{
    public class ReportListViewModelExtension : Framework.API.Extensions.ViewModels.ReportListViewModelExtension, IReportRepositoryExtension
    {
        public override List<object> GenerateNodes()
        {
            List<object> nodes = new List<object>();

            if (!(ViewModel is ReportListViewModel vm))
                return nodes;

            ReportNode   venteFamille = vm.ReportsTree.Find("txoHVdI0JC");
            // The node's version is read from the assembly's Guid attribute.
            string       version      = typeof(ReportListViewModelExtension).Assembly.GetCustomAttribute<GuidAttribute>().Value;
            // The node is placed under the parent found above, at position 1.
            ReportNode   venteNode    = new ReportNode("1DYNTKNTK3", "Pianos en leasing repris et/ou vendus", string.Empty, venteFamille, 1, version);
            nodes.Add(venteNode);

            return nodes;
        }
    }
}
