/*
 * Lets the user edit a single toolbar. Its items are shown as a flat list of tree nodes, and every
 * edit is applied to the customization's ToolbarStructure first and then mirrored in the tree.
 * Initialize must run before the form is shown, because OnLoad throws otherwise. RefillNodes
 * clears the tree, the image list and the item-to-node map, then runs a FillToolbarButtons visitor
 * that calls InsertNode back once per item. Any selection change in the tree or in the command
 * panel re-runs UpdateControlStates. Each edit handler swallows exceptions, so if a structure call
 * throws, the tree update after it is skipped.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopic("core.Frame.Preferences.Customize.chm::/core_frame_preferences_customize_home.htm")]
	public class EditToolbarDialog : Form
	{
		#region Construction

		// Public definition
		public EditToolbarDialog()
		{
			InitializeComponent();
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Rejects null arguments and stores both for use by every later handler.
		/// </summary>
		public void Initialize(Customization customization, Toolbar toolbar)
		{
			if (customization == null)
			{
				throw new ArgumentNullException("customization");
			}

			if (toolbar == null)
			{
				throw new ArgumentNullException("toolbar");
			}

			_customization = customization;
			_toolbar = toolbar;

			// The designer code sets Filter to null, so the filter is attached here, after
			// InitializeComponent has run.
			_commandPanel.Filter = new CommandFilterHandler(CommandFilter);
		}

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// For example, a dialog text of "X" and a toolbar named "Y" gives the title "X - Y".
		/// Selecting the first node raises AfterSelect, which refreshes the button states for that
		/// selection.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (_customization == null || _toolbar == null)
			{
				throw new InvalidOperationException("This dialog has not been initialized yet.");
			}

			base.OnLoad(e);

			// Append the toolbar name to the dialog text
			Text = string.Format("{0} - {1}", Text, _toolbar.Name);

			RefillNodes();
			if (_buttonsTreeView.Nodes.Count > 0)
			{
				_buttonsTreeView.SelectedNode = _buttonsTreeView.Nodes[0];
			}
		}

		#endregion

		#region Internal Definitions

		/// <summary>
		/// Each call adds its icon to the image list again, so the new image sits at Count - 1. A
		/// null icon uses IMAGE_EMPTY. The item is also recorded in _buttonToTreeNode so that the
		/// SelectedToolbarItem setter can find its node later. When bSelect is true, setting
		/// SelectedNode raises AfterSelect.
		/// </summary>
		internal void InsertNode(int nIndex, ToolbarItem item, string stName, Icon icon, bool bSelect)
		{
			int nImage = IMAGE_EMPTY;
			if (icon != null)
			{
				_imageList.Images.Add(icon);
				nImage = _imageList.Images.Count - 1;
			}

			TreeNode node = new TreeNode(stName, nImage, nImage);
			node.Tag = item;
			_buttonsTreeView.Nodes.Insert(nIndex, node);

			_buttonToTreeNode[item] = node;

			if (bSelect)
			{
				_buttonsTreeView.SelectedNode = node;
			}
		}

		#endregion

		#region Private Definitions

		/// <summary>
		/// Index 0 holds the empty icon only because RefillNodes adds that icon first, after
		/// clearing the list.
		/// </summary>
		private static readonly int IMAGE_EMPTY = 0;

		private Customization _customization;
		private Toolbar _toolbar;

		/// <summary>
		/// Maps each ToolbarItem shown to its TreeNode. Insert, change and delete keep it in step
		/// with the tree.
		/// </summary>
		private System.Collections.Hashtable _buttonToTreeNode = new System.Collections.Hashtable();

		#endregion

		#region Helpers

		/// <summary>
		/// The old key is removed before the new one is added, because ModifyItem may return a
		/// different item object. When it returns the same object, the entry is simply re-added.
		/// The icon handling matches InsertNode.
		/// </summary>
		private void ChangeNode(TreeNode node, ToolbarItem item, string stName, Icon icon)
		{
			_buttonToTreeNode.Remove(node.Tag);
			_buttonToTreeNode[item] = node;

			int nImage = IMAGE_EMPTY;
			if (icon != null)
			{
				_imageList.Images.Add(icon);
				nImage = _imageList.Images.Count - 1;
			}

			node.Text = stName;
			node.ImageIndex = nImage;
			node.SelectedImageIndex = nImage;
			node.Tag = item;
		}

		/// <summary>
		/// The replacement selection is computed before removal, while NextNode and PrevNode can
		/// still be read. Deleting the last remaining node leaves nothing selected.
		/// </summary>
		private void DeleteNode(TreeNode node)
		{
			Debug.Assert(!(node == null));

			TreeNode newSelection = null;
			if (node.IsSelected)
			{
				newSelection = node.NextNode;
				if (newSelection == null)
				{
					newSelection = node.PrevNode;
				}
			}

			_buttonToTreeNode.Remove(node.Tag);
			_buttonsTreeView.Nodes.Remove(node);

			if (newSelection != null)
			{
				_buttonsTreeView.SelectedNode = newSelection;
			}
		}

		/// <summary>
		/// Removes the node and reinserts it one place earlier. For example, a node at index 2 is
		/// reinserted at 1. The click handler reselects the item afterwards.
		/// </summary>
		private void MoveNodeUp(TreeNode node)
		{
			Debug.Assert(!(node == null));

			int nIndex = _buttonsTreeView.Nodes.IndexOf(node);
			Debug.Assert(nIndex > 0);

			_buttonsTreeView.Nodes.RemoveAt(nIndex);
			_buttonsTreeView.Nodes.Insert(nIndex - 1, node);
		}

		/// <summary>
		/// After RemoveAt the list is one shorter, so inserting at nIndex + 1 places the node one
		/// step later. For example, index 1 of 4 is removed, leaving 3 nodes, and is reinserted at
		/// index 2.
		/// </summary>
		private void MoveNodeDown(TreeNode node)
		{
			Debug.Assert(!(node == null));

			int nIndex = _buttonsTreeView.Nodes.IndexOf(node);
			Debug.Assert(nIndex < (_buttonsTreeView.Nodes.Count - 1));

			_buttonsTreeView.Nodes.RemoveAt(nIndex);
			_buttonsTreeView.Nodes.Insert(nIndex + 1, node);
		}

		/// <summary>
		/// EndUpdate sits in finally so the tree resumes drawing even if loading the icon or
		/// visiting the toolbar throws.
		/// </summary>
		private void RefillNodes()
		{
			try
			{
				_buttonsTreeView.BeginUpdate();
				_buttonsTreeView.Nodes.Clear();
				_imageList.Images.Clear();
				_buttonToTreeNode.Clear();

				Icon emptyIcon = APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.Empty.ico");
				_imageList.Images.Add(emptyIcon);

				FillToolbarButtons visitor = new FillToolbarButtons(this);
				_toolbar.Accept(visitor);
			}
			finally
			{
				_buttonsTreeView.EndUpdate();
			}
			// Runs after the refill so that the button states match the new contents.
			UpdateControlStates();
		}

		/// <summary>
		/// New item needs a command selected in the panel, and new placeholder needs a category.
		/// Modify, delete and move need a selected toolbar item, and move up and move down also ask
		/// the structure whether the move is allowed.
		/// </summary>
		private void UpdateControlStates()
		{
			ToolbarItem selectedItem = SelectedToolbarItem;
			_newItemButton.Enabled = (_commandPanel.Command != null);
			_newSeparatorButton.Enabled = true;
			_newPlaceholderButton.Enabled = (_commandPanel.Category != null);

			if (selectedItem != null)
			{
				_modifyItemButton.Enabled = (_commandPanel.Command != null) &&
											(_customization.ToolbarStructure.CanModifyItem(SelectedToolbarItem));
				_deleteButton.Enabled = true;
				_moveUpButton.Enabled = _customization.ToolbarStructure.CanMoveUp(_toolbar, SelectedToolbarItem);
				_moveDownButton.Enabled = _customization.ToolbarStructure.CanMoveDown(_toolbar, SelectedToolbarItem);
			}
			else
			{
				_modifyItemButton.Enabled = false;
				_deleteButton.Enabled = false;
				_moveUpButton.Enabled = false;
				_moveDownButton.Enabled = false;
			}
		}

		/// <summary>
		/// The getter returns the selected node's Tag. The setter looks the node up in
		/// _buttonToTreeNode; an item that is not in the map yields null, which clears the
		/// selection.
		/// </summary>
		private ToolbarItem SelectedToolbarItem
		{
			get
			{
				if (_buttonsTreeView.SelectedNode != null)
				{
					return (_buttonsTreeView.SelectedNode.Tag as ToolbarItem);
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value != null)
				{
					_buttonsTreeView.SelectedNode = (_buttonToTreeNode[value] as TreeNode);
				}
				else
				{
					_buttonsTreeView.SelectedNode = null;
				}
			}
		}

		/// <summary>
		/// New items are inserted at the selected node's index, which pushes the selected node down
		/// one place. For example, with index 3 selected, the new node goes to 3 and the old one
		/// moves to 4. With nothing selected, the new node is appended at Count.
		/// </summary>
		private int InsertIndex
		{
			get
			{
				if (_buttonsTreeView.SelectedNode != null)
				{
					return _buttonsTreeView.Nodes.IndexOf(_buttonsTreeView.SelectedNode);
				}
				else
				{
					return _buttonsTreeView.Nodes.Count;
				}
			}
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Keeps only commands that have a large or small icon, or that are ITextCommand. When the
		/// command manager supports ICommandManager3, the icons are looked up by the command's type
		/// GUID; otherwise the command's own icon properties are used.
		/// </summary>
		private bool CommandFilter(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			if (APEnvironment.Engine.CommandManager is ICommandManager3)
			{
				Guid guidCommand = TypeGuidAttribute.FromObject(command).Guid;
				return
					(
						((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandLargeIcon(guidCommand) != null ||
						((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(guidCommand) != null ||
						command is ITextCommand
						);
			}
			else
			{
				return
					(
						command.LargeIcon != null ||
						command.SmallIcon != null ||
						command is ITextCommand
						);
			}
		}

		#endregion

		#region Windows Form Designer

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label _buttonsLabel;
		private System.Windows.Forms.TreeView _buttonsTreeView;
		private System.Windows.Forms.Button _newItemButton;
		private System.Windows.Forms.Button _newSeparatorButton;
		private System.Windows.Forms.Button _newPlaceholderButton;
		private System.Windows.Forms.Button _modifyItemButton;
		private System.Windows.Forms.Button _moveDownButton;
		private System.Windows.Forms.Button _moveUpButton;
		private System.Windows.Forms.Button _deleteButton;
		private System.Windows.Forms.Button _closeButton;
		private CommandPanel _commandPanel;
		private System.Windows.Forms.ImageList _imageList;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(EditToolbarDialog));
			this._buttonsLabel = new System.Windows.Forms.Label();
			this._buttonsTreeView = new System.Windows.Forms.TreeView();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._commandPanel = new CommandPanel();
			this._newItemButton = new System.Windows.Forms.Button();
			this._newSeparatorButton = new System.Windows.Forms.Button();
			this._newPlaceholderButton = new System.Windows.Forms.Button();
			this._modifyItemButton = new System.Windows.Forms.Button();
			this._moveDownButton = new System.Windows.Forms.Button();
			this._moveUpButton = new System.Windows.Forms.Button();
			this._deleteButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// _buttonsLabel
			resources.ApplyResources(this._buttonsLabel, "_buttonsLabel");
			this._buttonsLabel.Name = "_buttonsLabel";

			// _buttonsTreeView
			resources.ApplyResources(this._buttonsTreeView, "_buttonsTreeView");
			this._buttonsTreeView.HideSelection = false;
			this._buttonsTreeView.ImageList = this._imageList;
			this._buttonsTreeView.ItemHeight = 16;
			this._buttonsTreeView.Name = "_buttonsTreeView";
			this._buttonsTreeView.ShowLines = false;
			this._buttonsTreeView.ShowPlusMinus = false;
			this._buttonsTreeView.ShowRootLines = false;
			this._buttonsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._buttonsTreeView_AfterSelect);

			// _imageList
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;

			// _commandPanel
			resources.ApplyResources(this._commandPanel, "_commandPanel");
			this._commandPanel.Filter = null;
			this._commandPanel.Name = "_commandPanel";
			this._commandPanel.SelectionChanged += new System.EventHandler(this._commandPanel_SelectionChanged);

			// _newItemButton
			resources.ApplyResources(this._newItemButton, "_newItemButton");
			this._newItemButton.Name = "_newItemButton";
			this._newItemButton.Click += new System.EventHandler(this._newItemButton_Click);

			// _newSeparatorButton
			resources.ApplyResources(this._newSeparatorButton, "_newSeparatorButton");
			this._newSeparatorButton.Name = "_newSeparatorButton";
			this._newSeparatorButton.Click += new System.EventHandler(this._newSeparatorButton_Click);

			// _newPlaceholderButton
			resources.ApplyResources(this._newPlaceholderButton, "_newPlaceholderButton");
			this._newPlaceholderButton.Name = "_newPlaceholderButton";
			this._newPlaceholderButton.Click += new System.EventHandler(this._newPlaceholderButton_Click);

			// _modifyItemButton
			resources.ApplyResources(this._modifyItemButton, "_modifyItemButton");
			this._modifyItemButton.Name = "_modifyItemButton";
			this._modifyItemButton.Click += new System.EventHandler(this._modifyItemButton_Click);

			// _moveDownButton
			resources.ApplyResources(this._moveDownButton, "_moveDownButton");
			this._moveDownButton.Name = "_moveDownButton";
			this._moveDownButton.Click += new System.EventHandler(this._moveDownButton_Click);

			// _moveUpButton
			resources.ApplyResources(this._moveUpButton, "_moveUpButton");
			this._moveUpButton.Name = "_moveUpButton";
			this._moveUpButton.Click += new System.EventHandler(this._moveUpButton_Click);

			// _deleteButton
			resources.ApplyResources(this._deleteButton, "_deleteButton");
			this._deleteButton.Name = "_deleteButton";
			this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);

			// _closeButton
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._closeButton.Name = "_closeButton";

			// EditToolbarDialog
			this.AcceptButton = this._closeButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this._closeButton;
			this.Controls.Add(this._closeButton);
			this.Controls.Add(this._moveDownButton);
			this.Controls.Add(this._moveUpButton);
			this.Controls.Add(this._deleteButton);
			this.Controls.Add(this._modifyItemButton);
			this.Controls.Add(this._newPlaceholderButton);
			this.Controls.Add(this._newSeparatorButton);
			this.Controls.Add(this._newItemButton);
			this.Controls.Add(this._commandPanel);
			this.Controls.Add(this._buttonsTreeView);
			this.Controls.Add(this._buttonsLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditToolbarDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Both selection events funnel into UpdateControlStates.
		/// </summary>
		private void _buttonsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdateControlStates();
		}

		private void _commandPanel_SelectionChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// The display name is taken from ICommandManager5's contextless name if available, then
		/// from ICommandManager3, then from command.Name. The button is created in the structure
		/// relative to the current selection, and its node is inserted and selected.
		/// </summary>
		private void _newItemButton_Click(object sender, EventArgs e)
		{
			try
			{
				ICommand command = _commandPanel.Command;
				Debug.Assert(command != null);

				Guid guidCommand = TypeGuidAttribute.FromObject(command).Guid;

				string stName;
				if (APEnvironment.Engine.CommandManager is ICommandManager5)
				{
					stName = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(guidCommand);
				}
				else if (APEnvironment.Engine.CommandManager is ICommandManager3)
				{
					stName = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(guidCommand);
				}
				else
				{
					stName = command.Name;
				}

				ToolbarButton button = _customization.ToolbarStructure.NewButton(_toolbar, SelectedToolbarItem, guidCommand);
				InsertNode(InsertIndex, button, stName, command.SmallIcon, true);
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Separators get a fixed dashed label and no icon, so they show the empty image.
		/// </summary>
		private void _newSeparatorButton_Click(object sender, EventArgs e)
		{
			try
			{
				ToolbarSeparator separator = _customization.ToolbarStructure.NewSeparator(_toolbar, SelectedToolbarItem);
				InsertNode(InsertIndex, separator, "--------------------", null, true);
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// The placeholder label is the category text in angle brackets, so a category "Edit" shows
		/// as "&lt;Edit&gt;".
		/// </summary>
		private void _newPlaceholderButton_Click(object sender, EventArgs e)
		{
			try
			{
				ICommandCategory category = _commandPanel.Category;
				Debug.Assert(category != null);

				Guid guidCommandCategory = TypeGuidAttribute.FromObject(category).Guid;

				ToolbarSlot slot = _customization.ToolbarStructure.NewPlaceholder(_toolbar, SelectedToolbarItem, guidCommandCategory);
				InsertNode(InsertIndex, slot, string.Format("<{0}>", category.Text), null, true);
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// A button takes the panel's command GUID, name and small icon. A slot takes the category
		/// GUID and a bracketed label. Any other item type hits Debug.Fail and passes Guid.Empty.
		/// The item returned by ModifyItem replaces the node's Tag through ChangeNode.
		/// </summary>
		private void _modifyItemButton_Click(object sender, EventArgs e)
		{
			try
			{
				ToolbarItem item = SelectedToolbarItem;
				Debug.Assert(item != null);

				Guid guidNew = Guid.Empty;
				string stName = string.Empty;
				Icon icon = null;

				if (item is ToolbarButton)
				{
					ICommand command = _commandPanel.Command;
					Debug.Assert(command != null);

					guidNew = TypeGuidAttribute.FromObject(command).Guid;

					if (APEnvironment.Engine.CommandManager is ICommandManager5)
					{
						stName = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(guidNew);
					}
					else if (APEnvironment.Engine.CommandManager is ICommandManager3)
					{
						stName = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(guidNew);
					}
					else
					{
						stName = command.Name;
					}

					icon = command.SmallIcon;
				}
				else if (item is ToolbarSlot)
				{
					ICommandCategory category = _commandPanel.Category;
					Debug.Assert(category != null);

					guidNew = TypeGuidAttribute.FromObject(category).Guid;

					stName = string.Format("<{0}>", category.Text);
					icon = null;
				}
				else
				{
					Debug.Fail(string.Empty);
				}

				ToolbarItem modifiedItem = _customization.ToolbarStructure.ModifyItem(_toolbar, item, guidNew);
				ChangeNode(_buttonsTreeView.SelectedNode, modifiedItem, stName, icon);
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// The structure is updated before the node is removed, so if Delete throws, the node stays
		/// in the tree.
		/// </summary>
		private void _deleteButton_Click(object sender, EventArgs e)
		{
			try
			{
				_customization.ToolbarStructure.Delete(_toolbar, SelectedToolbarItem);
				DeleteNode(_buttonsTreeView.SelectedNode);
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// After the node moves, the item is selected again through the map lookup.
		/// </summary>
		private void _moveUpButton_Click(object sender, EventArgs e)
		{
			try
			{
				ToolbarItem item = SelectedToolbarItem;
				Debug.Assert(item != null);
				Debug.Assert(_customization.ToolbarStructure.CanMoveUp(_toolbar, item));

				_customization.ToolbarStructure.MoveUp(_toolbar, item);
				MoveNodeUp(_buttonsTreeView.SelectedNode);

				SelectedToolbarItem = item;
			}
			catch
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Mirrors the move-up handler: it updates the structure first, then the node, then the
		/// selection.
		/// </summary>
		private void _moveDownButton_Click(object sender, EventArgs e)
		{
			try
			{
				ToolbarItem item = SelectedToolbarItem;
				Debug.Assert(item != null);
				Debug.Assert(_customization.ToolbarStructure.CanMoveDown(_toolbar, item));

				_customization.ToolbarStructure.MoveDown(_toolbar, item);
				MoveNodeDown(_buttonsTreeView.SelectedNode);

				SelectedToolbarItem = item;
			}
			catch
			{
				// Do nothing
			}
		}
	}
}
