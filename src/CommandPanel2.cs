/*
 * Lets the user pick commands by first choosing a category: picking a node in the categories view
 * refills the commands view through its model's Refill. Initialize supplies both models, and
 * OnLoad then preselects the first category. Every selection change in the commands view rebuilds
 * _selectedCommandGuids from the selected nodes and raises SelectionChanged. The categories model
 * reads the engine's command manager categories once, in its constructor, as a flat sorted list of
 * read-only leaf nodes.
 */
namespace PELTELOR.ElreVia.Frame
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using PELTELOR.ElreVia.Controls.Collections;
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Utilities;

    public partial class CommandPanel2 : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Rebuilt from scratch on each selection change in the commands view, and handed out
        /// unchanged by SelectedCommandGuids.
        /// </summary>
        LList<Guid> _selectedCommandGuids = new LList<Guid>();

        public CommandPanel2()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The filter goes only to the commands model, and allowMultiSelect affects only the
        /// commands view; the categories view stays single-select as the designer sets it.
        /// </summary>
        public void Initialize(CommandFilterHandler filter, bool allowMultiSelect)
        {
            _categoriesTreeTableView.Model = new CommandPanelCommandCategoriesTreeTableModel();
            _commandsTreeTableView.Model = new CommandPanelCommandsTreeTableModel(filter);
            _commandsTreeTableView.MultiSelect = allowMultiSelect;
        }

        public IEnumerable<Guid> SelectedCommandGuids
        {
            get
            {
                // Returns the live list, not a copy, so a caller that keeps it sees it cleared and
                // refilled on the next selection change.
                return _selectedCommandGuids;
            }
        }

        public event EventHandler SelectionChanged;
        protected virtual void OnSelectionChanged(EventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Preselects and focuses the first category when any exist; with no categories, nothing is
        /// selected here.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_categoriesTreeTableView.Nodes.Count > 0)
            {
                _categoriesTreeTableView.Nodes[0].Selected = true;
                _categoriesTreeTableView.Nodes[0].Focus(0);
            }
        }

        private void OnCategoriesTreeTableViewSelectionChanged(object sender, System.EventArgs e)
        {
            // The categories view is single-select, so only the first selected node matters. node
            // is null when nothing is selected, and modelNode is null whenever GetModelNode's
            // result is not a category node; Refill receives that value either way.
            TreeTableViewNode node = _categoriesTreeTableView.SelectedNodes.Count > 0 ? _categoriesTreeTableView.SelectedNodes[0] : null;
            CommandPanelCommandCategoryTreeTableNode modelNode = _categoriesTreeTableView.GetModelNode(node) as CommandPanelCommandCategoryTreeTableNode;
            ((CommandPanelCommandsTreeTableModel)_commandsTreeTableView.Model).Refill(modelNode);
            // After the refill, the first command is selected and focused if the chosen category
            // produced any.
            if (_commandsTreeTableView.Nodes.Count > 0)
            {
                _commandsTreeTableView.Nodes[0].Selected = true;
                _commandsTreeTableView.Nodes[0].Focus(0);
            }
        }

        private void OnCommandsTreeTableViewSelectionChanged(object sender, System.EventArgs e)
        {
            // Clearing before the loop stops nodes deselected since the last event from staying in
            // the list.
            _selectedCommandGuids.Clear();
            foreach (TreeTableViewNode node in _commandsTreeTableView.SelectedNodes)
            {
                CommandPanelCommandTreeTableNode modelNode = _commandsTreeTableView.GetModelNode(node) as CommandPanelCommandTreeTableNode;
                // Selected nodes whose model node is not a command node add no GUID.
                if (modelNode != null)
                {
                    _selectedCommandGuids.Add(modelNode.CommandGuid);
                }
            }

            // Raised after the list is rebuilt, including when it is empty, so handlers that read
            // SelectedCommandGuids see the current selection.
            OnSelectionChanged(EventArgs.Empty);
        }
    }

    #region Model
    internal class CommandPanelCommandCategoriesTreeTableModel : ElreVia.Controls.Controls.AbstractTreeTableModel
    {
        internal CommandPanelCommandCategoriesTreeTableModel()
        {
            LList<CommandPanelCommandCategoryTreeTableNode> nodes = new LList<CommandPanelCommandCategoryTreeTableNode>();
            if (APEnvironment.Engine.CommandManager.Categories != null)
            {
                foreach (ICommandCategory category in APEnvironment.Engine.CommandManager.Categories)
                {
                    // A failure for one category, such as a null entry that the node constructor
                    // rejects, is swallowed, and that category is left out.
                    try
                    {
                        CommandPanelCommandCategoryTreeTableNode node = new CommandPanelCommandCategoryTreeTableNode(TypeGuidAttribute.FromObject(category).Guid, category);
                        nodes.Add(node);
                    }
                    catch
                    {
                    }
                }
            }

            // Orders categories by their displayed text using case-sensitive, culture-sensitive
            // string.Compare; both texts pass through MenuStructure.Unampersandify again before
            // they are compared.
            nodes.Sort(delegate(CommandPanelCommandCategoryTreeTableNode node1, CommandPanelCommandCategoryTreeTableNode node2)
            {
                string text1 = MenuStructure.Unampersandify(node1.GetText());
                string text2 = MenuStructure.Unampersandify(node2.GetText());
                return string.Compare(text1, text2, false);
            });

            // Uses a single column, whose header the view hides; nodes are added as roots in
            // sorted order, which gives a flat list.
            base.UnderlyingModel.AddColumn(string.Empty, HorizontalAlignment.Left, PELTELOR.ElreVia.Controls.Controls.LabelTreeTableViewRenderer.NormalString, PELTELOR.ElreVia.Controls.Controls.TextBoxTreeTableViewEditor.TextBox, false);
            foreach (CommandPanelCommandCategoryTreeTableNode node in nodes)
                base.UnderlyingModel.AddRootNode(node);
        }
    }

    /// <summary>
    /// A read-only leaf row for one category: it has no children and no parent, every child
    /// accessor either throws or reports none, and SetValue always throws.
    /// </summary>
    internal class CommandPanelCommandCategoryTreeTableNode : ElreVia.Controls.Controls.ITreeTableNode
    {
        private Guid _commandCategoryGuid;
        private ICommandCategory _commandCategory;

        internal CommandPanelCommandCategoryTreeTableNode(Guid commandCategoryGuid, ICommandCategory commandCategory)
        {
            if (commandCategory == null)
            {
                throw new System.ArgumentNullException("commandCategory");
            }
            this._commandCategoryGuid = commandCategoryGuid;
            this._commandCategory = commandCategory;
        }

        internal string GetText()
        {
            return MenuStructure.Unampersandify(_commandCategory.Text);
        }

        #region ITreeTableNode Members
        public int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public ElreVia.Controls.Controls.ITreeTableNode GetChild(int nIndex)
        {
            throw new System.ArgumentOutOfRangeException("nIndex");
        }

        public int GetIndex(ElreVia.Controls.Controls.ITreeTableNode node)
        {
            return -1;
        }

        /// <summary>
        /// Every column shows the same category text.
        /// </summary>
        public object GetValue(int nColumnIndex)
        {
            return GetText();
        }

        public bool HasChildren
        {
            get
            {
                return false;
            }
        }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ElreVia.Controls.Controls.ITreeTableNode Parent
        {
            get
            {
                return null;
            }
        }

        public void SetValue(int nColumnIndex, object value)
        {
            throw new System.InvalidOperationException("This node is read-only.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new System.ArgumentOutOfRangeException("nIndex1");
        }
        #endregion

        /// <summary>
        /// The GUID the categories model passed in, taken from the category's TypeGuid attribute.
        /// </summary>
        internal Guid CommandCategoryGuid
        {
            get
            {
                return _commandCategoryGuid;
            }
        }
    }
    #endregion
}
