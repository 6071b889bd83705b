/*
 * Presents a MenuStructure as a tree table in which every popup, command and separator item gets a
 * node, popup menus nest their children, and every level ends with an empty append row.
 * MenuTreeTableModel keeps two parallel lists in step: the tree nodes and the menu item lists.
 * Every edit changes the tree first and the item list second. Slot items and unrecognized items
 * get no node, so node indices are translated to item indices by GetItemIndex, which counts only
 * popup, command and separator items. The node classes supply icon and label cell data, and
 * CustomizationTreeTableNodeRenderer paints icon strips, toolbar grippers, separator lines and
 * grey text for unavailable commands.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.ControlsContrib.Common;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Keeps the shown tree and the menu data aligned; the add, delete, move and change methods
    /// edit the given menu structure's item lists in place.
    /// </summary>
    internal class MenuTreeTableModel : AbstractTreeTableModel
    {
        /// <summary>
        /// The menu data being edited; its Items list is the data counterpart of the root nodes.
        /// </summary>
        private MenuStructure _menuStructure;

        internal MenuTreeTableModel(MenuStructure menuStructure)
        {
            if (menuStructure == null)
            {
                throw new ArgumentNullException("menuStructure");
            }
            this._menuStructure = menuStructure;

            {
                // Adds the single column, with an empty header, drawn by the shared renderer and
                // edited with the text box editor; every node's GetValue ignores the column index,
                // so all cells come from this one column.
                this.UnderlyingModel.AddColumn(
                             String.Empty,
                             HorizontalAlignment.Left,
                             CustomizationTreeTableNodeRenderer.Singleton,
                             IconTextBoxTreeTableViewEditor.TextBox,
                             false);
            }
            this.Refill();
        }

        /// <summary>
        /// Rebuilds the root level from scratch. Each top-level item becomes a node through
        /// CreateTreeTableNode, which builds popup subtrees recursively; items that map to no node
        /// stay in the data list but get no row.
        /// </summary>
        private void Refill()
        {
            this.UnderlyingModel.ClearRootNodes();
            foreach (MenuItem item in this._menuStructure.Items)
            {
                ITreeTableNode node = CreateTreeTableNode(null, item);
                if (node != null)
                {
                    this.UnderlyingModel.AddRootNode(node);
                }
            }

            // The append row always sits last, so it is the anchor for adding at the end; its
            // index maps to no item, which GetItemIndex reports as -1.
            this.UnderlyingModel.AddRootNode(new EmptyForAppendTreeTableNode(null, false));
        }


        #region Things we can do

        /// <summary>
        /// Inserts one command item per GUID before the anchor, in the given order, and yields each
        /// new node. As an iterator it does nothing until enumerated, and it inserts one command
        /// per step of the enumeration. It yields nothing when the anchor's parent is not a popup
        /// menu, so commands cannot be added at root level this way. It also yields nothing when
        /// the anchor is not found among its parent's children.
        /// </summary>
        internal IEnumerable<ITreeTableNode> AddCommands(IEnumerable<Guid> commandGuids, ITreeTableNode anchorNode)
        {

            PopupMenuTreeTableNode parentNode = anchorNode.Parent as PopupMenuTreeTableNode;
            if (parentNode == null)
                yield break;

            int index = parentNode.GetIndex(anchorNode);
            if (index < 0)
                yield break;

            foreach (Guid commandGuid in commandGuids)
            {
                // CreateTreeTableNode returns a node for every command item, so each inserted item
                // has a row. Advancing index keeps the order: with the anchor at 2, the first
                // command goes to node 2 after the item of node 1, and the second goes to node 3
                // after the first command's item.
                CommandMenuItem item = new CommandMenuItem(commandGuid);
                // The data item goes in after the item of the row above, as slot items have no row.
                parentNode.Item.Items.Insert(index > 0 ? GetItemIndex(parentNode.Item.Items, index - 1) + 1 : 0, item);

                ITreeTableNode node = CreateTreeTableNode(parentNode, item);
                parentNode.InsertChild(index, node);
                this.RaiseInserted(new TreeTableModelEventArgs(parentNode, index, node));
                ++index;
                yield return node;
            }
        }

        /// <summary>
        /// Inserts a separator before the anchor through AddItem; it is deferred like the other
        /// iterators and yields nothing when AddItem returns null.
        /// </summary>
        internal IEnumerable<ITreeTableNode> AddSeparator(ITreeTableNode anchorNode)
        {
            ITreeTableNode node = this.AddItem(new SeparatorMenuItem(), anchorNode);
            if (node != null)
            {
                yield return node;
            }
        }

        /// <summary>
        /// Builds a popup item with the default text and one localized text per culture, then
        /// inserts it before the anchor; unlike AddCommands this also works at root level. Creating
        /// the item, reading localizedTexts and inserting are all deferred until the result is
        /// enumerated. The new popup has no items, so its node starts with only its append row.
        /// </summary>
        internal IEnumerable<ITreeTableNode> AddPopupMenu(string defaultText, IDictionary<CultureInfo, string> localizedTexts, ITreeTableNode anchorNode)
        {
            PopupMenuItem pmi = new PopupMenuItem();
            pmi.Text = defaultText;
            foreach (KeyValuePair<CultureInfo, string> kvp in localizedTexts)
            {
                pmi.SetLocalizedText(kvp.Key, kvp.Value);
            }

            ITreeTableNode node = this.AddItem(pmi, anchorNode);
            if (node != null)
            {
                yield return node;
            }
        }

        /// <summary>
        /// Rewrites the popup's texts in place. The default text is replaced and all localized
        /// texts are cleared before the dictionary's are set, so cultures missing from it lose
        /// their text. A null node, or one not found under its parent, changes nothing.
        /// </summary>
        internal void ChangePopupMenu(PopupMenuTreeTableNode node, String defaultText, IDictionary<CultureInfo, String> localizedTexts)
        {
            if (node == null)
            {
                return;
            }
            ITreeTableNode parentNode = node.Parent;

            int nodeIndex = this.GetNodeIndex(node);
            if (nodeIndex < 0)
            {
                return;
            }

            node.Item.Text = defaultText;
            node.Item.ClearLocalizedTexts();
            foreach (KeyValuePair<CultureInfo, String> kvp in localizedTexts)
            {
                node.Item.SetLocalizedText(kvp.Key, kvp.Value);
            }
            // Root nodes have no Parent, so the change event names the Sentinel as their parent.
            this.RaiseChanged(new TreeTableModelEventArgs(parentNode ?? this.Sentinel, nodeIndex, node));
        }

        /// <summary>
        /// Removes each given node from the tree and its item from the menu data. Each index is
        /// looked up afresh, so earlier removals in the same call leave no stale positions. Append
        /// rows are skipped, as are nodes whose parent is neither the root nor a popup, and a null
        /// array does nothing. Removing a popup drops its whole subtree, because its children live
        /// inside its node and its item.
        /// </summary>
        internal void Delete(ITreeTableNode[] nodes)
        {
            if (nodes == null)
            {
                return;
            }

            foreach (ITreeTableNode node in nodes)
            {
                if (node is EmptyForAppendTreeTableNode)
                {
                    continue;
                }
                ITreeTableNode parentNode = node.Parent;
                int nodeIndex = this.GetNodeIndex(node);
                if (nodeIndex < 0)
                {
                    continue;
                }

                if (parentNode != null)
                {
                    if (parentNode is PopupMenuTreeTableNode)
                    {
                        ((PopupMenuTreeTableNode)parentNode).RemoveChildAt(nodeIndex);
                        // Popup children raise their own removal event; root nodes below go
                        // through UnderlyingModel directly.
                        this.RaiseRemoved(new TreeTableModelEventArgs(parentNode, nodeIndex, node));
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    this.UnderlyingModel.RemoveRootNode(nodeIndex);
                }

                // The matching menu item is found by skipping items that have no node, so tree
                // and data stay parallel.
                if (parentNode != null)
                {
                    if (parentNode is PopupMenuTreeTableNode)
                    {
                        // The item is still in the list at this point, so the node index taken
                        // before the tree removal still maps onto it.
                        int itemIndex = GetItemIndex(((PopupMenuTreeTableNode)parentNode).Item.Items, nodeIndex);
                        // A -1 means no item matched, and the data list is left unchanged.
                        if (itemIndex >= 0)
                        {
                            ((PopupMenuTreeTableNode)parentNode).Item.Items.RemoveAt(itemIndex);
                        }
                    }
                }
                else
                {
                    int itemIndex = GetItemIndex(this._menuStructure.Items, nodeIndex);
                    if (itemIndex >= 0)
                    {
                        this._menuStructure.Items.RemoveAt(itemIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves each node one row up in the given order, so for adjacent selections the upper node
        /// moves first and frees the row for the next.
        /// </summary>
        internal void MoveUp(ITreeTableNode[] nodes)
        {
            foreach (ITreeTableNode node in nodes)
            {
                this.Move(node, -1);
            }
        }

        /// <summary>
        /// Reverses the caller's array in place so the lowest node moves first; moving an upper
        /// node of an adjacent pair first would swap it with its neighbour, and moving that
        /// neighbour would then swap them back.
        /// </summary>
        internal void MoveDown(ITreeTableNode[] nodes)
        {
            Array.Reverse(nodes);
            foreach (ITreeTableNode node in nodes)
            {
                this.Move(node, 1);
            }
        }

        /// <summary>
        /// Shifts one node by delta rows within its own parent, in the tree first and then in the
        /// item list. Null nodes, append rows and nodes not found are ignored. As in Delete, nodes
        /// under a parent that is neither the root nor a popup are left alone.
        /// </summary>
        private void Move(ITreeTableNode node, int delta)
        {
            if (node == null)
            {
                return;
            }

            if (node is EmptyForAppendTreeTableNode)
            {
                return;
            }
            ITreeTableNode parentNode = node.Parent;
            int currentNodeIndex = this.GetNodeIndex(node);
            if (currentNodeIndex < 0)
            {
                return;
            }

            int newNodeIndex = currentNodeIndex + delta;

            // The tree node is moved first and the menu item list second; the item indices skip the
            // items that have no node, so the parallel lists stay aligned.
            if (parentNode != null)
            {
                if (parentNode is PopupMenuTreeTableNode)
                {
                    ((PopupMenuTreeTableNode)parentNode).RemoveChildAt(currentNodeIndex);
                    // Removal and insertion raise separate events, so a view sees the move as a
                    // remove followed by an insert.
                    this.RaiseRemoved(new TreeTableModelEventArgs(parentNode, currentNodeIndex, node));
                    ((PopupMenuTreeTableNode)parentNode).InsertChild(newNodeIndex, node);
                    this.RaiseInserted(new TreeTableModelEventArgs(parentNode, newNodeIndex, node));
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Root nodes are moved through UnderlyingModel directly.
                this.UnderlyingModel.RemoveRootNode(currentNodeIndex);
                this.UnderlyingModel.InsertRootNode(newNodeIndex, node);
            }

            if (parentNode != null)
            {
                if (parentNode is PopupMenuTreeTableNode)
                {
                    // Both item indices come from the unchanged item list. For items [A, Slot, B]
                    // with rows [A, B], moving A down gives 0 and 2; after RemoveAt(0) the list is
                    // [Slot, B], and Insert(2) puts A after B. Moving B up gives 2 and 0, giving
                    // [B, A, Slot].
                    int itemIndex = GetItemIndex(((PopupMenuTreeTableNode)parentNode).Item.Items, currentNodeIndex);
                    int newItemIndex = GetItemIndex(((PopupMenuTreeTableNode)parentNode).Item.Items, newNodeIndex);
                    MenuItem item = ((PopupMenuTreeTableNode)parentNode).Item.Items[itemIndex];
                    ((PopupMenuTreeTableNode)parentNode).Item.Items.RemoveAt(itemIndex);
                    ((PopupMenuTreeTableNode)parentNode).Item.Items.Insert(newItemIndex, item);
                }
            }
            else
            {
                // The root level uses the same mapping on the menu structure's own list.
                int itemIndex = GetItemIndex(this._menuStructure.Items, currentNodeIndex);
                int newItemIndex = GetItemIndex(this._menuStructure.Items, newNodeIndex);
                MenuItem item = this._menuStructure.Items[itemIndex];
                this._menuStructure.Items.RemoveAt(itemIndex);
                this._menuStructure.Items.Insert(newItemIndex, item);
            }
        }

        #endregion

        /// <summary>
        /// This inserts the item before the anchor, in the tree at the anchor's index and in the
        /// data list after the item of the row above. It returns null if the anchor is null or not
        /// found, or if its parent is neither the root nor a popup menu.
        /// </summary>
        private ITreeTableNode AddItem(MenuItem item, ITreeTableNode anchorNode)
        {
            if (anchorNode == null)
            {
                return null;
            }

            // Root nodes have no Parent, so their index comes from the Sentinel, as in
            // GetNodeIndex.
            ITreeTableNode parentNode = anchorNode.Parent;
            int index;
            if (parentNode != null)
            {
                index = parentNode.GetIndex(anchorNode);
            }
            else
            {
                index = this.UnderlyingModel.Sentinel.GetIndex(anchorNode);
            }
            if (index < 0)
            {
                return null;
            }

            // Popup and separator items, the types passed in here, always produce a node.
            ITreeTableNode node = CreateTreeTableNode(parentNode, item);

            if (parentNode != null)
            {
                if (parentNode is PopupMenuTreeTableNode)
                {
                    ((PopupMenuTreeTableNode)parentNode).InsertChild(index, node);
                    this.RaiseInserted(new TreeTableModelEventArgs(parentNode, index, node));
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Root insertion goes through UnderlyingModel directly, with no RaiseInserted
                // call.
                this.UnderlyingModel.InsertRootNode(index, node);
            }

            if (parentNode != null)
            {
                if (parentNode is PopupMenuTreeTableNode)
                {
                    ((PopupMenuTreeTableNode)parentNode).Item.Items.Insert(index > 0 ? GetItemIndex(((PopupMenuTreeTableNode)parentNode).Item.Items, index - 1) + 1 : 0, item);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // The new item lands right after the item of the row above, ahead of any slot
                // items that follow that item. For items [A, Slot, B] and anchor B at row 1,
                // GetItemIndex(0) is 0, so the new item goes in at 1, giving [A, New, Slot, B]; at
                // row 0 it goes in at the front.
                this._menuStructure.Items.Insert(index > 0 ? GetItemIndex(this._menuStructure.Items, index - 1) + 1 : 0, item);
            }

            return node;
        }

        /// <summary>
        /// Maps a menu item to its node, recursing through PopupMenuTreeTableNode for submenus. A
        /// command item gets a normal node when the command manager returns the command and
        /// Common.SafeHidden is false; otherwise it gets a MissingCommandTreeTableNode, so an
        /// unavailable command keeps its row and place. Slot items and any other type return null
        /// and get no row. The types that get a node here must match those GetItemIndex counts, or
        /// node and item indices drift apart.
        /// </summary>
        internal static ITreeTableNode CreateTreeTableNode(ITreeTableNode parentNode, MenuItem item)
        {
            if (item is PopupMenuItem)
            {
                return new PopupMenuTreeTableNode(parentNode, (PopupMenuItem)item);
            }
            else if (item is CommandMenuItem)
            {
                ICommand command = APEnvironment.Engine.CommandManager.GetCommand(((CommandMenuItem)item).CommandGuid);
                if (command != null && !Common.SafeHidden(((CommandMenuItem)item).CommandGuid, command))
                {
                    return new CommandTreeTableNode2(parentNode, ((CommandMenuItem)item).CommandGuid);
                }
                else
                {
                    return new MissingCommandTreeTableNode(parentNode, ((CommandMenuItem)item).CommandGuid);
                }
            }
            else if (item is SlotMenuItem)
            {
                return null;
            }
            else if (item is SeparatorMenuItem)
            {
                return new SeparatorTreeTableNode(parentNode);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a node index to the index of its menu item, skipping items that get no node.
        /// Returns -1 if there is no such item.
        /// </summary>
        private static int GetItemIndex(System.Collections.IEnumerable items, int nodeIndex)
        {
            // itemIndex counts every item, while nodeIndex counts down only on items that have a
            // row.
            int itemIndex = 0;
            foreach (MenuItem item in items)
            {
                // For items [Cmd, Slot, Sep] and nodeIndex 1: Cmd takes nodeIndex to 0, Slot is
                // passed over, and Sep returns 2. With nodeIndex 2, the append row's position
                // there, the loop falls through to -1.
                if (item is PopupMenuItem || item is CommandMenuItem || item is SeparatorMenuItem)
                {
                    if (nodeIndex == 0)
                    {
                        return itemIndex;
                    }
                    --nodeIndex;
                }
                ++itemIndex;
            }
            return -1;
        }

        /// <summary>
        /// Gives a node's position among its siblings, taking root nodes, which report a null
        /// Parent, from the Sentinel. Returns -1 for null or for a node not in the tree.
        /// </summary>
        private int GetNodeIndex(ITreeTableNode node)
        {
            if (node == null)
            {
                return -1;
            }

            ITreeTableNode parentNode = node.Parent;
            if (parentNode != null)
            {
                return parentNode.GetIndex(node);
            }
            else
            {
                return this.UnderlyingModel.Sentinel.GetIndex(node);
            }
        }
    }


    /// <summary>
    /// Popup menu. Decorator for PopupMenuItem.
    /// </summary>
    internal class PopupMenuTreeTableNode : ITreeTableNode
    {
        /// <summary>
        /// Null for a popup at root level.
        /// </summary>
        private ITreeTableNode _parentNode;
        private PopupMenuItem _pmi;
        /// <summary>
        /// Holds a node for each item of _pmi.Items that gets a row, in the same order, plus the
        /// append row at the end.
        /// </summary>
        private LList<ITreeTableNode> _childNodes;

        /// <summary>
        /// Shared popup icon, loaded once by the static constructor.
        /// </summary>
        private static Image IMAGE;

        static PopupMenuTreeTableNode()
        {
            IMAGE = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(typeof(PopupMenuTreeTableNode), "PELTELOR.ElreVia.Frame.Resources.PopupMenu.ico").Handle);
        }

        internal PopupMenuTreeTableNode(ITreeTableNode parentNode, PopupMenuItem pmi)
        {
            if (pmi == null)
            {
                throw new ArgumentNullException("pmi");
            }
            this._parentNode = parentNode;
            this._pmi = pmi;

            this._childNodes = new LList<ITreeTableNode>();

            // Child nodes are built recursively, so constructing a popup node builds its whole
            // subtree.
            foreach (MenuItem submi in this._pmi.Items)
            {
                ITreeTableNode node = MenuTreeTableModel.CreateTreeTableNode(this, submi);
                if (node != null)
                {
                    this._childNodes.Add(node);
                }
            }

            // With the append row last, ChildCount is one more than the number of items that have
            // rows.
            this._childNodes.Add(new EmptyForAppendTreeTableNode(this, false));
        }

        #region Accessors

        internal PopupMenuItem Item
        {
            get { return this._pmi; }
        }

        #endregion

        #region things we can do

        /// <summary>
        /// Changes only the node list; the model's methods update the item list and raise the
        /// events.
        /// </summary>
        internal void InsertChild(int index, ITreeTableNode node)
        {
            this._childNodes.Insert(index, node);
        }

        internal void RemoveChildAt(int index)
        {
            this._childNodes.RemoveAt(index);
        }

        #endregion

        #region ITreeTableNode Members

        public int ChildCount
        {
            get
            {
                return this._childNodes.Count;
            }
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            return this._childNodes[nIndex];
        }

        public int GetIndex(ITreeTableNode node)
        {
            return this._childNodes.IndexOf(node);
        }

        /// <summary>
        /// The label is the item's localized text, read on each call, so texts set by
        /// ChangePopupMenu show once the change event repaints the row.
        /// </summary>
        public object GetValue(int nColumnIndex)
        {
            return new IconLabelTreeTableViewCellData(IMAGE,
                       this._pmi.GetLocalizedText());
        }

        /// <summary>
        /// True even for a popup without items, because of the append row.
        /// </summary>
        public bool HasChildren
        {
            get { return this._childNodes.Count > 0; }
        }

        /// <summary>
        /// Cells are not edited in place; the model changes popup texts through ChangePopupMenu.
        /// </summary>
        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }


        public ITreeTableNode Parent
        {
            get { return this._parentNode; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            // children are read-only
        }

        #endregion
    }


    /// <summary>
    /// Leaf row for an available command. Its name and image are fetched once at construction, so
    /// later changes to the command show only when the node is rebuilt.
    /// </summary>
    internal class CommandTreeTableNode2 : ITreeTableNode
    {
        private ITreeTableNode _parentNode;
        private string _name;
        private Image _image;

        internal CommandTreeTableNode2(ITreeTableNode parentNode, Guid commandGuid)
        {
            this._parentNode = parentNode;

            Icon icon;
            // The command manager interfaces are checked in order: ICommandManager5 gives a name
            // without context, ICommandManager3 a plain name, and otherwise the command object
            // supplies both name and icon.
            if (APEnvironment.Engine.CommandManager is ICommandManager5)
            {
                this._name = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(commandGuid);
                icon = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(commandGuid);
            }
            else if (APEnvironment.Engine.CommandManager is ICommandManager3)
            {
                this._name = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(commandGuid);
                icon = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(commandGuid);
            }
            else
            {
                ICommand command = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
                this._name = command.Name;
                icon = command.SmallIcon;
            }

            // A command without a small icon gets the NoIcon resource, so every row has an image.
            if (icon == null)
            {
                icon = APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Frame.Resources.NoIcon.ico");
            }
            this._image = Bitmap.FromHicon(icon.Handle);
        }

        #region ITreeTableNode Members

        public int ChildCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Like the other leaf nodes, it has no children: GetIndex returns -1, and GetChild and
        /// SwapChildren throw.
        /// </summary>
        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            return new IconLabelTreeTableViewCellData(this._image,
                       this._name);
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return this._parentNode; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new ArgumentOutOfRangeException("nIndex1");
        }

        #endregion
    }

    /// <summary>
    /// Leaf row for a command the command manager does not return or that Common.SafeHidden hides;
    /// unlike CommandTreeTableNode2 it builds its label on each GetValue call.
    /// </summary>
    internal class MissingCommandTreeTableNode : ITreeTableNode
    {
        private ITreeTableNode _parentNode;
        private Guid _commandGuid;

        private static Image IMAGE;

        static MissingCommandTreeTableNode()
        {
            IMAGE = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(typeof(PopupMenuTreeTableNode), "PELTELOR.ElreVia.Frame.Resources.NoIcon.ico").Handle);
        }

        internal MissingCommandTreeTableNode(ITreeTableNode parentNode, Guid commandGuid)
        {
            this._parentNode = parentNode;
            this._commandGuid = commandGuid;
        }

        #region ITreeTableNode Members

        public int ChildCount
        {
            get { return 0; }
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        /// <summary>
        /// The name comes from CommandInfoCache or, failing that, from the unknown-command text
        /// formatted with the GUID, and the unavailable marker is always appended. The icon is the
        /// cached one converted to a new bitmap on this call, or the shared NoIcon image.
        /// </summary>
        public object GetValue(int nColumnIndex)
        {
            string name = CommandInfoCache.Singleton.GetName(this._commandGuid);
            if (name == null)
            {
                name = String.Format(Strings.UnknownCommand, this._commandGuid);
            }
            name += " " + Strings.UnavailableCommand;

            Icon icon = CommandInfoCache.Singleton.GetIcon(this._commandGuid);
            return new IconLabelTreeTableViewCellData((icon != null) ? Bitmap.FromHicon(icon.Handle) : IMAGE,
                       name);
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return this._parentNode; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new ArgumentOutOfRangeException("nIndex1");
        }

        #endregion
    }

    /// <summary>
    /// Leaf row with an empty label; the separator line itself is drawn by the renderer's DrawCell.
    /// </summary>
    internal class SeparatorTreeTableNode : ITreeTableNode
    {
        private ITreeTableNode _parentNode;

        private static Image IMAGE;

        static SeparatorTreeTableNode()
        {
            IMAGE = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(typeof(PopupMenuTreeTableNode), "PELTELOR.ElreVia.Frame.Resources.Empty.ico").Handle);
        }

        internal SeparatorTreeTableNode(ITreeTableNode parentNode)
        {
            this._parentNode = parentNode;
        }

        #region ITreeTableNode Members

        public int ChildCount
        {
            get { return 0; }
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            return new IconLabelTreeTableViewCellData(IMAGE,
                       string.Empty);
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return this._parentNode; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new ArgumentOutOfRangeException("nIndex1");
        }

        #endregion
    }

    /// <summary>
    /// Placeholder row kept last at every level as the anchor for appending; it maps to no menu
    /// item, so Delete and Move skip it.
    /// </summary>
    internal class EmptyForAppendTreeTableNode : ITreeTableNode
    {
        /// <summary>
        /// When true, the renderer paints this row in the toolbar caption style; every instance
        /// created here passes false.
        /// </summary>
        private bool _toolbar;
        private ITreeTableNode _parentNode;

        private static Image IMAGE;

        static EmptyForAppendTreeTableNode()
        {
            IMAGE = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(typeof(PopupMenuTreeTableNode), "PELTELOR.ElreVia.Frame.Resources.NoIcon.ico").Handle);
        }

        internal EmptyForAppendTreeTableNode(ITreeTableNode parentNode, bool toolbar)
        {
            this._parentNode = parentNode;
            this._toolbar = toolbar;
        }

        internal bool Toolbar
        {
            get { return this._toolbar; }
        }


        #region ITreeTableNode Members

        public int ChildCount
        {
            get { return 0; }
        }

        public ITreeTableNode GetChild(int nIndex)
        {
            throw new ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            return new IconLabelTreeTableViewCellData(IMAGE,
                        String.Empty);
        }

        public bool HasChildren
        {
            get { return false; }
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent
        {
            get { return this._parentNode; }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new ArgumentOutOfRangeException("nIndex1");
        }

        #endregion
    }


    /// <summary>
    /// Paints cells on top of the base icon-and-label rendering; one shared instance is made by the
    /// private constructor and handed to the model's column.
    /// </summary>
    internal class CustomizationTreeTableNodeRenderer : IconLabelTreeTableViewRenderer
    {
        private CustomizationTreeTableNodeRenderer()
            : base(false)
        {
        }

        internal static CustomizationTreeTableNodeRenderer Singleton = new CustomizationTreeTableNodeRenderer();

        /// <summary>
        /// Dark grey text marks missing commands and black is used for every other row; a new brush
        /// is returned on each call.
        /// </summary>
        protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
        {
            if (IsMissing(node))
            {
                return new SolidBrush(Color.DarkGray);
            }
            return new SolidBrush(Color.Black);
        }

        /// <summary>
        /// Looks up the model node behind a view node, returning false when there is no node or no
        /// view.
        /// </summary>
        private static bool IsMissing(TreeTableViewNode node)
        {
            if (node == null)
            {
                return false;
            }
            if (node.View == null)
            {
                return false;
            }
            return node.View.GetModelNode(node) is MissingCommandTreeTableNode;
        }

        /// <summary>
        /// The base rendering is drawn first, and the branches below paint over parts of it.
        /// </summary>
        public override void DrawCell(TreeTableViewNode node, int nColumnIndex, System.Drawing.Graphics g)
        {
            base.DrawCell(node, nColumnIndex, g);

            IconLabelTreeTableViewCellData cellData = node.CellValues[nColumnIndex] as IconLabelTreeTableViewCellData;
            Rectangle bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Entire);

            TreeTableView view = node.View;

            ITreeTableNode modelNode = (view != null) ? view.GetModelNode(node) : null;

            // Toolbar caption style applies to ToolbarTreeTableNode rows and to append rows whose
            // Toolbar flag is set.
            if ((modelNode is ToolbarTreeTableNode) ||
                ((modelNode is EmptyForAppendTreeTableNode) && ((EmptyForAppendTreeTableNode)modelNode).Toolbar))
            {
                // special gripper with dots for toolbar caption row
                Color c1 = Color.White;
                // The vertical gradient ends in the selection colour when the row is selected, so
                // selection stays visible under the gripper.
                Color c2 = node.Selected ? ColorHelper.GetVSNetSelectionColor() : Color.LightGray;

                using (LinearGradientBrush lgb = new LinearGradientBrush(new Point(0, bounds.Top), new Point(0, bounds.Bottom), c1, c2))
                {
                    g.FillRectangle(lgb, bounds);
                }

                g.DrawLine(
                    Pens.DarkGray,
                    bounds.Left,
                    bounds.Top,
                    bounds.Right,
                    bounds.Top);

                // The gripper is two interleaved columns of four 2x2 dots spaced 3 pixels apart,
                // white at x+10 with dark grey one pixel up and left at x+9. With a row height of
                // 20, the dark dots start 6, 9, 12 and 15 pixels below the top.
                g.FillRectangle(Brushes.White, bounds.X + 10, bounds.Y + bounds.Height / 2 - 3, 2, 2);
                g.FillRectangle(Brushes.White, bounds.X + 10, bounds.Y + bounds.Height / 2 - 0, 2, 2);
                g.FillRectangle(Brushes.White, bounds.X + 10, bounds.Y + bounds.Height / 2 + 3, 2, 2);
                g.FillRectangle(Brushes.White, bounds.X + 10, bounds.Y + bounds.Height / 2 + 6, 2, 2);

                g.FillRectangle(Brushes.DarkGray, bounds.X + 9, bounds.Y + bounds.Height / 2 - 4, 2, 2);
                g.FillRectangle(Brushes.DarkGray, bounds.X + 9, bounds.Y + bounds.Height / 2 - 1, 2, 2);
                g.FillRectangle(Brushes.DarkGray, bounds.X + 9, bounds.Y + bounds.Height / 2 + 2, 2, 2);
                g.FillRectangle(Brushes.DarkGray, bounds.X + 9, bounds.Y + bounds.Height / 2 + 5, 2, 2);

                string s = this.ConvertToString(cellData);

                // The text starts past the gripper area: with 16-pixel small icons, the bounds
                // move 22 pixels right and shrink by 22.
                bounds.X += 2 + SystemInformation.SmallIconSize.Width + 4;
                bounds.Width -= 2 + SystemInformation.SmallIconSize.Width + 4;

                StringFormat sf = this.GetStringFormat(view, nColumnIndex);
                // This relies on view being non-null, which holds whenever modelNode matched one of
                // the toolbar types above.
                g.DrawString(s, view.Font, Brushes.Black, bounds, sf);
            }
            else
            {
                // Ordinary rows get the icon strip only when cell data exists and the cell is
                // wider than the strip.
                if (cellData != null)
                {
                    if (bounds.Width > SystemInformation.SmallIconSize.Width + 4)
                    {
                        // The strip is the icon width plus 4, so 20 pixels for 16-pixel icons,
                        // shaded from white to light grey left to right.
                        using (LinearGradientBrush lgb = new LinearGradientBrush(
                                   new Point(bounds.Left, 0),
                                   new Point(bounds.Left + SystemInformation.SmallIconSize.Width + 4, 0),
                                   Color.White,
                                   Color.LightGray))
                        {
                            g.FillRectangle(
                                lgb,
                                bounds.Left,
                                bounds.Top,
                                SystemInformation.SmallIconSize.Width + 4,
                                bounds.Height);
                        }

                        if (cellData.Image != null)
                        {
                            // The icon sits 2 pixels in and is centred vertically: with a row
                            // height of 20 and a 16-pixel icon, it starts 2 pixels below the top.
                            g.DrawImageUnscaled(
                                      cellData.Image,
                                      bounds.Left + 2,
                                      bounds.Top + (bounds.Height - SystemInformation.SmallIconSize.Height) / 2,
                                      SystemInformation.SmallIconSize.Width,
                                      SystemInformation.SmallIconSize.Height);
                        }

                        g.DrawLine(
                            Pens.DarkGray,
                            bounds.Left,
                            bounds.Top,
                            bounds.Left,
                            bounds.Bottom);
                    }
                }
            }

            // The separator line runs at mid-height from one pixel past the icon strip (21 pixels
            // in for 16-pixel icons) to one pixel short of the right edge.
            if (modelNode is SeparatorTreeTableNode)
            {
                g.DrawLine(
                    Pens.DarkGray,
                    bounds.Left + SystemInformation.SmallIconSize.Width + 5,
                    bounds.Top + bounds.Height / 2,
                    bounds.Right - 1,
                    bounds.Top + bounds.Height / 2);
            }
        }
    }
}
