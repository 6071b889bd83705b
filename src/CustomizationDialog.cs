/*
 * A modal form that edits one Customization object on three tabs: the menu structure, the keyboard
 * shortcuts and the toolbars. OnLoad first saves the object to an in-memory XML snapshot, so that
 * Cancel can restore it. It then builds each view from the model. Every edit handler changes the
 * model first, then rebuilds or patches the view, and reselects the edited object through
 * hashtables that map model objects to tree nodes or list rows. UpdateControlStates recomputes
 * which buttons are enabled after each refill and each selection change, and the handlers assert
 * on those states as their preconditions.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Controls.CommandBar;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopicAttribute("core.Frame.Preferences.Customize.chm::/core_frame_preferences_customize_home.htm")]
	public class CustomizationDialog : Form
	{
		#region Members

		/// <summary>
		/// Maps each MenuItem to the TreeNode built for it. It is cleared in RefillMenuStructure
		/// and filled by the FillMenuStructure visitor. The SelectedMenuItem setter uses it to find
		/// the current node for a model object.
		/// </summary>
		private Hashtable _menuItemToTreeNode = new Hashtable();
		/// <summary>
		/// Maps each Shortcut value to its row in _shortcutKeysListView. It is rebuilt in
		/// RefillShortcutKeys and read by UpdateShortcutKey and by the SelectedShortcut setter.
		/// </summary>
		private Hashtable _shortcutToListViewItem = new Hashtable();
		/// <summary>
		/// Maps each Toolbar to its row in _toolbarsListView. It is rebuilt in
		/// RefillToolbarStructure, and used to reselect a toolbar after the rows have been
		/// recreated.
		/// </summary>
		private Hashtable _toolbarToListViewItem = new Hashtable();
		private Hashtable _toolbarItemToListViewItem = new Hashtable();

		/// <summary>
		/// The model being edited. Changes go straight into it, so OK only closes the form, while
		/// Cancel rolls the model back from _oldCustomization.
		/// </summary>
		private Customization _customization;
		/// <summary>
		/// The Unicode XML bytes of _customization as they were when the form loaded. Reset reads
		/// them back into the same object.
		/// </summary>
		private byte[] _oldCustomization;

		/// <summary>
		/// Every Shortcut enum value except None, in the order Enum.GetValues returns them. It is
		/// built once and shown as one row per value on the keyboard tab.
		/// </summary>
		private static readonly Shortcut[] ALL_SHORTCUTS;

		#endregion

		#region ctor/dtor

		public CustomizationDialog()
		{
			InitializeComponent();
			// InitializeComponent has already wired CheckedChanged, so this assignment may raise
			// it. The handler then writes the same value back to the option.
			_checkBoxShowShortcuts.Checked = OptionsHelper.ShortcutsInTooltips;
			// The menu panel hides commands that implement ITextCommand. The keyboard panel keeps
			// the null filter that InitializeComponent assigns.
			_menuCommandPanel.Filter = new CommandFilterHandler(delegate(ICommand command) { return command is ITextCommand == false;	});
		}

		static CustomizationDialog()
		{
			// fill all shortcuts without Shortcut.None
			Array values = Enum.GetValues(typeof(Shortcut));
			// The array is sized on the premise that None occurs exactly once among the enum
			// values. With N values, N-1 slots are filled.
			ALL_SHORTCUTS = new Shortcut[values.Length - 1];
			int i = 0;
			foreach (object o in values)
			{
				if ((Shortcut)o != Shortcut.None)
				{
					ALL_SHORTCUTS[i++] = (Shortcut)o;
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Must be assigned before the form is shown, because OnLoad throws
		/// InvalidOperationException when it is still null.
		/// </summary>
		public Customization Customization
		{
			get
			{
				return _customization;
			}
			set
			{
				_customization = value;
			}
		}

		#endregion

		#region Overrides


		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// check if the customization was set
			if (_customization == null)
			{
				throw new InvalidOperationException("The Customization property has not been initialized yet.");
			}

			// save a copy of the current customization for reset
			MemoryStream stream = new MemoryStream();
			// Reset initializes its reader without an encoding, so this snapshot has to be
			// readable back in that form.
			IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
			System.Diagnostics.Debug.Assert(writer != null);
			writer.Initialize(stream, System.Text.Encoding.Unicode); // one well-defined encoding for all plugins
			writer.Save(_customization);
			// MemoryStream.ToArray still returns the written bytes after Close, so the snapshot is
			// taken once the writer has finished.
			stream.Close();
			_oldCustomization = stream.ToArray();

			// construct the tri-view structure for the menu
			RefillMenuStructure();

			// construct the shortcut key list
			RefillShortcutKeys();

			// construct the tree-view structure for the toolbars
			RefillToolbarStructure();

			// select the first item in the menu structure
			if (_menuStructureTreeView.Nodes.Count > 0)
			{
				// Selecting a node raises AfterSelect, which refreshes the button states for the
				// menu tab.
				_menuStructureTreeView.SelectedNode = _menuStructureTreeView.Nodes[0];
			}

			// select the first toolbar
			if (_toolbarsListView.Items.Count > 0)
			{
				// Selecting the row raises SelectedIndexChanged, which refreshes the toolbar
				// buttons.
				_toolbarsListView.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// Fills the existing _customization instance in place, so holders of that reference see
		/// the rollback. The views are not refilled, because it runs from the Cancel button just
		/// before the dialog closes.
		/// </summary>
		private void Reset()
		{
			MemoryStream stream = new MemoryStream(_oldCustomization);
			IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
			System.Diagnostics.Debug.Assert(reader != null);
			reader.Initialize(stream); // no encoding!
			reader.Fill(_customization);
			stream.Close();
		}

		/// <summary>
		/// The reset dialog starts with only the current tab's part ticked. For each part the user
		/// leaves ticked, the standard file is loaded into the model and only that view is rebuilt.
		/// Each part has its own try block, so a missing file for one part shows its message and
		/// the remaining parts are still reset.
		/// </summary>
		private void ResetToDefaults()
		{
			// query users for what to reset in a special dialog
			CustomizationResetDialog resetDialog = new CustomizationResetDialog();
			resetDialog.ResetMenu = (_tabControl.SelectedTab == _menuTabPage);
			resetDialog.ResetKeyboard = (_tabControl.SelectedTab == _keyboardTabPage);
			resetDialog.ResetToolbars = (_tabControl.SelectedTab == _toolbarsTabPage);
			if (resetDialog.ShowDialog(this) == DialogResult.OK)
			{
				// reload the standard customizations
				if (resetDialog.ResetMenu)
				{
					Stream stream = null;
					try
					{
						string pathName = "";
						// get the file name and path for the opt.menu file
						pathName = Common.GetStandardOptMenuPath(null, true); 
						// If the file cannot be opened, the exception text is shown and the menu
						// model and tree stay as they were.
						stream = File.OpenRead(pathName);
						_customization.LoadMenuStructure(stream);
						RefillMenuStructure();
					}
					catch (Exception ex)
					{
						APEnvironment.Engine.MessageService.Error(ex.Message);
					}
					finally
					{
						if (stream != null)
						{
							stream.Close();
						}
					}
				}
				if (resetDialog.ResetKeyboard)
				{
					Stream stream = null;
					try
					{
						string pathName = "";
						// get the file name and path for the opt.keyb file
						pathName = Common.GetStandardOptKeybPath(null, true); 
						stream = File.OpenRead(pathName);
						_customization.LoadKeyboard(stream);
						RefillShortcutKeys();
					}
					catch (Exception ex)
					{
						APEnvironment.Engine.MessageService.Error(ex.Message);
					}
					finally
					{
						if (stream != null)
						{
							stream.Close();
						}
					}
				}
				if (resetDialog.ResetToolbars)
				{
					Stream stream = null;
					try
					{
						string pathName = "";
						// get the file name and path for the opt.tbar file
						pathName = Common.GetStandardOptTbarPath(null, true); 
						stream = File.OpenRead(pathName);
						_customization.LoadToolbarStructure(stream);
						RefillToolbarStructure();
					}
					catch (Exception ex)
					{
						APEnvironment.Engine.MessageService.Error(ex.Message);
					}
					finally
					{
						if (stream != null)
						{
							stream.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// The single place that decides button enablement on all three tabs. It is called after
		/// every refill and from every selection-change handler. The Debug.Assert lines marked
		/// "control states" in the click handlers depend on it.
		/// </summary>
		private void UpdateControlStates()
		{
			MenuItem sel = this.SelectedMenuItem;

			// menu tabpage

			_newItemButton.Enabled = _menuCommandPanel.Command != null;
			_newPopupButton.Enabled = true;
			_newSeparatorButton.Enabled = true;
			_newPlaceholderButton.Enabled = _menuCommandPanel.Category != null;
			_deleteButton.Enabled = sel != null;
			if (sel != null)
			{
				// Modify needs both a command chosen in the panel and the model's consent for this
				// item. Move up and move down are likewise left to the model, so that, for
				// example, the first child never has Move Up enabled.
				_modifyItemButton.Enabled = _menuCommandPanel.Command != null && _customization.MenuStructure.CanModifyItem(sel);
				_moveUpButton.Enabled = _customization.MenuStructure.CanMoveUp(sel);
				_moveDownButton.Enabled = _customization.MenuStructure.CanMoveDown(sel);
			}
			else
			{
				_modifyItemButton.Enabled = false;
				_moveUpButton.Enabled = false;
				_moveDownButton.Enabled = false;
			}

			// keyboard tabpage

			Shortcut shortcut = this.SelectedShortcut;

			// Both keyboard actions need a command in the panel and a selected shortcut row.
			// SelectedShortcut returns Shortcut.None when no row is selected.
			_modifyShortcutButton.Enabled = _keyboardCommandPanel.Command != null && shortcut != Shortcut.None;
			_deleteShortcutButton.Enabled = _keyboardCommandPanel.Command != null && shortcut != Shortcut.None;


			// toolbars tabpage

			_newToolbarButton.Enabled = true;
			Toolbar selectedToolbar = this.SelectedToolbar;
			_editToolbarButton.Enabled = selectedToolbar != null;
			_deleteToolbarButton.Enabled = selectedToolbar != null;
		}

		/// <summary>
		/// The getter reads the MenuItem stored in the selected node's Tag. The setter maps the
		/// item back to its current node. An item missing from the map yields a null node, which
		/// clears the selection.
		/// </summary>
		private MenuItem SelectedMenuItem
		{
			get
			{
				if (_menuStructureTreeView.SelectedNode != null)
				{
					return _menuStructureTreeView.SelectedNode.Tag as MenuItem;
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					_menuStructureTreeView.SelectedNode = _menuItemToTreeNode[value] as TreeNode;
				}
				else
				{
					_menuStructureTreeView.SelectedNode = null;
				}
			}
		}

		private Shortcut SelectedShortcut
		{
			get
			{
				// The Tag holds the boxed Shortcut stored by RefillShortcutKeys, so the unboxing
				// cast matches.
				if (_shortcutKeysListView.SelectedItems != null && _shortcutKeysListView.SelectedItems.Count > 0)
				{
					return (Shortcut)_shortcutKeysListView.SelectedItems[0].Tag;
				}
				return Shortcut.None;
			}
			set
			{
				// deselect old
				ListView.SelectedListViewItemCollection selItems = _shortcutKeysListView.SelectedItems;
				// SelectedItems is a live collection that shrinks as items are deselected, so it
				// is walked from the end to avoid skipping entries.
				for (int i = selItems.Count - 1; i >= 0; i--)
				{
					selItems[i].Selected = false;
				}
				// select new
				ListViewItem item = _shortcutToListViewItem[value] as ListViewItem;
				if (item != null)
				{
					item.Selected = true;
					item.EnsureVisible();
				}
			}
		}


		private Toolbar SelectedToolbar
		{
			get
			{
				if (_toolbarsListView.SelectedItems != null && _toolbarsListView.SelectedItems.Count > 0)
				{
					return _toolbarsListView.SelectedItems[0].Tag as Toolbar;
				}
				return null;
			}
			set
			{
				// deselect old
				ListView.SelectedListViewItemCollection selItems = _toolbarsListView.SelectedItems;
				// Walks backwards for the same reason as in SelectedShortcut: deselecting removes
				// the item from the live collection.
				for (int i = selItems.Count - 1; i >= 0; i--)
				{
					selItems[i].Selected = false;
				}
				// select new
				ListViewItem item = _toolbarToListViewItem[value] as ListViewItem;
				if (item != null)
				{
					item.Selected = true;
					item.EnsureVisible();
				}
			}
		}

		#endregion

		#region Menu Structure

		/// <summary>
		/// Rebuilds the whole tree from the model. It discards every node, so any caller that wants
		/// to keep a selection must reselect by MenuItem afterwards. EndUpdate sits in finally so
		/// that painting resumes even if the visitor throws.
		/// </summary>
		private void RefillMenuStructure()
		{
			try
			{
				_menuStructureTreeView.BeginUpdate();

				_menuStructureTreeView.Nodes.Clear();
				_imageList.Images.Clear();
				_menuItemToTreeNode.Clear();

				// add the images of the tree's image list at index
				// 0: empty icon
				// 1: popup icon
				Icon emptyIcon = APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Frame.Resources.Empty.ico");
				// The order of adding matters, because the filler refers to these images by index.
				_imageList.Images.Add(emptyIcon);
				Icon popupIcon = APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Frame.Resources.PopupMenu.ico");;
				_imageList.Images.Add(popupIcon);

				// construct the tri-view structure for the menu
				FillMenuStructure filler = new FillMenuStructure(_menuStructureTreeView.Nodes, _imageList, _menuItemToTreeNode);
				// The visitor receives the node collection, the image list and the map, so the map
				// is complete once Accept returns.
				_customization.MenuStructure.Accept(filler);

				// expand all nodes
				_menuStructureTreeView.ExpandAll();
			}
			finally
			{
				_menuStructureTreeView.EndUpdate();
			}
			UpdateControlStates();
		}

		/// <summary>
		/// The new item is placed relative to the selected item, or null when nothing is selected.
		/// The model decides where it goes. Any exception is swallowed, and the tree is then left
		/// as it was.
		/// </summary>
		private void _newItemButton_Click(object sender, EventArgs e)
		{
			try
			{
				ICommand command = _menuCommandPanel.Command;
				System.Diagnostics.Debug.Assert(command != null); // control states
				Guid commandGuid = TypeGuidAttribute.FromObject(command).Guid;
				MenuItem newItem = _customization.MenuStructure.NewItem(this.SelectedMenuItem, commandGuid);
				RefillMenuStructure();
				// Selection has to come after the refill, because the old nodes no longer exist.
				this.SelectedMenuItem = newItem;
			}
			catch
			{
			}
		}

		private void _newPopupButton_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem newPopup = _customization.MenuStructure.NewPopup(this.SelectedMenuItem);
				RefillMenuStructure();
				this.SelectedMenuItem = newPopup;
				TreeNode node = _menuItemToTreeNode[newPopup] as TreeNode;
				System.Diagnostics.Debug.Assert(node != null); // it has been added in RefillMenuStructure()!
				// BeginEdit raises BeforeLabelEdit. That handler opens the text dialog for the new
				// popup and cancels the inline edit.
				node.BeginEdit();
			}
			catch
			{
			}
		}

		private void _newSeparatorButton_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem newSeparator = _customization.MenuStructure.NewSeparator(this.SelectedMenuItem);
				RefillMenuStructure();
				this.SelectedMenuItem = newSeparator;
			}
			catch
			{
			}
		}

		private void _newPlaceholderButton_Click(object sender, EventArgs e)
		{
			try
			{
				ICommandCategory category = _menuCommandPanel.Category;
				System.Diagnostics.Debug.Assert(category != null); // control states
				Guid categoryGuid = TypeGuidAttribute.FromObject(category).Guid;
				MenuItem newPlaceholder = _customization.MenuStructure.NewPlaceholder(this.SelectedMenuItem, categoryGuid);
				RefillMenuStructure();
				this.SelectedMenuItem = newPlaceholder;
			}
			catch
			{
			}
		}

		/// <summary>
		/// A CommandMenuItem gets the GUID of the panel's command, and a SlotMenuItem gets the GUID
		/// of the panel's category. Any other kind reaches Debug.Fail and passes Guid.Empty.
		/// ModifyItem returns the replacement item, and that item is selected after the refill.
		/// </summary>
		private void _modifyItemButton_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem selItem = this.SelectedMenuItem;
				System.Diagnostics.Debug.Assert(selItem != null); // control states

                Guid commandGuid = Guid.Empty;

                if (selItem is CommandMenuItem)
                {
                    ICommand command = _menuCommandPanel.Command;
                    System.Diagnostics.Debug.Assert(command != null); // control states
                    commandGuid = TypeGuidAttribute.FromObject(command).Guid;
                }
                else if (selItem is SlotMenuItem)
                {
                    ICommandCategory category = _menuCommandPanel.Category;
                    System.Diagnostics.Debug.Assert(category != null); // control states
                    commandGuid = TypeGuidAttribute.FromObject(category).Guid;
                }
                else
                {
                    System.Diagnostics.Debug.Fail(string.Empty);
                }
				

				MenuItem newItem = _customization.MenuStructure.ModifyItem(selItem, commandGuid);
				RefillMenuStructure();
				this.SelectedMenuItem = newItem;
			}
			catch
			{
			}
		}

		private void _deleteButton_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Debug.Assert(_menuStructureTreeView.SelectedNode != null); // control states

				// The next selection is worked out before deleting, because the refill discards
				// the nodes. It takes the next sibling. If there is none, it climbs to the parent
				// and takes the parent's next sibling, and so on. If nothing is found, it falls
				// back to the last root node.
				TreeNode selectTmp = _menuStructureTreeView.SelectedNode;

				TreeNode selectNext = selectTmp.NextNode;
				while (selectNext == null)
				{
					selectTmp = selectTmp.Parent;
					if (selectTmp == null)
					{
						break;
					}
					selectNext = selectTmp.NextNode;
				}
				if (selectNext == null && _menuStructureTreeView.Nodes.Count > 0)
				{
					// Example: deleting the last root node finds no next node anywhere, so it
					// picks the last root, which is that node itself. Its item is no longer in the
					// map after the refill, so nothing ends up selected.
					selectNext = _menuStructureTreeView.Nodes[_menuStructureTreeView.Nodes.Count - 1];
				}

				_customization.MenuStructure.Delete(this.SelectedMenuItem);
				RefillMenuStructure();

				// The Tag still refers to a model object that survives the deletion, and the
				// setter maps it to that object's rebuilt node.
				this.SelectedMenuItem = selectNext != null ? selectNext.Tag as MenuItem : null;
			}
			catch
			{
			}
		}

		/// <summary>
		/// The model moves first. Then the existing node is moved in place instead of rebuilding
		/// the tree. A node at index 2 is removed and reinserted at index 1. Index 0 cannot occur
		/// because CanMoveUp disables the button there.
		/// </summary>
		private void _moveUpButton_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem menuItem = this.SelectedMenuItem;
				_customization.MenuStructure.MoveUp(menuItem);

				TreeNode node = _menuStructureTreeView.SelectedNode;

				TreeNodeCollection parentNodes = node.Parent != null ? node.Parent.Nodes : _menuStructureTreeView.Nodes;
				int pos = node.Index;

				parentNodes.RemoveAt(pos);
				parentNodes.Insert(pos - 1, node);

				// The map still points to this same node object, so reselecting by item finds the
				// moved node.
				this.SelectedMenuItem = menuItem;
			}
			catch
			{
			}
		}

		private void _moveDownButton_Click(object sender, EventArgs e)
		{
			try
			{
				MenuItem menuItem = this.SelectedMenuItem;
				_customization.MenuStructure.MoveDown(menuItem);

				TreeNode node = _menuStructureTreeView.SelectedNode;

				TreeNodeCollection parentNodes = node.Parent != null ? node.Parent.Nodes : _menuStructureTreeView.Nodes;
				int pos = node.Index;

				parentNodes.RemoveAt(pos);
				// This mirrors MoveUp. A node at index 1 is reinserted at index 2, and CanMoveDown
				// has already ruled out the last position.
				parentNodes.Insert(pos + 1, node);

				this.SelectedMenuItem = menuItem;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Inline editing is always cancelled. For popup items, CustomizationTextDialog edits the
		/// item's texts directly instead. Other kinds of item simply cannot be renamed here.
		/// </summary>
		private void _menuStructureTreeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			if (e.Node != null)
			{
				MenuItem item = e.Node.Tag as MenuItem;
				System.Diagnostics.Debug.Assert(item != null); // only popup menu items have a tree node

				if (item is PopupMenuItem)
				{
					CustomizationTextDialog dialog = new CustomizationTextDialog();
					dialog.Initialize((PopupMenuItem)item);
					dialog.ShowDialog(this);
				}
				e.CancelEdit = true; // the texts are edited by another dialog
			}
		}

		private void _menuStructureTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{	
			// Label is null when no new text was committed, so only a real label is copied into
			// the popup's Text.
			if (e.Node != null && e.Label != null)
			{
				PopupMenuItem item = e.Node.Tag as PopupMenuItem;
				if (item != null)
				{
					item.Text = e.Label;
				}
			}
		}

		private void _menuCommandPanel_SelectionChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// The tree is refilled only after a successful load. Any failure shows a fixed localized
		/// message without the exception details. The stream is closed in finally either way.
		/// </summary>
		private void _loadMenuButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{
				if (_loadMenuFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _loadMenuFileDialog.OpenFile();
					_customization.LoadMenuStructure(stream);
					RefillMenuStructure();
				}
			}
			catch
			{
				string message = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotLoadMenu");
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		private void _saveMenuButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{
				if (_saveMenuFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _saveMenuFileDialog.OpenFile();
					_customization.SaveMenuStructure(stream);
				}
			}
			catch (Exception exc)
			{
				// The exception message is formatted into the localized text, unlike the load
				// case.
				string message = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotSaveMenu"), exc.Message);
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		#endregion

		#region Keyboard

		/// <summary>
		/// Builds one row per value in ALL_SHORTCUTS. Column 0 holds the key text and column 1 the
		/// assigned commands, which UpdateShortcutKey fills in. The map is filled before
		/// UpdateShortcutKey is called, because that method looks the row up through it.
		/// </summary>
		private void RefillShortcutKeys()
		{
			try
			{
				_shortcutKeysListView.BeginUpdate();

				_shortcutKeysListView.Items.Clear();
				_shortcutToListViewItem.Clear();

				foreach (Shortcut shortcut in ALL_SHORTCUTS)
				{
					string text = PELTELOR.ElreVia.Controls.CommandBar.CommandBar.GetShortcutText(shortcut);
					ListViewItem item = new ListViewItem(new string[] { text, string.Empty });
					item.Tag = shortcut;
					_shortcutToListViewItem[shortcut] = item;
					_shortcutKeysListView.Items.Add(item);
					UpdateShortcutKey(shortcut);
				}
			}
			finally
			{
				_shortcutKeysListView.EndUpdate();
				foreach (ColumnHeader header in _shortcutKeysListView.Columns)
				{
					// A width of -1 sizes each column to its longest item text.
					header.Width = -1;
				}
			}
			UpdateControlStates();
		}

		/// <summary>
		/// Rewrites column 1 of one shortcut's row as "name (category)" entries joined by "; ". For
		/// example, two assigned commands give "A (X); B (Y)". Commands that cannot be found or
		/// that Common.SafeHidden rejects are left out. A failure on one command skips only that
		/// entry. A shortcut that is not in the map is ignored.
		/// </summary>
		private void UpdateShortcutKey(Shortcut shortcut)
		{
			ListViewItem item = _shortcutToListViewItem[shortcut] as ListViewItem;
			if (item == null)
			{
				return;
			}

			item.SubItems[1].Text = string.Empty;
			Guid[] commandGuids = _customization.Keyboard.GetCommands(shortcut);
			if (commandGuids != null && commandGuids.Length > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (Guid commandGuid in commandGuids)
				{
					try
					{
						ICommand command = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
						if (command == null)
						{
							continue;
						}
						if (Common.SafeHidden(commandGuid, command))
						{
							continue;
						}

						Guid categoryGuid;
						string name;
						// The newest manager interface is tried first, then ICommandManager3, and
						// finally the command's own Category and Name.
						if (APEnvironment.Engine.CommandManager is ICommandManager5)
						{
							ICommandManager5 commandManager5 = (ICommandManager5)APEnvironment.Engine.CommandManager;
							categoryGuid = commandManager5.GetCommandCategory(commandGuid);
							name = commandManager5.GetCommandContextlessName(commandGuid);
						}
						else if (APEnvironment.Engine.CommandManager is ICommandManager3)
						{
							ICommandManager3 commandManager3 = (ICommandManager3)APEnvironment.Engine.CommandManager;
							categoryGuid = commandManager3.GetCommandCategory(commandGuid);
							name = commandManager3.GetCommandName(commandGuid);
						}
						else
						{
							categoryGuid = command.Category;
							name = command.Name;
						}

						ICommandCategory category = APEnvironment.Engine.CommandManager.GetCategory(categoryGuid);
						// The separator goes only between entries, never before the first one.
						if (sb.Length > 0)
						{
							sb.Append("; ");
						}
						sb.AppendFormat("{0} ({1})", name, category.Text);
					}
					catch
					{
					}
				}
				item.SubItems[1].Text = sb.ToString();
			}

			foreach (ColumnHeader header in _shortcutKeysListView.Columns)
			{
				header.Width = -1;
			}
		}

		/// <summary>
		/// Lists the shortcuts assigned to the keyboard panel's command. The list is cleared first,
		/// so having no command, or a failed lookup, leaves it empty.
		/// </summary>
		private void RefillKeys()
		{
			_keysListBox.Items.Clear();
			try
			{
				ICommand command = _keyboardCommandPanel.Command;
				if (command != null)
				{
					Shortcut[] shortcuts = _customization.Keyboard.GetShortcuts(TypeGuidAttribute.FromObject(command).Guid);
					if (shortcuts != null)
					{
						foreach (Shortcut shortcut in shortcuts)
						{
							ShortcutListBoxItem listBoxItem = new ShortcutListBoxItem(shortcut);
							_keysListBox.Items.Add(listBoxItem);
						}
					}
				}
			}
			catch
			{
			}
		}

		private void _keyboardCommandPanel_SelectionChanged(object sender, EventArgs e)
		{
			RefillKeys();
			UpdateControlStates();
		}

		private void _shortcutKeysListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}
		
		/// <summary>
		/// Selecting a key selects and scrolls to its row in the shortcut list. That raises
		/// SelectedIndexChanged, which in turn updates the button states. With multi-selection,
		/// only SelectedItem is followed.
		/// </summary>
		private void _keysListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShortcutListBoxItem selItem = _keysListBox.SelectedItem as ShortcutListBoxItem;
			if (selItem != null)
			{
				this.SelectedShortcut = selItem.Shortcut;
			}
		}

		/// <summary>
		/// Assigns the selected shortcut to the panel's command. Only that shortcut's row is
		/// refreshed, rather than the whole list.
		/// </summary>
		private void _modifyShortcutButton_Click(object sender, EventArgs e)
		{
			try
			{
				Shortcut shortcut = this.SelectedShortcut;
				System.Diagnostics.Debug.Assert(shortcut != Shortcut.None); // control states

				ICommand command = _keyboardCommandPanel.Command;
				System.Diagnostics.Debug.Assert(command != null); // control states
				Guid commandGuid = TypeGuidAttribute.FromObject(command).Guid;

				_customization.Keyboard.AssignShortcut(commandGuid, shortcut);
				UpdateShortcutKey(shortcut);
				UpdateControlStates();
				RefillKeys(); // must update the assigned keys
			}
			catch
			{	
			}
		}

		/// <summary>
		/// Removes the pairing of the panel's command and the selected shortcut, then refreshes the
		/// same three views as Modify.
		/// </summary>
		private void _deleteShortcutButton_Click(object sender, EventArgs e)
		{
			try
			{
				Shortcut shortcut = this.SelectedShortcut;
				ICommand command = _keyboardCommandPanel.Command;
				System.Diagnostics.Debug.Assert(shortcut != Shortcut.None); // control states
				System.Diagnostics.Debug.Assert(command != null); // control states
				Guid commandGuid = TypeGuidAttribute.FromObject(command).Guid;

				_customization.Keyboard.UnassignShortcut(commandGuid, shortcut);
				UpdateShortcutKey(shortcut);
				UpdateControlStates();
				RefillKeys(); // must update the assigned keys
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// On success, the whole shortcut list is rebuilt. Any failure shows a fixed localized
		/// message, and the stream is closed in finally.
		/// </summary>
		private void _loadShortcutsButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{
				if (_loadShortcutFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _loadShortcutFileDialog.OpenFile();
					_customization.LoadKeyboard(stream);
					RefillShortcutKeys();
				}
			}
			catch
			{
				string message = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotLoadShortcuts");
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}


		private void _saveShortcutsButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{

				if (_saveShortcutsFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _saveShortcutsFileDialog.OpenFile();
					_customization.SaveKeyboard(stream);
				}
			}
			catch (Exception exc)
			{
				string message = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotSaveShortcuts"), exc.Message);
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Writes the option at once. It is not part of the snapshot, so Cancel does not undo it.
		/// </summary>
		private void _checkBoxShowShortcuts_CheckedChanged(object sender, EventArgs e)
		{
			OptionsHelper.ShortcutsInTooltips = _checkBoxShowShortcuts.Checked;
		}

		#endregion
		
		#region OK/Cancel/Reset

		/// <summary>
		/// The button's DialogResult closes the form after this handler has restored the snapshot
		/// into _customization.
		/// </summary>
		private void _cancelButton_Click(object sender, EventArgs e)
		{
			Reset();
		}

		private void _resetButton_Click(object sender, EventArgs e)
		{
			ResetToDefaults();
		}	

		private void _menuStructureTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateControlStates();
		}

		private void _menuStructureTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true; // do not allow the menu structure tree to be collapsed
		}

		#endregion
		
		#region Toolbars

		/// <summary>
		/// Label is null when the edit was cancelled. Otherwise the toolbar behind the edited row
		/// takes the new name.
		/// </summary>
		private void _toolbarsListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			try
			{
				if (e.Item >= 0 && e.Label != null)
				{
					ListViewItem item = _toolbarsListView.Items[e.Item];
					Toolbar toolbar = item.Tag as Toolbar;
					if (toolbar != null)
					{
						toolbar.Name = e.Label;
					}
				}
			}
			catch
			{
			}
		}

		private void _toolbarsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, which is why NewValue is used rather
		/// than item.Checked.
		/// </summary>
		private void _toolbarsListView_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			try
			{
				if (e.Index >= 0)
				{
					ListViewItem item = _toolbarsListView.Items[e.Index];
					Toolbar toolbar = item.Tag as Toolbar;
					if (toolbar != null)
					{
						toolbar.Visible = e.NewValue == CheckState.Checked;
					}
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Creates one checkable row per toolbar, with its Visible flag as the check state. Because
		/// the list sorts ascending, the rows appear in name order, not in model order.
		/// </summary>
		private void RefillToolbarStructure()
		{
			try
			{
				_toolbarsListView.BeginUpdate();

				_toolbarsListView.Items.Clear();
				_toolbarToListViewItem.Clear();

				foreach (Toolbar toolbar in _customization.ToolbarStructure.Toolbars)
				{
					ListViewItem item = new ListViewItem(toolbar.Name);
					item.Checked = toolbar.Visible;
					item.Tag = toolbar;
					_toolbarToListViewItem[toolbar] = item;
					_toolbarsListView.Items.Add(item);
				}
			}
			finally
			{
				_toolbarsListView.EndUpdate();
			}
			UpdateControlStates();
		}

		/// <summary>
		/// The new toolbar starts with a placeholder name. It is selected and its inline rename
		/// starts at once, and AfterLabelEdit stores whatever name is typed.
		/// </summary>
		private void _newToolbarButton_Click(object sender, EventArgs e)
		{
			try
			{
				Toolbar toolbar = _customization.ToolbarStructure.NewToolbar("<Toolbar>");
				RefillToolbarStructure();
				this.SelectedToolbar = toolbar;
				ListViewItem item = (ListViewItem)_toolbarToListViewItem[toolbar];
				item.BeginEdit();
			}
			catch
			{
			}
		}

		private void _deleteToolbarButton_Click(object sender, EventArgs e)
		{
			try
			{
				System.Diagnostics.Debug.Assert(this.SelectedToolbar != null);
				ListViewItem viewItem = _toolbarToListViewItem[this.SelectedToolbar] as ListViewItem;
				System.Diagnostics.Debug.Assert(viewItem != null);
				// The neighbour is picked in display order: the next row, else the previous row,
				// else none. Example: with three rows, deleting index 2 selects index 1. With a
				// single row, nextItem is null.
				int index = _toolbarsListView.Items.IndexOf(viewItem);

				ListViewItem nextItem;
				if (index < _toolbarsListView.Items.Count - 1)
				{
					nextItem = _toolbarsListView.Items[index + 1];
				}
				else if (index > 0)
				{
					nextItem = _toolbarsListView.Items[index - 1];
				}
				else
				{
					nextItem = null;
				}
				_customization.ToolbarStructure.Delete(this.SelectedToolbar);
				// The Tag is read before the refill discards the rows, and the setter then maps
				// the toolbar to its new row.
				Toolbar newToolbar = nextItem != null ? nextItem.Tag as Toolbar : null;
				RefillToolbarStructure();
				this.SelectedToolbar = newToolbar;
			}
			catch
			{
			}
		}

		/// <summary>
		/// The toolbar list is rebuilt only after a successful load. Failures show a fixed
		/// localized message.
		/// </summary>
		private void _loadToolbarsButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{
				if (_loadToolbarsFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _loadToolbarsFileDialog.OpenFile();
					_customization.LoadToolbarStructure(stream);
					RefillToolbarStructure();
				}
			}
			catch
			{
				string message = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotLoadToolbars");
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		private void _saveToolbarsButton_Click(object sender, EventArgs e)
		{
			Stream stream = null;
			try
			{
				if (_saveToolbarsFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					stream = _saveToolbarsFileDialog.OpenFile();
					_customization.SaveToolbarStructure(stream);
				}
			}
			catch (Exception exc)
			{
				string message = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CannotSaveToolbars"), exc.Message);
				APEnvironment.Engine.MessageService.Error(message);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}		
		}

		/// <summary>
		/// Opens the toolbar editor on the shared customization and the selected toolbar. The
		/// editor's window position is restored and stored under a fixed GUID key. The toolbar list
		/// is not refilled afterwards.
		/// </summary>
		private void _editToolbarButton_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Debug.Assert(this.SelectedToolbar != null); // control states
			EditToolbarDialog toolbarDialog = new EditToolbarDialog();
			toolbarDialog.Initialize(_customization, this.SelectedToolbar);
			Guid guid = new Guid("{51EB998B-9CDD-4A6A-9831-D4B43ACA207C}");
			DialogHelper.RestoreStateWithPosition(toolbarDialog, guid);
			toolbarDialog.ShowDialog(this);
			DialogHelper.StoreState(toolbarDialog, guid);
		}

		#endregion

		#region Designer Support

		/// <summary>
		/// Designer-generated code. It creates the controls, applies the localized layout from
		/// resources and wires every event handler that the methods above rely on.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizationDialog));
            this._tabControl = new System.Windows.Forms.TabControl();
            this._menuTabPage = new System.Windows.Forms.TabPage();
            this._newPlaceholderButton = new System.Windows.Forms.Button();
            this._saveMenuButton = new System.Windows.Forms.Button();
            this._loadMenuButton = new System.Windows.Forms.Button();
            this._moveDownButton = new System.Windows.Forms.Button();
            this._moveUpButton = new System.Windows.Forms.Button();
            this._deleteButton = new System.Windows.Forms.Button();
            this._modifyItemButton = new System.Windows.Forms.Button();
            this._newSeparatorButton = new System.Windows.Forms.Button();
            this._newPopupButton = new System.Windows.Forms.Button();
            this._newItemButton = new System.Windows.Forms.Button();
            this._menuStructureTreeView = new System.Windows.Forms.TreeView();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._menuStructureLabel = new System.Windows.Forms.Label();
            this._keyboardTabPage = new System.Windows.Forms.TabPage();
            this._checkBoxShowShortcuts = new System.Windows.Forms.CheckBox();
            this._saveShortcutsButton = new System.Windows.Forms.Button();
            this._loadShortcutsButton = new System.Windows.Forms.Button();
            this._deleteShortcutButton = new System.Windows.Forms.Button();
            this._modifyShortcutButton = new System.Windows.Forms.Button();
            this._keysListBox = new System.Windows.Forms.ListBox();
            this._keysLabel = new System.Windows.Forms.Label();
            this._shortcutKeysListView = new System.Windows.Forms.ListView();
            this._keyHeader = new System.Windows.Forms.ColumnHeader();
            this._categoryHeader = new System.Windows.Forms.ColumnHeader();
            this._commandHeader = new System.Windows.Forms.ColumnHeader();
            this._shortcutKeysLabel = new System.Windows.Forms.Label();
            this._toolbarsTabPage = new System.Windows.Forms.TabPage();
            this._deleteToolbarButton = new System.Windows.Forms.Button();
            this._editToolbarButton = new System.Windows.Forms.Button();
            this._toolbarsListView = new System.Windows.Forms.ListView();
            this._toolbarHeader = new System.Windows.Forms.ColumnHeader();
            this._toolbarsLabel = new System.Windows.Forms.Label();
            this._saveToolbarsButton = new System.Windows.Forms.Button();
            this._loadToolbarsButton = new System.Windows.Forms.Button();
            this._newToolbarButton = new System.Windows.Forms.Button();
            this._loadMenuFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._saveMenuFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._loadShortcutFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._saveShortcutsFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._resetButton = new System.Windows.Forms.Button();
            this._loadToolbarsFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._saveToolbarsFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._menuCommandPanel = new CommandPanel();
            this._keyboardCommandPanel = new CommandPanel();

            this._tabControl.SuspendLayout();
            this._menuTabPage.SuspendLayout();
            this._keyboardTabPage.SuspendLayout();
            this._toolbarsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tabControl
            // 
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Controls.Add(this._menuTabPage);
            this._tabControl.Controls.Add(this._keyboardTabPage);
            this._tabControl.Controls.Add(this._toolbarsTabPage);
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            // 
            // _menuTabPage
            // 
            this._menuTabPage.Controls.Add(this._newPlaceholderButton);
            this._menuTabPage.Controls.Add(this._saveMenuButton);
            this._menuTabPage.Controls.Add(this._loadMenuButton);
            this._menuTabPage.Controls.Add(this._moveDownButton);
            this._menuTabPage.Controls.Add(this._moveUpButton);
            this._menuTabPage.Controls.Add(this._deleteButton);
            this._menuTabPage.Controls.Add(this._modifyItemButton);
            this._menuTabPage.Controls.Add(this._newSeparatorButton);
            this._menuTabPage.Controls.Add(this._newPopupButton);
            this._menuTabPage.Controls.Add(this._newItemButton);
            this._menuTabPage.Controls.Add(this._menuStructureTreeView);
            this._menuTabPage.Controls.Add(this._menuStructureLabel);
            this._menuTabPage.Controls.Add(this._menuCommandPanel);
            resources.ApplyResources(this._menuTabPage, "_menuTabPage");
            this._menuTabPage.Name = "_menuTabPage";
            this._menuTabPage.UseVisualStyleBackColor = true;
            // 
            // _newPlaceholderButton
            // 
            resources.ApplyResources(this._newPlaceholderButton, "_newPlaceholderButton");
            this._newPlaceholderButton.Name = "_newPlaceholderButton";
            this._newPlaceholderButton.Click += new System.EventHandler(this._newPlaceholderButton_Click);
            // 
            // _saveMenuButton
            // 
            resources.ApplyResources(this._saveMenuButton, "_saveMenuButton");
            this._saveMenuButton.Name = "_saveMenuButton";
            this._saveMenuButton.Click += new System.EventHandler(this._saveMenuButton_Click);
            // 
            // _loadMenuButton
            // 
            resources.ApplyResources(this._loadMenuButton, "_loadMenuButton");
            this._loadMenuButton.Name = "_loadMenuButton";
            this._loadMenuButton.Click += new System.EventHandler(this._loadMenuButton_Click);
            // 
            // _moveDownButton
            // 
            resources.ApplyResources(this._moveDownButton, "_moveDownButton");
            this._moveDownButton.Name = "_moveDownButton";
            this._moveDownButton.Click += new System.EventHandler(this._moveDownButton_Click);
            // 
            // _moveUpButton
            // 
            resources.ApplyResources(this._moveUpButton, "_moveUpButton");
            this._moveUpButton.Name = "_moveUpButton";
            this._moveUpButton.Click += new System.EventHandler(this._moveUpButton_Click);
            // 
            // _deleteButton
            // 
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
            // 
            // _modifyItemButton
            // 
            resources.ApplyResources(this._modifyItemButton, "_modifyItemButton");
            this._modifyItemButton.Name = "_modifyItemButton";
            this._modifyItemButton.Click += new System.EventHandler(this._modifyItemButton_Click);
            // 
            // _newSeparatorButton
            // 
            resources.ApplyResources(this._newSeparatorButton, "_newSeparatorButton");
            this._newSeparatorButton.Name = "_newSeparatorButton";
            this._newSeparatorButton.Click += new System.EventHandler(this._newSeparatorButton_Click);
            // 
            // _newPopupButton
            // 
            resources.ApplyResources(this._newPopupButton, "_newPopupButton");
            this._newPopupButton.Name = "_newPopupButton";
            this._newPopupButton.Click += new System.EventHandler(this._newPopupButton_Click);
            // 
            // _newItemButton
            // 
            resources.ApplyResources(this._newItemButton, "_newItemButton");
            this._newItemButton.Name = "_newItemButton";
            this._newItemButton.Click += new System.EventHandler(this._newItemButton_Click);
            // 
            // _menuStructureTreeView
            // 
            resources.ApplyResources(this._menuStructureTreeView, "_menuStructureTreeView");
            this._menuStructureTreeView.HideSelection = false;
            this._menuStructureTreeView.ImageList = this._imageList;
            this._menuStructureTreeView.ItemHeight = 16;
            this._menuStructureTreeView.LabelEdit = true;
            this._menuStructureTreeView.Name = "_menuStructureTreeView";
            this._menuStructureTreeView.ShowLines = false;
            this._menuStructureTreeView.ShowPlusMinus = false;
            this._menuStructureTreeView.ShowRootLines = false;
            this._menuStructureTreeView.BeforeLabelEdit += new NodeLabelEditEventHandler(this._menuStructureTreeView_BeforeLabelEdit);
            this._menuStructureTreeView.AfterLabelEdit += new NodeLabelEditEventHandler(this._menuStructureTreeView_AfterLabelEdit);
            this._menuStructureTreeView.BeforeCollapse += new TreeViewCancelEventHandler(this._menuStructureTreeView_BeforeCollapse);
            this._menuStructureTreeView.AfterSelect += new TreeViewEventHandler(this._menuStructureTreeView_AfterSelect);
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = ColorDepth.Depth24Bit; // default is 8-bit
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _menuStructureLabel
            // 
            resources.ApplyResources(this._menuStructureLabel, "_menuStructureLabel");
            this._menuStructureLabel.Name = "_menuStructureLabel";
            // 
            // _keyboardTabPage
            // 
            this._keyboardTabPage.Controls.Add(this._checkBoxShowShortcuts);
            this._keyboardTabPage.Controls.Add(this._saveShortcutsButton);
            this._keyboardTabPage.Controls.Add(this._loadShortcutsButton);
            this._keyboardTabPage.Controls.Add(this._deleteShortcutButton);
            this._keyboardTabPage.Controls.Add(this._modifyShortcutButton);
            this._keyboardTabPage.Controls.Add(this._keysListBox);
            this._keyboardTabPage.Controls.Add(this._keysLabel);
            this._keyboardTabPage.Controls.Add(this._keyboardCommandPanel);
            this._keyboardTabPage.Controls.Add(this._shortcutKeysListView);
            this._keyboardTabPage.Controls.Add(this._shortcutKeysLabel);
            resources.ApplyResources(this._keyboardTabPage, "_keyboardTabPage");
            this._keyboardTabPage.Name = "_keyboardTabPage";
            this._keyboardTabPage.UseVisualStyleBackColor = true;
            // 
            // _checkBoxShowShortcuts
            // 
            resources.ApplyResources(this._checkBoxShowShortcuts, "_checkBoxShowShortcuts");
            this._checkBoxShowShortcuts.Name = "_checkBoxShowShortcuts";
            this._checkBoxShowShortcuts.UseVisualStyleBackColor = true;
            this._checkBoxShowShortcuts.CheckedChanged += new EventHandler(this._checkBoxShowShortcuts_CheckedChanged);
            // 
            // _saveShortcutsButton
            // 
            resources.ApplyResources(this._saveShortcutsButton, "_saveShortcutsButton");
            this._saveShortcutsButton.Name = "_saveShortcutsButton";
            this._saveShortcutsButton.Click += new System.EventHandler(this._saveShortcutsButton_Click);
            // 
            // _loadShortcutsButton
            // 
            resources.ApplyResources(this._loadShortcutsButton, "_loadShortcutsButton");
            this._loadShortcutsButton.Name = "_loadShortcutsButton";
            this._loadShortcutsButton.Click += new System.EventHandler(this._loadShortcutsButton_Click);
            // 
            // _deleteShortcutButton
            // 
            resources.ApplyResources(this._deleteShortcutButton, "_deleteShortcutButton");
            this._deleteShortcutButton.Name = "_deleteShortcutButton";
            this._deleteShortcutButton.Click += new System.EventHandler(this._deleteShortcutButton_Click);
            // 
            // _modifyShortcutButton
            // 
            resources.ApplyResources(this._modifyShortcutButton, "_modifyShortcutButton");
            this._modifyShortcutButton.Name = "_modifyShortcutButton";
            this._modifyShortcutButton.Click += new System.EventHandler(this._modifyShortcutButton_Click);
            // 
            // _keysListBox
            // 
            resources.ApplyResources(this._keysListBox, "_keysListBox");
            this._keysListBox.Name = "_keysListBox";
            this._keysListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this._keysListBox.Sorted = true;
            this._keysListBox.SelectedIndexChanged += new System.EventHandler(this._keysListBox_SelectedIndexChanged);
            // 
            // _keysLabel
            // 
            resources.ApplyResources(this._keysLabel, "_keysLabel");
            this._keysLabel.Name = "_keysLabel";
            // 
            // _shortcutKeysListView
            // 
            resources.ApplyResources(this._shortcutKeysListView, "_shortcutKeysListView");
            this._shortcutKeysListView.Columns.AddRange(new ColumnHeader[] {
            this._keyHeader,
            this._categoryHeader,
            this._commandHeader});
            this._shortcutKeysListView.FullRowSelect = true;
            this._shortcutKeysListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._shortcutKeysListView.HideSelection = false;
            this._shortcutKeysListView.MultiSelect = false;
            this._shortcutKeysListView.Name = "_shortcutKeysListView";
            this._shortcutKeysListView.UseCompatibleStateImageBehavior = false;
            this._shortcutKeysListView.View = System.Windows.Forms.View.Details;
            this._shortcutKeysListView.SelectedIndexChanged += new System.EventHandler(this._shortcutKeysListView_SelectedIndexChanged);
            // 
            // _keyHeader
            // 
            resources.ApplyResources(this._keyHeader, "_keyHeader");
            // 
            // _categoryHeader
            // 
            resources.ApplyResources(this._categoryHeader, "_categoryHeader");
            // 
            // _commandHeader
            // 
            resources.ApplyResources(this._commandHeader, "_commandHeader");
            // 
            // _shortcutKeysLabel
            // 
            resources.ApplyResources(this._shortcutKeysLabel, "_shortcutKeysLabel");
            this._shortcutKeysLabel.Name = "_shortcutKeysLabel";
            // 
            // _toolbarsTabPage
            // 
            this._toolbarsTabPage.Controls.Add(this._deleteToolbarButton);
            this._toolbarsTabPage.Controls.Add(this._editToolbarButton);
            this._toolbarsTabPage.Controls.Add(this._toolbarsListView);
            this._toolbarsTabPage.Controls.Add(this._toolbarsLabel);
            this._toolbarsTabPage.Controls.Add(this._saveToolbarsButton);
            this._toolbarsTabPage.Controls.Add(this._loadToolbarsButton);
            this._toolbarsTabPage.Controls.Add(this._newToolbarButton);
            resources.ApplyResources(this._toolbarsTabPage, "_toolbarsTabPage");
            this._toolbarsTabPage.Name = "_toolbarsTabPage";
            this._toolbarsTabPage.UseVisualStyleBackColor = true;
            // 
            // _deleteToolbarButton
            // 
            resources.ApplyResources(this._deleteToolbarButton, "_deleteToolbarButton");
            this._deleteToolbarButton.Name = "_deleteToolbarButton";
            this._deleteToolbarButton.Click += new System.EventHandler(this._deleteToolbarButton_Click);
            // 
            // _editToolbarButton
            // 
            resources.ApplyResources(this._editToolbarButton, "_editToolbarButton");
            this._editToolbarButton.Name = "_editToolbarButton";
            this._editToolbarButton.Click += new System.EventHandler(this._editToolbarButton_Click);
            // 
            // _toolbarsListView
            // 
            resources.ApplyResources(this._toolbarsListView, "_toolbarsListView");
            this._toolbarsListView.CheckBoxes = true;
            this._toolbarsListView.Columns.AddRange(new ColumnHeader[] {
            this._toolbarHeader});
            this._toolbarsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._toolbarsListView.HideSelection = false;
            this._toolbarsListView.LabelEdit = true;
            this._toolbarsListView.MultiSelect = false;
            this._toolbarsListView.Name = "_toolbarsListView";
            this._toolbarsListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._toolbarsListView.UseCompatibleStateImageBehavior = false;
            this._toolbarsListView.View = System.Windows.Forms.View.Details;
            this._toolbarsListView.AfterLabelEdit += new LabelEditEventHandler(this._toolbarsListView_AfterLabelEdit);
            this._toolbarsListView.ItemCheck += new ItemCheckEventHandler(this._toolbarsListView_ItemCheck);
            this._toolbarsListView.SelectedIndexChanged += new System.EventHandler(this._toolbarsListView_SelectedIndexChanged);
            // 
            // _toolbarHeader
            // 
            resources.ApplyResources(this._toolbarHeader, "_toolbarHeader");
            // 
            // _toolbarsLabel
            // 
            resources.ApplyResources(this._toolbarsLabel, "_toolbarsLabel");
            this._toolbarsLabel.Name = "_toolbarsLabel";
            // 
            // _saveToolbarsButton
            // 
            resources.ApplyResources(this._saveToolbarsButton, "_saveToolbarsButton");
            this._saveToolbarsButton.Name = "_saveToolbarsButton";
            this._saveToolbarsButton.Click += new System.EventHandler(this._saveToolbarsButton_Click);
            // 
            // _loadToolbarsButton
            // 
            resources.ApplyResources(this._loadToolbarsButton, "_loadToolbarsButton");
            this._loadToolbarsButton.Name = "_loadToolbarsButton";
            this._loadToolbarsButton.Click += new System.EventHandler(this._loadToolbarsButton_Click);
            // 
            // _newToolbarButton
            // 
            resources.ApplyResources(this._newToolbarButton, "_newToolbarButton");
            this._newToolbarButton.Name = "_newToolbarButton";
            this._newToolbarButton.Click += new System.EventHandler(this._newToolbarButton_Click);
            // 
            // _loadMenuFileDialog
            // 
            this._loadMenuFileDialog.DefaultExt = "*.opt.menu";
            resources.ApplyResources(this._loadMenuFileDialog, "_loadMenuFileDialog");
            // 
            // _saveMenuFileDialog
            // 
            this._saveMenuFileDialog.DefaultExt = "*.opt.menu";
            resources.ApplyResources(this._saveMenuFileDialog, "_saveMenuFileDialog");
            // 
            // _loadShortcutFileDialog
            // 
            this._loadShortcutFileDialog.DefaultExt = "*.opt.keyb";
            resources.ApplyResources(this._loadShortcutFileDialog, "_loadShortcutFileDialog");
            // 
            // _saveShortcutsFileDialog
            // 
            this._saveShortcutsFileDialog.DefaultExt = "*.opt.keyb";
            resources.ApplyResources(this._saveShortcutsFileDialog, "_saveShortcutsFileDialog");
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _resetButton
            // 
            resources.ApplyResources(this._resetButton, "_resetButton");
            this._resetButton.Name = "_resetButton";
            this._resetButton.Click += new System.EventHandler(this._resetButton_Click);
            // 
            // _loadToolbarsFileDialog
            // 
            this._loadToolbarsFileDialog.DefaultExt = "*.opt.tbar";
            resources.ApplyResources(this._loadToolbarsFileDialog, "_loadToolbarsFileDialog");
            // 
            // _saveToolbarsFileDialog
            // 
            this._saveToolbarsFileDialog.DefaultExt = "*.opt.tbar";
            resources.ApplyResources(this._saveToolbarsFileDialog, "_saveToolbarsFileDialog");
           
            // 
            // _menuCommandPanel
            // 
            resources.ApplyResources(this._menuCommandPanel, "_menuCommandPanel");
            this._menuCommandPanel.Filter = null;
            this._menuCommandPanel.Name = "_menuCommandPanel";
            this._menuCommandPanel.SelectionChanged += new System.EventHandler(this._menuCommandPanel_SelectionChanged);
            // 
            // _keyboardCommandPanel
            // 
            resources.ApplyResources(this._keyboardCommandPanel, "_keyboardCommandPanel");
            this._keyboardCommandPanel.Filter = null;
            this._keyboardCommandPanel.Name = "_keyboardCommandPanel";
            this._keyboardCommandPanel.SelectionChanged += new System.EventHandler(this._keyboardCommandPanel_SelectionChanged);
            // 
            // CustomizationDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._resetButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._tabControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomizationDialog";
            this.ShowInTaskbar = false;
            this._tabControl.ResumeLayout(false);
            this._menuTabPage.ResumeLayout(false);
            this._menuTabPage.PerformLayout();
            this._keyboardTabPage.ResumeLayout(false);
            this._keyboardTabPage.PerformLayout();
            this._toolbarsTabPage.ResumeLayout(false);
            this._toolbarsTabPage.PerformLayout();
            this.ResumeLayout(false);
		}

		private System.Windows.Forms.TabControl _tabControl;
		private System.Windows.Forms.TabPage _menuTabPage;
		private System.Windows.Forms.TabPage _keyboardTabPage;
		private System.Windows.Forms.TabPage _toolbarsTabPage;
		// menu structure
		private Label _menuStructureLabel;
		/// <summary>
		/// Each node's Tag holds its MenuItem. Label editing is enabled, but BeforeLabelEdit always
		/// cancels it.
		/// </summary>
		private TreeView _menuStructureTreeView;
		private ImageList _imageList;
		private System.Windows.Forms.Button _newItemButton;
		private System.Windows.Forms.Button _newPopupButton;
		private System.Windows.Forms.Button _newSeparatorButton;
		private System.Windows.Forms.Button _modifyItemButton;
		private System.Windows.Forms.Button _deleteButton;
		private System.Windows.Forms.Button _moveUpButton;
		private System.Windows.Forms.Button _moveDownButton;
		private System.Windows.Forms.Button _newPlaceholderButton;
		private OpenFileDialog _loadMenuFileDialog;
		private SaveFileDialog _saveMenuFileDialog;
		// keyboard (shortcuts)
		private Label _shortcutKeysLabel;
		private ColumnHeader _keyHeader;
        /// <summary>
        /// Command pickers. The menu panel drives the new, modify and placeholder buttons, and the
        /// keyboard panel drives RefillKeys.
        /// </summary>
        private CommandPanel _menuCommandPanel;
		private CommandPanel _keyboardCommandPanel;
        private Label _keysLabel;
        /// <summary>
        /// A sorted, multi-select list of ShortcutListBoxItem entries for the keyboard panel's
        /// current command.
        /// </summary>
        private ListBox _keysListBox;
		private System.Windows.Forms.Button _saveMenuButton;
		private System.Windows.Forms.Button _loadMenuButton;
		private System.Windows.Forms.Button _modifyShortcutButton;
		private System.Windows.Forms.Button _deleteShortcutButton;
		private System.Windows.Forms.Button _saveShortcutsButton;
		private System.Windows.Forms.Button _loadShortcutsButton;
		/// <summary>
		/// A single-select detail list with one row per shortcut. Each row's Tag holds its Shortcut
		/// value.
		/// </summary>
		private ListView _shortcutKeysListView;
		private ColumnHeader _categoryHeader;
		private ColumnHeader _commandHeader;
		private OpenFileDialog _loadShortcutFileDialog;
		private SaveFileDialog _saveShortcutsFileDialog;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _resetButton;
		// toolbars
		private System.Windows.Forms.Button _saveToolbarsButton;
		private System.Windows.Forms.Button _loadToolbarsButton;
		private System.Windows.Forms.Button _newToolbarButton;
		private System.Windows.Forms.Label _toolbarsLabel;
		/// <summary>
		/// A checkable list sorted by name. Each row's Tag holds its Toolbar, the check state
		/// mirrors Visible, and labels can be edited inline.
		/// </summary>
		private ListView _toolbarsListView;
		private ColumnHeader _toolbarHeader;
		private System.Windows.Forms.Button _editToolbarButton;
		private System.Windows.Forms.Button _deleteToolbarButton;
		private OpenFileDialog _loadToolbarsFileDialog;
		private SaveFileDialog _saveToolbarsFileDialog;
		private CheckBox _checkBoxShowShortcuts;
		private System.ComponentModel.IContainer components;

		#endregion

	}
}
