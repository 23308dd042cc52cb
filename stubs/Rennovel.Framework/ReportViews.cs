// Stand-in for the ERP (Rennovel.Framework): the report list screen (issue 9): the tree of report nodes with the extensions'
// nodes, a year, "Aperçu" for the selected report, and the extensions' report list view extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using Rennovel.Framework.API.Extensions.ViewModels.Interfaces;
using Rennovel.Framework.Business.Controllers.Special.Reports;
using Rennovel.Framework.Business.Reports.ReportArchitecture;


namespace Rennovel.Framework.API.Views.Interfaces { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.API.Extensions.Views
{
    /// <summary>An extension of the report list screen, made by the screen with the view-model extension it goes with.</summary>
    public abstract class ReportListViewExtension<TViewModelExtension> where TViewModelExtension : class, IBaseViewModelExtension
    {
        protected ReportListViewExtension() { }
        protected ReportListViewExtension(TViewModelExtension vm, MVVMContext context) { ViewModelExtension = vm; Context = context; }
        public TViewModelExtension ViewModelExtension { get; }
        public MVVMContext Context { get; }
    }
}

namespace Rennovel.Framework.View
{
    using Rennovel.Framework.API.Extensions.Views;

    /// <summary>The report list: the report tree, the year of the data, "Aperçu".</summary>
    public class ReportListView : BaseView<ReportListViewModel>
    {
        public ReportListView()
        {
            Text = "Liste des rapports";
            Width = 600; Height = 500;
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.Add(new Label { Text = "Année", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(Year);
            top.Controls.Add(BtnPreview);
            Controls.Add(Tree);
            Controls.Add(top);
        }

        public TreeView Tree { get; } = new TreeView { Name = "treeReports", Dock = DockStyle.Fill, HideSelection = false };
        public NumericUpDown Year { get; } = new NumericUpDown { Name = "spnYear", Minimum = 1900, Maximum = 9999 };
        public Button BtnPreview { get; } = new Button { Name = "btnPreview", Text = "Aperçu", AutoSize = true };
        /// <summary>The extensions' report list view extensions, one per view-model extension that has one.</summary>
        public List<object> Extensions { get; } = new List<object>();

        protected override void InitBindings()
        {
            foreach (ReportNode root in ViewModel.ReportsTree.Roots) Tree.Nodes.Add(Build(root));
            Tree.ExpandAll();
            Tree.AfterSelect += (s, e) => ViewModel.SelectedNode = e.Node?.Tag as ReportNode;
            Year.Value = ViewModel.SelectedYear;
            Year.ValueChanged += (s, e) => ViewModel.SelectedYear = (int)Year.Value;
            BtnPreview.Click += (s, e) => ViewModel.Preview();

            // The extensions' view extensions: a ReportListViewExtension<> class whose constructor takes one of the view-model extensions.
            var types = Models.Entities.AppGescom.Extension?.GetTypes().Where(t => !t.IsAbstract && IsReportListViewExtension(t)) ?? Enumerable.Empty<Type>();
            foreach (Type type in types)
                foreach (object vmExtension in ViewModel.Extensions)
                {
                    var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 2
                        && c.GetParameters()[0].ParameterType.IsInstanceOfType(vmExtension) && c.GetParameters()[1].ParameterType == typeof(MVVMContext));
                    if (ctor != null) Extensions.Add(ctor.Invoke(new[] { vmExtension, MvvmContext }));
                }
        }

        private static bool IsReportListViewExtension(Type type)
        {
            for (Type b = type.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(ReportListViewExtension<>)) return true;
            return false;
        }

        private static TreeNode Build(ReportNode node)
        {
            var treeNode = new TreeNode(node.Name) { Name = node.Identifier, Tag = node };
            foreach (ReportNode child in node.Children) treeNode.Nodes.Add(Build(child));
            return treeNode;
        }
    }
}

namespace Rennovel.Framework.View
{
    using System.Collections;
    using System.Text;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;

    /// <summary>What the report viewer writes in place of a drawn layout: the report's title, then its data: each member of the
    /// data object, and each document of its collections with its stored and run-time members (a document it refers to by its code).</summary>
    public static class ReportWriter
    {
        public static string Write(string title, object data)
        {
            var text = new StringBuilder(title).AppendLine();
            if (data is BindingSource binding) data = binding.DataSource;
            if (data == null) return text.ToString();
            foreach (var property in data.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(data);
                if (value is IEnumerable items && !(value is string))
                {
                    text.AppendLine(property.Name + " :");
                    foreach (object item in items) text.AppendLine("  " + Describe(item, 1));
                }
                else if (value != null) text.AppendLine(property.Name + " : " + Format(value, 0));
            }
            return text.ToString();
        }

        private static string Describe(object item, int depth)
        {
            if (!(item is PersistentBase entity)) return item?.ToString();
            XPClassInfo info = entity.ClassInfo;
            var parts = info.Members.Where(m => !m.IsCollection && !m.IsKey && (m.IsPersistent || m is XPCustomMemberInfo))
                .Select(m => (m.Name, Value: Format(m.GetValue(entity), depth)))
                .Where(p => !string.IsNullOrEmpty(p.Value));
            return string.Join(" ; ", parts.Select(p => p.Name + " = " + p.Value));
        }

        private static string Format(object value, int depth)
        {
            switch (value)
            {
                case null: return null;
                case bool b: return b ? "oui" : null;
                case DateTime d: return d.ToShortDateString();
                case PersistentBase entity:
                    string code = entity.GetType().GetProperty("Code")?.GetValue(entity) as string;
                    return !string.IsNullOrEmpty(code) ? code : depth > 0 ? "[" + Describe(entity, depth - 1) + "]" : null;
                default: return value.ToString();
            }
        }
    }
}
