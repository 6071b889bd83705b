/*
 * Presents a ToolbarStructure as an editable tree for toolbar customization. Toolbars are root
 * rows, their buttons and separators are child rows, and each level ends with an empty row that
 * serves as an append target. Each edit changes the tree nodes and the structure's lists together,
 * so root row i stays toolbar i. Child rows map to item indices through GetItemIndex, because
 * items that are neither buttons nor separators get no row. Child-level edits and toggles raise
 * events here, while root-level edits go only through UnderlyingModel. The Add methods are
 * iterators, so their edits run only as the caller enumerates the result.
 */
using System;
using System.Collections.Generic;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Frame
{
	internal class ToolbarTreeTableModel : AbstractTreeTableModel
	{
		private ToolbarStructure _toolbarStructure;

		#region Construction
		internal ToolbarTreeTableModel(ToolbarStructure toolbarStructure)
		{
			if (toolbarStructure == null) throw new ArgumentNullException("toolbarStructure");
			
			_toolbarStructure = toolbarStructure;			
			// There is a single column; ToolbarTreeTableNode ignores the column index in both
			// GetValue and SetValue.
			UnderlyingModel.AddColumn(string.Empty, System.Windows.Forms.HorizontalAlignment.Left, CustomizationTreeTableNodeRenderer.Singleton, IconTextBoxTreeTableViewEditor.TextBox, true);

			Refill();
		}

		private void Refill()
		{
			// Clearing first means the rows are rebuilt from the structure alone. Adding one row
			// per toolbar in list order, then the append row, keeps root row i aligned with
			// Toolbars[i].
			UnderlyingModel.ClearRootNodes();
			foreach (Toolbar tb in _toolbarStructure.Toolbars)
			{
				ITreeTableNode node = new ToolbarTreeTableNode(this, tb);
				if (node != null)
					UnderlyingModel.AddRootNode(node);
			}
			UnderlyingModel.AddRootNode(new EmptyForAppendTreeTableNode(null, true));
		}
		#endregion

		#region AddNodes
		/// <summary>
		/// Inserts an unnamed toolbar before the anchor row. Root rows match Toolbars one to one
		/// and the append row comes last, so with 2 toolbars, anchoring on the append row gives
		/// index 2 and the new toolbar is appended. An anchor that is not a root row yields nothing
		/// and changes nothing.
		/// </summary>
		internal IEnumerable<ITreeTableNode> AddToolbar(ITreeTableNode anchorNode)
		{
			Toolbar tb = new Toolbar(string.Empty);
			int nIndex = UnderlyingModel.Sentinel.GetIndex(anchorNode);
			if (nIndex < 0)
				yield break;
			ITreeTableNode node = new ToolbarTreeTableNode(this, tb);
			UnderlyingModel.InsertRootNode(nIndex, node);
			_toolbarStructure.Toolbars.Insert(nIndex, tb);

			yield return node;
		}

		internal static ITreeTableNode CreateTreeTableNode(ITreeTableNode parentNode, ToolbarItem item)
		{
			// A button whose command is missing, or for which Common.SafeHidden returns true, is
			// shown as a missing-command row. Any item that is neither a button nor a separator
			// gets null, which callers skip.
			if (item is ToolbarButton)
			{
				ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(((ToolbarButton)item).CommandGuid);
				if (cmd != null && !Common.SafeHidden(((ToolbarButton)item).CommandGuid, cmd))
					return new CommandTreeTableNode2(parentNode, ((ToolbarButton)item).CommandGuid);
				return new MissingCommandTreeTableNode(parentNode, ((ToolbarButton)item).CommandGuid);
			}
			if (item is ToolbarSeparator)
				return new SeparatorTreeTableNode(parentNode);
			return null;
		}

		internal IEnumerable<ITreeTableNode> AddCommands(IEnumerable<Guid> commandGuids, ITreeTableNode anchorNode)
		{
			// Only rows inside a toolbar can anchor commands; a root-level anchor, whose Parent is
			// null, yields nothing.
			ToolbarTreeTableNode parentNode = anchorNode.Parent as ToolbarTreeTableNode;
			if (parentNode == null)
				yield break;
			int nIndex = parentNode.GetIndex(anchorNode);
			if (nIndex < 0)
				yield break;

			foreach (Guid guid in commandGuids)
			{
				ToolbarButton item = new ToolbarButton(guid);
				// Each command goes in after the item of the row above the anchor and the index
				// advances, so the commands keep their given order and all land before the anchor.
				parentNode.Toolbar.Items.Insert(nIndex > 0 ? GetItemIndex(parentNode.Toolbar.Items, nIndex - 1) + 1 : 0, item);
				
				ITreeTableNode node = CreateTreeTableNode(parentNode, item);
				parentNode.InsertChild(nIndex, node);
	
				RaiseInserted(new TreeTableModelEventArgs(parentNode, nIndex, node));
				
				// Advancing the row index places the next command after this one. If the caller
				// stops enumerating early, the remaining commands are never inserted.
				++nIndex;
				yield return node;
			}
		}
		
		internal IEnumerable<ITreeTableNode> AddSeparator(ITreeTableNode anchorNode)
		{
			ToolbarTreeTableNode parentNode = anchorNode.Parent as ToolbarTreeTableNode;
			if (parentNode == null)
				yield break;
			int nIndex = parentNode.GetIndex(anchorNode);
			if (nIndex < 0)
				yield break;

			ToolbarSeparator item = new ToolbarSeparator();
			// With the anchor at row 0, the separator becomes item 0. Otherwise it goes after the
			// item of the row above: an anchor at row 2, whose row 1 maps to item 3, puts it at
			// item 4.
			parentNode.Toolbar.Items.Insert(nIndex > 0 ? GetItemIndex(parentNode.Toolbar.Items, nIndex - 1) + 1 : 0, item);
				
			ITreeTableNode node = CreateTreeTableNode(parentNode, item);
			parentNode.InsertChild(nIndex, node);
	
			RaiseInserted(new TreeTableModelEventArgs(parentNode, nIndex, node));
			
			yield return node;
		}
		#endregion

		#region Removing nodes
		internal void Delete(ITreeTableNode[] nodes)
		{
			if (nodes == null)
				return;
			foreach (ITreeTableNode node in nodes)
			{
				// Append rows have no item or toolbar behind them, so they are never deleted.
				if (node is EmptyForAppendTreeTableNode)
					continue;
				ITreeTableNode parentNode = node.Parent;
				// The index is read before removal; it then removes the matching item from the
				// structure, mapped past slots in a toolbar.
				int nIndex = GetNodeIndex(node);
				if (nIndex < 0)
					continue;
				if (parentNode != null)
				{
					// Rows whose parent is not a toolbar node are left alone, both in the tree and
					// in the structure.
					if (!(parentNode is ToolbarTreeTableNode))
						continue;
					((ToolbarTreeTableNode)parentNode).RemoveChildAt(nIndex);
					RaiseRemoved(new TreeTableModelEventArgs(parentNode, nIndex, node));
				}
				else
					UnderlyingModel.RemoveRootNode(nIndex);
				if (parentNode != null)
				{
					if (parentNode is ToolbarTreeTableNode)
						((ToolbarTreeTableNode)parentNode).Toolbar.Items.RemoveAt(GetItemIndex(((ToolbarTreeTableNode)parentNode).Toolbar.Items, nIndex));
				}
				else
					_toolbarStructure.Toolbars.RemoveAt(nIndex);
			}
		}

		private int GetNodeIndex(ITreeTableNode node)
		{
			if (node == null)
				return -1;
			ITreeTableNode parent = node.Parent;
			if (parent != null)
				return parent.GetIndex(node);
			return UnderlyingModel.Sentinel.GetIndex(node);
		}

		/// <summary>
		/// Maps a child node index to the index of its toolbar item, skipping items that get no
		/// node. Returns -1 if there is no such item.
		/// </summary>
		private static int GetItemIndex(ToolbarItemCollection items, int nIndex)
		{
			// Example: items [button, other, separator, button] with nIndex 2. The first button
			// takes nIndex to 1, the other item is skipped, the separator takes it to 0, and the
			// last button returns item index 3.
			int nItemIndex = 0;
			foreach (ToolbarItem item in items)
			{
				if (item is ToolbarButton || item is ToolbarSeparator)
				{
					if (nIndex == 0)
						return nItemIndex;
					--nIndex;
				}
				++nItemIndex;
			}
			return -1;
		}

		#endregion

		#region Move nodes
		internal void MoveUp(ITreeTableNode[] nodes)
		{
			foreach (ITreeTableNode node in nodes)
				Move(node, -1);
		}

		internal void MoveDown(ITreeTableNode[] nodes)
		{
			// Moving down starts with the last node. If rows 1 and 2 are given in that order, row
			// 2 goes to 3 before row 1 goes to 2, so the two do not swap back. Array.Reverse
			// reorders the caller's array in place.
			Array.Reverse(nodes);
			foreach (ITreeTableNode node in nodes)
				Move(node, +1);
		}

		private void Move(ITreeTableNode node, int delta)
		{
			if (node == null)
				return;
			if (node is EmptyForAppendTreeTableNode)
				return;
			ITreeTableNode parentNode = node.Parent;
			int nIndex = GetNodeIndex(node);
			if (nIndex < 0)
				return;
			// A delta of -1 moves the row up by one and +1 moves it down by one.
			int nMovedToIndex = nIndex + delta;
			if (parentNode != null)
			{
				if (parentNode is ToolbarTreeTableNode)
				{
					((ToolbarTreeTableNode)parentNode).RemoveChildAt(nIndex);
					RaiseRemoved(new TreeTableModelEventArgs(parentNode, nIndex, node));
					((ToolbarTreeTableNode)parentNode).InsertChild(nMovedToIndex, node);
					RaiseInserted(new TreeTableModelEventArgs(parentNode, nMovedToIndex, node));
				}
				else
					return;
			}
			else
			{
				UnderlyingModel.RemoveRootNode(nIndex);
				UnderlyingModel.InsertRootNode(nMovedToIndex, node);
			}
			if (parentNode != null)
			{
				if (parentNode is ToolbarTreeTableNode)
				{
					// Both row indices are mapped to item indices, because slots have no row.
					int nItemIndex = GetItemIndex(((ToolbarTreeTableNode)parentNode).Toolbar.Items, nIndex);
					int nMovedToItemIndex = GetItemIndex(((ToolbarTreeTableNode)parentNode).Toolbar.Items, nMovedToIndex);
					// Example: items [B0, S, B1] with row 0 moving down. The target row 1 maps to
					// item 1. B0 is removed, giving [S, B1], then inserted at 1, giving [S, B0,
					// B1], which matches the new row order.
					ToolbarItem item = ((ToolbarTreeTableNode)parentNode).Toolbar.Items[nItemIndex];
					((ToolbarTreeTableNode)parentNode).Toolbar.Items.RemoveAt(nItemIndex);
					((ToolbarTreeTableNode)parentNode).Toolbar.Items.Insert(nMovedToItemIndex, item);
				}
			}
			else
			{
				// Root rows mirror Toolbars, so the same remove and insert reorders the structure.
				Toolbar tb = _toolbarStructure.Toolbars[nIndex];
				_toolbarStructure.Toolbars.RemoveAt(nIndex);
				_toolbarStructure.Toolbars.Insert(nMovedToIndex, tb);
			}
		}
		#endregion

		#region Toggle visibility
		internal void Toggle(ITreeTableNode node)
		{
			ToolbarTreeTableNode tbNode = node as ToolbarTreeTableNode;
			if (tbNode == null)
				return;
			// Only toolbar rows toggle. The changed event carries a null parent, index -1 and the
			// toolbar row as the node.
			tbNode.Toolbar.Visible = !tbNode.Toolbar.Visible;
			RaiseChanged(new TreeTableModelEventArgs(null, -1, node));
		}

		#endregion
	}
}
