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
    public enum DefaultBoolean { True, False, Default }
    public enum ToolTipAnchor { Default, Object, Cursor }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }

    public class KeyShortcut
    {
        public KeyShortcut() { }
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public bool Options { get; set; }
        public TextOptions TextOptions { get; } = new TextOptions();
        public bool OptionsUseFont { get; set; }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class ToolTipController : Component { }
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage { }
}

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command item; its ToolStripItem is what a Bar or PopupMenu shows.</summary>
    public class BarItem : Component
    {
        internal readonly List<ToolStripItem> Views = new List<ToolStripItem>();
        string caption; bool enabled = true; BarItemVisibility visibility;
        public BarItem() { }
        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public int Id { get; set; }
        public string Caption { get => caption; set { caption = value; foreach (var v in Views) v.Text = value; } }
        public bool Enabled { get => enabled; set { enabled = value; foreach (var v in Views) v.Enabled = value; } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; foreach (var v in Views) v.Visible = value != BarItemVisibility.Never; } }
        public string Hint { get; set; }
        public object ImageOptions { get; set; }
        public Image Glyph { get; set; }
        public int ImageIndex { get; set; } = -1;
        public event ItemClickEventHandler ItemClick;
        public void PerformClick() => OnClick(null);
        protected internal virtual void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        internal virtual ToolStripItem CreateView()
        {
            var b = new ToolStripButton(caption) { Enabled = enabled, Visible = visibility != BarItemVisibility.Never, Tag = this };
            b.Click += (s, e) => OnClick(null);
            Views.Add(b);
            return b;
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public string Caption => Item.Caption;
    }

    public class BarItemLinkCollection : List<BarItemLink> { }

    public class BarItems : List<BarItem> { }

    public class Bar : Component
    {
        public Bar() { }
        public Bar(BarManager manager, string name) { Manager = manager; BarName = name; manager?.Bars.Add(this); }
        public ToolStrip ToolStrip { get; } = new ToolStrip();
        public BarManager Manager { get; set; }
        public string BarName { get; set; }
        public string Text { get; set; }
        public bool Visible { get => ToolStrip.Visible; set => ToolStrip.Visible = value; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item); ItemLinks.Add(link);
            ToolStrip.Items.Add(item.CreateView());
            return link;
        }
    }

    public class Bars : List<Bar> { }

    public class BarManager : Component
    {
        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }
        public Bars Bars { get; } = new Bars();
        public BarItems Items { get; } = new BarItems();
        public Control Form { get; set; }
        public object Images { get; set; }
        public int MaxItemId { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    public class PopupMenu : Component
    {
        public PopupMenu() { }
        public PopupMenu(BarManager manager) { Manager = manager; }
        public PopupMenu(IContainer container) { container?.Add(this); }
        public BarManager Manager { get; set; }
        public ContextMenuStrip Menu { get; } = new ContextMenuStrip();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item); ItemLinks.Add(link);
            Menu.Items.Add(item.CreateView());
            return link;
        }
        public void ShowPopup(Point p) => Menu.Show(p);
        public void HidePopup() => Menu.Close();
    }
}
