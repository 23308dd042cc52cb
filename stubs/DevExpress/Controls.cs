// Stand-in for the DevExpress WinForms controls (XtraEditors, XtraGrid, XtraTreeList, XtraTab, XtraBars,
// XtraVerticalGrid, XtraRichEdit, DXErrorProvider, Utils), written from the callers in src/.
// Each control derives from the nearest System.Windows.Forms control; EditValue maps onto the base
// control's value and the events callers subscribe are raised where the base control's own events happen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Imitates the DevExpress WinForms editors, grid, tree list, vertical grid, tabs, rich edit
    /// and bars on top of System.Windows.Forms controls. Editors keep their settings in a
    /// RepositoryItem created on the first read of Properties, and most of them reapply it when it
    /// raises Changed. Grid and tree list columns rebuild the DataGridView's columns whenever one
    /// of them changes. Row handles and nodes are DataGridView row indexes, and DataHelper reads
    /// cell values through property descriptors, indexers or dotted paths. Links added to a Bar or
    /// PopupMenu get a ToolStripItem whose click raises ItemClick on the item and then on its
    /// manager.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }
    public enum ToolTipAnchor { Default, Object, Cursor }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class KeyShortcut
    {
        public KeyShortcut() { }
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public static KeyShortcut Empty => new KeyShortcut(Keys.None);
    }

    public class TextOptions
    {
        public WordWrap WordWrap { get; set; }
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
    }

    public class AppearanceOptions
    {
    }

    /// <summary>Style settings; grids and tree lists apply BackColor/ForeColor/Font set in their style events to the cell.</summary>
    public class AppearanceObject
    {
        public Font Font { get; set; } = Control.DefaultFont;
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public void Reset() { Font = Control.DefaultFont; ForeColor = BackColor = BackColor2 = BorderColor = Color.Empty; }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class ToolTipController : Component { }

    public class SuperToolTip { public void Clear() { } }

    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }
        public List<Image> Images { get; } = new List<Image>();
        public Size ImageSize { get; set; } = new Size(16, 16);
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SvgImageCollection : Component, ISupportInitialize
    {
        readonly List<KeyValuePair<string, Svg.SvgImage>> items = new List<KeyValuePair<string, Svg.SvgImage>>();
        public SvgImageCollection() { }
        public SvgImageCollection(IContainer container) { container?.Add(this); }
        public Size ImageSize { get; set; } = new Size(16, 16);
        public int Count => items.Count;
        public Svg.SvgImage this[int index] => items[index].Value;
        public Svg.SvgImage this[string name] => items.FirstOrDefault(p => p.Key == name).Value;
        public void Add(string name, Svg.SvgImage image) => items.Add(new KeyValuePair<string, Svg.SvgImage>(name, image));
        public void Add(Svg.SvgImage image) => Add("", image);
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Data helper for the stand-in controls: reads a member of a data row (typed list, properties, indexer, dotted path).</summary>
    internal static class DataHelper
    {
        public static object GetValue(object list, object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member)) return row;
            if (list is ITypedList tl)
            {
                var pd = tl.GetItemProperties(null)?.Find(member, true);
                if (pd != null) try { return pd.GetValue(row); } catch (Exception) { }
            }
            object o = row;
            foreach (var part in member.Split('.'))
            {
                if (o == null) return null;
                var pd = TypeDescriptor.GetProperties(o).Find(part, true);
                if (pd != null) { o = pd.GetValue(o); continue; }
                var idx = o.GetType().GetProperty("Item", new[] { typeof(string) });
                if (idx != null) { o = idx.GetValue(o, new object[] { part }); continue; }
                return null;
            }
            return o;
        }

        public static IEnumerable<object> Rows(object dataSource)
        {
            if (dataSource is IListSource ls) dataSource = ls.GetList();
            if (dataSource is IEnumerable e) foreach (var x in e) yield return x;
        }

        public static Type ItemType(object dataSource)
        {
            if (dataSource is IListSource ls) dataSource = ls.GetList();
            var t = dataSource?.GetType();
            if (t == null) return null;
            if (t.IsArray) return t.GetElementType();
            var ie = t.GetInterfaces().Concat(new[] { t }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return ie?.GetGenericArguments()[0] ?? Rows(dataSource).FirstOrDefault()?.GetType();
        }

        public static IEnumerable<string> FieldNames(object dataSource, Type type = null)
        {
            if (type == null && dataSource is ITypedList tl)
                return tl.GetItemProperties(null).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => p.Name).ToList();
            type = type ?? ItemType(dataSource);
            if (type == null) return Enumerable.Empty<string>();
            return TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => p.Name).ToList();
        }
    }
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage { }
}

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) { foreach (var x in source) action(x); }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, DateOnly, TimeOnly }

    public class MaskProperties
    {
        public string EditMask { get; set; } = "";
        public MaskType MaskType { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }

    public class MaskSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Set(string name, object value) => values[name] = value;
        public T Get<T>(string name) => values.TryGetValue(name, out var v) && v is T t ? t : default;
        public string MaskExpression { get => Get<string>("mask") ?? ""; set => Set("mask", value); }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }

    public class ErrorInfo
    {
        public ErrorInfo() { }
        public ErrorInfo(string errorText, ErrorType errorType) { ErrorText = errorText; ErrorType = errorType; }
        public string ErrorText { get; set; } = "";
        public ErrorType ErrorType { get; set; }
    }

    public interface IDXDataErrorInfo
    {
        void GetPropertyError(string propertyName, ErrorInfo info);
        void GetError(ErrorInfo info);
    }

    /// <summary>An ErrorProvider that knows error types.</summary>
    public class DXErrorProvider : ErrorProvider
    {
        /// <summary>
        /// The ErrorType is recorded but never used for display, so the standard ErrorProvider icon
        /// appears for every type; DevExpress shows a different icon for information, warning and
        /// critical errors.
        /// </summary>
        readonly Dictionary<Control, ErrorType> types = new Dictionary<Control, ErrorType>();
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) : base(container) { }
        public DXErrorProvider(ContainerControl parentControl) : base(parentControl) { }
        public void SetError(Control control, string errorText, ErrorType errorType)
        {
            SetError(control, errorText);
            if (string.IsNullOrEmpty(errorText)) types.Remove(control); else types[control] = errorType;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    using DevExpress.Utils;
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Ellipsis, Delete, Combo, DropDown, SpinUp, SpinDown, SpinRight, SpinLeft, Search, Clear, Separator }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum BestFitMode { None, BestFit, BestFitResizePopup }
    public enum SearchMode { OnlyInPopup, AutoComplete, AutoFilter, AutoSearch }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered,
            AppearanceObject appearancePressed, AppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
            : this(kind)
        {
            Caption = caption; Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; ImageOptions = imageOptions ?? new EditorButtonImageOptions();
            Shortcut = shortcut; ToolTip = toolTip; Tag = tag;
        }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public int Width { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool IsLeft { get; set; }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public KeyShortcut Shortcut { get; set; }
        public EditorButtonImageOptions ImageOptions { get; set; } = new EditorButtonImageOptions();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public int Index => Collection?.IndexOf(this) ?? -1;
        internal EditorButtonCollection Collection;
    }

    public class EditorButtonCollection : System.Collections.ObjectModel.Collection<EditorButton>
    {
        protected override void InsertItem(int index, EditorButton item) { item.Collection = this; base.InsertItem(index, item); }
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        public EditorButton this[string caption] => this.FirstOrDefault(b => b.Caption == caption);
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(bool accept) { AcceptValue = accept; }
        public bool AcceptValue { get; set; }
        public object Value { get; set; }
    }
    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string text) { Value = value; DisplayText = text; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() { }
        public LookUpColumnInfo(string fieldName) { FieldName = fieldName; }
        public LookUpColumnInfo(string fieldName, string caption) : this(fieldName) { Caption = caption; }
        public LookUpColumnInfo(string fieldName, string caption, int width) : this(fieldName, caption) { Width = width; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; } = true;
        public string FormatString { get; set; }
        public FormatType FormatType { get; set; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo>
    {
        public LookUpColumnInfo this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
        public void AddRange(LookUpColumnInfo[] columns) => base.AddRange(columns);
    }

    /// <summary>Items of a ComboBoxEdit; changes are shown by the owning editor.</summary>
    public class ComboBoxItemCollection : System.Collections.ObjectModel.Collection<object>
    {
        internal event Action Changed;
        int updates;
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); Notify(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Notify(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); Notify(); }
        protected override void ClearItems() { base.ClearItems(); Notify(); }
        void Notify() { if (updates == 0) Changed?.Invoke(); }
        public void AddRange(IEnumerable items) { BeginUpdate(); foreach (var i in items) Add(i); EndUpdate(); }
        public void BeginUpdate() => updates++;
        public void EndUpdate() { if (--updates <= 0) { updates = 0; Changed?.Invoke(); } }
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(object value) { Value = value; Description = value?.ToString(); }
        public ImageComboBoxItem(string description, object value) { Description = description; Value = value; }
        public ImageComboBoxItem(string description, object value, int imageIndex) : this(description, value) { ImageIndex = imageIndex; }
        public string Description { get; set; }
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public void Add(string description, object value, int imageIndex) => Add(new ImageComboBoxItem(description, value, imageIndex));
        public ImageComboBoxItem GetItem(object value) => this.OfType<ImageComboBoxItem>().FirstOrDefault(i => Equals(i.Value, value));
        /// <summary>One item per value of the enum, shown by its Description attribute (else its name).</summary>
        public void AddEnum(Type enumType)
        {
            BeginUpdate();
            foreach (var v in Enum.GetValues(enumType))
                Add(new ImageComboBoxItem(((DescriptionAttribute)Attribute.GetCustomAttribute(enumType.GetField(v.ToString()), typeof(DescriptionAttribute)))?.Description ?? v.ToString(), v));
            EndUpdate();
        }
        public void AddEnum<T>() => AddEnum(typeof(T));
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;

    /// <summary>What every editor has (the editors derive from different WinForms controls).</summary>
    public interface BaseEdit
    {
        object EditValue { get; set; }
        RepositoryItem Properties { get; }
        bool ReadOnly { get; set; }
        string Text { get; set; }
        string Name { get; set; }
        bool Enabled { get; set; }
        object Tag { get; set; }
        event EventHandler EditValueChanged;
    }

    public class EditorButtonImageOptions
    {
        public Image Image { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object ImageList { get; set; }
        public DevExpress.Utils.Svg.SvgImage SvgImage { get; set; }
    }

    public class SimpleButtonImageOptions : EditorButtonImageOptions
    {
    }

    internal static class EditHelper
    {
        public static void MoveNext(Control c, KeyEventArgs e, bool enterMoveNext)
        {
            if (enterMoveNext && e.KeyCode == Keys.Enter && !e.Control && !e.Alt)
            {
                c.Parent?.SelectNextControl(c, !e.Shift, true, true, true);
                e.Handled = true;
            }
        }
    }

    /// <summary>TextEdit: a TextBox; EditValue keeps the value given (Text shows it) and becomes the text when the user types.</summary>
    public class TextEdit : TextBox, BaseEdit, ISupportInitialize
    {
        RepositoryItem properties;
        object editValue;
        bool settingValue;
        public TextEdit() { }
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
        RepositoryItem BaseEdit.Properties => GetProperties();
        protected RepositoryItem GetProperties()
        {
            if (properties == null) { properties = CreateRepositoryItem(); properties.SetOwner(this); properties.Changed += OnPropertiesChanged; OnPropertiesChanged(); }
            return properties;
        }
        public RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)GetProperties();
        protected virtual void OnPropertiesChanged()
        {
            if (GetProperties() is RepositoryItemTextEdit p)
            {
                if (p.MaxLength > 0) MaxLength = p.MaxLength;
                base.ReadOnly = p.ReadOnly;
                if (p.PasswordChar != '\0') PasswordChar = p.PasswordChar;
                if (p.UseSystemPasswordChar) UseSystemPasswordChar = true;
                CharacterCasing = p.CharacterCasing;
            }
        }
        [Bindable(true)]
        public virtual object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value) && Text == (value?.ToString() ?? "")) return;
                editValue = value;
                settingValue = true;
                try { Text = FormatValue(value); } finally { settingValue = false; }
                OnEditValueChanged();
            }
        }
        protected virtual string FormatValue(object value)
        {
            if (value == null || value is DBNull) return "";
            var f = (GetProperties() as RepositoryItemTextEdit)?.DisplayFormat;
            if (f != null && !string.IsNullOrEmpty(f.FormatString) && value is IFormattable fm) return fm.ToString(f.FormatString.Replace("{0:", "").Replace("}", ""), null);
            return value.ToString();
        }
        public new bool ReadOnly { get => base.ReadOnly; set { base.ReadOnly = value; GetProperties().ReadOnly = value; } }
        public bool EnterMoveNextControl { get; set; }
        public string ErrorText { get; set; }
        public bool IsModified { get; set; }
        public event EventHandler EditValueChanged;
        /// <summary>
        /// No code in this stub raises this event. DevExpress raises EditValueChanging before each
        /// new value, and a handler can cancel it.
        /// </summary>
        public event ChangingEventHandler EditValueChanging;
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (settingValue) return;
            if (Equals(editValue?.ToString() ?? "", Text)) return;
            editValue = Text;
            IsModified = true;
            OnEditValueChanged();
        }
        protected virtual void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnKeyDown(KeyEventArgs e) { EditHelper.MoveNext(this, e, EnterMoveNextControl); base.OnKeyDown(e); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; AcceptsReturn = true; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)GetProperties();
    }

    /// <summary>A TextEdit with Properties.Buttons; there are no drawn side buttons: PerformClick(button) raises ButtonPressed then ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)GetProperties();
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        public void PerformClick(EditorButton button)
        {
            button = button ?? Properties.Buttons.FirstOrDefault();
            var e = new ButtonPressedEventArgs(button);
            ButtonPressed?.Invoke(this, e); Properties.RaiseButtonPressed(this, e);
            ButtonClick?.Invoke(this, e); Properties.RaiseButtonClick(this, e);
        }
        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (GetProperties() is RepositoryItemButtonEdit p && p.TextEditStyle != TextEditStyles.Standard) base.ReadOnly = true;
        }
    }


    /// <summary>ComboBox-based editors: the value of the selected item, or the value given when no item has it.</summary>
    public abstract class ComboEditBase : ComboBox, BaseEdit, ISupportInitialize
    {
        RepositoryItem properties;
        protected object editValue;
        protected bool filling;
        protected ComboEditBase() { DropDownStyle = ComboBoxStyle.DropDownList; }
        protected abstract RepositoryItem CreateRepositoryItem();
        RepositoryItem BaseEdit.Properties => GetProperties();
        protected RepositoryItem GetProperties()
        {
            if (properties == null) { properties = CreateRepositoryItem(); properties.SetOwner(this); properties.Changed += () => { OnPropertiesChanged(); }; OnPropertiesChanged(); }
            return properties;
        }
        protected virtual void OnPropertiesChanged() { }
        protected abstract object ValueOf(object item);
        [Bindable(true)]
        public virtual object EditValue
        {
            get => editValue;
            set
            {
                if (value is DBNull) value = null;
                bool changed = !Equals(editValue, value);
                editValue = value;
                SelectValue();
                if (changed) OnEditValueChanged();
            }
        }
        protected void SelectValue()
        {
            filling = true;
            try
            {
                int index = -1;
                for (int i = 0; i < Items.Count; i++) if (Equals(ValueOf(Items[i]), editValue)) { index = i; break; }
                if (SelectedIndex != index) SelectedIndex = index;
                if (index < 0 && DropDownStyle != ComboBoxStyle.DropDownList) Text = editValue?.ToString() ?? "";
            }
            finally { filling = false; }
        }
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (filling || SelectedIndex < 0) return;
            var v = ValueOf(SelectedItem);
            if (Equals(v, editValue)) return;
            editValue = v;
            OnEditValueChanged();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (filling || DropDownStyle == ComboBoxStyle.DropDownList || SelectedIndex >= 0 || Equals(editValue?.ToString() ?? "", Text)) return;
            editValue = Text;
            OnEditValueChanged();
        }
        bool readOnly;
        public bool ReadOnly { get => readOnly; set { readOnly = value; GetProperties().ReadOnly = value; } }
        protected override void OnKeyPress(KeyPressEventArgs e) { if (readOnly) e.Handled = true; base.OnKeyPress(e); }
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            if (readOnly) { DroppedDown = false; return; }
            (GetProperties() as RepositoryItemPopupBase)?.RaisePopup(this);
        }
        protected override void OnDropDownClosed(EventArgs e) { base.OnDropDownClosed(e); (GetProperties() as RepositoryItemPopupBase)?.RaiseClosed(this); }
        public bool EnterMoveNextControl { get; set; }
        public string ErrorText { get; set; }
        public void ShowPopup() => DroppedDown = true;
        public event EventHandler EditValueChanged;
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        public void PerformClick(EditorButton button)
        {
            var bp = GetProperties() as RepositoryItemButtonEdit;
            button = button ?? bp?.Buttons.FirstOrDefault();
            var e = new ButtonPressedEventArgs(button);
            ButtonPressed?.Invoke(this, e); bp?.RaiseButtonPressed(this, e);
            ButtonClick?.Invoke(this, e); bp?.RaiseButtonClick(this, e);
        }
        protected virtual void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnKeyDown(KeyEventArgs e) { EditHelper.MoveNext(this, e, EnterMoveNextControl); base.OnKeyDown(e); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PopupBaseEdit : ComboEditBase
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupBase();
        public RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)GetProperties();
        protected override object ValueOf(object item) => item;
    }

    /// <summary>LookUpEdit: the rows of Properties.DataSource are the items (DisplayMember shown); EditValue is the ValueMember of the selected row.</summary>
    public class LookUpEditBase : PopupBaseEdit
    {
        internal sealed class Entry
        {
            public object Row, Value; public string Display;
            public override string ToString() => Display;
        }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpEditBase();
        public new RepositoryItemLookUpEditBase Properties => (RepositoryItemLookUpEditBase)GetProperties();
        protected override object ValueOf(object item) => item is Entry en ? en.Value : item;
        object shownSource; string shownDisplay, shownValue;
        protected override void OnPropertiesChanged()
        {
            var p = GetProperties() as RepositoryItemLookUpEditBase;
            if (p == null) return;
            if (ReferenceEquals(shownSource, p.DataSource) && shownDisplay == p.DisplayMember && shownValue == p.ValueMember && !p.ConsumeRefresh()) return;
            shownSource = p.DataSource; shownDisplay = p.DisplayMember; shownValue = p.ValueMember;
            filling = true;
            try
            {
                BeginUpdate();
                Items.Clear();
                foreach (var row in DataHelper.Rows(p.DataSource))
                    Items.Add(new Entry { Row = row, Value = string.IsNullOrEmpty(p.ValueMember) ? row : DataHelper.GetValue(p.DataSource, row, p.ValueMember), Display = Convert.ToString(string.IsNullOrEmpty(p.DisplayMember) ? row : DataHelper.GetValue(p.DataSource, row, p.DisplayMember)) });
                EndUpdate();
            }
            finally { filling = false; }
            SelectValue();
        }
        // The rows are read from the data source when shown: a key not yet listed (a row just saved) or a drop-down reads them again.
        public override object EditValue { get => base.EditValue; set { if (value != null && !(value is DBNull) && !Items.Cast<object>().Any(i => Equals(ValueOf(i), value))) Properties.ForceRefresh(); base.EditValue = value; } }
        protected override void OnDropDown(EventArgs e) { Properties.ForceRefresh(); base.OnDropDown(e); }
    }

    public class LookUpEdit : LookUpEditBase
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpEdit();
        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)GetProperties();
    }

    public class GridLookUpEdit : LookUpEditBase
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemGridLookUpEdit();
        public new RepositoryItemGridLookUpEdit Properties => (RepositoryItemGridLookUpEdit)GetProperties();
    }

    public class SearchLookUpEdit : GridLookUpEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSearchLookUpEdit();
        public new RepositoryItemSearchLookUpEdit Properties => (RepositoryItemSearchLookUpEdit)GetProperties();
    }

    /// <summary>ComboBoxEdit: Properties.Items are the items; EditValue is the selected item (or the typed text).</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit() { DropDownStyle = ComboBoxStyle.DropDown; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemComboBox();
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)GetProperties();
        protected override object ValueOf(object item) => item is ImageComboBoxItem i ? i.Value : item;
        bool hooked;
        protected override void OnPropertiesChanged()
        {
            var p = GetProperties() as RepositoryItemComboBox;
            if (p == null) return;
            if (!hooked) { hooked = true; p.Items.Changed += Refill; Refill(); }
            DropDownStyle = p.TextEditStyle == TextEditStyles.Standard && !(this is ImageComboBoxEdit) ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
        }
        void Refill()
        {
            filling = true;
            try { BeginUpdate(); Items.Clear(); foreach (var i in Properties.Items) Items.Add(i); EndUpdate(); }
            finally { filling = false; }
            SelectValue();
        }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit() { DropDownStyle = ComboBoxStyle.DropDownList; }
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemImageComboBox();
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)GetProperties();
    }


    /// <summary>SpinEdit: a NumericUpDown; EditValue is Value (decimal).</summary>
    public class SpinEdit : NumericUpDown, BaseEdit, ISupportInitialize
    {
        RepositoryItem properties;
        bool setting;
        public SpinEdit() { Minimum = -1000000000000m; Maximum = 1000000000000m; }
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
        RepositoryItem BaseEdit.Properties => GetProperties();
        protected RepositoryItem GetProperties()
        {
            if (properties == null) { properties = CreateRepositoryItem(); properties.SetOwner(this); properties.Changed += OnPropertiesChanged; OnPropertiesChanged(); }
            return properties;
        }
        public RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)GetProperties();
        protected virtual void OnPropertiesChanged()
        {
            if (!(GetProperties() is RepositoryItemSpinEdit p)) return;
            // Limits apply only when MinValue or MaxValue is non-zero, as in DevExpress. Without
            // them, though, this stub clamps values to ±1 000 000 000 000, while a DevExpress
            // SpinEdit with both at 0 has no bound.
            bool limits = p.MinValue != 0 || p.MaxValue != 0;
            Minimum = limits ? p.MinValue : -1000000000000m;
            Maximum = limits ? Math.Max(p.MaxValue, p.MinValue) : 1000000000000m;
            if (p.Increment > 0) Increment = p.Increment;
            DecimalPlaces = p.IsFloatValue ? Math.Max(DecimalPlaces, Decimals(p.Increment)) : 0;
            base.ReadOnly = p.ReadOnly;
        }
        static int Decimals(decimal d) => Math.Min(10, (decimal.GetBits(d)[3] >> 16) & 0xFF);
        [Bindable(true)]
        public object EditValue
        {
            get => Value;
            set
            {
                decimal d = 0;
                if (value != null && !(value is DBNull)) try { d = Convert.ToDecimal(value); } catch (Exception) { }
                d = Math.Max(Minimum, Math.Min(Maximum, d));
                if (d == Value) return;
                setting = true;
                try { Value = d; } finally { setting = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (!setting) EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        public new bool ReadOnly { get => base.ReadOnly; set { base.ReadOnly = value; GetProperties().ReadOnly = value; } }
        public bool EnterMoveNextControl { get; set; }
        public string ErrorText { get; set; }
        public event EventHandler EditValueChanged;
        public event ButtonPressedEventHandler ButtonClick;
        protected override void OnKeyDown(KeyEventArgs e) { EditHelper.MoveNext(this, e, EnterMoveNextControl); base.OnKeyDown(e); }
        public new void BeginInit() => base.BeginInit();
        public new void EndInit() => base.EndInit();
    }

    /// <summary>DateEdit: a DateTimePicker; EditValue is a DateTime or null (shown blank).</summary>
    public class DateEdit : DateTimePicker, BaseEdit, ISupportInitialize
    {
        RepositoryItem properties;
        object editValue;
        bool setting;
        public DateEdit() { Format = DateTimePickerFormat.Short; ShowBlank(); }
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();
        RepositoryItem BaseEdit.Properties => GetProperties();
        protected RepositoryItem GetProperties()
        {
            if (properties == null) { properties = CreateRepositoryItem(); properties.SetOwner(this); }
            return properties;
        }
        public RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)GetProperties();
        void ShowBlank() { Format = DateTimePickerFormat.Custom; CustomFormat = " "; }
        // A date is shown and typed in the mask's format (a standard one as "g": date and time, or a custom one); without a mask, the short date.
        void ShowDate()
        {
            string mask = Properties.MaskSettings.MaskExpression;
            if (mask == "") mask = Properties.EditMask;
            if (mask.Length == 1) mask = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(mask[0])[0];
            if (mask == "") Format = DateTimePickerFormat.Short; else { Format = DateTimePickerFormat.Custom; CustomFormat = mask; }
        }
        [Bindable(true)]
        public object EditValue
        {
            get => editValue;
            set
            {
                if (value is DBNull) value = null;
                if (value != null && !(value is DateTime)) try { value = Convert.ToDateTime(value); } catch (Exception) { value = null; }
                if (Equals(editValue, value)) return;
                editValue = value;
                setting = true;
                try
                {
                    if (value is DateTime d && d >= MinDate && d <= MaxDate) { ShowDate(); Value = d; }
                    else ShowBlank();
                }
                finally { setting = false; }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public DateTime DateTime { get => editValue is DateTime d ? d : DateTime.MinValue; set => EditValue = value; }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (setting) return;
            ShowDate();
            editValue = Value;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        bool readOnly;
        public bool ReadOnly { get => readOnly; set { readOnly = value; GetProperties().ReadOnly = value; } }
        public bool EnterMoveNextControl { get; set; }
        public string ErrorText { get; set; }
        public event EventHandler EditValueChanged;
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (readOnly) { e.SuppressKeyPress = true; return; }
            if ((e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) && GetProperties().AllowNullInput != DefaultBoolean.False) { EditValue = null; e.Handled = true; return; }
            EditHelper.MoveNext(this, e, EnterMoveNextControl); base.OnKeyDown(e);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }


    /// <summary>CheckEdit: a CheckBox; EditValue is Checked; Properties.Caption is the text.</summary>
    public class CheckEdit : CheckBox, BaseEdit, ISupportInitialize
    {
        RepositoryItem properties;
        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
        RepositoryItem BaseEdit.Properties => GetProperties();
        protected RepositoryItem GetProperties()
        {
            if (properties == null) { properties = CreateRepositoryItem(); properties.SetOwner(this); properties.Changed += OnPropertiesChanged; }
            return properties;
        }
        public RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)GetProperties();
        protected virtual void OnPropertiesChanged() { if (GetProperties() is RepositoryItemCheckEdit p && p.Caption != null) Text = p.Caption; }
        [Bindable(true)]
        public object EditValue
        {
            get => Checked;
            set => Checked = value is bool b ? b : value != null && !(value is DBNull) && Convert.ToBoolean(value);
        }
        protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); EditValueChanged?.Invoke(this, EventArgs.Empty); }
        bool readOnly;
        public bool ReadOnly { get => readOnly; set { readOnly = value; AutoCheck = !value; GetProperties().ReadOnly = value; } }
        public bool EnterMoveNextControl { get; set; }
        public event EventHandler EditValueChanged;
        public void BeginInit() { }
        public void EndInit() { }
    }


    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
        /// <summary>
        /// Appearance is only stored here, as on the other controls of this stub, and is never
        /// applied; in DevExpress a control's Appearance sets its font and colours.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }


    public class PanelControl : Panel, ISupportInitialize
    {
        /// <summary>
        /// The border style is only stored, so the panel keeps Panel's default border, while
        /// DevExpress draws the border this value names.
        /// </summary>
        public new BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LookAndFeel LookAndFeel { get; } = new LookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LookAndFeel
    {
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        /// <summary>
        /// ImageOptions.Image (and Image, which maps to it) never reaches the base Button's Image,
        /// so no picture is drawn, and AllowFocus is not applied either; a DevExpress SimpleButton
        /// shows that image and cannot take focus when AllowFocus is false.
        /// </summary>
        public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public Keys Shortcut { get; set; }
        public bool AllowFocus { get; set; } = true;
        public new Image Image { get => ImageOptions.Image; set => ImageOptions.Image = value; }
    }


    public class XtraUserControl : UserControl
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LookAndFeel LookAndFeel { get; } = new LookAndFeel();
    }

    public class XtraForm : Form
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LookAndFeel LookAndFeel { get; } = new LookAndFeel();
    }

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl() { AutoScroll = true; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class SplitContainerControl : SplitContainer
    {
        public bool Horizontal { get => Orientation == Orientation.Vertical; set => Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(text, caption, buttons, icon, defaultButton);
        public static DialogResult Show(IWin32Window owner, string text) => MessageBox.Show(owner, text);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(owner, text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(owner, text, caption, buttons, icon);
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) => MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
    }
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Mask;

    /// <summary>Editor settings; shared by a standalone editor (its Properties) or by grid columns (ColumnEdit). Events are raised by the editor or via the Raise… methods.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        internal event Action Changed;
        protected void OnChanged() => Changed?.Invoke();
        internal void SetOwner(BaseEdit owner) => OwnerEdit = owner;
        public BaseEdit OwnerEdit { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        bool readOnly;
        public bool ReadOnly { get => readOnly; set { if (readOnly == value) return; readOnly = value; OnChanged(); } }
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public BorderStyles BorderStyle { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public string NullText { get; set; } = "";
        public bool ValidateOnEnterKey { get; set; }
        /// <summary>The menu that a right click on a grid cell edited with this item shows (the cell focused first): none here.</summary>
        public virtual ContextMenuStrip GetCellMenu(DataGridViewCell cell) => null;
        /// <summary>
        /// These three events are declared, but nothing in this stub raises them; DevExpress
        /// editors raise their repository item's EditValueChanged, EditValueChanging and Enter
        /// alongside their own events.
        /// </summary>
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event EventHandler Enter;
        public virtual string GetDisplayText(object value) => value?.ToString() ?? NullText;
        public void BeginInit() { }
        public void EndInit() { OnChanged(); }
        public void BeginUpdate() { }
        public void EndUpdate() { OnChanged(); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        int maxLength; char passwordChar; bool useSystemPasswordChar; CharacterCasing casing;
        public int MaxLength { get => maxLength; set { maxLength = value; OnChanged(); } }
        public char PasswordChar { get => passwordChar; set { passwordChar = value; OnChanged(); } }
        public bool UseSystemPasswordChar { get => useSystemPasswordChar; set { useSystemPasswordChar = value; OnChanged(); } }
        public CharacterCasing CharacterCasing { get => casing; set { casing = value; OnChanged(); } }
        /// <summary>
        /// The mask is only stored. No editor in this stub limits typing to it, unlike a masked
        /// DevExpress editor, which accepts only input that fits; only DateEdit reads it, and only
        /// as its display format.
        /// </summary>
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettings MaskSettings { get; } = new MaskSettings();
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
        public bool UseMaskAsDisplayFormat { get => Mask.UseMaskAsDisplayFormat; set => Mask.UseMaskAsDisplayFormat = value; }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        /// <summary>
        /// These three settings are not copied to MemoEdit, which keeps the vertical scroll bar and
        /// Return handling its constructor sets; DevExpress applies them to the memo.
        /// </summary>
        public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
        public bool WordWrap { get; set; } = true;
        public bool AcceptsReturn { get; set; } = true;
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles style;
        public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis)); }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => style; set { style = value; OnChanged(); } }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        public void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
        public void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) => ButtonPressed?.Invoke(sender, e);
        /// <summary>Raises ButtonPressed then ButtonClick with this item as sender (for editors inside grids).</summary>
        public void PerformClick(EditorButton button)
        {
            var e = new ButtonPressedEventArgs(button ?? Buttons.FirstOrDefault());
            RaiseButtonPressed(OwnerEdit ?? (object)this, e); RaiseButtonClick(OwnerEdit ?? (object)this, e);
        }
    }


    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase() { Buttons.Clear(); Buttons.Add(new EditorButton(ButtonPredefines.Combo)); }
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public event EventHandler Popup;
        public event CancelEventHandler QueryPopUp;
        public event CloseUpEventHandler CloseUp;
        public event EventHandler Closed;
        /// <summary>Raised when the editor opens its list (sender is the editor).</summary>
        public void RaisePopup(object sender)
        {
            // A handler's Cancel is ignored and Popup is still raised, unlike DevExpress, where
            // setting Cancel in QueryPopUp keeps the popup closed.
            QueryPopUp?.Invoke(sender, new CancelEventArgs());
            Popup?.Invoke(sender, EventArgs.Empty);
        }
        public void RaiseClosed(object sender)
        {
            // Value and AcceptValue are never read back after the handlers run, so a CloseUp
            // handler cannot change or reject the chosen value as it can in DevExpress.
            CloseUp?.Invoke(sender, new CloseUpEventArgs(true) { Value = OwnerEdit?.EditValue });
            Closed?.Invoke(sender, EventArgs.Empty);
        }
    }

    public class RepositoryItemLookUpEditBase : RepositoryItemPopupBase
    {
        object dataSource; string displayMember = "", valueMember = "";
        bool refresh;
        public object DataSource { get => dataSource; set { dataSource = value; refresh = true; OnChanged(); } }
        public string DisplayMember { get => displayMember; set { displayMember = value ?? ""; OnChanged(); } }
        public string ValueMember { get => valueMember; set { valueMember = value ?? ""; OnChanged(); } }
        public BestFitMode BestFitMode { get; set; }
        public SearchMode SearchMode { get; set; }
        public int DropDownRows { get; set; } = 7;
        internal bool ConsumeRefresh() { bool r = refresh; refresh = false; return r; }
        /// <summary>Shows the rows of the data source again (e.g. after the list changed in place).</summary>
        public void ForceRefresh() { refresh = true; OnChanged(); }
        public object GetDataSourceRowByKeyValue(object keyValue)
            => DataHelper.Rows(DataSource).FirstOrDefault(r => Equals(string.IsNullOrEmpty(ValueMember) ? r : DataHelper.GetValue(DataSource, r, ValueMember), keyValue));
        public object GetDisplayValueByKeyValue(object keyValue)
        {
            var row = GetDataSourceRowByKeyValue(keyValue);
            return row == null ? null : string.IsNullOrEmpty(DisplayMember) ? row : DataHelper.GetValue(DataSource, row, DisplayMember);
        }
        public override string GetDisplayText(object value) => GetDisplayValueByKeyValue(value)?.ToString() ?? NullText;
    }

    public class ProcessNewValueEventArgs : EventArgs
    {
        public ProcessNewValueEventArgs(object value) { DisplayValue = value; }
        public object DisplayValue { get; set; }
        public bool Handled { get; set; }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>
        /// Columns are stored, but LookUpEdit lists only each row's DisplayMember text; the
        /// DevExpress drop-down shows one column per LookUpColumnInfo.
        /// </summary>
        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public bool ShowFooter { get; set; } = true;
        /// <summary>One column per field of the data source.</summary>
        public void PopulateColumns() { Columns.Clear(); foreach (var f in DataHelper.FieldNames(DataSource)) Columns.Add(new LookUpColumnInfo(f, f)); }
    }

    public class RepositoryItemGridLookUpEdit : RepositoryItemLookUpEditBase
    {
        /// <summary>
        /// The view set here is not used: GridLookUpEdit and SearchLookUpEdit drop down the same
        /// plain list as LookUpEdit, while DevExpress shows a grid built from this view, with a
        /// search box for SearchLookUpEdit.
        /// </summary>
        public object View { get; set; }
    }

    public class RepositoryItemSearchLookUpEdit : RepositoryItemGridLookUpEdit { }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() : this(new ComboBoxItemCollection()) { }
        protected RepositoryItemComboBox(ComboBoxItemCollection items) { Items = items; }
        public ComboBoxItemCollection Items { get; }
        public int DropDownRows { get; set; } = 7;
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public RepositoryItemImageComboBox() : base(new ImageComboBoxItemCollection()) { TextEditStyle = TextEditStyles.DisableTextEditor; }
        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;
        public object LargeImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public void AddEnum(Type enumType) => Items.AddEnum(enumType);
        public void AddEnum<T>() => Items.AddEnum<T>();
        public override string GetDisplayText(object value) => Items.GetItem(value)?.Description ?? base.GetDisplayText(value);
    }


    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        decimal min, max, inc = 1; bool isFloat = true;
        public RepositoryItemSpinEdit() { Buttons.Clear(); Buttons.Add(new EditorButton(ButtonPredefines.SpinUp)); }
        public decimal MinValue { get => min; set { min = value; OnChanged(); } }
        public decimal MaxValue { get => max; set { max = value; OnChanged(); } }
        public decimal Increment { get => inc; set { inc = value; OnChanged(); } }
        public bool IsFloatValue { get => isFloat; set { isFloat = value; OnChanged(); } }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { public string TimeEditStyle { get; set; } }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        /// <summary>
        /// MinValue and MaxValue are stored but not passed to DateEdit's picker, so only
        /// DateTimePicker's own range limits it; in DevExpress they bound the dates the editor
        /// accepts.
        /// </summary>
        public DateTime MinValue { get; set; }
        public DateTime MaxValue { get; set; }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption;
        public string Caption { get => caption; set { caption = value; OnChanged(); } }
        public HorzAlignment GlyphAlignment { get; set; }
        /// <summary>
        /// No code in this stub raises this event, while in DevExpress it fires when a check editor
        /// using this item changes state.
        /// </summary>
        public event EventHandler CheckedChanged;
    }


    public class RepositoryItemCollection : System.Collections.ObjectModel.Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
        public RepositoryItem this[string name] => this.FirstOrDefault(i => i.Name == name);
    }

    public class PersistentRepository : Component
    {
        public PersistentRepository() { }
        public PersistentRepository(IContainer container) { container?.Add(this); }
        public RepositoryItemCollection Items { get; } = new RepositoryItemCollection();
    }
}

namespace DevExpress.XtraEditors.Container
{
    using DevExpress.XtraEditors.Repository;

    /// <summary>Base of the grid-like controls: a DataGridView with the repository items its columns edit with.</summary>
    public class EditorContainer : DataGridView, ISupportInitialize
    {
        public EditorContainer()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            RowHeadersWidth = 24;
        }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public DevExpress.Utils.ToolTipController ToolTipController { get; set; }
        /// <summary>The editor of the cell being edited, when it is a DevExpress-style editor.</summary>
        public BaseEdit ActiveEditor => EditingControl as BaseEdit;
        public DevExpress.XtraEditors.LookAndFeel LookAndFeel { get; } = new DevExpress.XtraEditors.LookAndFeel();
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }
}

namespace DevExpress.XtraTab
{
    using DevExpress.Utils;

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage Page { get; }
        public XtraTabPage PrevPage { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);
    public class TabPageChangingEventArgs : TabPageChangedEventArgs
    {
        public TabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) : base(prevPage, page) { }
        public bool Cancel { get; set; }
    }
    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);

    /// <summary>A TabPage; PageVisible = false takes it out of the tab control, true puts it back at its place.</summary>
    public class XtraTabPage : TabPage
    {
        bool pageVisible = true;
        internal XtraTabControl Owner;
        public XtraTabPage() { UseVisualStyleBackColor = true; }
        public XtraTabControl TabControl => Owner ?? Parent as XtraTabControl;
        public bool PageVisible
        {
            get => pageVisible;
            set { if (pageVisible == value) return; pageVisible = value; TabControl?.TabPages.UpdateVisibility(this); }
        }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DevExpress.XtraEditors.EditorButtonImageOptions ImageOptions { get; } = new DevExpress.XtraEditors.EditorButtonImageOptions();
    }

    /// <summary>All pages in order, hidden ones included; the visible ones are the TabControl's own pages.</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly XtraTabControl owner;
        readonly List<XtraTabPage> all = new List<XtraTabPage>();
        internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
        public int Count => all.Count;
        public XtraTabPage this[int index] => all[index];
        public XtraTabPage this[string name] => all.FirstOrDefault(p => p.Name == name);
        public XtraTabPage Add(string text) { var p = new XtraTabPage { Text = text }; Add(p); return p; }
        public void Add(XtraTabPage page) => Insert(all.Count, page);
        public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) Add(p); }
        public void Insert(int index, XtraTabPage page)
        {
            if (all.Contains(page)) all.Remove(page);
            all.Insert(Math.Max(0, Math.Min(index, all.Count)), page);
            page.Owner = owner;
            UpdateVisibility(page);
        }
        public void Remove(XtraTabPage page)
        {
            if (!all.Remove(page)) return;
            ((TabControl)owner).TabPages.Remove(page);
            page.Owner = null;
        }
        public void RemoveAt(int index) => Remove(all[index]);
        public void Clear() { foreach (var p in all.ToList()) Remove(p); }
        public int IndexOf(XtraTabPage page) => all.IndexOf(page);
        public bool Contains(XtraTabPage page) => all.Contains(page);
        internal void UpdateVisibility(XtraTabPage page)
        {
            var basePages = ((TabControl)owner).TabPages;
            bool shown = basePages.Contains(page);
            if (page.PageVisible && !shown)
            {
                int at = all.TakeWhile(p => p != page).Count(p => basePages.Contains(p));
                var selected = owner.SelectedTab;   // a page shown again does not take the selection
                basePages.Insert(at, page);
                if (selected != null && owner.SelectedTab != selected) owner.SelectedTab = selected;
            }
            else if (!page.PageVisible && shown) basePages.Remove(page);
            owner.CheckSelection();
        }
        public IEnumerator<XtraTabPage> GetEnumerator() => all.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        XtraTabPage current;
        public XtraTabControl() { TabPages = new XtraTabPageCollection(this); }
        public new XtraTabPageCollection TabPages { get; }
        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set { if (value != null && !value.PageVisible) return; SelectedTab = value; CheckSelection(); }
        }
        public DefaultBoolean ShowHeaderFocus { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;
        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (SelectedPageChanging == null || e.Action != TabControlAction.Selecting) return;
            var args = new TabPageChangingEventArgs(current, e.TabPage as XtraTabPage);
            SelectedPageChanging(this, args);
            e.Cancel = args.Cancel;
        }
        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); CheckSelection(); }
        internal void CheckSelection()
        {
            var now = SelectedTabPage;
            if (now == current) return;
            var prev = current; current = now;
            // The shown page is the visible one (VisibleChanged, as the controls on it see it).
            if (prev != null && prev.Visible) prev.Visible = false;
            if (now != null && !now.Visible) now.Visible = true;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, now));
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, PlainText, Rtf, Html, OpenXml, Mht, WordML, OpenDocument, Doc, ePub }
    public enum RichEditBaseValueSource { Auto, Document, Control }

    internal static class RtfHelper
    {
        public static void SetRtf(RichTextBox box, string rtf)
        {
            if (string.IsNullOrEmpty(rtf)) { box.Clear(); return; }
            if (!rtf.TrimStart().StartsWith("{\\rtf")) { box.Text = rtf; return; }
            try { box.Rtf = rtf; } catch (ArgumentException) { box.Text = rtf; }
        }
    }

    /// <summary>A RichTextBox; RtfText is its RTF, ContentChanged follows TextChanged.</summary>
    public class RichEditControl : RichTextBox
    {
        public string RtfText { get => Rtf; set { if (value == RtfText) return; RtfHelper.SetRtf(this, value); } }
        /// <summary>
        /// HtmlText is the plain text here: reading it gives no markup and a string that is set is
        /// shown as is, unlike DevExpress, where HtmlText gets and sets the document as HTML.
        /// </summary>
        public string HtmlText { get => Text; set => Text = value; }
        public DevExpress.XtraEditors.LookAndFeel LookAndFeel { get; } = new DevExpress.XtraEditors.LookAndFeel();
        public event EventHandler ContentChanged;
        public event EventHandler RtfTextChanged;
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); ContentChanged?.Invoke(this, e); RtfTextChanged?.Invoke(this, e); }
        public void CreateNewDocument() => Clear();
    }

    /// <summary>Plain text ↔ RTF through a hidden RichTextBox.</summary>
    public class RichEditDocumentServer : IDisposable
    {
        readonly RichTextBox box = new RichTextBox();
        public string Text { get => box.Text; set => box.Text = value ?? ""; }
        public string RtfText { get => box.Rtf; set => RtfHelper.SetRtf(box, value); }
        /// <summary>
        /// As in RichEditControl, HtmlText reads and writes plain text, not HTML as in DevExpress.
        /// </summary>
        public string HtmlText { get => box.Text; set => box.Text = value ?? ""; }
        public void CreateNewDocument() => box.Clear();
        public void Dispose() => box.Dispose();
    }
}

namespace DevExpress.XtraRichEdit.Repository
{
    public class RichTextEditBehaviorOptions { public RichEditBaseValueSource FontSource { get; set; } }
    public class RepositoryItemRichTextEdit : DevExpress.XtraEditors.Repository.RepositoryItem
    {
        public int MaxHeight { get; set; }
        public DocumentFormat DocumentFormat { get; set; } = DocumentFormat.Rtf;
        public RichTextEditBehaviorOptions OptionsBehavior { get; } = new RichTextEditBehaviorOptions();
        public override string GetDisplayText(object value)
        {
            var s = value as string;
            if (s == null || !s.TrimStart().StartsWith("{\\rtf")) return base.GetDisplayText(value);
            using (var server = new RichEditDocumentServer { RtfText = s }) return server.Text;
        }
    }
}

namespace DevExpress.XtraGrid
{
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;

    /// <summary>A DataGridView; MainView (a GridView) holds the columns, focus, selection and events.</summary>
    public class GridControl : DevExpress.XtraEditors.Container.EditorContainer
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int AutoFilterRowHandle = int.MinValue + 2;
        BaseView mainView;
        public GridControl() { }
        public BaseView MainView
        {
            get { if (mainView == null) MainView = new GridView(); return mainView; }
            set { mainView = value; if (value != null) { if (!ViewCollection.Contains(value)) ViewCollection.Add(value); value.Attach(this); } }
        }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public List<BaseView> Views => ViewCollection;
        public new object DataSource
        {
            get => base.DataSource;
            set { base.DataSource = value; (MainView as ColumnView)?.OnDataSourceChanged(); }
        }
        public void ForceInitialize() { var v = MainView; }
        public void RefreshDataSource() => (MainView as ColumnView)?.RefreshData();
        public void BeginUpdate() => SuspendLayout();
        /// <summary>Shows the data as it is now (rows added while the list raised no change events too).</summary>
        public void EndUpdate() { ResumeLayout(); RefreshDataSource(); }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Views.Base;

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    public class GridColumn
    {
        /// <summary>
        /// A new column starts visible here, so Columns.Add shows it; for example, the first column
        /// added to an empty view gets VisibleIndex 0. In DevExpress a GridColumn created in code
        /// stays hidden until Visible or VisibleIndex is set.
        /// </summary>
        string fieldName = "", caption; bool visible = true; int visibleIndex = -1, width = 75;
        RepositoryItem columnEdit;
        internal ColumnView OwnerView;
        public GridColumn() { }
        public string Name { get; set; } = "";
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; Changed(); } }
        public string Caption { get => caption ?? fieldName; set { caption = value; Changed(); } }
        public bool Visible { get => visible; set { visible = value; if (value && visibleIndex < 0) visibleIndex = OwnerView?.Columns.Count(c => c.Visible && c != this) ?? 0; if (!value) visibleIndex = -1; Changed(); } }
        public int VisibleIndex { get => visible ? visibleIndex : -1; set { visibleIndex = value; visible = value >= 0; Changed(); } }
        public int Width { get => width; set { width = value; Changed(); } }
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; Changed(); } }
        /// <summary>A DevExpress.Data.ColumnSortOrder.</summary>
        public object SortOrder { get; set; }
        public int AbsoluteIndex => OwnerView?.Columns.IndexOf(this) ?? -1;
        public ColumnView View => OwnerView;
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public object UnboundType { get; set; }
        /// <summary>
        /// DisplayFormat is not read when cells are formatted; only ColumnEdit's display text and
        /// CustomColumnDisplayText change a cell's text here, while DevExpress formats values with
        /// the column's DisplayFormat.
        /// </summary>
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        /// <summary>
        /// BestFit does nothing and SortOrder is only stored, so rows keep the data source order;
        /// DevExpress resizes the column to its content and sorts the view by SortOrder.
        /// </summary>
        public void BestFit() { }
        void Changed() => OwnerView?.SyncColumns();
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        readonly List<GridColumn> items = new List<GridColumn>();
        readonly ColumnView view;
        internal GridColumnCollection(ColumnView view) { this.view = view; }
        public int Count => items.Count;
        public GridColumn this[int index] => items[index];
        /// <summary>The column with this field name (or name), null if none.</summary>
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName) ?? ColumnByName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => items.FirstOrDefault(c => c.FieldName == fieldName);
        public GridColumn ColumnByName(string name) => items.FirstOrDefault(c => c.Name == name);
        public void Add(GridColumn column) { column.OwnerView = view; if (column.Visible && column.VisibleIndex < 0) column.VisibleIndex = items.Count(c => c.Visible); items.Add(column); view.SyncColumns(); }
        public GridColumn AddField(string fieldName) { var c = new GridColumn { FieldName = fieldName, Name = "col" + fieldName, Visible = false }; Add(c); return c; }
        public GridColumn AddVisible(string fieldName) => AddVisible(fieldName, fieldName);
        public GridColumn AddVisible(string fieldName, string caption) { var c = new GridColumn { FieldName = fieldName, Caption = caption, Name = "col" + fieldName }; Add(c); return c; }
        public void AddRange(GridColumn[] columns) { foreach (var c in columns) Add(c); }
        public void Remove(GridColumn column) { items.Remove(column); view.SyncColumns(); }
        public void Clear() { items.Clear(); view.SyncColumns(); }
        public int IndexOf(GridColumn column) => items.IndexOf(column);
        public bool Contains(GridColumn column) => items.Contains(column);
        public IEnumerator<GridColumn> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public class FocusedRowObjectChangedEventArgs : EventArgs
    {
        public FocusedRowObjectChangedEventArgs(int focusedRowHandle, object row) { FocusedRowHandle = focusedRowHandle; Row = row; }
        public int FocusedRowHandle { get; }
        public object Row { get; }
    }
    public delegate void FocusedRowObjectChangedEventHandler(object sender, FocusedRowObjectChangedEventArgs e);
    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prev, GridColumn focused) { PrevFocusedColumn = prev; FocusedColumn = focused; }
        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; internal set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class ColumnViewOptionsBehavior
    {
        internal Action Changed;
        bool editable = true, readOnly;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool AutoPopulateColumns { get; set; } = true;
    }
    public class ColumnViewOptionsSelection
    {
        internal Action Changed;
        bool multiSelect;
        public bool MultiSelect { get => multiSelect; set { multiSelect = value; Changed?.Invoke(); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    /// <summary>A view of a GridControl.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        public DevExpress.XtraGrid.GridControl GridControl { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        internal virtual void Attach(DevExpress.XtraGrid.GridControl grid) => GridControl = grid;
        public virtual void RefreshData() { }
        public void BeginUpdate() => GridControl?.SuspendLayout();
        public void EndUpdate() { GridControl?.ResumeLayout(); GridControl?.Invalidate(); }
        public void BeginDataUpdate() => BeginUpdate();
        public void EndDataUpdate() { EndUpdate(); RefreshData(); }
        public void BeginInit() { }
        public void EndInit() { }
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        protected void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        protected void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        protected void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        protected void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        protected void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
    }

    /// <summary>Columns, row handles (= row indexes of the DataGridView), focus and selection.</summary>
    public abstract class ColumnView : BaseView
    {
        protected DataGridView Grid => GridControl;
        int lastFocused = DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        bool syncing;
        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior.Changed = ApplyOptions; OptionsSelection.Changed = ApplyOptions;
        }
        public GridColumnCollection Columns { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        public ColumnViewOptionsSelection OptionsSelection { get; } = new ColumnViewOptionsSelection();
        public bool Editable => OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
        /// <summary>A DevExpress.Data.Filtering.CriteriaOperator.</summary>

        internal override void Attach(DevExpress.XtraGrid.GridControl grid)
        {
            base.Attach(grid);
            grid.CurrentCellChanged += (s, e) => CheckFocusedRow();
            grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, new DevExpress.Data.SelectionChangedEventArgs());
            grid.DataBindingComplete += (s, e) => CheckFocusedRow();
            grid.CellValueChanged += (s, e) => { if (e.RowIndex >= 0) CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), GetRowCellValue(e.RowIndex, ColumnOf(e.ColumnIndex)))); };
            grid.CellFormatting += (s, e) => OnCellFormatting(e);
            grid.Click += (s, e) => RaiseClick(e);
            grid.DoubleClick += (s, e) => RaiseDoubleClick(e);
            grid.KeyDown += (s, e) => RaiseKeyDown(e);
            grid.MouseDown += (s, e) => RaiseMouseDown(e);
            grid.MouseUp += (s, e) => RaiseMouseUp(e);
            AttachMore(grid);
            ApplyOptions(); SyncColumns();
        }
        protected virtual void AttachMore(DataGridView grid) { }
        void ApplyOptions()
        {
            if (Grid == null) return;
            Grid.ReadOnly = !Editable;
            Grid.MultiSelect = OptionsSelection.MultiSelect;
        }
        protected GridColumn ColumnOf(int columnIndex) => columnIndex < 0 || Grid == null || columnIndex >= Grid.Columns.Count ? null : Grid.Columns[columnIndex].Tag as GridColumn;

        internal void OnDataSourceChanged()
        {
            if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns();
            else SyncColumns();
            CheckFocusedRow();
        }
        /// <summary>One visible column per field of the data source.</summary>
        public void PopulateColumns() => PopulateColumns(GridControl?.DataSource);
        public void PopulateColumns(object dataSource) => Populate(DataHelper.FieldNames(dataSource is Type ? null : dataSource, dataSource as Type));
        void Populate(IEnumerable<string> fields)
        {
            syncing = true;
            try { Columns.Clear(); foreach (var f in fields) Columns.AddVisible(f); }
            finally { syncing = false; }
            SyncColumns();
        }
        /// <summary>Rebuilds the DataGridView columns from Columns (visible ones by VisibleIndex).</summary>
        internal void SyncColumns()
        {
            if (syncing || Grid == null) return;
            syncing = true;
            try
            {
                Grid.Columns.Clear();
                foreach (var c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
                {
                    DataGridViewColumn col = c.ColumnEdit is DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ? (DataGridViewColumn)new DataGridViewCheckBoxColumn()
                        : c.ColumnEdit is RepositoryItemLookUpEditBase ? new DataGridViewTextBoxColumn { CellTemplate = new LookUpCell() } : new DataGridViewTextBoxColumn();
                    col.Name = string.IsNullOrEmpty(c.Name) ? c.FieldName : c.Name;
                    col.HeaderText = c.Caption; col.Width = c.Width; col.Tag = c;
                    col.DataPropertyName = c.FieldName.Contains(".") ? "" : c.FieldName;
                    col.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    Grid.Columns.Add(col);
                }
            }
            finally { syncing = false; }
        }
        /// <summary>A lookup column's cell: the display text of one of its rows (a contract's code) typed in stores that row's value.</summary>
        class LookUpCell : DataGridViewTextBoxCell
        {
            public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
            {
                if ((OwningColumn?.Tag as GridColumn)?.ColumnEdit is RepositoryItemLookUpEditBase lu && formattedValue is string text)
                {
                    var row = DataHelper.Rows(lu.DataSource).FirstOrDefault(r => Convert.ToString(string.IsNullOrEmpty(lu.DisplayMember) ? r : DataHelper.GetValue(lu.DataSource, r, lu.DisplayMember)) == text);
                    if (row != null) return string.IsNullOrEmpty(lu.ValueMember) ? row : DataHelper.GetValue(lu.DataSource, row, lu.ValueMember);
                }
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            }
        }

        protected virtual void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            var c = ColumnOf(e.ColumnIndex);
            if (c == null || e.RowIndex < 0) return;
            if (c.FieldName.Contains(".")) e.Value = GetRowCellValue(e.RowIndex, c);
            if (c.ColumnEdit != null && !(c.ColumnEdit is RepositoryItemCheckEdit) && e.Value != null && !(e.Value is bool)) { e.Value = c.ColumnEdit.GetDisplayText(e.Value); e.FormattingApplied = true; }
            if (CustomColumnDisplayText != null)
            {
                var a = new CustomColumnDisplayTextEventArgs { Column = c, Value = GetRowCellValue(e.RowIndex, c), DisplayText = Convert.ToString(e.Value), ListSourceRowIndex = e.RowIndex };
                CustomColumnDisplayText(this, a);
                e.Value = a.DisplayText; e.FormattingApplied = true;
            }
        }

        void CheckFocusedRow()
        {
            int now = FocusedRowHandle;
            if (now == lastFocused) return;
            int prev = lastFocused; lastFocused = now;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, now));
            FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(now, GetRow(now)));
        }

        public int RowCount => Grid?.Rows.Count ?? 0;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;
        public int FocusedRowHandle
        {
            get => Grid?.CurrentCell != null ? Grid.CurrentCell.RowIndex : Grid != null && Grid.SelectedRows.Count > 0 && !Grid.MultiSelect ? Grid.SelectedRows[0].Index : DevExpress.XtraGrid.GridControl.InvalidRowHandle;
            set
            {
                if (Grid == null) return;
                if (!IsValidRowHandle(value)) { try { Grid.CurrentCell = null; } catch (InvalidOperationException) { } CheckFocusedRow(); return; }
                var cell = Grid.Rows[value].Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                try { if (cell != null) Grid.CurrentCell = cell; else { Grid.ClearSelection(); Grid.Rows[value].Selected = true; } } catch (InvalidOperationException) { }
                CheckFocusedRow();
            }
        }
        public GridColumn FocusedColumn
        {
            get => Grid?.CurrentCell == null ? null : ColumnOf(Grid.CurrentCell.ColumnIndex);
            set
            {
                int r = FocusedRowHandle;
                if (!IsValidRowHandle(r) || value == null) return;
                var col = Grid.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == value);
                if (col != null) Grid.CurrentCell = Grid.Rows[r].Cells[col.Index];
            }
        }
        public object GetRow(int rowHandle) => IsValidRowHandle(rowHandle) ? Grid.Rows[rowHandle].DataBoundItem : null;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public int FindRow(object row)
        {
            if (row == null || Grid == null) return DevExpress.XtraGrid.GridControl.InvalidRowHandle;
            for (int i = 0; i < Grid.Rows.Count; i++) if (Equals(Grid.Rows[i].DataBoundItem, row)) return i;
            return DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        }
        public int LocateByValue(string fieldName, object value)
        {
            for (int i = 0; i < RowCount; i++) if (Equals(GetRowCellValue(i, fieldName), value)) return i;
            return DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        }
        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : GetRowCellValue(rowHandle, column.FieldName);
        public object GetRowCellValue(int rowHandle, string fieldName) => IsValidRowHandle(rowHandle) ? DataHelper.GetValue(GridControl.DataSource, GetRow(rowHandle), fieldName) : null;
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) { var v = GetRowCellValue(rowHandle, column); return column?.ColumnEdit?.GetDisplayText(v) ?? v?.ToString() ?? ""; }
        public string GetRowCellDisplayText(int rowHandle, string fieldName) => GetRowCellDisplayText(rowHandle, Columns[fieldName]);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (column != null) SetRowCellValue(rowHandle, column.FieldName, value); }
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            if (row == null) return;
            var pd = TypeDescriptor.GetProperties(row).Find(fieldName, true);
            if (pd == null) return;
            pd.SetValue(row, value);
            Grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, Columns[fieldName], value));
        }
        public int[] GetSelectedRows()
        {
            if (Grid == null) return new int[0];
            var rows = Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)
                .Concat(Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex)).Distinct().OrderBy(i => i).ToArray();
            return rows.Length == 0 && IsValidRowHandle(FocusedRowHandle) ? new[] { FocusedRowHandle } : rows;
        }
        public bool IsRowSelected(int rowHandle) => GetSelectedRows().Contains(rowHandle);
        public void SelectRow(int rowHandle) { if (IsValidRowHandle(rowHandle)) Grid.Rows[rowHandle].Selected = true; }
        public void SelectAll() => Grid?.SelectAll();
        public void ClearSelection() => Grid?.ClearSelection();
        public void MoveNext() => FocusedRowHandle = Math.Min(RowCount - 1, FocusedRowHandle + 1);
        IList DataList => (GridControl?.DataSource as IListSource)?.GetList() ?? GridControl?.DataSource as IList;
        public override void RefreshData()
        {
            if (Grid == null) return;
            if (Grid.BindingContext != null && Grid.DataSource != null && Grid.BindingContext[Grid.DataSource, Grid.DataMember] is CurrencyManager cm) cm.Refresh();
            Grid.Invalidate();
            CheckFocusedRow();
        }
        public void BestFitColumns() => Grid?.AutoResizeColumns();
        public void ShowEditor() => Grid?.BeginEdit(true);
        public void HideEditor() => Grid?.CancelEdit();
        public void CloseEditor() => Grid?.EndEdit();
        public bool PostEditor() => Grid?.EndEdit() ?? true;
        public bool IsEditing => Grid?.IsCurrentCellInEditMode ?? false;
        public DevExpress.XtraEditors.BaseEdit ActiveEditor => GridControl?.ActiveEditor;

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;
        /// <summary>
        /// ColumnView never raises this event in this stub, while DevExpress raises it when focus
        /// moves to another column.
        /// </summary>
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event DevExpress.Data.SelectionChangedEventHandler SelectionChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        protected bool RaiseShowingEditor() { var e = new CancelEventArgs(); ShowingEditor?.Invoke(this, e); return !e.Cancel; }
        protected void RaiseShownEditor() => ShownEditor?.Invoke(this, EventArgs.Empty);
        protected void RaiseHiddenEditor() => HiddenEditor?.Invoke(this, EventArgs.Empty);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;

    public enum GridMenuType { User, Summary, Column, Group, Row, AutoFilter }
    public enum NewItemRowPosition { None, Top, Bottom }

    public class GridHitInfo
    {
        public int RowHandle { get; internal set; } = DevExpress.XtraGrid.GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRow => RowHandle >= 0;
        public bool InColumn { get; internal set; }
        public Point HitPoint { get; internal set; }
    }

    public class RowClickEventArgs : MouseEventArgs
    {
        public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
        public int RowHandle { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);
    public class RowCellClickEventArgs : MouseEventArgs
    {
        public RowCellClickEventArgs(MouseEventArgs e, int rowHandle, GridColumn column, object cellValue) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; Column = column; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public bool Handled { get; set; }
    }
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance, object cellValue) { RowHandle = rowHandle; Column = column; Appearance = appearance; CellValue = cellValue; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
        public object CellValue { get; }
    }
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);
    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
        public int RowHandle { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);
    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
        public object CellValue { get; internal set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridMenuType menuType, GridHitInfo hitInfo, Point point) { MenuType = menuType; HitInfo = hitInfo; Point = point; }
        public GridMenuType MenuType { get; }
        public GridHitInfo HitInfo { get; }
        public Point Point { get; }
        /// <summary>
        /// Menu stays null, and a menu a handler sets here is never shown; DevExpress supplies its
        /// own menu for column headers and shows whatever e.Menu holds once the handlers return.
        /// </summary>
        public object Menu { get; set; }
    }
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>
    /// These options are only stored. No auto-filter row, footer or new-item row appears, and row
    /// headers stay visible even when ShowIndicator is false; DevExpress shows or hides each part
    /// as set.
    /// </summary>
    public class GridOptionsView
    {
        public bool ShowAutoFilterRow { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public NewItemRowPosition NewItemRowPosition { get; set; }
    }
    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
    }

    /// <summary>The table view: its events come from the DataGridView's own (clicks, formatting, editing, right click).</summary>
    public class GridView : ColumnView
    {
        public GridView() { }
        public GridView(DevExpress.XtraGrid.GridControl grid) { grid.MainView = this; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridHitInfo CalcHitInfo(Point pt)
        {
            var info = new GridHitInfo { HitPoint = pt };
            if (Grid == null) return info;
            var h = Grid.HitTest(pt.X, pt.Y);
            if (h.RowIndex >= 0) info.RowHandle = h.RowIndex;
            info.Column = ColumnOf(h.ColumnIndex);
            info.InColumn = h.Type == DataGridViewHitTestType.ColumnHeader;
            return info;
        }

        public event RowClickEventHandler RowClick;
        public event RowCellClickEventHandler RowCellClick;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowStyleEventHandler RowStyle;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        protected override void AttachMore(DataGridView grid)
        {
            grid.CellMouseClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var me = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                RowCellClick?.Invoke(this, new RowCellClickEventArgs(me, e.RowIndex, ColumnOf(e.ColumnIndex), GetRowCellValue(e.RowIndex, ColumnOf(e.ColumnIndex))));
                RowClick?.Invoke(this, new RowClickEventArgs(me, e.RowIndex));
            };
            grid.CellMouseDoubleClick += (s, e) =>
            {
                if (e.RowIndex < 0) return;
                var me = new MouseEventArgs(e.Button, 2, e.X, e.Y, e.Delta);
                RowCellClick?.Invoke(this, new RowCellClickEventArgs(me, e.RowIndex, ColumnOf(e.ColumnIndex), GetRowCellValue(e.RowIndex, ColumnOf(e.ColumnIndex))));
                RowClick?.Invoke(this, new RowClickEventArgs(me, e.RowIndex));
            };
            grid.CellMouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || e.RowIndex < 0 || !(ColumnOf(e.ColumnIndex)?.ColumnEdit?.GetCellMenu(grid[e.ColumnIndex, e.RowIndex]) is ContextMenuStrip menu)) return;
                grid.CurrentCell = grid[e.ColumnIndex, e.RowIndex];
                menu.Show(grid, grid.PointToClient(Control.MousePosition));
            };
            grid.MouseUp += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || PopupMenuShowing == null) return;
                var hit = CalcHitInfo(e.Location);
                if (hit.InRow && !IsRowSelected(hit.RowHandle)) FocusedRowHandle = hit.RowHandle;
                PopupMenuShowing(this, new PopupMenuShowingEventArgs(hit.InColumn ? GridMenuType.Column : hit.InRow ? GridMenuType.Row : GridMenuType.User, hit, e.Location));
            };
            grid.CellBeginEdit += (s, e) =>
            {
                if (!RaiseShowingEditor()) { e.Cancel = true; return; }
                // Raised here only when a cell starts editing, and a RepositoryItem a handler sets
                // is not used. DevExpress raises CustomRowCellEdit for each cell it shows and uses
                // the item set to draw and edit that cell.
                CustomRowCellEdit?.Invoke(this, new CustomRowCellEditEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), ColumnOf(e.ColumnIndex)?.ColumnEdit));
                CustomRowCellEditForEditing?.Invoke(this, new CustomRowCellEditEventArgs(e.RowIndex, ColumnOf(e.ColumnIndex), ColumnOf(e.ColumnIndex)?.ColumnEdit));
            };
            grid.EditingControlShowing += (s, e) => RaiseShownEditor();
            grid.CellEndEdit += (s, e) => RaiseHiddenEditor();
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex < 0 || (RowCellStyle == null && RowStyle == null)) return;
            var app = new AppearanceObject { Font = e.CellStyle.Font ?? Control.DefaultFont };
            RowStyle?.Invoke(this, new RowStyleEventArgs(e.RowIndex, app));
            var c = ColumnOf(e.ColumnIndex);
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, c, app, GetRowCellValue(e.RowIndex, c)));
            if (!app.BackColor.IsEmpty) e.CellStyle.BackColor = app.BackColor;
            if (!app.ForeColor.IsEmpty) e.CellStyle.ForeColor = app.ForeColor;
            if (app.Font != null && app.Font != (e.CellStyle.Font ?? Control.DefaultFont)) e.CellStyle.Font = app.Font;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A node = a row of the TreeList's DataGridView (the data is shown flat).</summary>
    public class TreeListNode
    {
        internal TreeListNode(TreeList treeList, int id) { TreeList = treeList; Id = id; }
        public TreeList TreeList { get; }
        public int Id { get; }
        public object Tag { get; set; }
        /// <summary>
        /// Nodes is always empty in this stub, and ExpandAll does nothing, because every row is
        /// shown flat as a root node; DevExpress builds child nodes from the data's key and parent
        /// fields.
        /// </summary>
        public TreeListNodes Nodes { get; } = new TreeListNodes();
        public bool Checked { get; set; }
        public bool Visible { get; set; } = true;
        public bool Selected { get => TreeList.RowOf(this)?.Selected ?? false; set { var r = TreeList.RowOf(this); if (r != null) r.Selected = value; } }
        public object GetValue(object column) => TreeList.GetNodeValue(this, column);
        public string GetDisplayText(object column) => Convert.ToString(GetValue(column));
        public void SetValue(object column, object value) => TreeList.SetNodeValue(this, column, value);
        public object this[object column] { get => GetValue(column); set => SetValue(column, value); }
        public void ExpandAll() { }
    }

    public class TreeListNodes : List<TreeListNode>
    {
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;

    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowFocus { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    public class TreeListColumn
    {
        /// <summary>
        /// As with GridColumn, a new TreeListColumn starts visible here, while in DevExpress it
        /// stays hidden until Visible or VisibleIndex is set.
        /// </summary>
        string fieldName = "", caption; bool visible = true; int visibleIndex = -1, width = 75;
        RepositoryItem columnEdit;
        internal TreeList Owner;
        public string Name { get; set; } = "";
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; Changed(); } }
        public string Caption { get => caption ?? fieldName; set { caption = value; Changed(); } }
        public bool Visible { get => visible; set { visible = value; if (value && visibleIndex < 0) visibleIndex = Owner?.Columns.Count(c => c.Visible && c != this) ?? 0; if (!value) visibleIndex = -1; Changed(); } }
        public int VisibleIndex { get => visible ? visibleIndex : -1; set { visibleIndex = value; visible = value >= 0; Changed(); } }
        public int Width { get => width; set { width = value; Changed(); } }
        public RepositoryItem ColumnEdit { get => columnEdit; set { columnEdit = value; Changed(); } }
        public TreeList TreeList => Owner;
        public int AbsoluteIndex => Owner?.Columns.IndexOf(this) ?? -1;
        public object SortOrder { get; set; }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public object UnboundType { get; set; }
        /// <summary>
        /// Format is only stored; cell text here comes from ColumnEdit or CustomDrawNodeCell,
        /// whereas DevExpress formats values with it.
        /// </summary>
        public FormatInfo Format { get; } = new FormatInfo();
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public void BestFit() { }
        void Changed() => Owner?.SyncColumns();
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        readonly List<TreeListColumn> items = new List<TreeListColumn>();
        internal TreeListColumnCollection(TreeList treeList) { TreeList = treeList; }
        public TreeList TreeList { get; }
        public int Count => items.Count;
        public TreeListColumn this[int index] => items[index];
        public TreeListColumn this[string fieldName] => ColumnByFieldName(fieldName) ?? ColumnByName(fieldName);
        public TreeListColumn ColumnByFieldName(string fieldName) => items.FirstOrDefault(c => c.FieldName == fieldName);
        public TreeListColumn ColumnByName(string name) => items.FirstOrDefault(c => c.Name == name);
        public TreeListColumn Add() { var c = new TreeListColumn(); Add(c); return c; }
        public void Add(TreeListColumn column) { column.Owner = TreeList; if (column.Visible && column.VisibleIndex < 0) column.VisibleIndex = items.Count(c => c.Visible); items.Add(column); TreeList.SyncColumns(); }
        public TreeListColumn AddField(string fieldName) { var c = new TreeListColumn { FieldName = fieldName, Name = "col" + fieldName, Visible = false }; Add(c); return c; }
        public TreeListColumn AddVisible(string fieldName) => AddVisible(fieldName, fieldName);
        public TreeListColumn AddVisible(string fieldName, string caption) { var c = new TreeListColumn { FieldName = fieldName, Caption = caption, Name = "col" + fieldName }; Add(c); return c; }
        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }
        public void Remove(TreeListColumn column) { items.Remove(column); TreeList.SyncColumns(); }
        public void Clear() { items.Clear(); TreeList.SyncColumns(); }
        public int IndexOf(TreeListColumn column) => items.IndexOf(column);
        public IEnumerator<TreeListColumn> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;

    public class NodeEventArgs : EventArgs { public NodeEventArgs(TreeListNode node) { Node = node; } public TreeListNode Node { get; } }
    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(TreeListColumn column, TreeListColumn oldColumn) { Column = column; OldColumn = oldColumn; }
        public TreeListColumn Column { get; }
        public TreeListColumn OldColumn { get; }
    }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; }
        public object Value { get; }
        public object OldValue { get; internal set; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance, object cellValue, string cellText)
        { Node = node; Column = column; Appearance = appearance; CellValue = cellValue; CellText = cellText; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
        public object CellValue { get; }
        public string CellText { get; set; }
        public bool Handled { get; set; }
        public bool Focused { get; internal set; }
    }
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance) { Node = node; Column = column; Appearance = appearance; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
    public class GetCustomNodeCellEditEventArgs : EventArgs
    {
        public GetCustomNodeCellEditEventArgs(TreeListNode node, TreeListColumn column, RepositoryItem item) { Node = node; Column = column; RepositoryItem = item; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);

    public class TreeListOptionsBehavior
    {
        internal Action Changed;
        bool editable = true, readOnly;
        public bool Editable { get => editable; set { editable = value; Changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed?.Invoke(); } }
        public bool AutoPopulateColumns { get; set; } = true;
    }
    public class TreeListOptionsSelection
    {
        internal Action Changed;
        bool multi;
        public bool MultiSelect { get => multi; set { multi = value; Changed?.Invoke(); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }
    public class TreeListOptionsView
    {
        public bool ShowIndicator { get; set; } = true;
        public bool ShowAutoFilterRow { get; set; }
    }

    /// <summary>A text cell of the tree: in a lookup column the user types the display text of one of its rows (what the user would pick), the cell takes the row's key.</summary>
    class LookUpTextCell : DataGridViewTextBoxCell
    {
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            if (!((OwningColumn?.Tag as TreeListColumn)?.ColumnEdit is RepositoryItemLookUpEditBase lk) || !(formattedValue is string text))
                return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
            object row = DataHelper.Rows(lk.DataSource).FirstOrDefault(r => string.Equals(Convert.ToString(string.IsNullOrEmpty(lk.DisplayMember) ? r : DataHelper.GetValue(lk.DataSource, r, lk.DisplayMember)), text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (row == null && text.Trim().Length > 0) throw new FormatException(text);
            object value = row == null ? null : string.IsNullOrEmpty(lk.ValueMember) ? row : DataHelper.GetValue(lk.DataSource, row, lk.ValueMember);
            return value == null && ValueType != null && ValueType.IsValueType ? Activator.CreateInstance(ValueType) : value;
        }
    }

    /// <summary>A DataGridView showing the rows of DataSource flat; nodes are its rows.</summary>
    public class TreeList : DevExpress.XtraEditors.Container.EditorContainer
    {
        readonly Dictionary<int, TreeListNode> nodes = new Dictionary<int, TreeListNode>();
        TreeListNode lastFocused; TreeListColumn lastColumn;
        bool syncing;
        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            OptionsBehavior.Changed = ApplyOptions; OptionsSelection.Changed = ApplyOptions;
            CurrentCellChanged += (s, e) => CheckFocus();
            DataBindingComplete += (s, e) => { nodes.Clear(); CheckFocus(); };
            CellBeginEdit += (s, e) =>
            {
                var a = new CancelEventArgs(); ShowingEditor?.Invoke(this, a);
                if (a.Cancel) { e.Cancel = true; return; }
                // The RepositoryItem a handler sets is not used here, while DevExpress edits the
                // cell with that item.
                CustomNodeCellEdit?.Invoke(this, new GetCustomNodeCellEditEventArgs(NodeAt(e.RowIndex), ColumnOf(e.ColumnIndex), ColumnOf(e.ColumnIndex)?.ColumnEdit));
            };
            EditingControlShowing += (s, e) => ShownEditor?.Invoke(this, EventArgs.Empty);
            CellEndEdit += (s, e) => HiddenEditor?.Invoke(this, EventArgs.Empty);
            base.CellValueChanged += (s, e) => { if (e.RowIndex >= 0) CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(ColumnOf(e.ColumnIndex), NodeAt(e.RowIndex), Rows[e.RowIndex].Cells[e.ColumnIndex].Value)); };
            CellFormatting += (s, e) => OnCellFormat(e);
            CellMouseDoubleClick += (s, e) => { if (e.RowIndex >= 0) RowDoubleClick?.Invoke(this, e); };
        }
        public new TreeListColumnCollection Columns { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public new object DataSource
        {
            get => base.DataSource;
            set
            {
                base.DataSource = value; nodes.Clear();
                if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns(); else SyncColumns();
                CheckFocus();
            }
        }
        public TreeListNodes Nodes { get { var l = new TreeListNodes(); for (int i = 0; i < Rows.Count; i++) l.Add(NodeAt(i)); return l; } }
        internal DataGridViewRow RowOf(TreeListNode node) => node != null && node.Id >= 0 && node.Id < Rows.Count ? Rows[node.Id] : null;
        internal TreeListNode NodeAt(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= Rows.Count) return null;
            if (!nodes.TryGetValue(rowIndex, out var n)) nodes[rowIndex] = n = new TreeListNode(this, rowIndex);
            return n;
        }
        TreeListColumn ColumnOf(int columnIndex) => columnIndex < 0 || columnIndex >= base.Columns.Count ? null : base.Columns[columnIndex].Tag as TreeListColumn;
        TreeListColumn ColumnOf(object column) => column as TreeListColumn ?? (column is string s ? Columns[s] : column is int i && i >= 0 && i < Columns.Count ? Columns[i] : null);

        public TreeListNode FocusedNode
        {
            get => CurrentCell == null ? (SelectedRows.Count > 0 ? NodeAt(SelectedRows[0].Index) : null) : NodeAt(CurrentCell.RowIndex);
            set
            {
                var row = RowOf(value);
                try
                {
                    if (row == null) CurrentCell = null;
                    else { var cell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible); if (cell != null) CurrentCell = cell; }
                }
                catch (InvalidOperationException) { }
                CheckFocus();
            }
        }
        public TreeListColumn FocusedColumn
        {
            get => CurrentCell == null ? null : ColumnOf(CurrentCell.ColumnIndex);
            set
            {
                var row = RowOf(FocusedNode); if (row == null || value == null) return;
                var col = base.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == value);
                if (col != null) CurrentCell = row.Cells[col.Index];
            }
        }
        public object GetDataRecordByNode(TreeListNode node) => RowOf(node)?.DataBoundItem;
        internal object GetNodeValue(TreeListNode node, object column) { var c = ColumnOf(column); var f = c?.FieldName ?? column as string; return DataHelper.GetValue(base.DataSource, GetDataRecordByNode(node), f); }
        internal void SetNodeValue(TreeListNode node, object column, object value)
        {
            var rec = GetDataRecordByNode(node); var c = ColumnOf(column); var f = c?.FieldName ?? column as string;
            var pd = rec == null || f == null ? null : TypeDescriptor.GetProperties(rec).Find(f, true);
            if (pd == null) return;
            pd.SetValue(rec, value); InvalidateRow(node.Id);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(c, node, value));
        }
        public TreeListNode[] GetSelectedNodes() => SelectedRows.Cast<DataGridViewRow>().Select(r => NodeAt(r.Index)).OrderBy(n => n.Id).ToArray();
        public List<TreeListNode> Selection => GetSelectedNodes().ToList();
        public void ExpandAll() { }
        public void BestFitColumns() => AutoResizeColumns();
        public void PopulateColumns()
        {
            syncing = true;
            try { Columns.Clear(); foreach (var f in DataHelper.FieldNames(base.DataSource)) Columns.AddVisible(f); }
            finally { syncing = false; }
            SyncColumns();
        }
        public void RefreshDataSource()
        {
            if (BindingContext != null && base.DataSource != null && BindingContext[base.DataSource, DataMember] is CurrencyManager cm) cm.Refresh();
            nodes.Clear(); Invalidate(); CheckFocus();
        }
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() { ResumeLayout(); Invalidate(); }
        public void ShowEditor() => BeginEdit(true);
        public void CloseEditor() => EndEdit();
        public void HideEditor() => CancelEdit();
        public bool PostEditor() => EndEdit();
        public bool IsEditing => IsCurrentCellInEditMode;
        public void ForceInitialize() { }

        internal void SyncColumns()
        {
            if (syncing) return;
            syncing = true;
            try
            {
                base.Columns.Clear();
                foreach (var c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
                {
                    DataGridViewColumn col = c.ColumnEdit is RepositoryItemCheckEdit ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn { CellTemplate = new LookUpTextCell() };
                    col.Name = string.IsNullOrEmpty(c.Name) ? c.FieldName : c.Name; col.HeaderText = c.Caption; col.Width = c.Width; col.Tag = c;
                    col.DataPropertyName = c.FieldName.Contains(".") ? "" : c.FieldName;
                    col.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    base.Columns.Add(col);
                }
            }
            finally { syncing = false; }
        }
        void ApplyOptions() { ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly; MultiSelect = OptionsSelection.MultiSelect; }
        void CheckFocus()
        {
            var n = FocusedNode;
            if (n?.Id != lastFocused?.Id) { var old = lastFocused; lastFocused = n; FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, n)); }
            var c = FocusedColumn;
            if (c != lastColumn) { var old = lastColumn; lastColumn = c; FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(c, old)); }
        }
        void OnCellFormat(DataGridViewCellFormattingEventArgs e)
        {
            var c = ColumnOf(e.ColumnIndex);
            if (c == null || e.RowIndex < 0) return;
            var node = NodeAt(e.RowIndex);
            object value = c.FieldName.Contains(".") ? GetNodeValue(node, c) : e.Value;
            if (c.FieldName.Contains(".")) e.Value = value;
            if (c.ColumnEdit != null && !(c.ColumnEdit is RepositoryItemCheckEdit) && value != null && !(value is bool)) { e.Value = c.ColumnEdit.GetDisplayText(value); e.FormattingApplied = true; }
            if (CustomDrawNodeCell == null && NodeCellStyle == null) return;
            var app = new AppearanceObject { Font = e.CellStyle.Font ?? Control.DefaultFont };
            NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, c, app));
            var a = new CustomDrawNodeCellEventArgs(node, c, app, value, Convert.ToString(e.Value)) { Focused = node.Id == FocusedNode?.Id };
            // Only CellText and the appearance are taken back, and Handled is ignored; in
            // DevExpress a handler paints the cell itself and sets Handled to skip the default
            // drawing.
            CustomDrawNodeCell?.Invoke(this, a);
            if (a.CellText != Convert.ToString(e.Value)) { e.Value = a.CellText; e.FormattingApplied = true; }
            if (!app.BackColor.IsEmpty) e.CellStyle.BackColor = app.BackColor;
            if (!app.ForeColor.IsEmpty) e.CellStyle.ForeColor = app.ForeColor;
            if (app.Font != null && app.Font != (e.CellStyle.Font ?? Control.DefaultFont)) e.CellStyle.Font = app.Font;
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event GetCustomNodeCellEditEventHandler CustomNodeCellEdit;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public new event CellValueChangedEventHandler CellValueChanged;
        internal event DataGridViewCellMouseEventHandler RowDoubleClick;
    }
}

namespace DevExpress.XtraVerticalGrid
{
    using DevExpress.Utils;
    using DevExpress.XtraVerticalGrid.Rows;

    public class VGridRows : List<BaseRow>
    {
        internal VGridControlBase Grid;
        public new void Add(BaseRow row) { row.Grid = Grid; base.Add(row); Grid?.RefreshRows(); }
        public void AddRange(BaseRow[] rows) { foreach (var r in rows) Add(r); }
        public BaseRow this[string name] => this.FirstOrDefault(r => r.Name == name || r.Properties.FieldName == name);
    }

    /// <summary>A DataGridView of two columns (caption, value): one line per row, values from the focused record of DataSource.</summary>
    public class VGridControlBase : DevExpress.XtraEditors.Container.EditorContainer
    {
        public VGridControlBase()
        {
            Rows = new VGridRows { Grid = this };
            base.Columns.Add("Caption", ""); base.Columns.Add("Value", "");
            base.Columns[0].ReadOnly = true;
            ColumnHeadersVisible = false; RowHeadersVisible = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            base.CellValueChanged += (s, e) =>
            {
                if (e.RowIndex < 0 || e.ColumnIndex != 1 || filling) return;
                var row = base.Rows[e.RowIndex].Tag as BaseRow; var rec = GetRecordObject(FocusedRecord);
                var pd = rec == null || row == null ? null : TypeDescriptor.GetProperties(rec).Find(row.Properties.FieldName, true);
                if (pd == null) return;
                object value = base.Rows[e.RowIndex].Cells[1].Value;
                // A lookup row: the display text of one of its rows (what the user picks) stores that row's value.
                if (row.Properties.RowEdit is DevExpress.XtraEditors.Repository.RepositoryItemLookUpEditBase lk && DataHelper.Rows(lk.DataSource).FirstOrDefault(r => Convert.ToString(DataHelper.GetValue(lk.DataSource, r, lk.DisplayMember)) == Convert.ToString(value)) is object picked)
                    value = DataHelper.GetValue(lk.DataSource, picked, lk.ValueMember);
                try { pd.SetValue(rec, DevExpress.Utils.MVVM.ExpressionHelper.Convert(value, pd.PropertyType)); } catch (Exception) { }
                CellValueChanged?.Invoke(this, EventArgs.Empty);
            };
        }
        bool filling;
        object dataSource;
        public new VGridRows Rows { get; }
        public new object DataSource { get => dataSource; set { EndEdit(); dataSource = value; RefreshRows(); } }
        /// <summary>
        /// Changing FocusedRecord redisplays nothing until RefreshRows runs, while DevExpress shows
        /// the newly focused record at once.
        /// </summary>
        public int FocusedRecord { get; set; }
        /// <summary>
        /// The setter ignores its value, while in DevExpress setting FocusedRow moves focus to that
        /// row.
        /// </summary>
        public BaseRow FocusedRow { get => CurrentCell == null ? null : base.Rows[CurrentCell.RowIndex].Tag as BaseRow; set { } }
        public object GetRecordObject(int index) => DataHelper.Rows(dataSource).ElementAtOrDefault(index);
        public object GetCellValue(BaseRow row, int record) => DataHelper.GetValue(dataSource, GetRecordObject(record), row.Properties.FieldName);
        /// <summary>Shows the rows again (a cell being edited is posted first); a lookup row is a drop-down of its rows' display texts.</summary>
        public void RefreshRows()
        {
            if (!EndEdit()) CancelEdit();
            filling = true;
            try
            {
                base.Rows.Clear();
                foreach (var r in Rows.Where(r => r.Visible))
                {
                    int i = base.Rows.Add(r.Properties.Caption, FormatValue(r, GetCellValue(r, FocusedRecord)));
                    if (r.Properties.RowEdit is DevExpress.XtraEditors.Repository.RepositoryItemLookUpEditBase lk)
                    {
                        var cb = new DataGridViewComboBoxCell(); cb.Items.Add("");
                        cb.Items.AddRange(DataHelper.Rows(lk.DataSource).Select(x => Convert.ToString(DataHelper.GetValue(lk.DataSource, x, lk.DisplayMember))).ToArray());
                        object text = base.Rows[i].Cells[1].Value; base.Rows[i].Cells[1] = cb; cb.Value = text;
                    }
                    base.Rows[i].Tag = r; base.Rows[i].ReadOnly = r.Properties.ReadOnly || !r.Properties.AllowEdit;
                }
            }
            finally { filling = false; }
        }
        static object FormatValue(BaseRow r, object v) => r.Properties.RowEdit != null && v != null ? r.Properties.RowEdit.GetDisplayText(v) : v;
        public void RefreshDataSource() => RefreshRows();
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() { ResumeLayout(); RefreshRows(); }
        public void CloseEditor() => EndEdit();
        public bool PostEditor() => EndEdit();
        /// <summary>
        /// Raised with plain EventArgs after the record is written, whereas DevExpress passes the
        /// row, record index and new value.
        /// </summary>
        public new event EventHandler CellValueChanged;
    }

    public class VGridControl : VGridControlBase { }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
    using DevExpress.XtraEditors.Repository;

    public class RowProperties
    {
        internal BaseRow Row;
        string fieldName = "", caption; RepositoryItem rowEdit;
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; Row?.Grid?.RefreshRows(); } }
        public string Caption { get => caption ?? fieldName; set { caption = value; Row?.Grid?.RefreshRows(); } }
        public RepositoryItem RowEdit { get => rowEdit; set { rowEdit = value; Row?.Grid?.RefreshRows(); } }
        public bool ReadOnly { get; set; }
        public bool AllowEdit { get; set; } = true;
        public int RowHandle => Row?.Grid?.Rows.IndexOf(Row) ?? -1;
        public object Value => Row?.Grid?.GetCellValue(Row, Row.Grid.FocusedRecord);
        public DevExpress.Utils.FormatInfo Format { get; } = new DevExpress.Utils.FormatInfo();
        public string ToolTip { get; set; }
    }

    public class BaseRow
    {
        protected BaseRow() { Properties = new RowProperties { Row = this }; }
        public string Name { get; set; }
        public RowProperties Properties { get; }
        public DevExpress.XtraVerticalGrid.VGridControlBase Grid { get; internal set; }
        public bool Visible { get; set; } = true;
        public int Height { get; set; } = -1;
        public object Tag { get; set; }
        public int Index => Grid?.Rows.IndexOf(this) ?? -1;
    }
    public class EditorRow : BaseRow
    {
        public EditorRow() { }
        public EditorRow(string fieldName) { Properties.FieldName = fieldName; }
    }
    public class CategoryRow : BaseRow { public CategoryRow() { } public CategoryRow(string caption) { Properties.Caption = caption; } }
}

namespace DevExpress.XtraBars.Ribbon
{
    using DevExpress.XtraBars;

    public class RibbonPageGroup
    {
        public RibbonPageGroup() { }
        public RibbonPageGroup(string text) { Text = text; }
        public string Text { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
    public class RibbonPage
    {
        public RibbonPage() { }
        public RibbonPage(string text) { Text = text; }
        public string Text { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>A ToolStrip showing the items of the groups of the selected page.</summary>
    public class RibbonControl : ToolStrip, ISupportInitialize
    {
        /// <summary>
        /// Pages and Items are only stored, and nothing here adds ToolStrip items for them.
        /// ItemClick is not raised by clicks either, since BarItem reports to its BarManager.
        /// DevExpress shows a tab per page with its groups' item links and raises ItemClick on the
        /// ribbon.
        /// </summary>
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public BarItems Items { get; } = new BarItems();
        public int MaxItemId { get; set; }
        public BarManager Manager { get; } = new BarManager();
        public void BeginInit() { }
        public void EndInit() { }
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);
    }

}

namespace DevExpress.XtraBars
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors.Repository;

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarShortcut
    {
        public BarShortcut() { }
        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class BarItemImageOptions : DevExpress.XtraEditors.EditorButtonImageOptions
    {
    }

    /// <summary>A command item; each link shows it as a ToolStripItem (in a Bar's ToolStrip or a PopupMenu's ContextMenuStrip).</summary>
    public class BarItem : Component
    {
        internal readonly List<ToolStripItem> Views = new List<ToolStripItem>();
        string caption = ""; bool enabled = true; BarItemVisibility visibility;
        public BarItem() { }
        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public int Id { get; set; }
        public string Caption { get => caption; set { caption = value ?? ""; foreach (var v in Views) v.Text = caption; } }
        public bool Enabled { get => enabled; set { enabled = value; foreach (var v in Views) v.Enabled = value; } }
        /// <summary>
        /// Only Never hides the item's views, so an OnlyInCustomizing item is shown at run time;
        /// DevExpress shows those only while the bars are being customized.
        /// </summary>
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; foreach (var v in Views) v.Visible = value != BarItemVisibility.Never; } }
        public string Description { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        /// <summary>
        /// The index is only stored, and views take ImageOptions.Image alone when they are created;
        /// DevExpress draws the image at this index of the manager's Images.
        /// </summary>
        public int ImageIndex { get => ImageOptions.ImageIndex; set => ImageOptions.ImageIndex = value; }
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();
        public event ItemClickEventHandler ItemClick;
        /// <summary>Raises ItemClick (as a click on the item would).</summary>
        public void PerformClick() => OnClick(Links.FirstOrDefault());
        protected internal virtual void OnClick(BarItemLink link)
        {
            if (!enabled) return;
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(e);
        }
        protected virtual ToolStripItem CreateViewCore() => new ToolStripButton();
        internal ToolStripItem CreateView(BarItemLink link)
        {
            var v = CreateViewCore();
            v.Text = caption; v.Enabled = enabled; v.Visible = visibility != BarItemVisibility.Never; v.Tag = this; v.Image = ImageOptions.Image;
            v.Click += (s, e) => OnClick(link);
            Views.Add(v); Links.Add(link);
            return v;
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
        public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }
        public bool Down { get; set; }
    }
    public class BarLargeButtonItem : BarButtonItem
    {
        public BarLargeButtonItem() { }
        public BarLargeButtonItem(BarManager manager, string caption) : base(manager, caption) { }
    }
    public class BarStaticItem : BarItem
    {
        public BarStaticItem() { }
        protected override ToolStripItem CreateViewCore() => new ToolStripLabel();
    }
    public class BarCheckItem : BarItem
    {
        bool isChecked;
        public BarCheckItem() { }
        public BarCheckItem(BarManager manager, bool isChecked) { Manager = manager; this.isChecked = isChecked; manager?.Items.Add(this); }
        public bool Checked { get => isChecked; set { if (isChecked == value) return; isChecked = value; foreach (var v in Views.OfType<ToolStripButton>()) v.Checked = value; CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null)); } }
        public event ItemClickEventHandler CheckedChanged;
        protected internal override void OnClick(BarItemLink link) { Checked = !Checked; base.OnClick(link); }
    }
    public class BarSubItem : BarItem
    {
        public BarSubItem() { }
        public BarSubItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
        /// <summary>
        /// ItemLinks.Add here only records a link, because no Adder is set, so nothing appears in
        /// the drop-down. AddItem adds an entry, but only to views already created. In DevExpress
        /// both ways show the item in the sub-menu.
        /// </summary>
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        protected override ToolStripItem CreateViewCore() => new ToolStripDropDownButton();
        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item);
            ItemLinks.Add(link);
            foreach (var v in Views.OfType<ToolStripDropDownItem>()) v.DropDownItems.Add(item.CreateView(link));
            return link;
        }
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }
        public void ClearLinks() { ItemLinks.Clear(); foreach (var v in Views.OfType<ToolStripDropDownItem>()) v.DropDownItems.Clear(); }
        /// <summary>
        /// No code in this stub raises this event, while DevExpress raises it as the sub-menu
        /// opens.
        /// </summary>
        public event EventHandler Popup;
    }
    /// <summary>An editor in a bar: its value is EditValue (shown as text); Edit holds the settings.</summary>
    public class BarEditItem : BarItem
    {
        object editValue;
        public BarEditItem() { }
        public BarEditItem(BarManager manager, RepositoryItem edit) { Manager = manager; Edit = edit; manager?.Items.Add(this); }
        public RepositoryItem Edit { get; set; }
        public object EditValue { get => editValue; set { if (Equals(editValue, value)) return; editValue = value; foreach (var v in Views.OfType<ToolStripTextBox>()) v.Text = Edit?.GetDisplayText(value) ?? value?.ToString(); EditValueChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler EditValueChanged;
        /// <summary>
        /// The value is always shown in a plain ToolStripTextBox, whatever Edit is; DevExpress
        /// shows the editor that Edit describes, such as a date picker for a date item or a list
        /// for a combo box item.
        /// </summary>
        protected override ToolStripItem CreateViewCore()
        {
            var t = new ToolStripTextBox { Text = editValue?.ToString() };
            t.TextChanged += (s, e) => { if (t.Text != (editValue?.ToString() ?? "")) { editValue = t.Text; EditValueChanged?.Invoke(this, EventArgs.Empty); } };
            return t;
        }
    }

    public class BarItemLink
    {
        bool beginGroup;
        internal ToolStripItem View;
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public string Caption => Item.Caption;
        public bool Visible { get => View?.Visible ?? true; set { if (View != null) View.Visible = value; } }
        public bool BeginGroup
        {
            get => beginGroup;
            set
            {
                if (beginGroup == value) return;
                beginGroup = value;
                var items = View?.Owner?.Items;
                if (items == null) return;
                int i = items.IndexOf(View);
                if (value) items.Insert(i, new ToolStripSeparator());
                else if (i > 0 && items[i - 1] is ToolStripSeparator) items.RemoveAt(i - 1);
            }
        }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        internal Func<BarItem, BarItemLink> Adder;
        public BarItemLink Add(BarItem item) { if (Adder != null) return Adder(item); var l = new BarItemLink(item); base.Add(l); return l; }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) : this(item) { BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }
    public class LinksInfo : List<LinkPersistInfo> { }

    public class BarItems : List<BarItem>
    {
        public BarItem this[string name] => this.FirstOrDefault(i => i.Name == name);
        public new void AddRange(IEnumerable<BarItem> items) => base.AddRange(items);
    }

    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; } = true;
    }

    /// <summary>A ToolStrip; shown on the manager's Form.</summary>
    public class Bar : Component
    {
        BarManager manager;
        public Bar() { ItemLinks.Adder = AddItem; }
        public Bar(BarManager manager) : this() { Manager = manager; manager?.Bars.Add(this); }
        public Bar(BarManager manager, string name) : this(manager) { BarName = name; }
        public ToolStrip ToolStrip { get; } = new ToolStrip();
        public BarManager Manager { get => manager; set { manager = value; manager?.Show(this); } }
        public string BarName { get; set; }
        public string Text { get => ToolStrip.Text; set => ToolStrip.Text = value; }
        public bool Visible { get => ToolStrip.Visible; set => ToolStrip.Visible = value; }
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public OptionsBar OptionsBar { get; } = new OptionsBar();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item);
            ItemLinks.Insert(ItemLinks.Count, link);
            link.View = item.CreateView(link);
            ToolStrip.Items.Add(link.View);
            return link;
        }
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }
        public BarItemLink InsertItem(BarItemLink before, BarItem item)
        {
            var link = new BarItemLink(item);
            int at = before == null ? ItemLinks.Count : Math.Max(0, ItemLinks.IndexOf(before));
            ItemLinks.Insert(at, link);
            link.View = item.CreateView(link);
            int viewAt = before?.View != null ? ToolStrip.Items.IndexOf(before.View) : ToolStrip.Items.Count;
            ToolStrip.Items.Insert(Math.Max(0, viewAt), link.View);
            return link;
        }
        public void RemoveLink(BarItemLink link) { ItemLinks.Remove(link); if (link.View != null) ToolStrip.Items.Remove(link.View); }
        public void ClearLinks() { ItemLinks.Clear(); ToolStrip.Items.Clear(); }
    }

    public class Bars : List<Bar>
    {
        public Bar this[string name] => this.FirstOrDefault(b => b.BarName == name);
    }

    public class BarDockControls : List<BarDockControl> { }

    /// <summary>Holds bars and items; Form is where the bars' ToolStrips are docked.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        Control form;
        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }
        public Bars Bars { get; } = new Bars();
        public BarItems Items { get; } = new BarItems();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public Control Form { get => form; set { form = value; foreach (var b in Bars) Show(b); } }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowQuickCustomization { get; set; } = true;
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);
        internal void Show(Bar bar)
        {
            if (form == null || bar.ToolStrip.Parent == form) return;
            bar.ToolStrip.Dock = bar.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom : bar.DockStyle == BarDockStyle.Left ? DockStyle.Left : bar.DockStyle == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
            form.Controls.Add(bar.ToolStrip);
        }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginInit() { }
        public void EndInit() { foreach (var b in Bars) Show(b); }
        public void ForceInitialize() { }
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }


    /// <summary>A ContextMenuStrip of bar items.</summary>
    public class PopupMenu : Component
    {
        public PopupMenu() { ItemLinks.Adder = AddItem; }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public ContextMenuStrip Menu { get; } = new ContextMenuStrip();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public bool Visible => Menu.Visible;
        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item);
            ItemLinks.Insert(ItemLinks.Count, link);
            link.View = item.CreateView(link);
            Menu.Items.Add(link.View);
            return link;
        }
        public void AddItems(BarItem[] items) { foreach (var i in items) AddItem(i); }
        public void ClearLinks() { ItemLinks.Clear(); Menu.Items.Clear(); }
        /// <summary>
        /// BeforePopup's Cancel is ignored and CloseUp is never raised; in DevExpress, cancelling
        /// BeforePopup keeps the menu closed, and CloseUp fires when the menu closes.
        /// </summary>
        public void ShowPopup(Point screenPoint) { BeforePopup?.Invoke(this, new CancelEventArgs()); Menu.Show(screenPoint); Popup?.Invoke(this, EventArgs.Empty); }
        public void ShowPopup(BarManager manager, Point screenPoint) => ShowPopup(screenPoint);
        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;
    }
}
