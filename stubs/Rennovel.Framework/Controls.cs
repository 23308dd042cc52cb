// Stand-in for the ERP (Rennovel.Framework): its controls (the P… controls over the DevExpress stand-in's controls, the
// grid with its bar) and the binding helper, written from the extension's tabs (RopeTab, PianoTab) and view extensions.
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
