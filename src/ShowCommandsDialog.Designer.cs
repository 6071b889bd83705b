namespace PELTELOR.ElreVia.Frame
{
	partial class ShowCommandsDialog
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowCommandsDialog));
			this._allSwitchesTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this._gbSwitches = new System.Windows.Forms.GroupBox();
			this._gbOptions = new System.Windows.Forms.GroupBox();
			this._allOptionsTreeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this._okButton = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this._gbSwitches.SuspendLayout();
			this._gbOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _allSwitchesTreeTableView
			// 
			this._allSwitchesTreeTableView.AllowColumnReorder = false;
			resources.ApplyResources(this._allSwitchesTreeTableView, "_allSwitchesTreeTableView");
			this._allSwitchesTreeTableView.AutoRestoreSelection = false;
			this._allSwitchesTreeTableView.BackColor = System.Drawing.SystemColors.Window;
			this._allSwitchesTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._allSwitchesTreeTableView.DoNotShrinkColumnsAutomatically = true;
			this._allSwitchesTreeTableView.ForceFocusOnClick = false;
			this._allSwitchesTreeTableView.GridLines = false;
			this._allSwitchesTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._allSwitchesTreeTableView.ImmediateEdit = false;
			this._allSwitchesTreeTableView.Indent = 20;
			this._allSwitchesTreeTableView.KeepColumnWidthsAdjusted = true;
			this._allSwitchesTreeTableView.Model = null;
			this._allSwitchesTreeTableView.MultiSelect = true;
			this._allSwitchesTreeTableView.Name = "_allSwitchesTreeTableView";
			this._allSwitchesTreeTableView.NoSearchStrings = false;
			this._allSwitchesTreeTableView.OnlyWhenFocused = false;
			this._allSwitchesTreeTableView.OpenEditOnDblClk = false;
			this._allSwitchesTreeTableView.ReadOnly = false;
			this._allSwitchesTreeTableView.Scrollable = true;
			this._allSwitchesTreeTableView.ShowLines = true;
			this._allSwitchesTreeTableView.ShowPlusMinus = true;
			this._allSwitchesTreeTableView.ShowRootLines = false;
			this._allSwitchesTreeTableView.SmallImageList = null;
			this._allSwitchesTreeTableView.ToggleOnDblClk = false;
			// 
			// _gbSwitches
			// 
			resources.ApplyResources(this._gbSwitches, "_gbSwitches");
			this._gbSwitches.Controls.Add(this._allSwitchesTreeTableView);
			this._gbSwitches.Name = "_gbSwitches";
			this._gbSwitches.TabStop = false;
			// 
			// _gbOptions
			// 
			resources.ApplyResources(this._gbOptions, "_gbOptions");
			this._gbOptions.Controls.Add(this._allOptionsTreeTableView);
			this._gbOptions.Name = "_gbOptions";
			this._gbOptions.TabStop = false;
			// 
			// _allOptionsTreeTableView
			// 
			this._allOptionsTreeTableView.AllowColumnReorder = false;
			resources.ApplyResources(this._allOptionsTreeTableView, "_allOptionsTreeTableView");
			this._allOptionsTreeTableView.AutoRestoreSelection = false;
			this._allOptionsTreeTableView.BackColor = System.Drawing.SystemColors.Window;
			this._allOptionsTreeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._allOptionsTreeTableView.DoNotShrinkColumnsAutomatically = true;
			this._allOptionsTreeTableView.ForceFocusOnClick = false;
			this._allOptionsTreeTableView.GridLines = false;
			this._allOptionsTreeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._allOptionsTreeTableView.ImmediateEdit = false;
			this._allOptionsTreeTableView.Indent = 20;
			this._allOptionsTreeTableView.KeepColumnWidthsAdjusted = true;
			this._allOptionsTreeTableView.Model = null;
			this._allOptionsTreeTableView.MultiSelect = true;
			this._allOptionsTreeTableView.Name = "_allOptionsTreeTableView";
			this._allOptionsTreeTableView.NoSearchStrings = false;
			this._allOptionsTreeTableView.OnlyWhenFocused = false;
			this._allOptionsTreeTableView.OpenEditOnDblClk = false;
			this._allOptionsTreeTableView.ReadOnly = false;
			this._allOptionsTreeTableView.Scrollable = true;
			this._allOptionsTreeTableView.ShowLines = true;
			this._allOptionsTreeTableView.ShowPlusMinus = true;
			this._allOptionsTreeTableView.ShowRootLines = false;
			this._allOptionsTreeTableView.SmallImageList = null;
			this._allOptionsTreeTableView.ToggleOnDblClk = false;
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this._gbSwitches);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this._gbOptions);
			// 
			// ShowCommandsDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this._okButton);
			this.Name = "ShowCommandsDialog";
			this._gbSwitches.ResumeLayout(false);
			this._gbOptions.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private PELTELOR.ElreVia.Controls.Controls.TreeTableView _allSwitchesTreeTableView;
		private System.Windows.Forms.GroupBox _gbSwitches;
		private System.Windows.Forms.GroupBox _gbOptions;
		private PELTELOR.ElreVia.Controls.Controls.TreeTableView _allOptionsTreeTableView;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.SplitContainer splitContainer1;
	}
}
