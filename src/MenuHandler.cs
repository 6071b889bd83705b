using System;
using System.Drawing;
using System.Linq;
using TD.SandBar;
using System.Windows.Forms;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Messaging;

namespace PELTELOR.ElreVia.Frame
{
	internal partial class MenuHandler
	{
		#region Construction and Destruction
		/// <summary>
		/// readOnlyLocalizationIndicator may be null; every other argument is required.
		/// </summary>
		public MenuHandler(MenuStrip menuBar, ToolStripMenuItem readOnlyIndicator, BreadcrumbControl breadcrumbControl,
			Customization customization, ToolStripMenuItem readOnlyLocalizationIndicator, ToolStripMenuItem notificationIndicator)
		{
			if (menuBar == null) 
				throw new ArgumentNullException("menuBar");
			_menuBar = menuBar;
			_menuBar.MenuDeactivate += new EventHandler(OnExitMenuLoop);
			_menuBar.SizeChanged += OnMenuBarSizeChanged;
			_menuBar.MouseDown += OnMenuBarMouseDown;

			if (readOnlyIndicator == null)
				throw new ArgumentNullException("readOnlyIndicator");
			_readOnlyIndicator = readOnlyIndicator;

			_readOnlyLocalizationIndicator = readOnlyLocalizationIndicator;
			_notificationIndicator = notificationIndicator ?? throw new ArgumentNullException("notificationIndicator");

			_breadcrumbControl = breadcrumbControl ?? throw new ArgumentNullException(nameof(breadcrumbControl));
			_customization = customization ?? throw new ArgumentNullException("customization");
			_activateHandler = new EventHandler(OnActivate);
			_selectHandler = new EventHandler(OnSelect);
			_beforePopupHandler = new EventHandler(OnBeforePopup);
			// The spacer is always kept hidden and disabled by the visibility update.
			_readOnlyIndicatorSpacer = new ToolStripMenuItem();
			_readOnlyIndicatorSpacer.Enabled = false;
		
		}

		/// <summary>
		/// Restores the view that was active when the menu was last refreshed, because command
		/// state was computed against that view.
		/// </summary>
		private void OnMenuBarMouseDown(object sender, MouseEventArgs e)
		{
			// switch to view before the MDI creates a new child
			APEnvironment.Engine.Frame.ActiveView = _activeViewDuringLastUpdate;
		}
		#endregion

		#region Public Fields, Properties, Events and Methods
		#region Public Properties
		public ICommand SelectedCommand
		{
			get { return _selectedCommand; }
			internal set { _selectedCommand = value; }
		}

		public ICustomizedCommand SelectedCustomizedCommand
		{
			get { return _selectedCustomizedCommand; }
			internal set { _selectedCustomizedCommand = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// (Re-)builds the main menu from its structure description. 
		/// Before the main menu is rebuilt, it's entries are removed. 
		/// </summary>
		public void Rebuild()
		{
			// The old entries are removed first so the builder's output is not appended after
			// them.
			_menuBar.Items.Clear();
			MenuBuilder menuBuilder = new MenuBuilder(_menuBar.Items,
				_activateHandler, _selectHandler, _beforePopupHandler, _customization.Keyboard, _readOnlyIndicator, _readOnlyIndicatorSpacer, _readOnlyLocalizationIndicator, _notificationIndicator);
			_customization.MenuStructure.Accept(menuBuilder);

			UpdateBreadcrumbControl();
		}

		/// <summary>
		/// Updates the main menu according to the execution status of its commands.
		/// </summary>
		public void UpdateVisibility()
		{
			// Update the menu visibility depending on the OEM customization file:
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "HideMenu"))
				_menuBar.Visible = !APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideMenu");

			// prevent menu from being updated while a lengthy operation
			// is active:
			if (_nLengthyOperationLevel > 0)
				return;

			// prevent menu from being updated repetitively 
			// while the menu loop isn't running...
			//  => We actually do this for a good reason. In case a project was
			// closed and state of peferences wasn't smooth the
			// CommandStatusObserver might post a zillion of update
			// commands, which would cause a major performance issue. 
			const long nMinTicksBetweenUpdates = 2500000; // 250 ms
			// One tick is 100 ns, so 2,500,000 ticks is 250 ms. Calls arriving sooner after the
			// previous update are dropped rather than queued.
			if (DateTime.Now.Ticks - _nLastUpdateTicks < nMinTicksBetweenUpdates)
				return;

			// Remembered so that a mouse-down on the menu bar can restore this view before the
			// command runs.
			_activeViewDuringLastUpdate = APEnvironment.Engine.Frame.ActiveView;
			//
			UpdateVisibility(_menuBar.Items, false, null);			

			UpdateBreadcrumbControl();
			// The timestamp is taken after the update finishes, so the 250 ms window counts from
			// the end of the last update, not its start.
			_nLastUpdateTicks = DateTime.Now.Ticks;
		}
		#endregion
		#endregion

		#region Private Fields, Properties, Events and Methods
		#region Fields
		private readonly MenuStrip _menuBar;
		private readonly ToolStripMenuItem _readOnlyIndicator;
		private readonly ToolStripMenuItem _readOnlyIndicatorSpacer;
		private readonly ToolStripMenuItem _readOnlyLocalizationIndicator;
		private readonly ToolStripMenuItem _notificationIndicator;

        private static readonly Bitmap BITMAP_FLAG = APEnvironment.Engine.ResourceManager.GetBitmap(typeof(MenuHandler), "PELTELOR.ElreVia.Frame.Resources.Flag_16x.png");
        private static readonly Bitmap BITMAP_FLAG_RED = APEnvironment.Engine.ResourceManager.GetBitmap(typeof(MenuHandler), "PELTELOR.ElreVia.Frame.Resources.Flag_Red_16x.png");

		private readonly BreadcrumbControl _breadcrumbControl;

		private readonly Customization _customization;
		
		private long _nLastUpdateTicks;
		
		private readonly MnemonicTable _mnemonicTable = new MnemonicTable();

		private readonly EventHandler _activateHandler;
		private readonly EventHandler _selectHandler;
		private readonly EventHandler _beforePopupHandler;

		private int _nLengthyOperationLevel;
		private ICommand _selectedCommand;
		private ICustomizedCommand _selectedCustomizedCommand;
		private IView _activeViewDuringLastUpdate;
		private ContextMenuStrip _lastContextMenu;
		private ToolStripItem _lastToolStripItem;
		#endregion

		#region Methods

		/// <summary>
		/// Updates every top-level menu item, then lets the shared helper settle separator
		/// visibility for this collection.
		/// </summary>
		private void UpdateVisibility(ToolStripItemCollection items, bool bContextMenu, Guid[] additionalCommandGuids)
		{
			_lastToolStripItem = null;
			foreach (object o in items)
			{
				if (o is ToolStripMenuItem item)
				{
					UpdateVisibility(item, bContextMenu, additionalCommandGuids);
					// Only menu items are recorded here, so separators and other items never
					// become the reference item for the next separator check.
					_lastToolStripItem = item;	// Additonal line compared to UpdateMenuCommand()-method, because disabled items shuld not effect LastToolStripItem
				}
			}

			Common.UpdateSeperatorVisibility(items);
		}

		/// <summary>
		/// Sets the item's visibility and returns whether it ended up visible, so a parent
		/// drop-down can hide itself when no child is shown.
		/// </summary>
		private bool UpdateVisibility(ToolStripItem item, bool bContextMenu, Guid[] additionalCommandGuids)
		{
			var bOK = false;

			// case 1: item is taken from menu customization file
			if (item.Tag is CommandMenuItem cmi)
			{
				var cmd = APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid);
				if (cmd == null) // should never happen!
				{
					item.Visible = false;
					return false;
				}
				var bVisible = Common.SafeIsVisible(cmi.CommandGuid, cmd, bContextMenu);
				// In a context menu, a command listed in additionalCommandGuids that is hidden in
				// context mode gets a second check with context mode off, and is shown if that
				// passes.
				if (!bVisible && bContextMenu && additionalCommandGuids != null)
				{
					// 'Rename' and 'Delete' commands are enabled and visible, but 
					// aren't part of object context menue because of missing focus.
					// Because commands can be marked as additional commands by GUID only, there is a 
					// potential risk that these commands are also part of context menus
					// of other classes; i.e. which can get the focus.
					// Because we'd like to to display CommandsRenameObject and CommandsDeleteObject 
					// in some additional context menues, we just opt to add some explicit decision to 
					// make them visible if the command is enabled and visible.
					if (Array.IndexOf(additionalCommandGuids, cmi.CommandGuid) >= 0)
						bVisible = Common.SafeIsVisible(cmi.CommandGuid, cmd, false);
				}
				item.Visible = bVisible;
				return bVisible;
			}

			// case 2: item is a subcommand
			else if (item.Tag is MenuSubcommand)
			{
				// Subcommands are created only for a command that already passed its own checks,
				// so they are always shown.
				item.Visible = true;
				return true;
			}

		    // case 3: item is the read-only indicator
			else if (ReferenceEquals(item, _readOnlyIndicator))
			{
			    // The plain read-only indicator is used only while no localized content is loaded.
			    // Otherwise it is hidden, and the localization indicator below covers the
			    // read-only state.
			    if (APEnvironment.LocalizationManagerOrNull?.LocalizedContent == null || APEnvironment.LocalizationManagerOrNull == null)
			    {
			        //default - no change
                    item.Visible = APEnvironment.Engine.Projects.PrimaryProject is IProject6 project6 && project6.GetWriteProtectionMode() != ProjectWriteProtectionMode.None;
			        item.Enabled = true;
			    }
			    else
			    {
			        item.Visible = false;
			    }

			    return true;
			}

			// case 4: item is the spacer
            else if (ReferenceEquals(item, _readOnlyIndicatorSpacer)) // case 4: item is the spacer
			{
				item.Visible = false;
			    item.Enabled = false;
				return false;
			}

		    // case 5: item is the read-only indicator with language info
			else if (ReferenceEquals(item, _readOnlyLocalizationIndicator))
			{
                // Shown only when localization is active and the primary project is
                // write-protected; the text includes the culture's display name in lower case.
                var bLocalizationVisible = (APEnvironment.LocalizationManagerOrNull != null
                    && APEnvironment.LocalizationManagerOrNull.IsLocalizationActive
                    && APEnvironment.Engine.Projects.PrimaryProject is IProject6 project6
                    && project6.GetWriteProtectionMode() != ProjectWriteProtectionMode.None);

                if (bLocalizationVisible)
                {
                    item.Text = string.Format(Strings.ReadOnlyLocalizationIndicatorText, APEnvironment.LocalizationManagerOrNull.Culture.DisplayName.ToLower());
                }
                item.Visible = bLocalizationVisible;

		        return true;
			}

		    // case 6: item is the notification indicator
			else if (ReferenceEquals(item, _notificationIndicator))
			{
                _notificationIndicator.Visible = APEnvironment.NotificationCenter.Enabled;

				var nNumber = APEnvironment.NotificationCenter.GetNotifications().Count(n => !n.Read);
				var strText = nNumber > 0 ? nNumber.ToString() : string.Empty;

				// The image changes only when the count text changes. For example, 3 unread gives
				// "3" with the red flag, and 0 unread gives an empty text with the plain flag.
				if (_notificationIndicator.Text != strText)
				{
					_notificationIndicator.Text = strText;
					_notificationIndicator.Image = nNumber > 0 ? BITMAP_FLAG_RED : BITMAP_FLAG;
				}

				return true;
			}
			else if (item is ToolStripMenuItem menuItem && menuItem.DropDownItems.Count > 0)
			{
				var bAtLeastOnce = false;

				_lastToolStripItem = null;
			// Dropdown
				foreach (ToolStripItem subItem in menuItem.DropDownItems)
				{
					if (subItem is ToolStripMenuItem toolStripMenuItem)
					{
						// The recursive call comes first so it runs for every child; written the
						// other way, short-circuiting would skip updating the remaining children
						// once one was visible.
						bAtLeastOnce = UpdateVisibility(toolStripMenuItem, bContextMenu, additionalCommandGuids) || bAtLeastOnce;
					}
					else if (subItem is ToolStripSeparator separator)
					{
						// Relies on _lastToolStripItem, which the loop sets to the previous
						// sibling; that is why the field is reset to null before the loop.
						bAtLeastOnce = UpdateVisibility(separator, menuItem.DropDownItems) || bAtLeastOnce;
					}
					_lastToolStripItem = subItem;
				}
				item.Visible = bAtLeastOnce;

				if (bAtLeastOnce)
				{

					// Mnemonics are recomputed only for visible drop-downs, using the text with
					// its ampersands removed.
					var strUnmnemonic = MenuStructure.Unampersandify(item.Text);
					_mnemonicTable.UpdateMnemonic(menuItem, strUnmnemonic);
				}

				return bAtLeastOnce;
			}
			else
			{
				// Items with no command, no indicator role and no children are hidden.
				item.Visible = false;
				return false;
			}
		}

		/// <summary>
		/// Shows a separator if it is the first item or follows a visible menu item. The backward
		/// scan then hides it when no visible menu item follows it. Other separators do not stop
		/// the scan; only this separator does. The method always returns false, so a separator
		/// alone never makes its parent menu visible.
		/// </summary>
		private bool UpdateVisibility(ToolStripSeparator item, ToolStripItemCollection collection)
		{
			bool bVisible = false;

			if (item == null)
				return false;

			if (_lastToolStripItem == null)
			{
				bVisible = true;	// first menu item
			}
			else if ((_lastToolStripItem is ToolStripMenuItem) && _lastToolStripItem.Visible)
			{
				bVisible = true;	// separator will be displayed below an another visible item
			}

			// In this place we just can make decisions by looking at items which comes after the CURRENT separator-item => we can modify the value of bVisible
			for (int n = collection.Count - 1; n >= 0; n--)
			{
				object o = collection[n];
				if (o is ToolStripMenuItem elem)
				{
					if (elem.Visible)
						break;
				}
				else
				{
					if (o is ToolStripSeparator && o == item)
					{
						bVisible = false;
						break;
					}
				}
			}
			item.Visible = bVisible;


			return false;
		}

		/// <summary>
		/// Returns the description of the command bound to a command menu item
		/// </summary>
		/// <param name="item">Menu item (must be an command menu item, i.e. bound to a command)</param>
		/// <returns>Description of the command, string.Empty if no description available</returns>
		public string GetDescription(MenuItemBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			CommandMenuItem cmi = item.Tag as CommandMenuItem;
			// When the manager implements ICommandManager3, it supplies the description.
			ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
			if(commandManager3 != null)
				return commandManager3.GetCommandDescription(cmi.CommandGuid);
			else 
			{								   
				// A null description source yields string.Empty.
				ICommand cmd = cmi == null ? null : (APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid));
				if (cmd == null)
					return string.Empty;
				return cmd.Description;
			}
		}

		/// <summary>
		/// Creates a context menu from the Frame menu structure
		/// </summary>
		/// <param name="defaultCommandGuid">GUID of command to be shown in bold type</param>
		/// <param name="additionalCommandGuids"></param>
		/// <returns>Created context menu</returns>
		public ContextMenuStrip CreateContextMenu(Guid defaultCommandGuid, Guid[] additionalCommandGuids, ContextMenuFilterCallback filterCallback)
		{
			// The menu is built from the same menu structure as the main menu, then filtered with
			// context-menu visibility rules.
			ContextMenuStrip ctxMenu = new InternalContextMenuStrip() { };
			ContextMenuBuilder contextMenuBuilder = new ContextMenuBuilder(ctxMenu.Items,
                _activateHandler, _selectHandler, defaultCommandGuid, additionalCommandGuids, filterCallback, 
                _customization.MenuStructure.CommandIconConfiguration);
			((InternalContextMenuStrip)ctxMenu).AdditionalCommandGuids = additionalCommandGuids;

			_customization.MenuStructure.Accept(contextMenuBuilder);
			UpdateVisibility(ctxMenu.Items, true, additionalCommandGuids);

			return ctxMenu;
		}
		/// <summary>
		/// Keeps the most recent context menu alive and disposes the previous one, so at most one
		/// old menu is held at a time.
		/// </summary>
		internal void DelayedDisposeContextMenu(ContextMenuStrip c)
		{
			if(_lastContextMenu != null)
				_lastContextMenu.Dispose();

			_lastContextMenu = c;
		}
		#endregion

		#region Event Handlers
		private void OnActivate(object sender, EventArgs e)
		{
			try
			{
				if(sender is ToolStripMenuItem objMenuItem)
				{
					// determine whether this command has been invoked inside an context menu embeded
					// in a demand tabbed docking window
					InternalContextMenuStrip contextMenu = objMenuItem.GetContextMenuStrip() as InternalContextMenuStrip;
					if(contextMenu != null && contextMenu.WithinSandDockControl)
					{
						if(APEnvironment.Engine.Frame is MainForm mainForm)
							mainForm.InShowControlContextMenu = true;
					}

					// Prevent the command from being executed from within an modal dialog
					// box (such as that of an lengthy operation)...
					if(APEnvironment.Engine.Frame is MainForm mainForm2 && mainForm2.LengthyOperationIsActive)
						return;

					CommandMenuItem cmi = objMenuItem.Tag as CommandMenuItem;
					if (cmi != null)
					{
						bool bInvokedByContextMenu = contextMenu != null;

						// True only when the command's GUID appears in the context menu's
						// AdditionalCommandGuids. Outside a context menu the array is never read,
						// because the && short-circuits.
						bool additionalCommand = 
							bInvokedByContextMenu && 
							! (Array.IndexOf(contextMenu.AdditionalCommandGuids, 
															cmi.CommandGuid) < 0);

						// Index -1 means no list entry; only subcommands pass a real index.
						ExecuteCommandMenuItem(cmi, -1, bInvokedByContextMenu, additionalCommand);
					}
					else
					{
						MenuSubcommand sc = objMenuItem.Tag as MenuSubcommand;
						if (sc != null)
							ExecuteMenuSubcommand(sc.Parent, sc.Index);
					}
				}
			}
			catch (Exception exp)
			{
				APEnvironment.MessageService.Error(exp.Message, "ActivateError", exp);
			}
			finally
			{
				// Runs on every path, including the early return, so the flag set above never
				// outlives this handler.
				if(APEnvironment.Engine.Frame is MainForm mainForm)
					mainForm.InShowControlContextMenu = false;
			}
		}

		private void OnSelect(object sender, EventArgs e)
		{
			try
			{
				// Cleared first so that selecting a non-command item, or any exception, leaves
				// both properties null. Exceptions are swallowed because selection only feeds
				// status information.
				_selectedCommand = null;
				_selectedCustomizedCommand = null;
				if(sender is ToolStripItem objMenuItem)
				{
					CommandMenuItem cmi = objMenuItem.Tag as CommandMenuItem;
					if (cmi != null)
					{
						_selectedCommand = APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid);
						_selectedCustomizedCommand = null;
						if (APEnvironment.Engine.CommandManager is ICommandManager9 commandManager9)
							_selectedCustomizedCommand = commandManager9.GetCustomizedCommand(cmi.CommandGuid);
					}
					else
					{
						MenuSubcommand sc = objMenuItem.Tag as MenuSubcommand;
						if (sc != null)
						{
							cmi = sc.Parent.Tag as CommandMenuItem;
							if (cmi != null)
							{
								_selectedCommand = APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid);
								_selectedCustomizedCommand = null;
								if (APEnvironment.Engine.CommandManager is ICommandManager9 commandManager9)
									_selectedCustomizedCommand = commandManager9.GetCustomizedCommand(cmi.CommandGuid);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		private void OnBeforePopup(object sender, EventArgs e)
		{
			if(sender is ToolStripMenuItem objMenuItem)
			{
				foreach (var toolStripElement in objMenuItem.DropDownItems)
				{
					if (toolStripElement is ToolStripMenuItem toolStripMenuItem)
					{
						UpdateMenuCommand(toolStripMenuItem);
					}

					else if (toolStripElement is ToolStripSeparator toolStripSeparator)
					{
						UpdateVisibility(toolStripSeparator, objMenuItem.DropDownItems); 
					}

					// Lets the separator check see the previous sibling; the field is cleared
					// afterwards so no later check starts from a stale item.
					_lastToolStripItem = (ToolStripItem)toolStripElement;
				}
				_lastToolStripItem = null;
			}
		}

		/// <summary>
		/// Executes only when the command is enabled and visible. Managers that implement
		/// ICommandManager2 execute by GUID; otherwise the command builds batch arguments itself. A
		/// null argument array means nothing is executed.
		/// </summary>
		private void ExecuteCommandMenuItem(CommandMenuItem cmi, int nIndex, bool bInvokedByContextMenu, bool isAdditionalCommand)
		{
			Debug.Assert(cmi != null);

			// find command and disable wysiwyg/context sensitiv flag again 
			ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid); 
			if (cmd != null && Common.SafeEnabled(cmi.CommandGuid, cmd))
			{
				bool bVisible = Common.SafeIsVisible(cmi.CommandGuid, cmd, bInvokedByContextMenu);

                //allow also to execute items which are context sensitive if context is no longer available
                if (!bVisible && bInvokedByContextMenu && isAdditionalCommand)
                {
                    if (Common.SafeIsVisible(cmi.CommandGuid, cmd, false))
                    {
                        bVisible = true;
                        // The command passed the non-context visibility check, so it is also
                        // executed as a non-context invocation to match.
                        bInvokedByContextMenu = false;
                    }
                }

				if (bVisible)
				{	
					ICommandManager2 iCommandManager2 = APEnvironment.Engine.CommandManager as ICommandManager2;
					if (iCommandManager2 != null)
					{
						if (cmd is IStandardCommand)
							iCommandManager2.ExecuteStandardCommand(cmi.CommandGuid, bInvokedByContextMenu);
						else if (cmd is IToggleCommand)
							iCommandManager2.ExecuteToggleCommand(cmi.CommandGuid, bInvokedByContextMenu);
						else if (cmd is IListCommand)
							iCommandManager2.ExecuteListCommand(cmi.CommandGuid, nIndex, bInvokedByContextMenu);
					}
					else
					{

						string[] strArgs = null;
						if (cmd is IStandardCommand stdCmd)
						{
							if (cmd is IStandardCommand2 standardCommand2)
							{
								strArgs = standardCommand2.CreateBatchArguments(bInvokedByContextMenu);
							}
							else
							{
								strArgs = stdCmd.CreateBatchArguments();
							}
						}
						else if (cmd is IListCommand listCmd)
						{
							if (cmd is IListCommand2 listCommand2)
							{
								strArgs = listCommand2.CreateBatchArguments(nIndex, bInvokedByContextMenu);
							}
							else
							{
								strArgs = listCmd.CreateBatchArguments(nIndex);
							}
						}
						else if (cmd is IToggleCommand toggleCmd)
						{
							if (cmd is IToggleCommand2 toggleCommand2)
							{
								strArgs = toggleCommand2.CreateBatchArguments(bInvokedByContextMenu);
							}
							else
							{
								strArgs = toggleCmd.CreateBatchArguments();
							}
						}

						if (strArgs != null)
						{
							try
							{
								if (APEnvironment.FrameForm != null)
									APEnvironment.FrameForm.Cursor = Cursors.WaitCursor;
								cmd.ExecuteBatch(strArgs);
							}
							finally
							{
								if (APEnvironment.FrameForm != null)
									APEnvironment.FrameForm.Cursor = Cursors.Default;
							}
						}
					}
				}
			}
		}

		private void ExecuteMenuSubcommand(ToolStripMenuItem mibParent, int nIndex)
		{
			Debug.Assert(mibParent != null);

			CommandMenuItem cmi = mibParent.Tag as CommandMenuItem;
			if (cmi != null)
			{
				InternalContextMenuStrip contextMenu = mibParent.GetContextMenuStrip() as InternalContextMenuStrip;
				bool bInvokedByContextMenu = contextMenu != null;
				bool additionalCommand = 
					bInvokedByContextMenu && 
					! (Array.IndexOf(contextMenu.AdditionalCommandGuids, 
					cmi.CommandGuid) < 0);
				ExecuteCommandMenuItem(cmi, nIndex, bInvokedByContextMenu, additionalCommand);
			}
		}

		/// <summary>
		/// Refreshes the item recursively. List commands rebuild their drop-down on each call.
		/// </summary>
		private void UpdateMenuCommand(ToolStripMenuItem item)
		{
			Debug.Assert(item != null);
			
			// refresh caption, checked state, enablement and visibility of command
			CommandMenuItem cmi = item.Tag as CommandMenuItem;
			ICommand cmd = cmi == null ? null : APEnvironment.Engine.CommandManager.GetCommand(cmi.CommandGuid);
			string strUnmnemonic;
			if(cmd != null)
			{
				string name = Common.SafeGetName(cmi.CommandGuid, cmd);
				strUnmnemonic = name;
				item.Enabled = Common.SafeEnabled(cmi.CommandGuid, cmd);
				item.Visible = Common.SafeIsVisible(cmi.CommandGuid, cmd, false);
				item.Text = name; 
				Icon icon = Common.SafeGetIconFromCmdIconOrCommand(_customization.MenuStructure.CommandIconConfiguration, cmi.CommandGuid, cmd);
				if (icon != null)
					item.Image = icon.ToBitmap();
				else
					item.Image = null;

				if (cmd is IToggleCommand)
				{
					item.Checked = Common.SafeChecked(cmi.CommandGuid, cmd);
				}
				else if (cmd is IListCommand listCommand)
				{
					item.DropDownItems.Clear();
					string[] subitem;

					if (APEnvironment.Engine.CommandManager is ICommandManager3 commandManager3)
					{
						subitem = commandManager3.GetListCommandSubcommands(cmi.CommandGuid);
					}
					else
					{
						subitem = listCommand.Subcommands;
					}

					Icon[] icons;
					if (cmd is IListCommand3 myListCommand3)
					{
						if (APEnvironment.Engine.CommandManager is ICommandManager8
							commandManager8)
						{
							icons = commandManager8.GetListCommandSubcommandIcons(cmi.CommandGuid);
						}
						else
						{
							icons = myListCommand3.SubcommandIcons;
						}

						// Forces one icon slot per subcommand, so icons[i] below is always in
						// range; missing icons become null entries.
						if(icons == null || icons.Length != subitem.Length)
							icons = new Icon[subitem.Length];
					}
					else
						icons = new Icon[subitem.Length];

					for (int i = 0; i < subitem.Length; i++)
					{
						// "-" entries create no item, but i keeps counting, so each MenuSubcommand
						// index still matches the position in the command's own list.
						if (subitem[i] == "-")
							continue;
						var target = new ToolStripMenuItem(subitem[i]);
						target.Click += _activateHandler;
						target.Tag = new MenuSubcommand(item, i);
						var icoItem = icons[i];
						if(icoItem != null)
							target.Image = icoItem.ToBitmap();
						item.DropDownItems.Add(target);
					}
					//must be disabled after having dropdown items, because the cmd executes UpateVisibility
					if(subitem.Length == 0)
						item.Enabled = false;

				}
			}
			else
			{				
				strUnmnemonic = MenuStructure.Unampersandify(item.Text); 
			}
			
			// now handle nested items (submenus and subcommands)
			if (item.HasDropDownItems)
			{
				foreach (var toolStripItem in item.DropDownItems)
				{
					if (toolStripItem is ToolStripMenuItem toolStripMenuItem)
					{
						UpdateMenuCommand(toolStripMenuItem);
					}
				}
			}

			// update mnemonic
			if (item.Visible != false)
				_mnemonicTable.UpdateMnemonic(item, strUnmnemonic);
		}

		/// <summary>
		/// Called when the menu loop ends. Re-enables every item, clears the selection, and then
		/// raises ExitMenuLoop.
		/// </summary>
		private void OnExitMenuLoop(object sender, EventArgs e)
		{
			// when menu loop ends, all disabled slots are 
			// reenabled again:
			EnableAll(_menuBar.Items);

			// ...and the command selected last time is reset...
			_selectedCommand = null;
			_selectedCustomizedCommand = null;

			// ...and the exit menu loop event is fired.
			OnExitMenuLoop(EventArgs.Empty);
		}

		private void EnableAll(ToolStripItemCollection coll)
		{
			Debug.Assert(coll != null);

			foreach (var toolStripElement in coll)
			{
				if (toolStripElement is ToolStripMenuItem toolStripMenuItem)
				{
					toolStripMenuItem.Enabled = true;
					if (toolStripMenuItem.HasDropDownItems)
						EnableAll(toolStripMenuItem.DropDownItems);
				}
			}
		}
		#endregion

		#region Public Events
		public event EventHandler ExitMenuLoop;

		protected virtual void OnExitMenuLoop(EventArgs e)
		{
			if (ExitMenuLoop != null)
				ExitMenuLoop(this, e);
		}
		#endregion
		#endregion
		#region Operation and the Onlinework Locks
		public void EnterLengthyOperation()
		{
			// While the level is above 0, UpdateVisibility skips refreshing the menu items.
			_nLengthyOperationLevel++;
		}

		public void LeaveLengthyOperation()
		{
			// Clamped at 0, so an extra Leave call cannot leave the level negative and block a
			// later Enter from taking effect.
			_nLengthyOperationLevel = Math.Max(_nLengthyOperationLevel - 1, 0);
		}
		#endregion
		#region Dynamic update of breadcrumb control
		private void OnMenuBarSizeChanged(object sender, EventArgs e)
		{
			UpdateBreadcrumbControl();
		}

		private void UpdateBreadcrumbControl()
		{
			// Before the handle exists, bounds are not applied; a later size change or rebuild
			// will position the control.
			if (!_breadcrumbControl.IsHandleCreated)
				return;

			if (_menuBar.Items.Count == 0)
			{
                // With no menu items the breadcrumb is given empty bounds.
                _breadcrumbControl.Bounds = Rectangle.Empty;
				return;
			}

			// determine last visible menu item
			ToolStripItem lastVisibleMenuItem = null;
			// Hidden trailing items are skipped, so the breadcrumb starts after the last item
			// actually shown. It ends before the right-aligned indicators that are shown.
			int nRight = _menuBar.Bounds.Width;
			for (int nCurrent = _menuBar.Items.Count - 1; nCurrent >= 0; nCurrent--)
			{
				ToolStripItem item = _menuBar.Items[nCurrent];
				if (item.Visible && item.Alignment == ToolStripItemAlignment.Right)
					nRight = Math.Min(nRight, item.Bounds.X);
				else if (item.Visible)
				{
					lastVisibleMenuItem = item;
					break;
				}
			}

			// Determine the bounds of the breadcrumb control based on the last visible menu item 
			// and the size of the menu strip.
			Rectangle bounds = Rectangle.Empty;
			if (lastVisibleMenuItem != null)
            {
				// Leaves a 16 px gap after the last visible item and a 16 px right margin, and is
				// 1 px taller above and below the item. For example, an item at X=300, Y=2, W=50,
				// H=20 in a 1000 px bar gives x=366, y=1, width=618, height=22.
				bounds = new Rectangle(lastVisibleMenuItem.Bounds.X + lastVisibleMenuItem.Bounds.Width + 16, 
                    lastVisibleMenuItem.Bounds.Y - 1,
					nRight - lastVisibleMenuItem.Bounds.X - lastVisibleMenuItem.Bounds.Width - 32, 
                    lastVisibleMenuItem.Bounds.Height + 2);
            }

            // Update bounds
            _breadcrumbControl.Update(bounds);
		}
		#endregion
	}

	internal class MenuSubcommand
	{
		/// <summary>
		/// Ties a generated list entry to its parent command item and its position in the command's
		/// subcommand list.
		/// </summary>
		public MenuSubcommand(ToolStripMenuItem mibParent, int nIndex)
		{
			_mibParent = mibParent;
			_nIndex = nIndex;
		}

		public ToolStripMenuItem Parent
		{
			get { return _mibParent; }
		}

		public int Index
		{
			get { return _nIndex; }
		}

		private readonly ToolStripMenuItem _mibParent;
		private readonly int _nIndex;
	}
}
