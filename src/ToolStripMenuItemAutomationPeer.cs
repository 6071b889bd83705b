/*
 * Builds a UI Automation fragment tree over the main form's SandBar tool bar containers, tool
 * bars, menu bars and menu items. MainFormProvider is the root, its children are containers, a
 * container's children are menu bars or tool bars, and menu items nest below menu bars. Each
 * navigation call creates a new provider rather than returning a cached one. Every provider
 * carries its fragment parent, its index within that parent and a path of ancestor indices, which
 * together locate siblings and form runtime ids. Bounding rectangles are built by walking up this
 * chain: the container supplies screen coordinates and each lower level adds its own offsets.
 */
namespace PELTELOR.ElreVia.Frame
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Windows.Automation.Provider;

    #region ContextMenuItemProvider
    /// <summary>
    /// Provider for items inside context menus. Name, Invoke and Value come from
    /// MenuBarItemProvider, but navigation is overridden so children and siblings are again
    /// ContextMenuItemProviders, and popups that open up or down are placed without the base
    /// class's vertical shift.
    /// </summary>
    [ComVisible(true)]
    internal class ContextMenuItemProvider : MenuBarItemProvider
    {

        /// <summary>
        /// Sets fixed type, name and automation id strings, so every context menu item carries the
        /// same three values.
        /// </summary>
        public ContextMenuItemProvider(TD.SandBar.MenuButtonItem contextMenuBarItem, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
            : base(contextMenuBarItem, fragmentParent, nIndexInParent, path)
        {
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "MenuButtonItem");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id, "UI Automation Provider for Context Menu Item");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_CONTEXT_MENU_ITEM");
        }


        /// <summary>
        /// The child's path is this item's path plus this item's own index. For example, path [0,1]
        /// at index 3 gives the first child path [0,1,3] and index 0.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild ()
        {
            if (_menuItem.Items.Count > 0)
            {
                int nIndex = 0;
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new ContextMenuItemProvider(_menuItem.Items [nIndex], this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// The last child has index Count - 1. With five sub-items, that is index 4, and its path
        /// is built the same way as in GetFirstChild.
        /// </summary>
        protected override IRawElementProviderFragment GetLastChild ()
        {

            if (_menuItem.Items.Count > 0)
            {
                int nIndex = _menuItem.Items.Count - 1;
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new ContextMenuItemProvider(_menuItem.Items [nIndex], this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Siblings come from the parent menu item's Items and reuse this provider's fragment
        /// parent and the same path list instance. That list must therefore not be changed after
        /// construction. An item without a Parent, or at index 0, has no previous sibling here, and
        /// there is no fallback to the menu bar.
        /// </summary>
        protected override IRawElementProviderFragment GetPreviousSibling ()
        {
            if (_menuItem.Parent != null)
            {
                if (_nIndexInParent > 0)
                {
                    int nIndex = _nIndexInParent - 1;
                    return new ContextMenuItemProvider(_menuItem.Parent.Items [nIndex], _fragmentParent, nIndex, _path);
                }
            }
            return null;
        }


        /// <summary>
        /// With 4 items in the parent, index 2 yields index 3, and index 3 yields null.
        /// </summary>
        protected override IRawElementProviderFragment GetNextSibling ()
        {
            if (_menuItem.Parent != null)
            {
                int nCount = _menuItem.Parent.Items.Count;
                if (this._nIndexInParent < nCount - 1)
                {
                    int nIndex = this._nIndexInParent + 1;
                    return new ContextMenuItemProvider(_menuItem.Parent.Items [nIndex], this._fragmentParent, nIndex, _path);
                }
            }
            return null;
        }

        /// <summary>
        /// Places the item by adding its ButtonBounds offset to the parent's rectangle. The item
        /// keeps ButtonBounds' width and height.
        /// </summary>
        public override System.Windows.Rect BoundingRectangle
        {
            get
            {
                System.Drawing.Rectangle itemBounds = this._menuItem.ButtonBounds;
                System.Windows.Rect controlRectangle = System.Windows.Rect.Empty;
                controlRectangle = this._fragmentParent.BoundingRectangle;
                // The direction shift applies only under another context menu item. Under any
                // other parent, the ButtonBounds offset is added to the parent rectangle directly.
                if (_fragmentParent is ContextMenuItemProvider)
                {

                    switch ((_fragmentParent as ContextMenuItemProvider).MenuDirection)
                    {
                        case TD.SandBar.MenuProjection.Down:
                        case TD.SandBar.MenuProjection.Up:
                            break;
                        // Example: a parent at X=200 with Width=150 moves the origin to X=350
                        // before the item's own X is added.
                        case TD.SandBar.MenuProjection.Left:
                            controlRectangle.X += controlRectangle.Width;
                            break;
                        // Moves left by the item's own width. A parent at X=200 with an item 120
                        // wide gives an origin of X=80.
                        case TD.SandBar.MenuProjection.Right:
                            controlRectangle.X -= itemBounds.Width;
                            break;

                    }
                }
                return new System.Windows.Rect(controlRectangle.X + itemBounds.X, controlRectangle.Y + itemBounds.Y, itemBounds.Width, itemBounds.Height);
            }
        }
    }
    #endregion


    #region MainFormProvider
    /// <summary>
    /// Fragment root of the tree, tied to the main form's window. Its children are the SandBar
    /// manager's containers, in the order GetContainers returns them.
    /// </summary>
    [ComVisible(true)]
    public class MainFormProvider : AbstractFragmentRootProvider
    {

        private MainForm _mainForm;
        private TD.SandBar.SandBarManager _sandBarManager;

        public MainFormProvider(MainForm mainForm, TD.SandBar.SandBarManager sandBarManager)
        {
            // The assertion runs only in debug builds. mainForm is not checked, and
            // GetWindowHandle dereferences it.
            Debug.Assert(sandBarManager != null);
            _mainForm = mainForm;
            _sandBarManager = sandBarManager;
        }


        protected override IntPtr GetWindowHandle()
        {
            return _mainForm.Handle;
        }


        /// <summary>
        /// Containers are queried again on each call. Top-level containers start with an empty
        /// path, so container i gets the runtime id {AppendRuntimeId, i}.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild()
        {
            TD.SandBar.ToolBarContainer[] containers = _sandBarManager.GetContainers();
            if (containers.Length > 0)
            {
                return new ToolBarContainerProvider(containers [0], this, _sandBarManager, 0, new List<int>());
            }
            return null;
        }


        /// <summary>
        /// With three containers, this returns container 2 with index 2. An empty array gives null.
        /// </summary>
        protected override IRawElementProviderFragment GetLastChild()
        {
            TD.SandBar.ToolBarContainer[] containers = _sandBarManager.GetContainers();
            int nCount = containers.Length;
            if (nCount > 0)
            {
                return new ToolBarContainerProvider(containers [nCount - 1], this, _sandBarManager, nCount - 1, new List<int>());
            }
            return null;
        }

    }
    #endregion


    #region MenuBarProvider
    /// <summary>
    /// Menu bar variant of ToolBarProvider. Its children are menu items rather than generic tool
    /// bar items, and top-level item providers ask it for their neighbours.
    /// </summary>
    [ComVisible(true)]
    internal class MenuBarProvider : ToolBarProvider
    {
        /// <summary>
        /// Kept here with its MenuBar type because the base class holds the control only privately,
        /// as a plain Control.
        /// </summary>
        private TD.SandBar.MenuBar _menuBar;

        public MenuBarProvider(TD.SandBar.MenuBar menuBar, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
            : base(menuBar, fragmentParent, nIndexInParent, path)
        {
            this._menuBar = menuBar;
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_MENUBAR");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "MenuBar");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id, "UIA Provider MenuBar");
        }


        /// <summary>
        /// The first item is wrapped with an as-cast to MenuBarItem. The child's path is this bar's
        /// path plus this bar's index.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild ()
        {
            TD.SandBar.ToolbarItemBaseCollection barItems = this._menuBar.Items;
            if (barItems.Count > 0)
            {
                int nIndex = 0;
                TD.SandBar.ToolbarItemBase item = barItems [nIndex];
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new MenuBarItemProvider(item as TD.SandBar.MenuBarItem, this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Builds the child provider the same way as GetFirstChild, using index Count - 1.
        /// </summary>
        protected override IRawElementProviderFragment GetLastChild ()
        {

            TD.SandBar.ToolbarItemBaseCollection barItems = this._menuBar.Items;
            if (barItems.Count > 0)
            {
                int nIndex = barItems.Count - 1;
                TD.SandBar.ToolbarItemBase item = barItems [nIndex];
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new MenuBarItemProvider(item as TD.SandBar.MenuBarItem, this, nIndex, path);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the item after nIndex on this bar. Example: with 4 items, nIndex 2 yields item
        /// 3, and nIndex 3 yields null. The result's fragment parent is this bar, and its path is
        /// this bar's path plus this bar's index.
        /// </summary>
        public IRawElementProviderFragment GetNextTopLevelMenuItem(int nIndex)
        {
            if (nIndex + 1 < this._menuBar.Items.Count)
            {
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                TD.SandBar.MenuItemBase item = this._menuBar.Items[nIndex + 1] as TD.SandBar.MenuItemBase;
                TD.SandBar.MenuBarItem mi = item as TD.SandBar.MenuBarItem;
                // A MenuBarItem that has a Popup and no Tag is wrapped as a
                // ContextMenuBarItemProvider. Every other item becomes a plain
                // MenuBarItemProvider.
                if (mi != null && mi.Popup != null && mi.Tag == null)
                {
                    return new ContextMenuBarItemProvider(mi, this, nIndex + 1, path);
                }
                return new MenuBarItemProvider(item, this, nIndex + 1, path);
            }
            return null;
        }

        /// <summary>
        /// Returns the item before nIndex, always as a MenuBarItemProvider. nIndex 0 yields null.
        /// </summary>
        public IRawElementProviderFragment GetPreviousTopLevelMenuItem(int nIndex)
        {
            if (nIndex > 0)
            {
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new MenuBarItemProvider(this._menuBar.Items [nIndex - 1] as TD.SandBar.MenuBarItem, this, nIndex - 1, path);
            }
            else
                return null;
        }
    }
    #endregion


    #region MenuBarItemProvider
    /// <summary>
    /// Provider for a menu item at any depth. It supplies the name, child and sibling navigation,
    /// screen placement, Invoke and the JSON Value. Its children are again MenuBarItemProviders, so
    /// the path grows by one index per menu level.
    /// </summary>
    [ComVisible(true)]
    internal class MenuBarItemProvider : ToolBarItemBaseProvider
    {

        /// <summary>
        /// Typed view of the item the base class also receives. It is used for Items, Parent, Tag,
        /// ButtonBounds and MenuDirection.
        /// </summary>
        protected TD.SandBar.MenuItemBase _menuItem;

        /// <summary>
        /// The localized control type records the item's concrete SandBar type: MenuBarItem,
        /// MenuButtonItem or OtherItem.
        /// </summary>
        public MenuBarItemProvider(TD.SandBar.MenuItemBase menuItem, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
            : base(menuItem, fragmentParent, nIndexInParent, path)
        {

            this._menuItem = menuItem;
            string controlType = "";
            if (_menuItem is TD.SandBar.MenuBarItem)
            {
                controlType = "MenuBarItem";
            }
            else if (_menuItem is TD.SandBar.MenuButtonItem)
            {
                controlType = "MenuButtonItem";
            }
            else
            {
                controlType = "OtherItem";
            }

            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, controlType);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id, "UI Automation Provider for MenuItem");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_MENU_ITEM");
        }


        /// <summary>
        /// Tag types are checked in order, so a Tag implementing IPopupMenuItem takes its
        /// DefaultName even if it is also a CommandMenuItem. If the Tag is null or of another type,
        /// the item's Text is used.
        /// </summary>
        protected override string GetName()
        {
            if (_menuItem.Tag != null)
            {
                if (_menuItem.Tag is PELTELOR.ElreVia.Core.Views.IPopupMenuItem)
                    return (_menuItem.Tag as PELTELOR.ElreVia.Core.Views.IPopupMenuItem).DefaultName;
                if (_menuItem.Tag is CommandMenuItem)
                    return (_menuItem.Tag as CommandMenuItem).CachedName;
            }
            return _menuItem.Text;
        }

        /// <summary>
        /// Nested items are again MenuBarItemProviders. The child path is this item's path plus
        /// this item's index.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild ()
        {
            if (_menuItem.Items.Count > 0)
            {
                int nIndex = 0;
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new MenuBarItemProvider(_menuItem.Items [nIndex], this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Builds the child provider the same way as GetFirstChild, using index Count - 1.
        /// </summary>
        protected override IRawElementProviderFragment GetLastChild ()
        {

            if (_menuItem.Items.Count > 0)
            {
                int nIndex = _menuItem.Items.Count - 1;
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                return new MenuBarItemProvider(_menuItem.Items [nIndex], this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Nested items step within their parent item's Items. Top-level items have no Parent, so
        /// the menu bar provider finds their neighbour instead.
        /// </summary>
        protected override IRawElementProviderFragment GetPreviousSibling ()
        {
            if (_menuItem.Parent != null)
            {
                if (_nIndexInParent > 0)
                {
                    int nIndex = _nIndexInParent - 1;
                    return new MenuBarItemProvider(_menuItem.Parent.Items [nIndex], _fragmentParent, nIndex, _path);
                }
            }
            else if (_fragmentParent is MenuBarProvider)
            {
                // Example: a top-level item at index 2 asks the bar for index 1.
                return (_fragmentParent as MenuBarProvider).GetPreviousTopLevelMenuItem(_nIndexInParent);
            }
            return null;
        }


        /// <summary>
        /// Works like GetPreviousSibling in the other direction. A nested item at the last index
        /// returns null, and a top-level item defers to the menu bar.
        /// </summary>
        protected override IRawElementProviderFragment GetNextSibling ()
        {
            if (_menuItem.Parent != null)
            {
                int nCount = _menuItem.Parent.Items.Count;
                if (this._nIndexInParent < nCount - 1)
                {
                    int nIndex = this._nIndexInParent + 1;
                    return new MenuBarItemProvider(_menuItem.Parent.Items [nIndex], this._fragmentParent, nIndex, _path);
                }
            }
            else if (_fragmentParent is MenuBarProvider)
            {
                return (_fragmentParent as MenuBarProvider).GetNextTopLevelMenuItem(_nIndexInParent);
            }
            return null;
        }

        /// <summary>
        /// The parent's rectangle is shifted according to the parent's MenuDirection, and then the
        /// item's ButtonBounds offset is added. Example for Down: a parent at (100,20) sized 80x24,
        /// with ButtonBounds (0,0,120,22), gives (100,44,120,22), just below the parent.
        /// </summary>
        public override System.Windows.Rect BoundingRectangle
        {
            get
            {
                System.Drawing.Rectangle itemBounds = this._menuItem.ButtonBounds;
                System.Windows.Rect controlRectangle = System.Windows.Rect.Empty;
                controlRectangle = this._fragmentParent.BoundingRectangle;
                // Only children of another menu item are shifted. A top-level item under the menu
                // bar adds ButtonBounds to the bar's rectangle directly.
                if (_fragmentParent is MenuBarItemProvider)
                {

                    switch ((_fragmentParent as MenuBarItemProvider).MenuDirection)
                    {
                        case TD.SandBar.MenuProjection.Down:
                            controlRectangle.Y += controlRectangle.Height;
                            break;
                        case TD.SandBar.MenuProjection.Left:
                            controlRectangle.X += controlRectangle.Width;
                            break;
                        case TD.SandBar.MenuProjection.Right:
                            controlRectangle.X -= itemBounds.Width;
                            break;
                        // Moves up by the item's own height. A parent at Y=500 with an item 22
                        // high gives an origin of Y=478.
                        case TD.SandBar.MenuProjection.Up:
                            controlRectangle.Y -= itemBounds.Height;
                            break;
                    }
                }
                return new System.Windows.Rect(controlRectangle.X + itemBounds.X, controlRectangle.Y + itemBounds.Y, itemBounds.Width, itemBounds.Height);
            }
        }


        /// <summary>
        /// Read by child providers through their fragment parent to decide which way their popup
        /// opens. Subclasses can override it.
        /// </summary>
        protected virtual TD.SandBar.MenuProjection MenuDirection
        {
            get
            {
                return _menuItem.MenuDirection;
            }
        }

        /// <summary>
        /// A MenuBarItem opens its menu through Show, and a MenuButtonItem runs through
        /// PerformActivate. Other item types do nothing.
        /// </summary>
        public override void Invoke()
        {
            if (_menuItem is TD.SandBar.MenuBarItem)
            {
                (_menuItem as TD.SandBar.MenuBarItem).Show();
            }
            else if (_menuItem is TD.SandBar.MenuButtonItem)
            {
                (_menuItem as TD.SandBar.MenuButtonItem).PerformActivate();
            }
        }
    
        /// <summary>
        /// Serializes the item's state as single-line JSON. Its fields are text, the item's own
        /// Text, "-1", Visible, Enabled, and a dictionary of extra attributes whose keys depend on
        /// the Tag and item type.
        /// </summary>
        public override string Value
        {
            get
            {
                string text = String.Empty;
                // Each key is added at most once because the Tag branches and the type branches
                // are mutually exclusive. Dictionary.Add would throw on a repeated key.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // commands
                if (this._menuItem.Tag is CommandMenuItem)
                {
                    CommandMenuItem item = this._menuItem.Tag as CommandMenuItem;
                    // Command items report their command GUID, cached description and cached name.
                    // The name becomes the text field.
                    dict.Add("CmdGuid", item.CommandGuid.ToString());
                    dict.Add("Description", item.CachedDescription);
                    text = item.CachedName;
                    System.Drawing.Icon itemIcon = item.CachedIcon;
                    if (itemIcon != null)
                    {
                        // The icon is converted to a bitmap and then stored as a Base64 string
                        // under "Icon".
                        System.Drawing.Image image = itemIcon.ToBitmap();
                        dict.Add("Icon", PELTELOR.ElreVia.Utilities.ImageConverterHelper.ImageToBase64Sting(image));
                    }
                }
                else if (this._menuItem.Tag is PopupMenuItem)
                {
                    // Popup entries contribute only their text, with no extra attributes.
                    text = (this._menuItem.Tag as PopupMenuItem).Text;
                }
                // subcommand icons
                else if (this._menuItem.Tag is MenuSubcommand)
                {
                    // A subcommand gets its icon from the command behind its parent
                    // ToolStripMenuItem, selected by the subcommand's Index.
                    MenuSubcommand subCmd = this._menuItem.Tag as MenuSubcommand;

                    System.Windows.Forms.ToolStripMenuItem parentMenuItem = subCmd.Parent;
                    var subCmdIndex = subCmd.Index;

                    if (parentMenuItem != null && parentMenuItem.Tag is CommandMenuItem)
                    {
                        System.Drawing.Icon[] subcommandIcons = null;

                        CommandMenuItem cmdItem = parentMenuItem.Tag as CommandMenuItem;

                        // The command is looked up by the parent's command GUID. Only list
                        // commands have subcommands to take an icon from.
                        PELTELOR.ElreVia.Core.Commands.ICommand cmd = cmdItem != null ? APEnvironment.Engine.CommandManager.GetCommand(cmdItem.CommandGuid) : null;

                        if (cmd is PELTELOR.ElreVia.Core.Commands.IListCommand)
                        {
                            string[] subcommands;

                            // The subcommand list comes from the command manager when it
                            // implements ICommandManager3, and from the command itself otherwise.
                            if (APEnvironment.Engine.CommandManager is PELTELOR.ElreVia.Core.ICommandManager3)
                            {
                                subcommands = ((PELTELOR.ElreVia.Core.ICommandManager3) APEnvironment.Engine.CommandManager)
                                    .GetListCommandSubcommands(cmdItem.CommandGuid);
                            }
                            else
                            {
                                subcommands = ((PELTELOR.ElreVia.Core.Commands.IListCommand) cmd).Subcommands;
                            }

                            // Icons come from ICommandManager8 when available, and from
                            // IListCommand3 otherwise. Commands without IListCommand3 get an
                            // all-null array.
                            if (cmd is PELTELOR.ElreVia.Core.Commands.IListCommand3)
                            {
                                if (APEnvironment.Engine.CommandManager is PELTELOR.ElreVia.Core.ICommandManager8)
                                {
                                    subcommandIcons = ((PELTELOR.ElreVia.Core.ICommandManager8) APEnvironment.Engine.CommandManager)
                                        .GetListCommandSubcommandIcons(cmdItem.CommandGuid);
                                }
                                else
                                {
                                    subcommandIcons = ((PELTELOR.ElreVia.Core.Commands.IListCommand3) cmd).SubcommandIcons;
                                }
                                // A missing icon array, or one whose length differs from the
                                // subcommand list, is replaced by nulls of the matching length.
                                // Example: 3 subcommands and 2 icons give a 3-element array of
                                // nulls, so no icon is reported.
                                if ((subcommandIcons == null) || (subcommandIcons.Length != subcommands.Length))
                                {
                                    subcommandIcons = new System.Drawing.Icon[subcommands.Length];
                                }
                            }
                            else
                            {
                                subcommandIcons = new System.Drawing.Icon[subcommands.Length];
                            }


                            //	look up the item icon
                            if (subcommandIcons != null && subcommandIcons.Length > subCmdIndex)
                            {
                                // The Index is bounds-checked against the icon array, and an empty
                                // slot adds no "Icon" key.
                                System.Drawing.Icon subCmdIcon = subcommandIcons [subCmdIndex];
                                if (subCmdIcon != null)
                                {
                                    System.Drawing.Image image = subCmdIcon.ToBitmap();
                                    dict.Add("Icon", PELTELOR.ElreVia.Utilities.ImageConverterHelper.ImageToBase64Sting(image));
                                }
                            }
                        }
                    }
                }
                // Menu button items add Checked, a non-empty ToolTip and Shortcut, all as strings.
                if (_menuItem is TD.SandBar.MenuButtonItem)
                {
                    TD.SandBar.MenuButtonItem menuButtonItem = (this._menuItem as TD.SandBar.MenuButtonItem);
                    dict.Add("Checked", menuButtonItem.Checked.ToString());
                    string toolTip = menuButtonItem.ToolTipText;
                    if (!string.IsNullOrEmpty(toolTip))
                    {
                        dict.Add("ToolTip", toolTip);
                    }
                    dict.Add("Shortcut", menuButtonItem.Shortcut.ToString());
                }
                else if (_menuItem is TD.SandBar.MenuBarItem)
                {
                    // Menu bar items add Checked and a non-empty ToolTip, but no Shortcut.
                    TD.SandBar.MenuBarItem menuBarItem = (this._menuItem as TD.SandBar.MenuBarItem);
                    dict.Add("Checked", menuBarItem.Checked.ToString());
                    string toolTip = menuBarItem.ToolTipText;
                    if (!string.IsNullOrEmpty(toolTip))
                    {
                        dict.Add("ToolTip", toolTip);
                    }                 
                }
                // text is the command name or popup text, and stays empty for other Tags. The
                // second argument is always the SandBar item's own Text.
                ItemInfo iteminfo = new ItemInfo(text, this._menuItem.Text, "-1", this._menuItem.Visible, this._menuItem.Enabled, dict);
                string strJson = String.Empty;
                try
                {
                    strJson = Newtonsoft.Json.JsonConvert.SerializeObject(iteminfo, Newtonsoft.Json.Formatting.None);
                }
                catch (Newtonsoft.Json.JsonSerializationException)
                {
                    // A serialization failure returns the literal string "Exception" instead of
                    // propagating.
                    strJson = "Exception";
                }
                return strJson;
            }
        }
    }
    #endregion



    #region ToolBarContainerProvider
    /// <summary>
    /// Provider for one SandBar tool bar container. Its index refers to the array from
    /// SandBarManager.GetContainers, and its children are the container's child controls.
    /// </summary>
    [ComVisible(true)]
    public class ToolBarContainerProvider : AbstractFragmentProvider
    {
        private TD.SandBar.ToolBarContainer _toolBarContainer;
        private TD.SandBar.SandBarManager _sandBarManager;
        private int _nIndexInParent;
        private List<int> _path;

        /// <summary>
        /// The fragment root is taken from the parent, so every provider in the tree reports the
        /// same root.
        /// </summary>
        public ToolBarContainerProvider(TD.SandBar.ToolBarContainer toolBarContainer, IRawElementProviderFragment fragmentParent, TD.SandBar.SandBarManager sandBarManager, int nIndexInParent, List<int> path)
            : base(fragmentParent, fragmentParent.FragmentRoot)
        {
            _toolBarContainer = toolBarContainer;
            _nIndexInParent = nIndexInParent;
            _path = path;
            _sandBarManager = sandBarManager;
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.ControlTypeProperty.Id, System.Windows.Automation.ControlType.Custom.Id);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "ToolBarContainer");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id, "UIA Provider for ToolBarContainer");
            // The automation id is the container control's Name, unlike the fixed ids used by the
            // other providers.
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.AutomationIdProperty.Id, _toolBarContainer.Name);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id, false);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsControlElementProperty.Id, true);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsContentElementProperty.Id, false);            
        }


        /// <summary>
        /// Children are indexed by their position in Controls. A MenuBar gets the menu bar
        /// provider, and any other control becomes a generic ToolBarProvider.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild ()
        {
            if (_toolBarContainer.HasChildren)
            {
                int nIndex = 0;
                System.Windows.Forms.Control control = _toolBarContainer.Controls [nIndex];
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);

                if (control is TD.SandBar.MenuBar)
                {
                    return new MenuBarProvider(control as TD.SandBar.MenuBar, this, nIndex, path);
                }
                else
                    return new ToolBarProvider(control, this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Builds the child provider the same way as GetFirstChild, for the last control at index
        /// Count - 1.
        /// </summary>
        protected override IRawElementProviderFragment GetLastChild ()
        {
            if (_toolBarContainer.HasChildren)
            {
                System.Windows.Forms.Control.ControlCollection controls = _toolBarContainer.Controls;
                int nIndex = controls.Count - 1;
                System.Windows.Forms.Control control = controls [nIndex];
                List<int> path = new List<int>(this._path.Count + 1);
                path.AddRange(this._path);
                path.Add(this._nIndexInParent);
                if (control is TD.SandBar.MenuBar)
                {
                    return new MenuBarProvider(control as TD.SandBar.MenuBar, this, nIndex, path);
                }
                else
                    return new ToolBarProvider(control, this, nIndex, path);
            }
            else
                return null;
        }


        /// <summary>
        /// Containers are fetched again on each call, so the stored index is valid only while
        /// GetContainers keeps returning them in the same order.
        /// </summary>
        protected override IRawElementProviderFragment GetNextSibling()
        {
            TD.SandBar.ToolBarContainer[] containers = _sandBarManager.GetContainers();
            if (_nIndexInParent < containers.Length - 1)
            {
                int nIndex = _nIndexInParent + 1;
                return new ToolBarContainerProvider(containers[nIndex], _fragmentParent, _sandBarManager, nIndex, _path);
            }
            return null;
        }


        /// <summary>
        /// Index 0 has no previous sibling. Otherwise the container one position earlier in the
        /// freshly fetched array is returned.
        /// </summary>
        protected override IRawElementProviderFragment GetPreviousSibling()
        {
            TD.SandBar.ToolBarContainer[] containers = _sandBarManager.GetContainers();
            if (_nIndexInParent > 0)
            {
                int nIndex = _nIndexInParent - 1;
                return new ToolBarContainerProvider(containers[nIndex], _fragmentParent, _sandBarManager, nIndex, _path);
            }
            return null;
        }


        /// <summary>
        /// The runtime id is AppendRuntimeId, then the path, then this index. Example: container 1
        /// has an empty path, so its id is {AppendRuntimeId, 1}.
        /// </summary>
        public override int[] GetRuntimeId()
        {
            List<int> runtimeId = new List<int>(_path.Count + 1) { AutomationInteropProvider.AppendRuntimeId };
            runtimeId.AddRange(this._path);
            runtimeId.Add(this._nIndexInParent);
            return runtimeId.ToArray();
        }


        public override System.Windows.Rect BoundingRectangle
        {
            get 
            {
                // Converts the client area to screen coordinates. This is the only screen-space
                // origin in the tree, and tool bars and items add their offsets to it.
                System.Drawing.Rectangle rect = _toolBarContainer.RectangleToScreen(_toolBarContainer.ClientRectangle);           
                return new System.Windows.Rect(rect.X, rect.Y, rect.Width, rect.Height);
            }
        }
    }
    #endregion    


    #region ToolBarProvider
    /// <summary>
    /// Provider for one child control of a container. Only SandBar ToolBars expose items. Other
    /// controls appear as leaves, and a MenuBarProvider reuses this class's indices and sibling
    /// logic.
    /// </summary>
    [ComVisible(true)]
    public class ToolBarProvider : AbstractFragmentProvider
    {
        private System.Windows.Forms.Control _control;
        /// <summary>
        /// Protected so MenuBarProvider and the item providers it creates can build child paths.
        /// </summary>
        protected int _nIndexInParent;
        protected List<int> _path;
        public ToolBarProvider(System.Windows.Forms.Control control, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
            : base(fragmentParent, fragmentParent.FragmentRoot)
        {
            _control = control;
            _nIndexInParent = nIndexInParent;
            _path = path;
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.ControlTypeProperty.Id, System.Windows.Automation.ControlType.Custom.Id);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "ToolBar");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id, "UIA Provider for Toolbar");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_TOOLBAR");
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id, false);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsControlElementProperty.Id, true);
            this.AddStaticProperty(System.Windows.Automation.AutomationElementIdentifiers.IsContentElementProperty.Id, false);     
        }


        /// <summary>
        /// A SandBar ToolBar reports IntPtr.Zero as its handle. Any other control reports its own
        /// window handle.
        /// </summary>
        protected override IntPtr GetWindowHandle()
        {
            if (_control is TD.SandBar.ToolBar)
            {
                return IntPtr.Zero;
            }
            return _control.Handle;
        }

        /// <summary>
        /// Only a SandBar ToolBar yields children. Each item's path is this provider's path plus
        /// its index in the container.
        /// </summary>
        protected override IRawElementProviderFragment GetFirstChild ()
        {
            if (_control is TD.SandBar.ToolBar)
            {
                TD.SandBar.ToolbarItemBaseCollection barItems = (_control as TD.SandBar.ToolBar).Items;
                if (barItems.Count > 0)
                {
                    int nIndex = 0;
                    TD.SandBar.ToolbarItemBase item = barItems [nIndex];
                    List<int> path = new List<int>(this._path.Count + 1);
                    path.AddRange(this._path);
                    path.Add(this._nIndexInParent);
                    return new ToolBarItemBaseProvider(item, this, nIndex, path);
                }
            }
            return null;
        }


        protected override IRawElementProviderFragment GetLastChild ()
        {
            if (_control is TD.SandBar.ToolBar)
            {
                TD.SandBar.ToolbarItemBaseCollection barItems = (_control as TD.SandBar.ToolBar).Items;
                if (barItems.Count > 0)
                {
                    int nIndex = barItems.Count - 1;
                    TD.SandBar.ToolbarItemBase item = barItems [nIndex];
                    List<int> path = new List<int>(this._path.Count + 1);
                    path.AddRange(this._path);
                    path.Add(this._nIndexInParent);
                    return new ToolBarItemBaseProvider(item, this, nIndex, path);
                }
            }
            return null;
        }


        /// <summary>
        /// Siblings are read from the control's Parent.Controls, so the stored index must match the
        /// position assigned by ToolBarContainerProvider. The neighbour's type decides between the
        /// menu bar and generic providers.
        /// </summary>
        protected override IRawElementProviderFragment GetNextSibling()
        {
            System.Windows.Forms.Control.ControlCollection siblings = _control.Parent.Controls;
            if (_nIndexInParent < siblings.Count - 1)
            {
                int nIndex = _nIndexInParent + 1;
                if (siblings[nIndex] is TD.SandBar.MenuBar)
                    return new MenuBarProvider(siblings[nIndex] as TD.SandBar.MenuBar, _fragmentParent, nIndex, _path);
                return new ToolBarProvider(siblings[nIndex], _fragmentParent, nIndex, _path);
            }
            return null;
        }


        /// <summary>
        /// Index 0 has no previous sibling. Otherwise the control one position earlier in
        /// Parent.Controls is returned, choosing the provider type the same way.
        /// </summary>
        protected override IRawElementProviderFragment GetPreviousSibling()
        {
            System.Windows.Forms.Control.ControlCollection siblings = _control.Parent.Controls;
            if (_nIndexInParent > 0)
            {
                int nIndex = _nIndexInParent - 1;
                if (siblings[nIndex] is TD.SandBar.MenuBar)
                    return new MenuBarProvider(siblings[nIndex] as TD.SandBar.MenuBar, _fragmentParent, nIndex, _path);
                return new ToolBarProvider(siblings[nIndex], _fragmentParent, nIndex, _path);
            }
            return null;
        }


        /// <summary>
        /// Example: tool bar 0 in container 1 has path [1], giving {AppendRuntimeId, 1, 0}.
        /// </summary>
        public override int[] GetRuntimeId()
        {
            List<int> runtimeId = new List<int>(_path.Count + 1) { AutomationInteropProvider.AppendRuntimeId };
            runtimeId.AddRange(this._path);
            runtimeId.Add(this._nIndexInParent);
            return runtimeId.ToArray();		
        }


        /// <summary>
        /// Control.Bounds is relative to the container, so the container's screen rectangle
        /// supplies the origin. Example: a container at (0,30) and Bounds (10,2,200,26) give
        /// (10,32,200,26).
        /// </summary>
        public override System.Windows.Rect BoundingRectangle
        {
            get
            {
                System.Drawing.Rectangle rect = _control.Bounds;                

                System.Windows.Rect containerRectangle = System.Windows.Rect.Empty;
                if (_fragmentParent is ToolBarContainerProvider)
                {
                    containerRectangle = (_fragmentParent as ToolBarContainerProvider).BoundingRectangle;
                }
                return new System.Windows.Rect(containerRectangle.X + rect.X, containerRectangle.Y + rect.Y, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Returns the item after nIndex. Example: with 5 items, nIndex 4 yields null. The new
        /// provider's parent is this tool bar.
        /// </summary>
        public IRawElementProviderFragment GetNextToolBarItem(int nIndex)
        {
            if (_control is TD.SandBar.ToolBar)
            {
                TD.SandBar.ToolbarItemBaseCollection barItems = (_control as TD.SandBar.ToolBar).Items;
                if (nIndex + 1 < barItems.Count)
                {
                    List<int> path = new List<int>(this._path.Count + 1);
                    path.AddRange(this._path);
                    path.Add(this._nIndexInParent);
                    return new ToolBarItemBaseProvider(barItems [nIndex + 1], this, nIndex + 1, path);
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the item before nIndex, or null for nIndex 0 or for a control that is not a
        /// SandBar ToolBar.
        /// </summary>
        public IRawElementProviderFragment GetPreviousToolBarItem(int nIndex)
        {
            if (_control is TD.SandBar.ToolBar)
            {
                TD.SandBar.ToolbarItemBaseCollection barItems = (_control as TD.SandBar.ToolBar).Items;
                if (nIndex > 0)
                {
                    List<int> path = new List<int>(this._path.Count + 1);
                    path.AddRange(this._path);
                    path.Add(this._nIndexInParent);
                    return new ToolBarItemBaseProvider(barItems [nIndex - 1], this, nIndex - 1, path);
                }
            }
            return null;
        }
    }
    #endregion
}
