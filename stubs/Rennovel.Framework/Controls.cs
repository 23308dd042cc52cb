// Stand-in for the ERP (Rennovel.Framework): its controls (the P… controls over the DevExpress stand-in's controls, the
// grid with its bar, NotesControl) and the binding helper, written from the extension's tabs (RopeTab, PianoTab),
// view extensions and screens (tuners, tunes, piano locations); and the background XPView loader of lookups.
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;

namespace Rennovel.Framework.Controls
{
    public class PXtraUserControl : XtraUserControl { }
    public class PXtraScrollableControl : XtraScrollableControl
    {
        public PXtraScrollableControl() { }
        public PXtraScrollableControl(System.ComponentModel.IContainer container) { container?.Add(this); }
    }
    public class PLabelControl : LabelControl { }
    public class PTextEdit : TextEdit { }
    public class PSpinEdit : SpinEdit { }
    public class PLookUpEdit : LookUpEdit { }
    public class PImageComboBoxEdit : ImageComboBoxEdit { }

    /// <summary>A tab page that an extension adds to an ERP edit view, placed before the page named BeforeTabName.</summary>
    public class PXtraTabPage : XtraTabPage
    {
        public PXtraTabPage() { }
        public PXtraTabPage(string name, string text) { Name = name; Text = text; }
        public string BeforeTabName { get; set; }
    }
}

namespace Rennovel.Framework.Controls.Tools
{
    public static class BindingTools
    {
        /// <summary>Binds a property of the control to a member of the binding source's object.</summary>
        public static Binding SetBinding<TControl, TValue, TSource>(this Control owner, TControl control, Expression<Func<TControl, TValue>> controlProperty,
            Expression<Func<TSource, TValue>> sourceMember, BindingSource source, bool formattingEnabled, DataSourceUpdateMode updateMode) where TControl : Control
        {
            string property = MemberName(controlProperty.Body), member = MemberName(sourceMember.Body);
            Binding old = control.DataBindings[property];
            if (old != null) control.DataBindings.Remove(old);
            Binding binding = control.DataBindings.Add(property, source, member, formattingEnabled, updateMode);
            // The control follows the member when the object says it changed.
            if (source.Current is System.ComponentModel.INotifyPropertyChanged notifier)
                notifier.PropertyChanged += (s, e) => { if (e.PropertyName == member && binding.Control != null) binding.ReadValue(); };
            return binding;
        }

        private static string MemberName(Expression e)
            => e is UnaryExpression u ? MemberName(u.Operand) : e is MemberExpression m ? m.Member.Name : throw new ArgumentException(e.ToString());
    }
}

namespace Rennovel.Framework.API.PXAF { internal static class NamespaceMarker { } }
namespace Rennovel.Framework.Commons.Exceptions { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.API.Entities
{
    public abstract partial class EntityExtension
    {
        /// <summary>Set by a view once it has given a new entity its default values.</summary>
        public bool InitializeDefaultValue { get; set; }
    }
}

namespace Rennovel.Framework.Controls
{
    using System.Collections;
    using System.Linq;
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo;
    using DevExpress.Xpo.Metadata;
    using Rennovel.Framework.Commons.XPO;

    /// <summary>The ERP's grid: given entities of its template's class, it shows them as rows of an XPView (ViewRecord).</summary>
    public class PGridControl : DevExpress.XtraGrid.GridControl
    {
        public PGridControl() { MainView = new DevExpress.XtraGrid.Views.Grid.GridView(); }
        /// <summary>Several rows may be selected.</summary>
        public bool ForceMultiSelect { get => ((DevExpress.XtraGrid.Views.Grid.GridView)MainView).OptionsSelection.MultiSelect; set => ((DevExpress.XtraGrid.Views.Grid.GridView)MainView).OptionsSelection.MultiSelect = value; }
        public XPClassInfo TemplateClassInfo { get; set; }

        public new object DataSource
        {
            get => base.DataSource;
            set
            {
                var entities = (value as IEnumerable)?.OfType<PXPBaseObject>().ToList();
                if (TemplateClassInfo == null || entities == null || entities.Count == 0 && !(value is IList)) { base.DataSource = value; return; }
                Session session = entities.FirstOrDefault()?.Session ?? new PUnitOfWork();
                var view = Business.Controllers.Helper.GeneralViewModelHelper.CreateXPView(session, TemplateClassInfo.ClassType,
                    new InOperator("Oid", entities.Select(e => (object)e.Oid).ToArray()));
                base.DataSource = view;
            }
        }
    }
}

namespace Rennovel.Framework.Controls.Grid
{
    public class TemplateBarManagerEventArgs : EventArgs
    {
        public TemplateBarManagerEventArgs(int templateOid) { TemplateOid = templateOid; }
        public int TemplateOid { get; }
    }

    /// <summary>The column templates of a grid (the stand-in keeps none: the class's plain members are its columns).</summary>
    public class TemplateBarManager
    {
        public event EventHandler<TemplateBarManagerEventArgs> SelectedTemplateChanged;
        public void SelectTemplate(int oid) => SelectedTemplateChanged?.Invoke(this, new TemplateBarManagerEventArgs(oid));
    }
}

namespace Rennovel.Framework.Controls.UserControls.Grid
{
    using System.Collections.Generic;
    using DevExpress.XtraBars;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.Xpo.Metadata;
    using Rennovel.Framework.Controls.Grid;

    /// <summary>The bar of a GridWithBar: add, edit, delete, refresh, close, and its templates.</summary>
    public class GridToolBar
    {
        public GridToolBar()
        {
            Bar = new Bar();
            foreach (var b in new[] { BtnAdd, BtnEdit, BtnDelete, BtnRefresh, BtnClose }) Bar.AddItem(b);
        }
        public Bar Bar { get; }
        public BarButtonItem BtnAdd { get; } = new BarButtonItem { Caption = "Nouveau" };
        public BarButtonItem BtnEdit { get; } = new BarButtonItem { Caption = "Modifier" };
        public BarButtonItem BtnDelete { get; } = new BarButtonItem { Caption = "Supprimer" };
        public BarButtonItem BtnRefresh { get; } = new BarButtonItem { Caption = "Actualiser" };
        public BarButtonItem BtnClose { get; } = new BarButtonItem { Caption = "Fermer" };
        public TemplateBarManager TemplateBarManager { get; } = new TemplateBarManager();
    }

    /// <summary>A grid with its bar, over a list view model of the template's class.</summary>
    public class GridWithBar : PXtraUserControl
    {
        public GridWithBar()
        {
            Grid = new PGridControl { Dock = DockStyle.Fill };
            Controls.Add(Grid);
            ToolBar.Bar.ToolStrip.Dock = DockStyle.Top;
            Controls.Add(ToolBar.Bar.ToolStrip);
        }
        public PGridControl Grid { get; }
        public GridView View => (GridView)Grid.MainView;
        public GridToolBar ToolBar { get; } = new GridToolBar();
        /// <summary>Title of the grid's exports.</summary>
        public string ExportText { get; set; }
        public bool CanDisplayInfoBar { get; set; }
        public int SelectedTemplateOid { get; set; }
        public bool ShouldSetControlKeyManually { get; set; }
        public object TemplateViewModel { get; private set; }

        public void SetTemplateInfos(XPClassInfo classInfo, int userOid, int groupOid, bool isLookup) => Grid.TemplateClassInfo = classInfo;
        public void SetTemplateViewModel(object listViewModel) => TemplateViewModel = listViewModel;

        /// <summary>When the grid is first shown, its list view model reads its entities (EntitiesLoaded).</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            TemplateViewModel?.GetType().GetMethod("RefreshData", Type.EmptyTypes)?.Invoke(TemplateViewModel, null);
        }
    }
}

namespace Rennovel.Framework.API.DevX.Extensions { internal static class NamespaceMarker { } }

namespace Rennovel.Framework.Controls
{
    public class PCheckEdit : CheckEdit { }
    public class PGroupControl : GroupControl { }
    public class PSvgImageCollection : DevExpress.Utils.SvgImageCollection { }

    public class PSimpleButton : SimpleButton
    {
        /// <summary>The bar manager whose shortcuts the button shares (none in the stand-in).</summary>
        public object Manager { get; set; }
    }
}

namespace Rennovel.Framework.Controls.Controls.Graphical
{
    /// <summary>An e-mail address editor (its button writes to the address).</summary>
    public class PButtonEditMail : ButtonEdit
    {
        public PButtonEditMail()
        {
            ButtonClick += (s, e) => { if (!string.IsNullOrWhiteSpace(Text)) try { System.Diagnostics.Process.Start("mailto:" + Text); } catch (Exception) { } };
        }
    }
}

namespace Rennovel.Framework.Controls.UserControls
{
    /// <summary>Notes in rich text.</summary>
    public class NotesControl : XtraUserControl
    {
        public NotesControl() { Controls.Add(RichControl); }
        public DevExpress.XtraRichEdit.RichEditControl RichControl { get; } = new DevExpress.XtraRichEdit.RichEditControl { Dock = DockStyle.Fill, Name = "RichControl" };
    }
}


namespace Rennovel.Framework.Business.XPO
{
    using DevExpress.Data.Filtering;
    using DevExpress.Xpo;
    using Rennovel.Framework.Commons.CustomEventArgs;
    using Rennovel.Framework.Commons.Delegates;

    /// <summary>Loads the rows of a lookup (an XPView of a type) "in the background": a handler added after the load gets them at once.</summary>
    public class XpoViewTool
    {
        private XPView _view;
        private XPViewGenerated _loaded;

        public event XPViewGenerated XpViewLoaded
        {
            add { _loaded += value; if (_view != null) value(this, new XPViewGeneratedEventArgs(_view)); }
            remove { _loaded -= value; }
        }

        public void GenerateXPView(Type type, CriteriaOperator criteria = null)
        {
            _view = Controllers.Helper.GeneralViewModelHelper.CreateXPView(new Rennovel.Framework.Commons.XPO.PUnitOfWork(), type, criteria);
            _loaded?.Invoke(this, new XPViewGeneratedEventArgs(_view));
        }
    }
}

// Namespaces that the screens import and whose types the ERP's other controls would hold.
namespace Rennovel.Framework.Controls.Mvvm { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Controls.Enums { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Helpers.XtraGrid { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Interfaces { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Commons.Resources { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Models.Common { internal static class ControlsNamespaceMarker { } }
namespace Rennovel.Framework.Business.ViewModels.DataEntities { internal static class ControlsNamespaceMarker { } }
