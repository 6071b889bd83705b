using System;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.BrowserServices;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// <see cref="IMenuItemVisitor"/> implementation which populates the MenuController with <see cref="ToolStripMenuItem"/>s.
    /// </summary>
    class MenuBuilder : IMenuItemVisitor
    {
        private readonly ToolStripItemCollection _topLevelItems;
        private readonly EventHandler _activateHandler;
        private readonly EventHandler _selectHandler;
        private readonly EventHandler _beforePopupHandler;
        private readonly Keyboard _keyboard;
        private readonly ToolStripMenuItem _readOnlyIndicator;
        private readonly ToolStripMenuItem _readOnlyIndicatorSpacer; // size-filling one (see: Common.CreateSizeFillingStatusStrip)
        private readonly ToolStripMenuItem _readOnlyLocalizationIndicator;
        private readonly ToolStripMenuItem _notificationIndicator;
        /// <summary>
        /// Stack of the collections being filled. The top entry receives the items added by Visit.
        /// A pushed entry is popped in a finally block, so a failing child visit never leaves a
        /// stale collection on top.
        /// </summary>
        private readonly LStack<ToolStripItemCollection> _menuCommands = new LStack<ToolStripItemCollection>();

        /// <summary>
        /// Creates new MenuBuilder.
        /// </summary>
        /// <param name="activateHandler">Method to call on initial item activation.</param>
        /// <param name="selectHandler">Method to call on item selection.</param>
        public MenuBuilder(ToolStripItemCollection topLevelItems, EventHandler activateHandler, EventHandler selectHandler, EventHandler beforePopupHandler, Keyboard keyboard, ToolStripMenuItem readOnlyIndicator, ToolStripMenuItem readOnlyIndicatorSpacer, ToolStripMenuItem readOnlyLocalizationIndicator, ToolStripMenuItem notificationIndicator)
        {
            if (topLevelItems == null)
                throw new ArgumentNullException("topLevelItems");

            if (activateHandler == null)
                throw new ArgumentNullException("activateHandler");

            if (selectHandler == null)
                throw new ArgumentNullException("selectHandler");

            if (beforePopupHandler == null)
                throw new ArgumentNullException("beforePopupHandler");

            if (keyboard == null)
                throw new ArgumentNullException("keyboard");

            if (readOnlyIndicator == null)
                throw new ArgumentNullException("readOnlyIndicator");

            if (readOnlyIndicatorSpacer == null)
                throw new ArgumentNullException("readOnlyIndicatorSpacer");

            // NOTE: readOnlyLocalizationIndicator may be null

            if (notificationIndicator == null)
                throw new ArgumentNullException("notificationIndicator");

            _topLevelItems = topLevelItems;
            _activateHandler = activateHandler;
            _selectHandler = selectHandler;
            _beforePopupHandler = beforePopupHandler;
            _keyboard = keyboard;
            _readOnlyIndicator = readOnlyIndicator;
            // These three indicators are right-aligned once here. Visit(MenuStructure) appends
            // them after all normal menu entries.
            _readOnlyIndicator.Alignment = ToolStripItemAlignment.Right;
            _readOnlyIndicatorSpacer = readOnlyIndicatorSpacer;
            _readOnlyLocalizationIndicator = readOnlyLocalizationIndicator;
            if (_readOnlyLocalizationIndicator != null)
                _readOnlyLocalizationIndicator.Alignment = ToolStripItemAlignment.Right;
            _notificationIndicator = notificationIndicator;
            _notificationIndicator.Alignment = ToolStripItemAlignment.Right;
            // The 8-pixel right margin keeps the notification indicator apart from the next
            // right-aligned item.
            _notificationIndicator.Margin = new Padding(0,0,8,0);
        }

        /// <summary>
        /// Builds new menu (overwrites any previous menu!) from <paramref name="item"/>.
        /// </summary>
        /// <param name="item"></param>
        public void Visit(MenuStructure item)
        {
            try
            {
                _menuCommands.Push(_topLevelItems);
                foreach (MenuItem mi in item.Items) mi.Accept(this);

                // The indicators are added only after every menu entry has been visited. Their
                // order is notification, localization (when given), read-only, and then the spacer
                // last.
                _topLevelItems.Add(_notificationIndicator);
                if (_readOnlyLocalizationIndicator != null)
                    _topLevelItems.Add(_readOnlyLocalizationIndicator);             
                _topLevelItems.Add(_readOnlyIndicator);

                // append the size-filling dummy item as last dropdown item, so all other items will be right aligned, see: Common.CreateSizeFillingStatusStrip
                _topLevelItems.Add(_readOnlyIndicatorSpacer);
            }
            finally
            {
                _menuCommands.Pop();
            }
        }

        /// <summary>
        /// Adds <paramref name="item"/> and recurses on child elements.
        /// </summary>
        /// <param name="item"></param>
        public void Visit(PopupMenuItem item)
        {
            ToolStripItemCollection items = _menuCommands.Peek();
            CustomToolStripMenuItem menu = new CustomToolStripMenuItem(item.GetLocalizedText());
            // DropDownOpening fires every time the popup opens, so the handler runs before each
            // display and not just once.
            menu.DropDownOpening += _beforePopupHandler;
            menu.Tag = item;
            items.Add(menu);

            try
            {
                // Child entries go into this popup's own DropDownItems until the matching Pop.
                _menuCommands.Push(menu.DropDownItems);
                foreach (MenuItem i in item.Items) i.Accept(this);
            }
            finally
            {
                _menuCommands.Pop();
            }
        }

        /// <summary>
        /// Adds <paramref name="item"/>.
        /// </summary>
        /// <param name="item"></param>
        public void Visit(CommandMenuItem item)
        {
            ToolStripItemCollection items = _menuCommands.Peek();

            ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
            // A GUID the CommandManager does not resolve produces no menu entry at all, with no
            // error.
            if (cmd != null)
            {
                CustomToolStripMenuItem menu = new CustomToolStripMenuItem(Common.SafeGetName(item.CommandGuid, cmd));

                menu.Tag = item;

                // Assume it is a toggle/radio button item if IListCommand
                if (cmd is IListCommand)
                {
                    // List commands use the before-popup handler on click. They get no activate or
                    // select handler and no shortcut text.
                    menu.Click += _beforePopupHandler;
                }
                else
                {
                    menu.Click += _activateHandler;                  // activation && command update
                    menu.SelectedChanged += _selectHandler;          // command update

                    // Do not show an accelerator?
                    if (!APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OmitShortcutInMenu")
                        || !APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "OmitShortcutInMenu"))
                    {
                        // The shortcut is shown unless the "OmitShortcutInMenu" customization
                        // value exists and is true. A missing value means it is shown. Only the
                        // first of several shortcuts is displayed.
                        Shortcut[] sc = _keyboard.GetShortcuts(item.CommandGuid);
                        if (sc != null && sc.Length > 0)
                            menu.ShortcutKeys = (Keys)sc[0];
                    }
                }

                items.Add(menu);
            }
        }
        
        /// <summary>
        /// void
        /// </summary>
        /// <param name="item"></param>
        public void Visit(SlotMenuItem item)
        {
            // nothing to do, fx-owned menus have no meaning
        }

        /// <summary>
        /// menu.AddMenuSeparator()
        /// </summary>
        /// <param name="item"></param>
        public void Visit(SeparatorMenuItem item)
        {
            // For the text "-", WinForms creates a separator item instead of a menu entry.
            _menuCommands.Peek().Add("-");
        }
    }
}
