/*
 * Turns a menu item tree into WinForms tree nodes for a customization view, and wraps shortcuts
 * for display in a list box. FillMenuStructure is a visitor: Visit(MenuStructure) starts the walk,
 * each item kind adds one node under its parent's node, and popup menus recurse into their
 * children. A shared hashtable maps each visited item to its node; it lets children find their
 * parent node and stays filled for the caller afterwards. Command icons are appended to the
 * supplied image list as they are met.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.CommandBar;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Engine;
using PELTELOR.ElreVia.Core.Event;
using PELTELOR.ElreVia.Core.Hook;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	#region class FillMenuStructure
	internal class FillMenuStructure : IMenuItemVisitor
	{
		/// <summary>
		/// Fixed image indexes for items without an icon of their own and for popup menus. Command
		/// icons are appended to the same list, so they land after whatever images the caller
		/// placed there.
		/// </summary>
		private static readonly int IMAGE_EMPTY = 0;
		private static readonly int IMAGE_POPUPMENU = 1;
	
		#region Constructor
		public FillMenuStructure(TreeNodeCollection nodes, ImageList imageList, Hashtable menuItemToTreeNode)
		{
			if (nodes == null)
			{
				throw new ArgumentNullException("nodes");
			}
			if (imageList == null)
			{
				throw new ArgumentNullException("imageList");
			}
			if (menuItemToTreeNode == null)
			{
				throw new ArgumentNullException("menuItemToTreeNode");
			}
			_nodes = nodes;
			_imageList = imageList;
			_menuItemToTreeNode = menuItemToTreeNode;
		}
		#endregion
	
		#region IMenuItemVisitor implementation
		public void Visit(MenuStructure item)
		{
			foreach (MenuItem collectionItem in item.Items)
			{
				collectionItem.Accept(this);
			}
		}
	
		public void Visit(PopupMenuItem item)
		{
			TreeNodeCollection nodes = GetTreeNodeCollection(item);
			TreeNode node = new TreeNode(item.GetLocalizedText(), FillMenuStructure.IMAGE_POPUPMENU, FillMenuStructure.IMAGE_POPUPMENU);
			nodes.Add(node);
			node.Tag = item;
			// The node is registered before the children are visited, because
			// GetTreeNodeCollection looks up each child's parent in this map. Reversing the order
			// would make that lookup return null.
			_menuItemToTreeNode[item] = node;
	
			foreach (MenuItem collectionItem in item.Items)
			{
				collectionItem.Accept(this);
			}
		}
		
		public void Visit(CommandMenuItem item)
		{
			try
			{
				ICommand command = APEnvironment.Engine.CommandManager.GetCommand(item.CommandGuid);
				if (command != null)
				{
					Debug.Assert(item.Owner != null);
					TreeNodeCollection nodes = GetTreeNodeCollection(item);
					
					// If the command associated with this command menu item is cloaked (hidden), 
					// don't add it to the customize dialog
					if (Common.SafeHidden(item.CommandGuid, command) == true)
						return;
	
					string commandName;
					Icon commandIcon;
					// The ICommandManager5 interface is tested first, so when the manager
					// implements it, its contextless name and icon take precedence over the other
					// branches. The ICommand's own properties are the last fallback.
					if (APEnvironment.Engine.CommandManager is ICommandManager5)
					{
						// Use contextless instead of plain name for display!
						commandName = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(item.CommandGuid);
						commandIcon = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(item.CommandGuid);
					}
					else if (APEnvironment.Engine.CommandManager is ICommandManager3)
					{
						commandName = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(item.CommandGuid);
						commandIcon = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(item.CommandGuid);
					}
					else
					{
						commandName = command.Name;
						commandIcon = command.SmallIcon;
					}
					int imageIndex = FillMenuStructure.IMAGE_EMPTY;
					if (commandIcon != null)
					{
						_imageList.Images.Add(commandIcon);
						// Each icon is added even if an equal one is already present, so the index
						// is simply the last position. For example, a list holding 5 images gives
						// index 5 for the new one.
						imageIndex = _imageList.Images.Count - 1;
					}
	
					commandName = MenuStructure.Unampersandify(commandName);
					TreeNode node = new TreeNode(commandName, imageIndex, imageIndex);
					nodes.Add(node);
					node.Tag = item;
					_menuItemToTreeNode[item] = node;
				}
			}
			catch
			{
				// Try to continue in case there are invalid items in the default structure.
			}
		}
	
		public void Visit(SlotMenuItem item)
		{ 
			try
			{
				ICommandCategory category = APEnvironment.Engine.CommandManager.GetCategory(item.CategoryGuid);
				if (category != null)
				{
					TreeNodeCollection nodes = GetTreeNodeCollection(item);
					// Slot items show their category text in angle brackets; for example, a
					// category text of Edit yields <Edit>. If the category is not found, no node
					// is added.
					TreeNode node = new TreeNode(string.Format("<{0}>", category.Text), FillMenuStructure.IMAGE_EMPTY, FillMenuStructure.IMAGE_EMPTY);
					nodes.Add(node);
					node.Tag = item;
					_menuItemToTreeNode[item] = node;
				}
			}
			catch
			{
				// Try to continue in case there are invalid items in the default structure.
			}
		}
	
		public void Visit(SeparatorMenuItem item)
		{
			TreeNodeCollection nodes = GetTreeNodeCollection(item);
			TreeNode node = new TreeNode("--------------------", FillMenuStructure.IMAGE_EMPTY, FillMenuStructure.IMAGE_EMPTY);
			nodes.Add(node);
			node.Tag = item;
			_menuItemToTreeNode[item] = node;
		}
		#endregion
	
		#region Private methods
		// This method returns the node collection of the tree node that belongs to the parent
		// of the given menu item, or the root collection if the item has no parent.
		private TreeNodeCollection GetTreeNodeCollection(MenuItem item)
		{
			Debug.Assert(item != null);
			Debug.Assert(item.Owner != null);
			MenuItem parent = item.Owner.Parent;
			if (parent != null)
			{
				TreeNode parentNode = _menuItemToTreeNode[parent] as TreeNode;
				Debug.Assert(parentNode != null);
				return parentNode.Nodes;
			}
			else
			{
				return _nodes;
			}
		}
		#endregion
	
		#region Fields
		private TreeNodeCollection _nodes;
		private ImageList _imageList;
		private Hashtable _menuItemToTreeNode;
		#endregion
	}
	#endregion
	
	#region ShortcutListBoxItem
	/// <summary>
	/// Pairs a Shortcut value with display text, so a list box can hold the value itself while
	/// showing readable text.
	/// </summary>
	internal class ShortcutListBoxItem
	{
		public ShortcutListBoxItem(Shortcut shortcut)
		{
			_shortcut = shortcut;
		}

		public Shortcut Shortcut
		{
			get
			{
				return _shortcut;
			}
		}

		public override string ToString()
		{
			// List boxes show an item's ToString result when no display member is set. This makes
			// the shortcut appear as the text produced by CommandBar.GetShortcutText.
			return CommandBar.GetShortcutText(_shortcut);
		}

		private Shortcut _shortcut;
	}
	#endregion
}
