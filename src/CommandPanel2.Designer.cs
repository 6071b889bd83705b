namespace PELTELOR.ElreVia.Frame
{
    partial class CommandPanel2
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandPanel2));
            this._commandsTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._categoriesTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
            this.SuspendLayout();
            // 
            // _commandsTreeTableView
            // 
            resources.ApplyResources(this._commandsTreeTableView, "_commandsTreeTableView");
            this._commandsTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this._commandsTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._commandsTreeTableView.DoNotShrinkColumnsAutomatically = false;
            this._commandsTreeTableView.ForceFocusOnClick = false;
            this._commandsTreeTableView.GridLines = false;
            this._commandsTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._commandsTreeTableView.HideSelection = false;
            this._commandsTreeTableView.ImmediateEdit = false;
            this._commandsTreeTableView.Indent = 20;
            this._commandsTreeTableView.KeepColumnWidthsAdjusted = true;
            this._commandsTreeTableView.Model = null;
            this._commandsTreeTableView.MultiSelect = true;
            this._commandsTreeTableView.Name = "_commandsTreeTableView";
            this._commandsTreeTableView.OpenEditOnDblClk = false;
            this._commandsTreeTableView.ReadOnly = false;
            this._commandsTreeTableView.Scrollable = true;
            this._commandsTreeTableView.ShowLines = false;
            this._commandsTreeTableView.ShowPlusMinus = false;
            this._commandsTreeTableView.ShowRootLines = false;
            this._commandsTreeTableView.SelectionChanged += new System.EventHandler(this.OnCommandsTreeTableViewSelectionChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _categoriesTreeTableView
            // 
            resources.ApplyResources(this._categoriesTreeTableView, "_categoriesTreeTableView");
            this._categoriesTreeTableView.BackColor = System.Drawing.SystemColors.Window;
            this._categoriesTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._categoriesTreeTableView.DoNotShrinkColumnsAutomatically = false;
            this._categoriesTreeTableView.ForceFocusOnClick = false;
            this._categoriesTreeTableView.GridLines = false;
            this._categoriesTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._categoriesTreeTableView.HideSelection = false;
            this._categoriesTreeTableView.ImmediateEdit = false;
            this._categoriesTreeTableView.Indent = 20;
            this._categoriesTreeTableView.KeepColumnWidthsAdjusted = true;
            this._categoriesTreeTableView.Model = null;
            this._categoriesTreeTableView.MultiSelect = false;
            this._categoriesTreeTableView.Name = "_categoriesTreeTableView";
            this._categoriesTreeTableView.OpenEditOnDblClk = false;
            this._categoriesTreeTableView.ReadOnly = false;
            this._categoriesTreeTableView.Scrollable = true;
            this._categoriesTreeTableView.ShowLines = false;
            this._categoriesTreeTableView.ShowPlusMinus = false;
            this._categoriesTreeTableView.ShowRootLines = false;
            this._categoriesTreeTableView.SelectionChanged += new System.EventHandler(this.OnCategoriesTreeTableViewSelectionChanged);
            // 
            // CommandPanel2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._commandsTreeTableView);
            this.Controls.Add(this._categoriesTreeTableView);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "CommandPanel2";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private PELTELOR.ElreVia.Controls.Controls.TreeTableView _commandsTreeTableView;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private PELTELOR.ElreVia.Controls.Controls.TreeTableView _categoriesTreeTableView;
    }
}
