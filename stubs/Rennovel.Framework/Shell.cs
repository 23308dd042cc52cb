// Stand-in for the ERP (Rennovel.Framework): the menus, the modules and the main window that the extension fills.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Rennovel.Framework.Interfaces.Interfaces.Menu
{
    public abstract class MenuItemBase
    {
        protected MenuItemBase(int id, string name, string caption) { Id = id; Name = name; Caption = caption; }
        public int Id { get; }
        public string Name { get; }
        public string Caption { get; }
    }
}

namespace Rennovel.Framework.Business.Menu.MenuItems
{
    using Rennovel.Framework.Interfaces.Interfaces.Menu;

    public class MenuItemGroup : MenuItemBase
    {
        public MenuItemGroup(int id, string name, string caption) : base(id, name, caption) { }
        public List<MenuItemBase> Children { get; } = new List<MenuItemBase>();
        public void AddItem(MenuItemBase item) => Children.Add(item);
        public void InsertItem(int index, MenuItemBase item) => Children.Insert(index, item);
        public int GetItemIndex(MenuItemBase item) => Children.IndexOf(item);
    }

    public class MenuItemSimpleButton : MenuItemBase
    {
        public MenuItemSimpleButton(int id, string name, string caption, string imageName = null, bool beginGroup = false) : base(id, name, caption)
        {
            ImageName = imageName;
            BeginGroup = beginGroup;
        }
        public string ImageName { get; }
        public bool BeginGroup { get; }
    }
}

namespace Rennovel.Framework.Navigation
{
    using Rennovel.Framework.Interfaces.Interfaces.Menu;

    /// <summary>Every menu item of the main window by name.</summary>
    public static class MenuHelper
    {
        public static Dictionary<string, MenuItemBase> MenuItems { get; } = new Dictionary<string, MenuItemBase>();
    }
}

namespace Rennovel.Framework.Business.Menu
{
    using Rennovel.Framework.Interfaces.Interfaces.Menu;
    using Rennovel.Framework.Navigation;

    /// <summary>The menu items that extensions add.</summary>
    public static class MenuExtensionHelper
    {
        public static List<MenuItemBase> ExtensionMenus { get; } = new List<MenuItemBase>();
        public static void AddExtensionMenu(MenuItemBase item)
        {
            ExtensionMenus.Add(item);
            MenuHelper.MenuItems[item.Name] = item;
        }
        public static string GetExtensionMenuName(string name) => name;
    }

}

namespace Rennovel.Framework.View.Documents
{
    /// <summary>A module of the main window: a title, the view it opens, its group.</summary>
    public class MainModuleDescription
    {
        public MainModuleDescription(string title, string documentType, string group) { ModuleTitle = title; DocumentType = documentType; Group = group; }
        public string ModuleTitle { get; }
        public string DocumentType { get; }
        public string Group { get; }
    }
}

namespace Rennovel.Framework.Business.Menu.Builders
{
    public abstract class MainMenuBuilder
    {
        public abstract void Populate();
    }
}

namespace Rennovel.Framework.API.Extensions.Menus.Interfaces
{
    public interface IMenuExtension { void Populate(); }
    public interface IModuleExtension { void Bind(object view); }
}

namespace Rennovel.Framework.View
{
    using Rennovel.Framework.Business.Menu.MenuItems;
    using Rennovel.Framework.Interfaces.Interfaces.Menu;
    using Rennovel.Framework.View.Documents;

    public class MainViewModel
    {
        public List<MainModuleDescription> Modules { get; } = new List<MainModuleDescription>();
    }

    /// <summary>The ERP's main window: its menu built from MenuHelper's groups, each menu bound to a module.</summary>
    public class MainView : Form
    {
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly Dictionary<string, ToolStripMenuItem> _items = new Dictionary<string, ToolStripMenuItem>();
        private readonly Dictionary<string, string> _boundModules = new Dictionary<string, string>();

        public MainView()
        {
            Text = "Gescom";
            Width = 1200;
            Height = 800;
            IsMdiContainer = true;
            MainMenuStrip = _menu;
            Controls.Add(_menu);
        }

        public MainViewModel ViewModel { get; } = new MainViewModel();

        /// <summary>Opens a module's view; the ERP stand-in's document manager sets it.</summary>
        public static Action<MainView, MainModuleDescription> ShowModule { get; set; }

        public MenuStrip Menu => _menu;

        /// <summary>The title of the module a menu opens.</summary>
        public string GetBoundModule(string menuName) => _boundModules.TryGetValue(menuName, out string title) ? title : null;

        public void BindCommand(string menuName, string moduleTitle) => _boundModules[menuName] = moduleTitle;

        /// <summary>Builds the menu strip from the menu groups, after the extensions have populated them.</summary>
        public void BuildMenu(IEnumerable<MenuItemGroup> groups)
        {
            _menu.Items.Clear();
            foreach (MenuItemGroup group in groups) _menu.Items.Add(Build(group));
        }

        private ToolStripMenuItem Build(MenuItemBase item)
        {
            var menuItem = new ToolStripMenuItem(item.Caption) { Name = item.Name };
            _items[item.Name] = menuItem;
            if (item is MenuItemGroup group)
                foreach (MenuItemBase child in group.Children) menuItem.DropDownItems.Add(Build(child));
            else
                menuItem.Click += (s, e) => Open(item.Name);
            return menuItem;
        }

        /// <summary>What a click on the named menu does: open its module.</summary>
        public void Open(string menuName)
        {
            string title = GetBoundModule(menuName);
            MainModuleDescription module = ViewModel.Modules.FirstOrDefault(m => m.ModuleTitle == title);
            if (module != null) ShowModule?.Invoke(this, module);
        }

        public ToolStripMenuItem FindMenu(string name) => _items.TryGetValue(name, out var item) ? item : null;
    }
}
