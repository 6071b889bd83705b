/*
 * Lets the user edit the main window's menu structure, toolbars, keyboard shortcuts and command
 * icons on four tab pages, all through the Customization object the main form holds. OnLoad first
 * serializes that object to an in-memory XML backup. It then binds tree models and command panels
 * to the object's parts and caches its keyboard and icon configuration. Each tab's handlers call
 * into its model or configuration, then recompute which buttons are enabled from the current
 * selection. Cancel fills the same object back from the backup, while OK only closes the dialog.
 * Shortcut capture depends on the main form passing key-down messages to HandleWmKeyDown, which
 * stores a pending shortcut that the Assign button commits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_dlg_customize_menu.htm")]
	public class CustomizationDialog2 : Form
	{
		/// <summary>
		/// Tree model over the customization's menu structure; LoadMenuFile rebuilds it and rebinds
		/// the view, so handlers read this field each time rather than keeping their own copy.
		/// </summary>
		private MenuTreeTableModel			_menuTreeTableModel;
		/// <summary>
		/// Tree model over the toolbar structure; LoadToolbarsFile rebuilds it the same way.
		/// </summary>
		private ToolbarTreeTableModel		_toolbarTreeTableModel;
		/// <summary>
		/// Cached reference to the customization's keyboard map; it is re-read after a keyboard
		/// file is loaded.
		/// </summary>
		private Keyboard					_keyboard;
		/// <summary>
		/// Shortcut captured in the text box but not yet assigned, with Shortcut.None meaning
		/// nothing is pending. It takes precedence over the combo box in SelectedShortcut and is
		/// cleared after Assign, Remove or a keyboard load.
		/// </summary>
		private Shortcut					_pendingShortcut;
		/// <summary>
		/// Taken from the menu structure, so a menu load changes its source and LoadMenuFile
		/// re-reads it.
		/// </summary>
		private CommandIconConfiguration	_commandIconConfiguration;
		/// <summary>
		/// XML snapshot of the whole customization taken in OnLoad; Cancel refills the live
		/// customization from these bytes.
		/// </summary>
		private byte[]						_oldCustomization;
		
		#region Initialization

		/// <summary>
		/// Only builds the controls; binding to the customization is done in OnLoad.
		/// </summary>
		public CustomizationDialog2()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			//load customization
			Customization c = ((MainForm)APEnvironment.Engine.Frame).Customization;

			//make a backup
			using (ChunkedMemoryStream buf = new ChunkedMemoryStream())
			{
				using (new WaitCursor(this))
				{
					// Saving happens before any model is created, so the backup matches the state
					// when the dialog opened; ToArray copies the bytes out before the stream is
					// disposed.
					IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
					Debug.Assert(writer != null);
					writer.Initialize(buf, System.Text.Encoding.UTF8);
					writer.Save(c);
					_oldCustomization = buf.ToArray();
				}
			}

			#region Init Menu-Page

				//set menu model
				_menuTreeTableModel = new MenuTreeTableModel(c.MenuStructure);
				// Assigning Model makes the view show the structure; button states are computed at
				// the end of OnLoad.
				_menuTreeTableView.Model = _menuTreeTableModel;

			#endregion

			#region Init Toolbars-Page

				//set toolbar model
				_toolbarTreeTableModel = new ToolbarTreeTableModel(c.ToolbarStructure);
				_toolbarTreeTableView.Model = _toolbarTreeTableModel;

			#endregion

			#region Init Keyboard-Page
			
				//save keyboard
				_keyboard = c.Keyboard;

				//init command panel
				_keyboardCommandPanel.Initialize(null, false);
			
			#endregion

			#region Init CommandIcon-Page

				// save commandIconConfiguration
				_commandIconConfiguration = c.MenuStructure.CommandIconConfiguration;

				// init command panel
				_cmdIconCommandPanel2.Initialize(null, false);

			#endregion

			// Runs after every page is bound, so the first button states reflect whatever is
			// selected after binding.
			UpdateControlStates();
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Gets selected single menu structure node (or null).
		/// </summary>
		private ITreeTableNode SelectedSingleMenuNode
		{
			get{return GetSelectedSingleNode(_menuTreeTableView);}
		}

		/// <summary>
		/// Gets selected single toolbar structure node (or null).
		/// </summary>
		private ITreeTableNode SelectedSingleToolbarNode
		{
			get{return GetSelectedSingleNode(_toolbarTreeTableView);}
		}

		/// <summary>
		/// Gets the GUID of command selected in the command list in the keyboard tab page (or Guid.Empty).
		/// </summary>
		private Guid SelectedSingleKeyboardCommandGuid
		{
			get
			{
				// Returns the first GUID the panel reports and ignores any others; with none
				// selected the loop body never runs and Guid.Empty is returned.
				foreach (Guid guid in _keyboardCommandPanel.SelectedCommandGuids)
					return guid;
				return Guid.Empty;
			}
		}

		/// <summary>
		/// Gets the shortcut selected in the keyboard tab page.
		/// </summary>
		private Shortcut SelectedShortcut
		{
			get
			{
				//pending
				if (_pendingShortcut != Shortcut.None)
					return _pendingShortcut;

				//selected
				object o = _keyboardShortcutsForCommandComboBox.SelectedItem;
				if (o != null)
					return (Shortcut)o;
				
				//not selected
				return Shortcut.None;
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Returns single selected node (or null).
		/// </summary>
		private static ITreeTableNode GetSelectedSingleNode(TreeTableView view)
		{
			// Any selection count other than one gives a null view node.
			TreeTableViewNode viewNode = (view.SelectedNodes.Count == 1) ? view.SelectedNodes[0] : null;
			return view.GetModelNode(viewNode);
		}

		/// <summary>
		/// Returns selected nodes.
		/// </summary>
		private ITreeTableNode[] GetSelectedMenuNodes()
		{
			return GetSelectedNodes(_menuTreeTableView);
		}

		/// <summary>
		/// Returns selected nodes.
		/// </summary>
		private ITreeTableNode[] GetSelectedToolbarNodes()
		{
			return GetSelectedNodes(_toolbarTreeTableView);
		}

		/// <summary>
		/// Returns selected nodes.
		/// </summary>
		private static ITreeTableNode[] GetSelectedNodes(TreeTableView view)
		{
			LList<ITreeTableNode> nodes = new LList<ITreeTableNode>();
			foreach (TreeTableViewNode viewNode in view.SelectedNodes)
			{
				ITreeTableNode node = view.GetModelNode(viewNode);
				// View nodes without a model node are skipped, so the array can be shorter than
				// the selection.
				if (node != null)
					nodes.Add(node);
			}
			return nodes.ToArray();
		}

		/// <summary>
		/// Sets the selected nodes.
		/// </summary>
		private void SetSelectedMenuNodes(IEnumerable<ITreeTableNode> nodes)
		{
			SetSelectedNodes(_menuTreeTableView, nodes);
		}

		/// <summary>
		/// Sets the selected nodes.
		/// </summary>
		private void SetSelectedToolbarNodes(IEnumerable<ITreeTableNode> nodes)
		{
			SetSelectedNodes(_toolbarTreeTableView, nodes);
		}

		/// <summary>
		/// Sets the selected nodes.
		/// </summary>
		private static void SetSelectedNodes(TreeTableView view, IEnumerable<ITreeTableNode> nodes)
		{
			// The existing selection is cleared first, so only the given nodes end up selected.
			view.DeselectAll();
			TreeTableViewNode lastViewNode = null;
			foreach (ITreeTableNode node in nodes)
			{
				// lastViewNode is overwritten on each pass, so only the last node decides focus:
				// if it has no view node, nothing is focused or scrolled into view, even when
				// earlier nodes were selected.
				lastViewNode = view.GetViewNode(node);
				if (lastViewNode != null)
					lastViewNode.Selected = true;
			}
			if (lastViewNode != null)
			{
				lastViewNode.Focus(0);
				lastViewNode.EnsureVisible(0);
			}
			// The view itself takes focus, so keyboard input goes to the tree after an add or
			// move.
			view.Select();
			view.Focus();
		}

		/// <summary>
		/// Updates all control states.
		/// </summary>
		private void UpdateControlStates()
		{
			// Command icon buttons are not touched here; UpdateCommandIconsControlStates handles
			// them separately.
			UpdateMenuControlStates();
			UpdateToolbarControlStates();
			UpdateKeyboardControlStates();
		}

		/// <summary>
		/// Updates menu control states.
		/// </summary>
		private void UpdateMenuControlStates()
		{
			//single selection?
			bool singleSelected = _menuTreeTableView.SelectedNodes.Count == 1;

			//single selected is popup menu?
			bool singleSelectedIsPopupMenu = false;
			bool singleSelectedHasParent = false;
			if (singleSelected)
			{
				// Parent null means a top-level entry, which cannot take commands or separators.
				ITreeTableNode node = _menuTreeTableView.GetModelNode(_menuTreeTableView.SelectedNodes[0]);
				if (node is PopupMenuTreeTableNode)
					singleSelectedIsPopupMenu = true;
				if (node.Parent != null)
					singleSelectedHasParent = true;
			}

			//anything selected?
			bool anythingSelected = false;
			// Delete is enabled when at least one selected node is a command, missing command,
			// separator or popup menu; other node kinds on their own leave it disabled.
			foreach (TreeTableViewNode viewNode in _menuTreeTableView.SelectedNodes)
			{
				ITreeTableNode node = _menuTreeTableView.GetModelNode(viewNode);
				if (node is CommandTreeTableNode2
				 || node is MissingCommandTreeTableNode
				 || node is SeparatorTreeTableNode
				 || node is PopupMenuTreeTableNode)
				{
					anythingSelected = true;
					break;
				}
			}

			//all selected can be moved?
			bool movableSelectedUp = anythingSelected;
			bool movableSelectedDown = anythingSelected;
			foreach (TreeTableViewNode viewNode in _menuTreeTableView.SelectedNodes)
			{
				ITreeTableNode node = _menuTreeTableView.GetModelNode(viewNode);
				int index;
				int moveUpMinIndex;
				int moveDownMaxIndex;
				if (node.Parent == null)
				{
					// Top-level nodes have no Parent, so their index and sibling count come from
					// the model's Sentinel.
					index = _menuTreeTableModel.Sentinel.GetIndex(node);
					moveUpMinIndex = 0;
					// Example with four siblings at indices 0 to 3: moveDownMaxIndex is 2, so
					// indices 0 and 1 can move down while 2 and 3 cannot, and index 0 cannot move
					// up because 0 - 1 < 0.
					moveDownMaxIndex = _menuTreeTableModel.Sentinel.ChildCount - 2;
				}
				else
				{
					index = node.Parent.GetIndex(node);
					moveUpMinIndex = 0;
					moveDownMaxIndex = node.Parent.ChildCount - 2;
				}
				
				// A negative index means the node was not found among its siblings, which blocks
				// both directions.
				if (index < 0)
				{
					movableSelectedUp = false;
					movableSelectedDown = false;
				}
				if ((index - 1) < moveUpMinIndex)
					movableSelectedUp = false;
				if ((index + 1) > moveDownMaxIndex)
					movableSelectedDown = false;

				// Once both directions are vetoed no later node can enable them again, so the loop
				// stops early.
				if (!movableSelectedUp
				 && !movableSelectedDown)
					break;
			}
						
			//update
			_menuAddCommandButton.Enabled			= singleSelectedHasParent;
			_menuAddSeparatorButton.Enabled			= singleSelectedHasParent;
			_menuAddPopupMenuButton.Enabled			= singleSelected;
			_menuEditPopupMenuButton.Enabled		= singleSelectedIsPopupMenu;
			_menuDeleteButton.Enabled				= anythingSelected;
			_menuMoveUpButton.Enabled				= movableSelectedUp;
			_menuMoveDownButton.Enabled				= movableSelectedDown;

			// Reset, load and save work on whole structures, so they stay enabled whatever is
			// selected.
			_menuResetButton.Enabled				= true;
			_menuLoadButton.Enabled					= true;
			_menuSaveButton.Enabled					= true;
		}

		/// <summary>
		/// Updates toolbar control states.
		/// </summary>
		private void UpdateToolbarControlStates()
		{
			//single selection?
			bool singleSelected = _toolbarTreeTableView.SelectedNodes.Count == 1;

			//single selected type?
			bool singleSelectedRoot = false;
			bool singleSelectedChild = false;
			bool singleSelectedNodeVisible = false;
			if (singleSelected)
			{
				ITreeTableNode node = _toolbarTreeTableView.GetModelNode(_toolbarTreeTableView.SelectedNodes[0]);
				// A root node enables Add Toolbar and Toggle; a visibility value is read only when
				// that root is a ToolbarTreeTableNode.
				if (node.Parent == null)
				{
					singleSelectedRoot = true;
					if (node is ToolbarTreeTableNode)
						singleSelectedNodeVisible = ((ToolbarTreeTableNode)node).Toolbar.Visible;
				}
				else
					singleSelectedChild = true;
			}

			//anything selected?
			bool anythingSelected = false;
			foreach (TreeTableViewNode viewNode in _toolbarTreeTableView.SelectedNodes)
			{
				ITreeTableNode node = _toolbarTreeTableView.GetModelNode(viewNode);
				// Same rule as on the menu page, except that toolbars count as deletable instead
				// of popup menus.
				if (node is CommandTreeTableNode2
				 || node is MissingCommandTreeTableNode
				 || node is SeparatorTreeTableNode
				 || node is ToolbarTreeTableNode)
				{
					anythingSelected = true;
					break;
				}
			}

			//all selected can be moved?
			bool movableSelectedUp = anythingSelected;
			bool movableSelectedDown = anythingSelected;
			foreach (TreeTableViewNode viewNode in _toolbarTreeTableView.SelectedNodes)
			{
				ITreeTableNode node = _toolbarTreeTableView.GetModelNode(viewNode);
				int index;
				int moveUpMinIndex;
				int moveDownMaxIndex;
				// Same index bounds as on the menu page; the toolbar model's Sentinel serves as
				// the parent of top-level nodes.
				if (node.Parent == null)
				{
					index = _toolbarTreeTableModel.Sentinel.GetIndex(node);
					moveUpMinIndex = 0;
					moveDownMaxIndex = _toolbarTreeTableModel.Sentinel.ChildCount - 2;
				}
				else
				{
					index = node.Parent.GetIndex(node);
					moveUpMinIndex = 0;
					moveDownMaxIndex = node.Parent.ChildCount - 2;
				}

				if (index < 0)
				{
					movableSelectedUp = false;
					movableSelectedDown = false;
				}
				if ((index - 1) < moveUpMinIndex)
					movableSelectedUp = false;
				if ((index + 1) > moveDownMaxIndex)
					movableSelectedDown = false;

				if (!movableSelectedUp
				 && !movableSelectedDown)
					break;
			}
						
			//update
			_toolbarAddToolbarButton.Enabled		= singleSelectedRoot;
			_toolbarAddCommandButton.Enabled		= singleSelectedChild;
			_toolbarAddSeparatorButton.Enabled		= singleSelectedChild;
			_toolbarDeleteButton.Enabled			= anythingSelected;
			_toolbarMoveUpButton.Enabled			= movableSelectedUp;
			_toolbarMoveDownButton.Enabled			= movableSelectedDown;

			_toolbarResetButton.Enabled				= true;
			_toolbarLoadButton.Enabled				= true;
			_toolbarSaveButton.Enabled				= true;

			_toolbarToggleButton.Enabled			= singleSelectedRoot;
			// The caption offers the opposite of the current state: Hide for a visible toolbar,
			// and Show otherwise, including when no toolbar node is selected.
			_toolbarToggleButton.Text				= singleSelectedNodeVisible ? Strings.Hide : Strings.Show;
		}

		/// <summary>
		/// Updates keyboard control states.
		/// </summary>
		private void UpdateKeyboardControlStates()
		{
			// Assign needs a captured shortcut; Remove needs a shortcut chosen in the command's
			// list, whether or not one is pending.
			bool isKeyPending = (_pendingShortcut != Shortcut.None);
			bool isKeySelected = (_keyboardShortcutsForCommandComboBox.SelectedIndex >= 0);

			_keyboardAssignButton.Enabled		= isKeyPending;
			_keyboardRemoveButton.Enabled		= isKeySelected;
		}

		#endregion

		#region Eventhandlers

			#region General

		private void OnMenuTreeTableViewSelectionChanged(object sender, EventArgs e)
		{
			// Recomputes the states of all three pages, not only the menu page.
			UpdateControlStates();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			using (new WaitCursor(this))
			{
				//load backup
				Customization c = ((MainForm)APEnvironment.Engine.Frame).Customization;

				// Filling the existing Customization object instead of replacing it keeps the main
				// form's reference unchanged; the dialog then closes through the button's Cancel
				// DialogResult.
				ChunkedMemoryStream buf = new ChunkedMemoryStream(_oldCustomization);
				IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
				Debug.Assert(reader != null);
				reader.Initialize(buf);
				reader.Fill(c);
				buf.Close();
			}
		}

			#endregion

			#region Menu-Tab

		private void OnMenuAddCommandButtonClick(object sender, EventArgs e)
		{
			AddCommandDialog dialog = new AddCommandDialog();
			// The filter keeps every command that is not an ITextCommand, so text commands cannot
			// be added to menus.
			dialog.Initialize(delegate(ICommand command) { return !(command is ITextCommand); });

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				//add the sub-commands to command-structure
				IEnumerable<ITreeTableNode> nodes = _menuTreeTableModel.AddCommands(dialog.SelectedCommandGuids, SelectedSingleMenuNode);
				// The newly added nodes become the selection and are focused and scrolled into
				// view.
				SetSelectedMenuNodes(nodes);
			}
		}

		private void OnMenuAddSeparatorButtonClick(object sender, EventArgs e)
		{
			//add separators to command-structure
			IEnumerable<ITreeTableNode> nodes = _menuTreeTableModel.AddSeparator(SelectedSingleMenuNode);
			SetSelectedMenuNodes(nodes);
		}

		private void OnMenuAddPopupMenuButtonClick(object sender, EventArgs e)
		{
			PopupMenuDialog dialog = new PopupMenuDialog();
			dialog.InitializeAdd();
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				//get dialog result
				string unlocalizedText;
				IDictionary<CultureInfo, string> localizedTexts;
				dialog.GetResult(out unlocalizedText, out localizedTexts);

				//add the popup menu to command-structure
				IEnumerable<ITreeTableNode> nodes = _menuTreeTableModel.AddPopupMenu(unlocalizedText, localizedTexts, SelectedSingleMenuNode);
				SetSelectedMenuNodes(nodes);
			}
		}

		private void OnMenuEditPopupMenuButtonClick(object sender, EventArgs e)
		{
			// Returns without doing anything unless exactly one popup menu node is selected.
			PopupMenuTreeTableNode node = SelectedSingleMenuNode as PopupMenuTreeTableNode;
			if (node == null)
				return;

			//get current text and localized texts (as dictionary)
			string unlocalizedText = node.Item.Text;
			IDictionary<CultureInfo, string> localizedTexts = new LDictionary<CultureInfo, string>();
			// Builds a culture-to-text map from the item's existing localizations, so the dialog
			// opens with the current values.
			foreach (CultureInfo culture in node.Item.GetLocalizationCultures())
			{
				localizedTexts[culture] = node.Item.GetLocalizedText(culture, false);
			}

			//show dialog
			PopupMenuDialog dialog = new PopupMenuDialog();
			dialog.InitializeEdit(unlocalizedText, localizedTexts);
			// On OK the results overwrite the locals and are applied to the node that is selected
			// at that point, looked up again through SelectedSingleMenuNode.
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				//get dialog result
				dialog.GetResult(out unlocalizedText, out localizedTexts);

				//edit the popup menu
				_menuTreeTableModel.ChangePopupMenu(SelectedSingleMenuNode as PopupMenuTreeTableNode, unlocalizedText, localizedTexts);
			}
		}

		private void OnMenuTreeTableViewDoubleClick(object sender, EventArgs e)
		{
			// A double-click edits only when the edit button is enabled, that is when exactly one
			// popup menu node is selected.
			if (_menuEditPopupMenuButton.Enabled)
				OnMenuEditPopupMenuButtonClick(this, EventArgs.Empty);
		}

		private void OnMenuDeleteButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedMenuNodes();
			// Deleted nodes are not selected again afterwards.
			_menuTreeTableModel.Delete(nodes);
		}

		private void OnMenuMoveUpButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedMenuNodes();
			_menuTreeTableModel.MoveUp(nodes);
			// The same model nodes are selected again after the move, so the user can press Move
			// repeatedly on the same items.
			SetSelectedMenuNodes(nodes);
		}

		private void OnMenuMoveDownButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedMenuNodes();
			_menuTreeTableModel.MoveDown(nodes);
			SetSelectedMenuNodes(nodes);
		}

		private void OnMenuResetButtonClick(object sender, EventArgs e)
		{
			// Reset loads the standard menu file through the same LoadMenuFile path as the Load
			// button.
			string standardPath = Common.GetStandardOptMenuPath(null, true);
			LoadMenuFile(standardPath);
			UpdateControlStates();
		}

		private void OnMenuLoadButtonClick(object sender, EventArgs e)
		{
			if (_loadMenuFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				LoadMenuFile(_loadMenuFileDialog.FileName);
				UpdateControlStates();
			}
		}

		private void OnMenuSaveButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (_saveMenuFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					// Any exception from the dialog, from creating the file or from writing the
					// structure is shown through the message service instead of propagating.
					using (Stream stream = AuthFile.Create(_saveMenuFileDialog.FileName))
					{
						using (new WaitCursor(this))
						{
							((MainForm)APEnvironment.Engine.Frame).Customization.SaveMenuStructure(stream);
						}
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

		private void LoadMenuFile(string path)
		{
			try
			{
				// The file is loaded into the shared customization first, then a fresh model is
				// built over it and bound. If an exception comes before the rebind, the message is
				// shown and the previous model stays bound.
				using (Stream stream = AuthFile.OpenRead(path))
				{
					using (new WaitCursor(this))
					{
						Customization c = ((MainForm)APEnvironment.Engine.Frame).Customization;
						c.LoadMenuStructure(stream);
						_menuTreeTableModel = new MenuTreeTableModel(c.MenuStructure);
						_menuTreeTableView.Model = _menuTreeTableModel;
						// The menu data holds the command icons, so they are re-read as well.
						_commandIconConfiguration = c.MenuStructure.CommandIconConfiguration;
						UpdateCommandIconsControlStates();
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

			#endregion

			#region Toolbars-Tab

		private void OnToolbarAddToolbarButton(object sender, EventArgs e)
		{
			//add toolbar
			IEnumerable<ITreeTableNode> nodes = _toolbarTreeTableModel.AddToolbar(SelectedSingleToolbarNode);
			// The new node or nodes are selected; if exactly one ended up selected, its first
			// column is opened for editing so the toolbar can be named at once.
			SetSelectedToolbarNodes(nodes);

			//start edit of toolbarname
			if (_toolbarTreeTableView.SelectedNodes.Count == 1)
				_toolbarTreeTableView.SelectedNodes[0].BeginEdit(0);
		}

		private void OnToolbarAddCommandButtonClick(object sender, EventArgs e)
		{
			AddCommandDialog dialog = new AddCommandDialog();
			dialog.Initialize(delegate(ICommand command)
			                                	{
			                                		// The filter admits commands that have a large or
			                                		// small icon, text commands, and commands with an
			                                		// icon in the icon configuration. When the command
			                                		// manager implements ICommandManager3, icons are
			                                		// looked up there by the command's type GUID;
			                                		// otherwise the command's own LargeIcon and
			                                		// SmallIcon are checked.
			                                		return APEnvironment.Engine.CommandManager is ICommandManager3
			                                		       	?
			                                		       		((ICommandManager3) APEnvironment.Engine.CommandManager).
			                                		       			GetCommandLargeIcon(
			                                		       				TypeGuidAttribute.FromObject(command).Guid) !=
			                                		       		null
			                                		       		||
			                                		       		((ICommandManager3) APEnvironment.Engine.CommandManager).
			                                		       			GetCommandSmallIcon
			                                		       			(TypeGuidAttribute.FromObject(command).Guid) != null
			                                		       		||
			                                		       		command is ITextCommand
			                                		       		||
			                                		       		_commandIconConfiguration.
			                                		       			HasAnyCommandIcon(
			                                		       				TypeGuidAttribute.FromObject(command).Guid)
			                                		       		:
			                                		       			command.LargeIcon != null
			                                		       			||
			                                		       			command.SmallIcon != null
			                                		       			||
			                                		       			command is ITextCommand
			                                		       			||
			                                		       			_commandIconConfiguration.HasAnyCommandIcon(
			                                		       				TypeGuidAttribute.FromObject(command).Guid);
			                                	});

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				//add the sub-commands to command-structure
				IEnumerable<ITreeTableNode> nodes = _toolbarTreeTableModel.AddCommands(dialog.SelectedCommandGuids, SelectedSingleToolbarNode);
				SetSelectedToolbarNodes(nodes);
			}
		}

		private void OnToolbarAddSeparatorButtonClick(object sender, EventArgs e)
		{
			//add separators to command-structure
			IEnumerable<ITreeTableNode> nodes = _toolbarTreeTableModel.AddSeparator(SelectedSingleToolbarNode);
			SetSelectedToolbarNodes(nodes);
		}

		private void OnToolbarDeleteButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedToolbarNodes();
			_toolbarTreeTableModel.Delete(nodes);
		}

		private void OnToolbarMoveUpButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedToolbarNodes();
			_toolbarTreeTableModel.MoveUp(nodes);
			SetSelectedToolbarNodes(nodes);
		}

		private void OnToolbarMoveDownButtonClick(object sender, EventArgs e)
		{
			ITreeTableNode[] nodes = GetSelectedToolbarNodes();
			_toolbarTreeTableModel.MoveDown(nodes);
			SetSelectedToolbarNodes(nodes);
		}

		private void OnToolbarResetButtonClick(object sender, EventArgs e)
		{
			// Reset loads the standard toolbar file through LoadToolbarsFile, the same path as the
			// Load button.
			string standardPath = Common.GetStandardOptTbarPath(null, true);
			LoadToolbarsFile(standardPath);
		}

		private void OnToolbarLoadButtonClick(object sender, EventArgs e)
		{
			if (_loadToolbarsFileDialog.ShowDialog(this) == DialogResult.OK)
				LoadToolbarsFile(_loadToolbarsFileDialog.FileName);
		}

		private void OnToolbarSaveButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (_saveToolbarsFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					using (Stream stream = AuthFile.Create(_saveToolbarsFileDialog.FileName))
					{
						using (new WaitCursor(this))
						{
							((MainForm)APEnvironment.Engine.Frame).Customization.SaveToolbarStructure(stream);
						}
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

		private void LoadToolbarsFile(string path)
		{
			try
			{
				using (Stream stream = AuthFile.OpenRead(path))
				{
					using (new WaitCursor(this))
					{
						Customization c = ((MainForm)APEnvironment.Engine.Frame).Customization;
						c.LoadToolbarStructure(stream);
						// A new model replaces the old one only after the load succeeded.
						_toolbarTreeTableModel = new ToolbarTreeTableModel(c.ToolbarStructure);
						_toolbarTreeTableView.Model = _toolbarTreeTableModel;
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

		private void OnToolbarTreeTableViewSelectionChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		private void OnToolbarToggleButtonClick(object sender, EventArgs e)
		{
			// Toggle acts on the single selected node; the states are refreshed so the toggle
			// caption follows the new visibility.
			_toolbarTreeTableModel.Toggle(SelectedSingleToolbarNode);
			UpdateControlStates();
		}

			#endregion

			#region Toolbars-Keyboard

		private void OnKeyboardCommandPanelSelectionChanged(object sender, EventArgs e)
		{
			// A new command selection refills both combo boxes but keeps any pending shortcut.
			UpdateKeyboardControlContents(true, true, false);
		}

		private void OnKeyboardShortcutsForCommandComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			// Picking another of the command's shortcuts refreshes only the 'used by' list.
			UpdateKeyboardControlContents(false, true, false);
		}
		
		/// <summary>
		/// The flags choose what to rebuild: the command's shortcut list, the list of commands
		/// using the selected shortcut, and whether the pending shortcut is cleared. Setting
		/// SelectedIndex or the text box's Text raises their change events, which call back in here
		/// with narrower flags before the final state update.
		/// </summary>
		private void UpdateKeyboardControlContents(bool shortcutsComboBox, bool usedByComboBox, bool resetPendingShortcut)
		{
			//update keyboard shortcuts combobox
			if (shortcutsComboBox)
			{
				_keyboardShortcutsForCommandComboBox.Items.Clear();
				// Refilling selects the first shortcut, if any, so SelectedShortcut has a value
				// for the 'used by' list below.
				foreach (Shortcut shortcut in _keyboard.GetShortcuts(SelectedSingleKeyboardCommandGuid))
					_keyboardShortcutsForCommandComboBox.Items.Add(shortcut);
				if (_keyboardShortcutsForCommandComboBox.Items.Count > 0)
					_keyboardShortcutsForCommandComboBox.SelectedIndex = 0;
			}

			//update 'used by' combobox
			if (usedByComboBox)
			{
				_keyboardShortcutCurrentlyUsedByComboBox.Items.Clear();
				// Lists the commands bound to SelectedShortcut, which is the pending shortcut when
				// one exists.
				foreach (Guid guid in _keyboard.GetCommands(SelectedShortcut))
					_keyboardShortcutCurrentlyUsedByComboBox.Items.Add(new CommandComboBoxItem(guid));
				if (_keyboardShortcutCurrentlyUsedByComboBox.Items.Count > 0)
					_keyboardShortcutCurrentlyUsedByComboBox.SelectedIndex = 0;			
			}

			//reset pending shortcut
			if (resetPendingShortcut)
			{
				// Clearing the text box raises TextChanged when the text actually changes, which
				// refreshes the 'used by' list again.
				_pendingShortcut = Shortcut.None;
				_keyboardShortcutTextBox.Text = string.Empty;
			}

			UpdateControlStates();
		}

		/// <summary>
		/// Is the window procedure of the MainForm calls when a keystroke is
		/// raised. This is was enable us to catch keys like DEL,CTRL+DEL,etc..
		/// </summary>
		internal bool HandleWmKeyDown(Message m)
		{
			// check if the keypress has occurred in the text box
			if (_keyboardShortcutTextBox.ContainsFocus)
			{
				// get the currently pressed key
				long keyData = m.WParam.ToInt64();
			
				// get the modifier keys
				bool bControl, bShift, bAlt;
				GetModifierKeyStates(out bControl, out bShift, out bAlt);
				// The modifier bits are ORed onto the key code so the value lines up with Windows
				// Forms Shortcut values; for example, Ctrl+A gives 0x41 | 0x20000 = 0x20041, which
				// is Shortcut.CtrlA.
				if (bShift)
					keyData |= (long) 0x00010000;
				if (bControl)
					keyData |= (long) 0x00020000;
				if (bAlt)
					keyData |= (long) 0x00040000;

				// set the shortcut
				Shortcut shortcut = (Shortcut) keyData;
				// Only combinations that are named members of Shortcut become pending; any other
				// value clears the pending shortcut and the text box.
				if (Enum.IsDefined(typeof (Shortcut), (int) shortcut))
				{
					_pendingShortcut = shortcut;
					// Setting Text raises TextChanged, which refreshes the 'used by' list for the
					// new pending key.
					_keyboardShortcutTextBox.Text = shortcut.ToString();
				}
				else
				{
					_pendingShortcut = Shortcut.None;
					_keyboardShortcutTextBox.Text = string.Empty;
				}

				// True tells the caller the key was consumed here; when the text box is not
				// focused, the method returns false and changes nothing.
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Checks the state of the modifier keys and returns this state as booleans.
		/// </summary>
		private static void GetModifierKeyStates(out bool bControl, out bool bShift, out bool bAlt)
		{
			// get the state of the modifier keys
			ushort shift_state = PInvoke.User32.GetKeyState(0x10);
			// GetKeyState gives the current state of each modifier key, and the high bit 0x8000 is
			// set while that key is held down.
			ushort control_state = PInvoke.User32.GetKeyState(0x11);
			ushort alt_state = PInvoke.User32.GetKeyState(0x12);

			//  finally check to find out if the modifier keys are down or not
			// in that case, bShift, bControl, bAlt will be set to true
			bShift = ((shift_state & 0x8000) != 0);
			bControl = ((control_state & 0x8000) != 0);
			bAlt = ((alt_state & 0x8000) != 0);
		}

		private void OnKeyboardShortcutTextBoxTextChanged(object sender, EventArgs e)
		{
			// The box is read-only, so its text changes only through HandleWmKeyDown or a pending
			// reset.
			UpdateKeyboardControlContents(false, true, false);
		}

		private void OnKeyboardRemoveButtonClick(object sender, EventArgs e)
		{
			// Removal needs a command and a shortcut. Because SelectedShortcut prefers the pending
			// key, with a key pending this removes that key from the command instead of the combo
			// box choice.
			if (this.SelectedSingleKeyboardCommandGuid == Guid.Empty)
				return;
			if (this.SelectedShortcut == Shortcut.None)
				return;
			_keyboard.UnassignShortcut(this.SelectedSingleKeyboardCommandGuid, this.SelectedShortcut);
			UpdateKeyboardControlContents(true, true, true);
		}

		private void OnKeyboardAssignButtonClick(object sender, EventArgs e)
		{
			if (this.SelectedSingleKeyboardCommandGuid == Guid.Empty)
				return;
			if (_pendingShortcut == Shortcut.None)
				return;
			// After assigning, both lists are rebuilt and the pending shortcut is cleared, which
			// disables Assign again.
			_keyboard.AssignShortcut(this.SelectedSingleKeyboardCommandGuid, _pendingShortcut);
			UpdateKeyboardControlContents(true, true, true);
		}

		private void OnKeyboardResetButtonClick(object sender, EventArgs e)
		{
			// Reset loads the standard keyboard file through LoadKeyboardFile.
			string standardPath = Common.GetStandardOptKeybPath(null, true);
			LoadKeyboardFile(standardPath);
		}

		private void OnKeyboardLoadButtonClick(object sender, EventArgs e)
		{
			if (_loadShortcutFileDialog.ShowDialog(this) == DialogResult.OK)
				LoadKeyboardFile(_loadShortcutFileDialog.FileName);
		}

		private void OnKeyboardSaveButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (_saveShortcutsFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					// Errors from the dialog, from creating the file or from writing are shown
					// through the message service.
					using (Stream stream = AuthFile.Create(_saveShortcutsFileDialog.FileName))
					{
						((MainForm)APEnvironment.Engine.Frame).Customization.SaveKeyboard(stream);
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

		private void LoadKeyboardFile(string path)
		{
			try
			{
				using (Stream stream = AuthFile.OpenRead(path))
				{
					Customization c = ((MainForm)APEnvironment.Engine.Frame).Customization;
					c.LoadKeyboard(stream);
					// The cached keyboard is re-read from the customization, so later assign and
					// remove calls use what the load left there; the lists are then rebuilt and
					// the pending shortcut is dropped.
					_keyboard = c.Keyboard;
					UpdateKeyboardControlContents(true, true, true);
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

			#endregion

			#region CommandIcons-Tab

		private void OnCmdIconCommandPanel2SelectionChanged(object sender, EventArgs e)
		{
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconSmallIconAssignButtonClick(object sender, EventArgs e)
		{
			// The file is chosen before the command is checked, so with nothing selected the
			// choice is discarded.
			if (_selectIconFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			var cmdGuid = _cmdIconCommandPanel2.SelectedCommandGuids.FirstOrDefault();
			if (cmdGuid == Guid.Empty)
				return;
			// new Icon reads the chosen file immediately.
			Icon smallIcon = new Icon(_selectIconFileDialog.FileName);
			_commandIconConfiguration.AssignSmallIcon(cmdGuid, smallIcon);
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconSmallIconRemoveButtonClick(object sender, EventArgs e)
		{
			// Only the first selected command is affected; FirstOrDefault yields Guid.Empty when
			// none is selected.
			var cmdGuid = _cmdIconCommandPanel2.SelectedCommandGuids.FirstOrDefault();
			if (cmdGuid == Guid.Empty)
				return;
			_commandIconConfiguration.RemoveSmallIcon(cmdGuid);
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconLargeIconAssignButtonClick(object sender, EventArgs e)
		{
			if (_selectIconFileDialog.ShowDialog(this) != DialogResult.OK)
				return;
			var cmdGuid = _cmdIconCommandPanel2.SelectedCommandGuids.FirstOrDefault();
			if (cmdGuid == Guid.Empty)
				return;
			Icon largeIcon = new Icon(_selectIconFileDialog.FileName);
			_commandIconConfiguration.AssignLargeIcon(cmdGuid, largeIcon);
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconLargeIconRemoveButtonClick(object sender, EventArgs e)
		{
			var cmdGuid = _cmdIconCommandPanel2.SelectedCommandGuids.FirstOrDefault();
			if (cmdGuid == Guid.Empty)
				return;
			_commandIconConfiguration.RemoveLargeIcon(cmdGuid);
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconResetButtonClick(object sender, EventArgs e)
		{
			// Unlike the other Reset handlers, no standard file is read; the configuration object
			// is rewritten in place from a null string, so the cached field needs no refresh.
			_commandIconConfiguration.DeserializeFromString(null);
			UpdateCommandIconsControlStates();
		}

		private void OnCmdIconLoadButtonClick(object sender, EventArgs e)
		{
			if (_loadCmdIconConfigFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					// The whole file is read as text and handed to the configuration; on error the
					// message is shown, and the states are refreshed either way.
					using (StreamReader reader = new StreamReader(AuthFile.OpenRead(_loadCmdIconConfigFileDialog.FileName)))
					{
						_commandIconConfiguration.DeserializeFromString(reader.ReadToEnd());
					}
				}
				catch (Exception exc)
				{
					APEnvironment.Engine.MessageService.Error(exc.Message);
				}
				UpdateCommandIconsControlStates();
			}
		}

		private void OnCmdIconSaveButtonClick(object sender, EventArgs e)
		{
			try
			{
				if (_saveCmdIconConfigFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					// The icons are written as the menu file holds them.
					using (StreamWriter writer = new StreamWriter(AuthFile.Create(_saveCmdIconConfigFileDialog.FileName), Encoding.Unicode))
					{
						// Encoding.Unicode writes UTF-16 text with a byte order mark, which the
						// StreamReader in the load handler detects.
						writer.Write(_commandIconConfiguration.SerializeToString());
					}
				}
			}
			catch (Exception exc)
			{
				APEnvironment.Engine.MessageService.Error(exc.Message);
			}
		}

		private void UpdateCommandIconsControlStates()
		{
			// The Assign buttons need a selected command; each Remove button and preview depends
			// on whether that command has an icon of that size in the configuration.
			var cmdGuid = _cmdIconCommandPanel2.SelectedCommandGuids.FirstOrDefault();
			if (cmdGuid != Guid.Empty)
			{
				_cmdIconSmallIconAssignButton.Enabled = true;
				_cmdIconLargeIconAssignButton.Enabled = true;
				// A null result is treated like an entry with neither size set, so both previews
				// show the not-set text.
				CommandIcon icon = _commandIconConfiguration.FindCommandIcon(cmdGuid);
				if (icon != null && icon.SmallIcon != null)
				{
					SetImageOfLable(_cmdIconSmallIconLabel, icon.SmallIcon);
					_cmdIconSmallIconRemoveButton.Enabled = true;
				}
				else
				{
					SetImageOfLable(_cmdIconSmallIconLabel, null);
					_cmdIconSmallIconRemoveButton.Enabled = false;
				}
				if (icon != null && icon.LargeIcon != null)
				{
					SetImageOfLable(_cmdIconLargeIconLabel, icon.LargeIcon);
					_cmdIconLargeIconRemoveButton.Enabled = true;
				}
				else
				{
					SetImageOfLable(_cmdIconLargeIconLabel, null);
					_cmdIconLargeIconRemoveButton.Enabled = false;
				}
			}
			else
			{
				// nothing is selected
				_cmdIconSmallIconAssignButton.Enabled = false;
				_cmdIconLargeIconAssignButton.Enabled = false;
				_cmdIconSmallIconRemoveButton.Enabled = false;
				_cmdIconLargeIconRemoveButton.Enabled = false;
				SetImageOfLable(_cmdIconSmallIconLabel, null);
				SetImageOfLable(_cmdIconLargeIconLabel, null);
			}
		}

		private static void SetImageOfLable(Label label, Icon icon)
		{
			if (icon != null)
			{
				// AutoSize is turned off so that the explicit size below is kept; for example, a
				// 32x32 icon with margins of 3 on every side gives a 38x38 label.
				label.AutoSize = false;
				label.Text = "";

				Bitmap iconImage = icon.ToBitmap();
				Padding labelMargins = label.Margin;
				
				label.Size = new Size(iconImage.Width + labelMargins.Left + labelMargins.Right, iconImage.Height + labelMargins.Top + labelMargins.Bottom);
				label.Image = iconImage;
			}
			else
			{
				label.Image = null;
				// Back in text mode, autosizing lets the not-set caption decide the label size.
				label.AutoSize = true;
				label.Text = Strings.NotSet;
			}
		}
		#endregion

		#endregion

		#region Windows Forms Designer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds the designer-created non-control components; the controls
			// themselves are disposed by the base Form.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout that builds the four tab pages and wires each button's Click to the
		/// handlers above. OK has only DialogResult.OK and no handler, so accepting closes the
		/// dialog with the live edits kept; Cancel also runs OnCancelButtonClick. The shortcut text
		/// box is read-only, so only code sets its text.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomizationDialog2));
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label3;
			this._tabControl = new System.Windows.Forms.TabControl();
			this._menuTabPage = new System.Windows.Forms.TabPage();
			this._menuSaveButton = new System.Windows.Forms.Button();
			this._menuLoadButton = new System.Windows.Forms.Button();
			this._menuAddSeparatorButton = new System.Windows.Forms.Button();
			this._menuResetButton = new System.Windows.Forms.Button();
			this._menuMoveDownButton = new System.Windows.Forms.Button();
			this._menuMoveUpButton = new System.Windows.Forms.Button();
			this._menuDeleteButton = new System.Windows.Forms.Button();
			this._menuEditPopupMenuButton = new System.Windows.Forms.Button();
			this._menuAddPopupMenuButton = new System.Windows.Forms.Button();
			this._menuAddCommandButton = new System.Windows.Forms.Button();
			this._menuTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this._toolbarsTabPage = new System.Windows.Forms.TabPage();
			this._toolbarToggleButton = new System.Windows.Forms.Button();
			this._toolbarAddToolbarButton = new System.Windows.Forms.Button();
			this._toolbarSaveButton = new System.Windows.Forms.Button();
			this._toolbarLoadButton = new System.Windows.Forms.Button();
			this._toolbarResetButton = new System.Windows.Forms.Button();
			this._toolbarAddSeparatorButton = new System.Windows.Forms.Button();
			this._toolbarMoveDownButton = new System.Windows.Forms.Button();
			this._toolbarMoveUpButton = new System.Windows.Forms.Button();
			this._toolbarDeleteButton = new System.Windows.Forms.Button();
			this._toolbarAddCommandButton = new System.Windows.Forms.Button();
			this._toolbarTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this._keyboardTabPage = new System.Windows.Forms.TabPage();
			this._keyboardSaveButton = new System.Windows.Forms.Button();
			this._keyboardLoadButton = new System.Windows.Forms.Button();
			this._keyboardResetButton = new System.Windows.Forms.Button();
			this._keyboardShortcutCurrentlyUsedByComboBox = new System.Windows.Forms.ComboBox();
			this._keyboardAssignButton = new System.Windows.Forms.Button();
			this._keyboardShortcutTextBox = new System.Windows.Forms.TextBox();
			this._keyboardRemoveButton = new System.Windows.Forms.Button();
			this._keyboardShortcutsForCommandComboBox = new System.Windows.Forms.ComboBox();
			this._keyboardCommandPanel = new PELTELOR.ElreVia.Frame.CommandPanel2();
			this._cmdIconsTabPage = new System.Windows.Forms.TabPage();
			this._cmdIconTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this._cmdIconCommandPanel2 = new PELTELOR.ElreVia.Frame.CommandPanel2();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._cmdIconLargeIconLabel = new System.Windows.Forms.Label();
			this._cmdIconResetButton = new System.Windows.Forms.Button();
			this._cmdIconLoadButton = new System.Windows.Forms.Button();
			this._cmdIconSaveButton = new System.Windows.Forms.Button();
			this._cmdIconSmallIconAssignButton = new System.Windows.Forms.Button();
			this._cmdIconSmallIconRemoveButton = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this._cmdIconLargeIconAssignButton = new System.Windows.Forms.Button();
			this._cmdIconLargeIconRemoveButton = new System.Windows.Forms.Button();
			this._cmdIconSmallIconLabel = new System.Windows.Forms.Label();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._loadMenuFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._saveMenuFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._loadToolbarsFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._saveToolbarsFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._loadShortcutFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._saveShortcutsFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._loadCmdIconConfigFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._selectIconFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._saveCmdIconConfigFileDialog = new System.Windows.Forms.SaveFileDialog();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			this._tabControl.SuspendLayout();
			this._menuTabPage.SuspendLayout();
			this._toolbarsTabPage.SuspendLayout();
			this._keyboardTabPage.SuspendLayout();
			this._cmdIconsTabPage.SuspendLayout();
			this._cmdIconTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// _tabControl
			// 
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.Controls.Add(this._menuTabPage);
			this._tabControl.Controls.Add(this._toolbarsTabPage);
			this._tabControl.Controls.Add(this._keyboardTabPage);
			this._tabControl.Controls.Add(this._cmdIconsTabPage);
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			// 
			// _menuTabPage
			// 
			this._menuTabPage.Controls.Add(this._menuSaveButton);
			this._menuTabPage.Controls.Add(this._menuLoadButton);
			this._menuTabPage.Controls.Add(this._menuAddSeparatorButton);
			this._menuTabPage.Controls.Add(this._menuResetButton);
			this._menuTabPage.Controls.Add(this._menuMoveDownButton);
			this._menuTabPage.Controls.Add(this._menuMoveUpButton);
			this._menuTabPage.Controls.Add(this._menuDeleteButton);
			this._menuTabPage.Controls.Add(this._menuEditPopupMenuButton);
			this._menuTabPage.Controls.Add(this._menuAddPopupMenuButton);
			this._menuTabPage.Controls.Add(this._menuAddCommandButton);
			this._menuTabPage.Controls.Add(this._menuTreeTableView);
			resources.ApplyResources(this._menuTabPage, "_menuTabPage");
			this._menuTabPage.Name = "_menuTabPage";
			this._menuTabPage.UseVisualStyleBackColor = true;
			// 
			// _menuSaveButton
			// 
			resources.ApplyResources(this._menuSaveButton, "_menuSaveButton");
			this._menuSaveButton.Name = "_menuSaveButton";
			this._menuSaveButton.UseVisualStyleBackColor = true;
			this._menuSaveButton.Click += new System.EventHandler(this.OnMenuSaveButtonClick);
			// 
			// _menuLoadButton
			// 
			resources.ApplyResources(this._menuLoadButton, "_menuLoadButton");
			this._menuLoadButton.Name = "_menuLoadButton";
			this._menuLoadButton.UseVisualStyleBackColor = true;
			this._menuLoadButton.Click += new System.EventHandler(this.OnMenuLoadButtonClick);
			// 
			// _menuAddSeparatorButton
			// 
			resources.ApplyResources(this._menuAddSeparatorButton, "_menuAddSeparatorButton");
			this._menuAddSeparatorButton.Name = "_menuAddSeparatorButton";
			this._menuAddSeparatorButton.UseVisualStyleBackColor = true;
			this._menuAddSeparatorButton.Click += new System.EventHandler(this.OnMenuAddSeparatorButtonClick);
			// 
			// _menuResetButton
			// 
			resources.ApplyResources(this._menuResetButton, "_menuResetButton");
			this._menuResetButton.Name = "_menuResetButton";
			this._menuResetButton.UseVisualStyleBackColor = true;
			this._menuResetButton.Click += new System.EventHandler(this.OnMenuResetButtonClick);
			// 
			// _menuMoveDownButton
			// 
			resources.ApplyResources(this._menuMoveDownButton, "_menuMoveDownButton");
			this._menuMoveDownButton.Name = "_menuMoveDownButton";
			this._menuMoveDownButton.UseVisualStyleBackColor = true;
			this._menuMoveDownButton.Click += new System.EventHandler(this.OnMenuMoveDownButtonClick);
			// 
			// _menuMoveUpButton
			// 
			resources.ApplyResources(this._menuMoveUpButton, "_menuMoveUpButton");
			this._menuMoveUpButton.Name = "_menuMoveUpButton";
			this._menuMoveUpButton.UseVisualStyleBackColor = true;
			this._menuMoveUpButton.Click += new System.EventHandler(this.OnMenuMoveUpButtonClick);
			// 
			// _menuDeleteButton
			// 
			resources.ApplyResources(this._menuDeleteButton, "_menuDeleteButton");
			this._menuDeleteButton.Name = "_menuDeleteButton";
			this._menuDeleteButton.UseVisualStyleBackColor = true;
			this._menuDeleteButton.Click += new System.EventHandler(this.OnMenuDeleteButtonClick);
			// 
			// _menuEditPopupMenuButton
			// 
			resources.ApplyResources(this._menuEditPopupMenuButton, "_menuEditPopupMenuButton");
			this._menuEditPopupMenuButton.Name = "_menuEditPopupMenuButton";
			this._menuEditPopupMenuButton.UseVisualStyleBackColor = true;
			this._menuEditPopupMenuButton.Click += new System.EventHandler(this.OnMenuEditPopupMenuButtonClick);
			// 
			// _menuAddPopupMenuButton
			// 
			resources.ApplyResources(this._menuAddPopupMenuButton, "_menuAddPopupMenuButton");
			this._menuAddPopupMenuButton.Name = "_menuAddPopupMenuButton";
			this._menuAddPopupMenuButton.UseVisualStyleBackColor = true;
			this._menuAddPopupMenuButton.Click += new System.EventHandler(this.OnMenuAddPopupMenuButtonClick);
			// 
			// _menuAddCommandButton
			// 
			resources.ApplyResources(this._menuAddCommandButton, "_menuAddCommandButton");
			this._menuAddCommandButton.Name = "_menuAddCommandButton";
			this._menuAddCommandButton.UseVisualStyleBackColor = true;
			this._menuAddCommandButton.Click += new System.EventHandler(this.OnMenuAddCommandButtonClick);
			// 
			// _menuTreeTableView
			// 
			this._menuTreeTableView.AllowColumnReorder = false;
			resources.ApplyResources(this._menuTreeTableView, "_menuTreeTableView");
			this._menuTreeTableView.AutoRestoreSelection = false;
			this._menuTreeTableView.BackColor = System.Drawing.SystemColors.Window;
			this._menuTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._menuTreeTableView.DoNotShrinkColumnsAutomatically = false;
			this._menuTreeTableView.ForceFocusOnClick = false;
			this._menuTreeTableView.GridLines = false;
			this._menuTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._menuTreeTableView.HideSelection = false;
			this._menuTreeTableView.ImmediateEdit = false;
			this._menuTreeTableView.Indent = 20;
			this._menuTreeTableView.KeepColumnWidthsAdjusted = true;
			this._menuTreeTableView.Model = null;
			this._menuTreeTableView.MultiSelect = true;
			this._menuTreeTableView.Name = "_menuTreeTableView";
			this._menuTreeTableView.NoSearchStrings = false;
			this._menuTreeTableView.OnlyWhenFocused = false;
			this._menuTreeTableView.OpenEditOnDblClk = false;
			this._menuTreeTableView.ReadOnly = false;
			this._menuTreeTableView.Scrollable = true;
			this._menuTreeTableView.ShowLines = false;
			this._menuTreeTableView.ShowPlusMinus = true;
			this._menuTreeTableView.ShowRootLines = true;
			this._menuTreeTableView.ToggleOnDblClk = false;
			this._menuTreeTableView.SelectionChanged += new System.EventHandler(this.OnMenuTreeTableViewSelectionChanged);
			this._menuTreeTableView.DoubleClick += new System.EventHandler(this.OnMenuTreeTableViewDoubleClick);
			// 
			// _toolbarsTabPage
			// 
			this._toolbarsTabPage.Controls.Add(this._toolbarToggleButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarAddToolbarButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarSaveButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarLoadButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarResetButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarAddSeparatorButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarMoveDownButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarMoveUpButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarDeleteButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarAddCommandButton);
			this._toolbarsTabPage.Controls.Add(this._toolbarTreeTableView);
			resources.ApplyResources(this._toolbarsTabPage, "_toolbarsTabPage");
			this._toolbarsTabPage.Name = "_toolbarsTabPage";
			this._toolbarsTabPage.UseVisualStyleBackColor = true;
			// 
			// _toolbarToggleButton
			// 
			resources.ApplyResources(this._toolbarToggleButton, "_toolbarToggleButton");
			this._toolbarToggleButton.Name = "_toolbarToggleButton";
			this._toolbarToggleButton.UseVisualStyleBackColor = true;
			this._toolbarToggleButton.Click += new System.EventHandler(this.OnToolbarToggleButtonClick);
			// 
			// _toolbarAddToolbarButton
			// 
			resources.ApplyResources(this._toolbarAddToolbarButton, "_toolbarAddToolbarButton");
			this._toolbarAddToolbarButton.Name = "_toolbarAddToolbarButton";
			this._toolbarAddToolbarButton.UseVisualStyleBackColor = true;
			this._toolbarAddToolbarButton.Click += new System.EventHandler(this.OnToolbarAddToolbarButton);
			// 
			// _toolbarSaveButton
			// 
			resources.ApplyResources(this._toolbarSaveButton, "_toolbarSaveButton");
			this._toolbarSaveButton.Name = "_toolbarSaveButton";
			this._toolbarSaveButton.UseVisualStyleBackColor = true;
			this._toolbarSaveButton.Click += new System.EventHandler(this.OnToolbarSaveButtonClick);
			// 
			// _toolbarLoadButton
			// 
			resources.ApplyResources(this._toolbarLoadButton, "_toolbarLoadButton");
			this._toolbarLoadButton.Name = "_toolbarLoadButton";
			this._toolbarLoadButton.UseVisualStyleBackColor = true;
			this._toolbarLoadButton.Click += new System.EventHandler(this.OnToolbarLoadButtonClick);
			// 
			// _toolbarResetButton
			// 
			resources.ApplyResources(this._toolbarResetButton, "_toolbarResetButton");
			this._toolbarResetButton.Name = "_toolbarResetButton";
			this._toolbarResetButton.UseVisualStyleBackColor = true;
			this._toolbarResetButton.Click += new System.EventHandler(this.OnToolbarResetButtonClick);
			// 
			// _toolbarAddSeparatorButton
			// 
			resources.ApplyResources(this._toolbarAddSeparatorButton, "_toolbarAddSeparatorButton");
			this._toolbarAddSeparatorButton.Name = "_toolbarAddSeparatorButton";
			this._toolbarAddSeparatorButton.UseVisualStyleBackColor = true;
			this._toolbarAddSeparatorButton.Click += new System.EventHandler(this.OnToolbarAddSeparatorButtonClick);
			// 
			// _toolbarMoveDownButton
			// 
			resources.ApplyResources(this._toolbarMoveDownButton, "_toolbarMoveDownButton");
			this._toolbarMoveDownButton.Name = "_toolbarMoveDownButton";
			this._toolbarMoveDownButton.UseVisualStyleBackColor = true;
			this._toolbarMoveDownButton.Click += new System.EventHandler(this.OnToolbarMoveDownButtonClick);
			// 
			// _toolbarMoveUpButton
			// 
			resources.ApplyResources(this._toolbarMoveUpButton, "_toolbarMoveUpButton");
			this._toolbarMoveUpButton.Name = "_toolbarMoveUpButton";
			this._toolbarMoveUpButton.UseVisualStyleBackColor = true;
			this._toolbarMoveUpButton.Click += new System.EventHandler(this.OnToolbarMoveUpButtonClick);
			// 
			// _toolbarDeleteButton
			// 
			resources.ApplyResources(this._toolbarDeleteButton, "_toolbarDeleteButton");
			this._toolbarDeleteButton.Name = "_toolbarDeleteButton";
			this._toolbarDeleteButton.UseVisualStyleBackColor = true;
			this._toolbarDeleteButton.Click += new System.EventHandler(this.OnToolbarDeleteButtonClick);
			// 
			// _toolbarAddCommandButton
			// 
			resources.ApplyResources(this._toolbarAddCommandButton, "_toolbarAddCommandButton");
			this._toolbarAddCommandButton.Name = "_toolbarAddCommandButton";
			this._toolbarAddCommandButton.UseVisualStyleBackColor = true;
			this._toolbarAddCommandButton.Click += new System.EventHandler(this.OnToolbarAddCommandButtonClick);
			// 
			// _toolbarTreeTableView
			// 
			this._toolbarTreeTableView.AllowColumnReorder = false;
			resources.ApplyResources(this._toolbarTreeTableView, "_toolbarTreeTableView");
			this._toolbarTreeTableView.AutoRestoreSelection = false;
			this._toolbarTreeTableView.BackColor = System.Drawing.SystemColors.Window;
			this._toolbarTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._toolbarTreeTableView.DoNotShrinkColumnsAutomatically = false;
			this._toolbarTreeTableView.ForceFocusOnClick = false;
			this._toolbarTreeTableView.GridLines = false;
			this._toolbarTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._toolbarTreeTableView.HideSelection = false;
			this._toolbarTreeTableView.ImmediateEdit = false;
			this._toolbarTreeTableView.Indent = 20;
			this._toolbarTreeTableView.KeepColumnWidthsAdjusted = true;
			this._toolbarTreeTableView.Model = null;
			this._toolbarTreeTableView.MultiSelect = true;
			this._toolbarTreeTableView.Name = "_toolbarTreeTableView";
			this._toolbarTreeTableView.NoSearchStrings = false;
			this._toolbarTreeTableView.OnlyWhenFocused = false;
			this._toolbarTreeTableView.OpenEditOnDblClk = true;
			this._toolbarTreeTableView.ReadOnly = false;
			this._toolbarTreeTableView.Scrollable = true;
			this._toolbarTreeTableView.ShowLines = false;
			this._toolbarTreeTableView.ShowPlusMinus = true;
			this._toolbarTreeTableView.ShowRootLines = true;
			this._toolbarTreeTableView.ToggleOnDblClk = false;
			this._toolbarTreeTableView.SelectionChanged += new System.EventHandler(this.OnToolbarTreeTableViewSelectionChanged);
			// 
			// _keyboardTabPage
			// 
			this._keyboardTabPage.Controls.Add(this._keyboardSaveButton);
			this._keyboardTabPage.Controls.Add(this._keyboardLoadButton);
			this._keyboardTabPage.Controls.Add(this._keyboardResetButton);
			this._keyboardTabPage.Controls.Add(this._keyboardShortcutCurrentlyUsedByComboBox);
			this._keyboardTabPage.Controls.Add(label3);
			this._keyboardTabPage.Controls.Add(this._keyboardAssignButton);
			this._keyboardTabPage.Controls.Add(this._keyboardShortcutTextBox);
			this._keyboardTabPage.Controls.Add(label2);
			this._keyboardTabPage.Controls.Add(this._keyboardRemoveButton);
			this._keyboardTabPage.Controls.Add(this._keyboardShortcutsForCommandComboBox);
			this._keyboardTabPage.Controls.Add(label1);
			this._keyboardTabPage.Controls.Add(this._keyboardCommandPanel);
			resources.ApplyResources(this._keyboardTabPage, "_keyboardTabPage");
			this._keyboardTabPage.Name = "_keyboardTabPage";
			this._keyboardTabPage.UseVisualStyleBackColor = true;
			// 
			// _keyboardSaveButton
			// 
			resources.ApplyResources(this._keyboardSaveButton, "_keyboardSaveButton");
			this._keyboardSaveButton.Name = "_keyboardSaveButton";
			this._keyboardSaveButton.UseVisualStyleBackColor = true;
			this._keyboardSaveButton.Click += new System.EventHandler(this.OnKeyboardSaveButtonClick);
			// 
			// _keyboardLoadButton
			// 
			resources.ApplyResources(this._keyboardLoadButton, "_keyboardLoadButton");
			this._keyboardLoadButton.Name = "_keyboardLoadButton";
			this._keyboardLoadButton.UseVisualStyleBackColor = true;
			this._keyboardLoadButton.Click += new System.EventHandler(this.OnKeyboardLoadButtonClick);
			// 
			// _keyboardResetButton
			// 
			resources.ApplyResources(this._keyboardResetButton, "_keyboardResetButton");
			this._keyboardResetButton.Name = "_keyboardResetButton";
			this._keyboardResetButton.UseVisualStyleBackColor = true;
			this._keyboardResetButton.Click += new System.EventHandler(this.OnKeyboardResetButtonClick);
			// 
			// _keyboardShortcutCurrentlyUsedByComboBox
			// 
			resources.ApplyResources(this._keyboardShortcutCurrentlyUsedByComboBox, "_keyboardShortcutCurrentlyUsedByComboBox");
			this._keyboardShortcutCurrentlyUsedByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._keyboardShortcutCurrentlyUsedByComboBox.FormattingEnabled = true;
			this._keyboardShortcutCurrentlyUsedByComboBox.Name = "_keyboardShortcutCurrentlyUsedByComboBox";
			// 
			// _keyboardAssignButton
			// 
			resources.ApplyResources(this._keyboardAssignButton, "_keyboardAssignButton");
			this._keyboardAssignButton.Name = "_keyboardAssignButton";
			this._keyboardAssignButton.UseVisualStyleBackColor = true;
			this._keyboardAssignButton.Click += new System.EventHandler(this.OnKeyboardAssignButtonClick);
			// 
			// _keyboardShortcutTextBox
			// 
			resources.ApplyResources(this._keyboardShortcutTextBox, "_keyboardShortcutTextBox");
			this._keyboardShortcutTextBox.Name = "_keyboardShortcutTextBox";
			this._keyboardShortcutTextBox.ReadOnly = true;
			this._keyboardShortcutTextBox.TextChanged += new System.EventHandler(this.OnKeyboardShortcutTextBoxTextChanged);
			// 
			// _keyboardRemoveButton
			// 
			resources.ApplyResources(this._keyboardRemoveButton, "_keyboardRemoveButton");
			this._keyboardRemoveButton.Name = "_keyboardRemoveButton";
			this._keyboardRemoveButton.UseVisualStyleBackColor = true;
			this._keyboardRemoveButton.Click += new System.EventHandler(this.OnKeyboardRemoveButtonClick);
			// 
			// _keyboardShortcutsForCommandComboBox
			// 
			resources.ApplyResources(this._keyboardShortcutsForCommandComboBox, "_keyboardShortcutsForCommandComboBox");
			this._keyboardShortcutsForCommandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._keyboardShortcutsForCommandComboBox.FormattingEnabled = true;
			this._keyboardShortcutsForCommandComboBox.Name = "_keyboardShortcutsForCommandComboBox";
			this._keyboardShortcutsForCommandComboBox.SelectedIndexChanged += new System.EventHandler(this.OnKeyboardShortcutsForCommandComboBoxSelectedIndexChanged);
			// 
			// _keyboardCommandPanel
			// 
			resources.ApplyResources(this._keyboardCommandPanel, "_keyboardCommandPanel");
			this._keyboardCommandPanel.Name = "_keyboardCommandPanel";
			this._keyboardCommandPanel.SelectionChanged += new System.EventHandler(this.OnKeyboardCommandPanelSelectionChanged);
			// 
			// _cmdIconsTabPage
			// 
			this._cmdIconsTabPage.Controls.Add(this._cmdIconTableLayoutPanel);
			resources.ApplyResources(this._cmdIconsTabPage, "_cmdIconsTabPage");
			this._cmdIconsTabPage.Name = "_cmdIconsTabPage";
			this._cmdIconsTabPage.UseVisualStyleBackColor = true;
			// 
			// _cmdIconTableLayoutPanel
			// 
			resources.ApplyResources(this._cmdIconTableLayoutPanel, "_cmdIconTableLayoutPanel");
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconCommandPanel2, 0, 0);
			this._cmdIconTableLayoutPanel.Controls.Add(this.label4, 0, 1);
			this._cmdIconTableLayoutPanel.Controls.Add(this.label5, 0, 2);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconLargeIconLabel, 1, 2);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconResetButton, 5, 1);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconLoadButton, 5, 2);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconSaveButton, 5, 3);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconSmallIconAssignButton, 2, 1);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconSmallIconRemoveButton, 3, 1);
			this._cmdIconTableLayoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 3);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconLargeIconAssignButton, 2, 2);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconLargeIconRemoveButton, 3, 2);
			this._cmdIconTableLayoutPanel.Controls.Add(this._cmdIconSmallIconLabel, 1, 1);
			this._cmdIconTableLayoutPanel.Name = "_cmdIconTableLayoutPanel";
			// 
			// _cmdIconCommandPanel2
			// 
			this._cmdIconTableLayoutPanel.SetColumnSpan(this._cmdIconCommandPanel2, 6);
			resources.ApplyResources(this._cmdIconCommandPanel2, "_cmdIconCommandPanel2");
			this._cmdIconCommandPanel2.Name = "_cmdIconCommandPanel2";
			this._cmdIconCommandPanel2.SelectionChanged += new System.EventHandler(this.OnCmdIconCommandPanel2SelectionChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// _cmdIconLargeIconLabel
			// 
			resources.ApplyResources(this._cmdIconLargeIconLabel, "_cmdIconLargeIconLabel");
			this._cmdIconLargeIconLabel.Name = "_cmdIconLargeIconLabel";
			this._cmdIconTableLayoutPanel.SetRowSpan(this._cmdIconLargeIconLabel, 2);
			// 
			// _cmdIconResetButton
			// 
			resources.ApplyResources(this._cmdIconResetButton, "_cmdIconResetButton");
			this._cmdIconResetButton.Name = "_cmdIconResetButton";
			this._cmdIconResetButton.UseVisualStyleBackColor = true;
			this._cmdIconResetButton.Click += new System.EventHandler(this.OnCmdIconResetButtonClick);
			// 
			// _cmdIconLoadButton
			// 
			resources.ApplyResources(this._cmdIconLoadButton, "_cmdIconLoadButton");
			this._cmdIconLoadButton.Name = "_cmdIconLoadButton";
			this._cmdIconLoadButton.UseVisualStyleBackColor = true;
			this._cmdIconLoadButton.Click += new System.EventHandler(this.OnCmdIconLoadButtonClick);
			// 
			// _cmdIconSaveButton
			// 
			resources.ApplyResources(this._cmdIconSaveButton, "_cmdIconSaveButton");
			this._cmdIconSaveButton.Name = "_cmdIconSaveButton";
			this._cmdIconSaveButton.UseVisualStyleBackColor = true;
			this._cmdIconSaveButton.Click += new System.EventHandler(this.OnCmdIconSaveButtonClick);
			// 
			// _cmdIconSmallIconAssignButton
			// 
			resources.ApplyResources(this._cmdIconSmallIconAssignButton, "_cmdIconSmallIconAssignButton");
			this._cmdIconSmallIconAssignButton.Name = "_cmdIconSmallIconAssignButton";
			this._cmdIconSmallIconAssignButton.UseVisualStyleBackColor = true;
			this._cmdIconSmallIconAssignButton.Click += new System.EventHandler(this.OnCmdIconSmallIconAssignButtonClick);
			// 
			// _cmdIconSmallIconRemoveButton
			// 
			resources.ApplyResources(this._cmdIconSmallIconRemoveButton, "_cmdIconSmallIconRemoveButton");
			this._cmdIconSmallIconRemoveButton.Name = "_cmdIconSmallIconRemoveButton";
			this._cmdIconSmallIconRemoveButton.UseVisualStyleBackColor = true;
			this._cmdIconSmallIconRemoveButton.Click += new System.EventHandler(this.OnCmdIconSmallIconRemoveButtonClick);
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// _cmdIconLargeIconAssignButton
			// 
			resources.ApplyResources(this._cmdIconLargeIconAssignButton, "_cmdIconLargeIconAssignButton");
			this._cmdIconLargeIconAssignButton.Name = "_cmdIconLargeIconAssignButton";
			this._cmdIconLargeIconAssignButton.UseVisualStyleBackColor = true;
			this._cmdIconLargeIconAssignButton.Click += new System.EventHandler(this.OnCmdIconLargeIconAssignButtonClick);
			// 
			// _cmdIconLargeIconRemoveButton
			// 
			resources.ApplyResources(this._cmdIconLargeIconRemoveButton, "_cmdIconLargeIconRemoveButton");
			this._cmdIconLargeIconRemoveButton.Name = "_cmdIconLargeIconRemoveButton";
			this._cmdIconLargeIconRemoveButton.UseVisualStyleBackColor = true;
			this._cmdIconLargeIconRemoveButton.Click += new System.EventHandler(this.OnCmdIconLargeIconRemoveButtonClick);
			// 
			// _cmdIconSmallIconLabel
			// 
			resources.ApplyResources(this._cmdIconSmallIconLabel, "_cmdIconSmallIconLabel");
			this._cmdIconSmallIconLabel.Name = "_cmdIconSmallIconLabel";
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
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
			// _loadCmdIconConfigFileDialog
			// 
			this._loadCmdIconConfigFileDialog.DefaultExt = "*.opt.cicon";
			resources.ApplyResources(this._loadCmdIconConfigFileDialog, "_loadCmdIconConfigFileDialog");
			// 
			// _selectIconFileDialog
			// 
			this._selectIconFileDialog.DefaultExt = "*.ico";
			resources.ApplyResources(this._selectIconFileDialog, "_selectIconFileDialog");
			// 
			// _saveCmdIconConfigFileDialog
			// 
			this._saveCmdIconConfigFileDialog.DefaultExt = "*.opt.cicon";
			resources.ApplyResources(this._saveCmdIconConfigFileDialog, "_saveCmdIconConfigFileDialog");
			// 
			// CustomizationDialog2
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._tabControl);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomizationDialog2";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this._tabControl.ResumeLayout(false);
			this._menuTabPage.ResumeLayout(false);
			this._toolbarsTabPage.ResumeLayout(false);
			this._keyboardTabPage.ResumeLayout(false);
			this._keyboardTabPage.PerformLayout();
			this._cmdIconsTabPage.ResumeLayout(false);
			this._cmdIconTableLayoutPanel.ResumeLayout(false);
			this._cmdIconTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Controls

		private TabControl					_tabControl;
		private TabPage						_menuTabPage;
		private TabPage						_toolbarsTabPage;
		private Button						_cancelButton;
		private Button						_okButton;
		private TabPage						_keyboardTabPage;
		private TreeTableView				_menuTreeTableView;
		private Button						_menuAddCommandButton;
		private Button						_menuAddSeparatorButton;
		private Button						_menuResetButton;
		private Button						_menuMoveDownButton;
		private Button						_menuMoveUpButton;
		private Button						_menuDeleteButton;
		private Button						_menuEditPopupMenuButton;
		private Button						_menuAddPopupMenuButton;
		private OpenFileDialog				_loadMenuFileDialog;
		private Button						_menuSaveButton;
		private Button						_menuLoadButton;
		private SaveFileDialog				_saveMenuFileDialog;
		private TreeTableView				_toolbarTreeTableView;
		private Button						_toolbarSaveButton;
		private Button						_toolbarLoadButton;
		private Button						_toolbarResetButton;
		private Button						_toolbarAddSeparatorButton;
		private Button						_toolbarMoveDownButton;
		private Button						_toolbarMoveUpButton;
		private Button						_toolbarDeleteButton;
		private Button						_toolbarAddCommandButton;
		private Button						_toolbarAddToolbarButton;
		private IContainer					components;
		private OpenFileDialog				_loadToolbarsFileDialog;
		private SaveFileDialog				_saveToolbarsFileDialog;
		/// <summary>
		/// Command list on the keyboard page; its selection drives both shortcut combo boxes.
		/// </summary>
		private CommandPanel2				_keyboardCommandPanel;
		private ComboBox					_keyboardShortcutCurrentlyUsedByComboBox;
		private Button						_keyboardAssignButton;
		private TextBox						_keyboardShortcutTextBox;
		private Button						_keyboardRemoveButton;
		private ComboBox					_keyboardShortcutsForCommandComboBox;
		private Button						_keyboardSaveButton;
		private Button						_keyboardLoadButton;
		private Button						_keyboardResetButton;
		private OpenFileDialog				_loadShortcutFileDialog;
		private SaveFileDialog				_saveShortcutsFileDialog;
		private Button						_toolbarToggleButton;
		private TabPage						_cmdIconsTabPage;
		private TableLayoutPanel			_cmdIconTableLayoutPanel;
		/// <summary>
		/// Command list on the icons page; its first selected GUID decides which icon entry the
		/// buttons edit.
		/// </summary>
		private CommandPanel2				_cmdIconCommandPanel2;
		private Label						label5;
		private Label						_cmdIconLargeIconLabel;
		private Label						label4;
		private Button						_cmdIconResetButton;
		private Button						_cmdIconSmallIconAssignButton;
		private FlowLayoutPanel				flowLayoutPanel1;
		private OpenFileDialog				_loadCmdIconConfigFileDialog;
		private Button						_cmdIconLoadButton;
		private Button						_cmdIconSaveButton;
		private Button						_cmdIconSmallIconRemoveButton;
		/// <summary>
		/// Shared by the small and the large Assign buttons.
		/// </summary>
		private OpenFileDialog				_selectIconFileDialog;
		private SaveFileDialog				_saveCmdIconConfigFileDialog;
		private Button						_cmdIconLargeIconAssignButton;
		private Button						_cmdIconLargeIconRemoveButton;
		private Label						_cmdIconSmallIconLabel;
		#endregion
	}
}
