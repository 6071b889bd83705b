/*
 * Shows two side-by-side lists: on the left the command categories from the engine's command
 * manager, and on the right the commands of the selected category. On load the category list is
 * filled and its first item selected. That selection triggers the category handler, which rebuilds
 * the command list and its icons, applying the optional filter and skipping commands that
 * Common.SafeHidden rejects. Selecting a command raises SelectionChanged, and the Category and
 * Command properties read the current selection back from each item's Tag. Every resize splits the
 * width evenly between the two lists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;


namespace PELTELOR.ElreVia.Frame
{
    public class CommandPanel : UserControl
	{
        /// <summary>
        /// When null, every command of the category is listed; otherwise only the commands for
        /// which it returns true are listed. It is read only when the category selection changes,
        /// so assigning it later does not refresh the list already shown.
        /// </summary>
        private CommandFilterHandler _filter;

        private System.Windows.Forms.Label _categoryLabel;
        private System.Windows.Forms.ColumnHeader _theCategoryColumn;
        private System.Windows.Forms.ListView _categoryListView;
        private System.Windows.Forms.Label _commandLabel;
        private System.Windows.Forms.ListView _commandListView;
        private System.Windows.Forms.ColumnHeader _theCommandColumn;
        private ImageList _imageList;

        private System.ComponentModel.IContainer components;

        public CommandPanel()
		{
			InitializeComponent();
		}

        #region public properties

        /// <summary>
        /// Null when no category is selected; otherwise the category object stored in the selected
        /// item's Tag.
        /// </summary>
        public ICommandCategory Category
        {
            get { return GetSelectedCategory(); }
        }

        /// <summary>
        /// Null when no command is selected; otherwise the command object stored in the selected
        /// item's Tag.
        /// </summary>
        public ICommand Command
        {
            get { return GetSelectedCommand(); }
        }

        public CommandFilterHandler Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        #endregion

        #region events

        /// <summary>
        /// Raised on every change of the command list's selected index, including the automatic
        /// selection of the first command after a category change.
        /// </summary>
        public event EventHandler SelectionChanged;

        #endregion

        #region overrides

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Skipped in design mode so that the designer never reaches APEnvironment.Engine.
            if (!this.DesignMode)
            {
                ICommandCategory[] categories = APEnvironment.Engine.CommandManager.Categories;
                if (categories != null)
                {
                    foreach (ICommandCategory category in categories)
                    {
                        string text = category.Text;
                        text = MenuStructure.Unampersandify(text);
                        // The displayed text is the unampersandified menu text, while the Tag
                        // keeps the category object so that a selection maps back to it.
                        ListViewItem item = _categoryListView.Items.Add(text);
                        item.Tag = category;
                    }
                }
                // Selecting an item raises SelectedIndexChanged, which fills the command list.
                // Because Sorting is Ascending, item 0 is the alphabetically first category, not
                // the first one in the array.
                if (_categoryListView.Items.Count > 0)
                {
                    _categoryListView.Items[0].Selected = true;
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Example: with a Width of 400, each list is 196 px wide and the command list starts
            // at 204, leaving an 8 px gap; each column is a further 8 px narrower than its list.
            int width = this.Width / 2 - 4;
            int height = this.Height - 16;

            _categoryListView.Width = width;
            _categoryListView.Height = height;
            _commandListView.Width = width;
            _commandListView.Height = height;
            _commandListView.Left = this.Width - width;
            _commandLabel.Left = this.Width - width;
            _theCategoryColumn.Width = width - 8;
            _theCommandColumn.Width = width - 8;
        }

        #endregion

        #region methods

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// MultiSelect is false, so at most one item is selected. The result is also null if the
        /// Tag is not an ICommandCategory.
        /// </summary>
        private ICommandCategory GetSelectedCategory()
        {
            ListView.SelectedListViewItemCollection items = _categoryListView.SelectedItems;
            if (items != null && items.Count > 0)
                return items[0].Tag as ICommandCategory;
            return null;
        }

        private ICommand GetSelectedCommand()
        {
            ListView.SelectedListViewItemCollection items = _commandListView.SelectedItems;
            if (items != null && items.Count > 0)
                return items[0].Tag as ICommand;
            return null;
        }

        #endregion

        #region component designer generated code

        /// <summary>
        /// Texts, sizes and positions come from the resource file through ApplyResources. Both
        /// lists show a single headerless, sorted column.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandPanel));
			this._categoryLabel = new System.Windows.Forms.Label();
			this._categoryListView = new System.Windows.Forms.ListView();
			this._theCategoryColumn = new System.Windows.Forms.ColumnHeader();
			this._commandLabel = new System.Windows.Forms.Label();
			this._commandListView = new System.Windows.Forms.ListView();
			this._theCommandColumn = new System.Windows.Forms.ColumnHeader();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// _categoryLabel
			// 
			resources.ApplyResources(this._categoryLabel, "_categoryLabel");
			this._categoryLabel.Name = "_categoryLabel";
			// 
			// _categoryListView
			// 
			resources.ApplyResources(this._categoryListView, "_categoryListView");
			this._categoryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._theCategoryColumn});
			this._categoryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._categoryListView.HideSelection = false;
			this._categoryListView.MultiSelect = false;
			this._categoryListView.Name = "_categoryListView";
			this._categoryListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._categoryListView.UseCompatibleStateImageBehavior = false;
			this._categoryListView.View = System.Windows.Forms.View.Details;
			this._categoryListView.SelectedIndexChanged += new System.EventHandler(this._categoryListView_SelectedIndexChanged);
			// 
			// _theCategoryColumn
			// 
			resources.ApplyResources(this._theCategoryColumn, "_theCategoryColumn");
			// 
			// _commandLabel
			// 
			resources.ApplyResources(this._commandLabel, "_commandLabel");
			this._commandLabel.Name = "_commandLabel";
			// 
			// _commandListView
			// 
			resources.ApplyResources(this._commandListView, "_commandListView");
			this._commandListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._theCommandColumn});
			this._commandListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._commandListView.HideSelection = false;
			this._commandListView.MultiSelect = false;
			this._commandListView.Name = "_commandListView";
			this._commandListView.SmallImageList = this._imageList;
			this._commandListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._commandListView.UseCompatibleStateImageBehavior = false;
			this._commandListView.View = System.Windows.Forms.View.Details;
			this._commandListView.SelectedIndexChanged += new System.EventHandler(this._commandListView_SelectedIndexChanged);
			// 
			// _theCommandColumn
			// 
			resources.ApplyResources(this._theCommandColumn, "_theCommandColumn");
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// CommandPanel
			// 
			this.Controls.Add(this._commandListView);
			this.Controls.Add(this._commandLabel);
			this.Controls.Add(this._categoryListView);
			this.Controls.Add(this._categoryLabel);
			resources.ApplyResources(this, "$this");
			this.Name = "CommandPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion

        private void _categoryListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!this.DesignMode)
            {
                // Both are cleared together so that image indexes restart at 0 and stay aligned
                // with the items added below.
                _commandListView.Items.Clear();
                _imageList.Images.Clear();

                ICommandCategory category = GetSelectedCategory();
                if (category != null)
                {
                    // Fetch Guid from type
                    object[] attributes =
                        category.GetType().GetCustomAttributes(typeof(TypeGuidAttribute), false);
                    // Attributes exist
                    if (attributes != null && attributes.Length > 0)
                    {
                        // Get Guid
                        Guid categoryGuid = ((TypeGuidAttribute)attributes[0]).Guid;
                        // A category type without a TypeGuidAttribute leaves the command list
                        // empty. Otherwise the Guid of the first attribute selects which commands
                        // to fetch.
                        ICommand[] commands =
                            APEnvironment.Engine.CommandManager.GetCommands(categoryGuid);
                        if (commands != null)
                        {
                            foreach (ICommand command in commands)
                            {
                                if (null == _filter || _filter(command))
                                {
                                    // This Guid drives both the visibility check and the name and
                                    // icon lookups below.
                                    Guid commandGuid = TypeGuidAttribute.FromObject(command).Guid;
                                    if(!Common.SafeHidden(commandGuid, command))
                                    {
                                        string name;
                                        Icon smallIcon;
                                        // The richest interface available is used:
                                        // ICommandManager5 supplies the contextless name,
                                        // ICommandManager3 the plain name, and otherwise the
                                        // command's own Name and SmallIcon are used.
                                        if (APEnvironment.Engine.CommandManager is ICommandManager5)
                                        {
                                            name = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(commandGuid);
                                            smallIcon = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(commandGuid);
                                        }
                                        else if (APEnvironment.Engine.CommandManager is ICommandManager3)
                                        {
                                            name = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(commandGuid);
                                            smallIcon = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandSmallIcon(commandGuid);
                                        }
                                        else
                                        {
                                            name = command.Name;
                                            smallIcon = command.SmallIcon;
                                        }
                                        // -1 shows no icon. Only commands that have an icon add an
                                        // image, so the third icon added gets index 2 however many
                                        // icon-less commands came before it.
                                        int imageIndex = -1;
                                        if (smallIcon != null)
                                        {
                                            _imageList.Images.Add(smallIcon);
                                            imageIndex = _imageList.Images.Count - 1;
                                        }
                                        name = MenuStructure.Unampersandify(name);
                                        ListViewItem item = _commandListView.Items.Add(name);
                                        item.Tag = command;
                                        item.ImageIndex = imageIndex;
                                    }
                                }
                            }
                        }
                    }
                }
                // Selecting the first command raises the command list's SelectedIndexChanged, so
                // SelectionChanged follows each category change that yields at least one command.
                if (_commandListView.Items.Count > 0)
                {
                    _commandListView.Items[0].Selected = true;
                }
            }
        }

        private void _commandListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Forwards every command selection change through the overridable OnSelectionChanged.
            OnSelectionChanged(EventArgs.Empty);
        }
    }
}
