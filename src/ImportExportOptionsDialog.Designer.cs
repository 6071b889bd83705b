namespace PELTELOR.ElreVia.Frame
{
	partial class ImportExportOptionsDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportExportOptionsDialog));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._rbImport = new System.Windows.Forms.RadioButton();
			this._rbExport = new System.Windows.Forms.RadioButton();
			this._lImportFile = new System.Windows.Forms.Label();
			this._tbExportFile = new System.Windows.Forms.TextBox();
			this._lExportFile = new System.Windows.Forms.Label();
			this._bExportFile = new System.Windows.Forms.Button();
			this._tbImportFile = new System.Windows.Forms.TextBox();
			this._bImportFile = new System.Windows.Forms.Button();
			this._lExportOptions = new System.Windows.Forms.Label();
			this._flpButtons = new System.Windows.Forms.FlowLayoutPanel();
			this._bCancel = new System.Windows.Forms.Button();
			this._bOK = new System.Windows.Forms.Button();
			this._ttvOptions = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
			this.tableLayoutPanel1.SuspendLayout();
			this._flpButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._rbImport, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this._rbExport, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._lImportFile, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this._tbExportFile, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this._lExportFile, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this._bExportFile, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this._tbImportFile, 1, 5);
			this.tableLayoutPanel1.Controls.Add(this._bImportFile, 2, 5);
			this.tableLayoutPanel1.Controls.Add(this._lExportOptions, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this._flpButtons, 0, 6);
			this.tableLayoutPanel1.Controls.Add(this._ttvOptions, 0, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _rbImport
			// 
			resources.ApplyResources(this._rbImport, "_rbImport");
			this.tableLayoutPanel1.SetColumnSpan(this._rbImport, 3);
			this._rbImport.Name = "_rbImport";
			this._rbImport.TabStop = true;
			this._rbImport.UseVisualStyleBackColor = true;
			this._rbImport.CheckedChanged += new System.EventHandler(this.OnImportExport_CheckedChanged);
			// 
			// _rbExport
			// 
			resources.ApplyResources(this._rbExport, "_rbExport");
			this.tableLayoutPanel1.SetColumnSpan(this._rbExport, 3);
			this._rbExport.Name = "_rbExport";
			this._rbExport.TabStop = true;
			this._rbExport.UseVisualStyleBackColor = true;
			this._rbExport.CheckedChanged += new System.EventHandler(this.OnImportExport_CheckedChanged);
			// 
			// _lImportFile
			// 
			resources.ApplyResources(this._lImportFile, "_lImportFile");
			this._lImportFile.Name = "_lImportFile";
			// 
			// _tbExportFile
			// 
			resources.ApplyResources(this._tbExportFile, "_tbExportFile");
			this._tbExportFile.Name = "_tbExportFile";
			this._tbExportFile.TextChanged += new System.EventHandler(this.OnImportExport_TextChanged);
			// 
			// _lExportFile
			// 
			resources.ApplyResources(this._lExportFile, "_lExportFile");
			this._lExportFile.Name = "_lExportFile";
			// 
			// _bExportFile
			// 
			resources.ApplyResources(this._bExportFile, "_bExportFile");
			this._bExportFile.Name = "_bExportFile";
			this._bExportFile.UseVisualStyleBackColor = true;
			this._bExportFile.Click += new System.EventHandler(this._bExportFile_Click);
			// 
			// _tbImportFile
			// 
			resources.ApplyResources(this._tbImportFile, "_tbImportFile");
			this._tbImportFile.Name = "_tbImportFile";
			this._tbImportFile.TextChanged += new System.EventHandler(this.OnImportExport_TextChanged);
			// 
			// _bImportFile
			// 
			resources.ApplyResources(this._bImportFile, "_bImportFile");
			this._bImportFile.Name = "_bImportFile";
			this._bImportFile.UseVisualStyleBackColor = true;
			this._bImportFile.Click += new System.EventHandler(this._bImportFile_Click);
			// 
			// _lExportOptions
			// 
			resources.ApplyResources(this._lExportOptions, "_lExportOptions");
			this.tableLayoutPanel1.SetColumnSpan(this._lExportOptions, 3);
			this._lExportOptions.Name = "_lExportOptions";
			// 
			// _flpButtons
			// 
			resources.ApplyResources(this._flpButtons, "_flpButtons");
			this.tableLayoutPanel1.SetColumnSpan(this._flpButtons, 3);
			this._flpButtons.Controls.Add(this._bCancel);
			this._flpButtons.Controls.Add(this._bOK);
			this._flpButtons.Name = "_flpButtons";
			// 
			// _bCancel
			// 
			this._bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._bCancel, "_bCancel");
			this._bCancel.Name = "_bCancel";
			this._bCancel.UseVisualStyleBackColor = true;
			// 
			// _bOK
			// 
			this._bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._bOK, "_bOK");
			this._bOK.Name = "_bOK";
			this._bOK.UseVisualStyleBackColor = true;
			// 
			// _ttvOptions
			// 
			this._ttvOptions.AllowColumnReorder = false;
			this._ttvOptions.AutoRestoreSelection = false;
			resources.ApplyResources(this._ttvOptions, "_ttvOptions");
			this._ttvOptions.BackColor = System.Drawing.SystemColors.Window;
			this._ttvOptions.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.tableLayoutPanel1.SetColumnSpan(this._ttvOptions, 3);
			this._ttvOptions.DoNotShrinkColumnsAutomatically = false;
			this._ttvOptions.ForceFocusOnClick = false;
			this._ttvOptions.GridLines = false;
			this._ttvOptions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
			this._ttvOptions.ImmediateEdit = true;
			this._ttvOptions.Indent = 20;
			this._ttvOptions.KeepColumnWidthsAdjusted = true;
			this._ttvOptions.Model = null;
			this._ttvOptions.MultiSelect = false;
			this._ttvOptions.Name = "_ttvOptions";
			this._ttvOptions.NoSearchStrings = false;
			this._ttvOptions.OnlyWhenFocused = false;
			this._ttvOptions.OpenEditOnDblClk = false;
			this._ttvOptions.ReadOnly = false;
			this._ttvOptions.Scrollable = true;
			this._ttvOptions.ShowLines = false;
			this._ttvOptions.ShowPlusMinus = false;
			this._ttvOptions.ShowRootLines = false;
			this._ttvOptions.ToggleOnDblClk = true;
			// 
			// ImportExportOptionsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._bCancel;
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportExportOptionsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this._flpButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.RadioButton _rbImport;
		private System.Windows.Forms.RadioButton _rbExport;
		private System.Windows.Forms.Label _lImportFile;
		private System.Windows.Forms.TextBox _tbExportFile;
		private System.Windows.Forms.Label _lExportFile;
		private System.Windows.Forms.Button _bExportFile;
		private System.Windows.Forms.TextBox _tbImportFile;
		private System.Windows.Forms.Button _bImportFile;
		private System.Windows.Forms.Label _lExportOptions;
		private System.Windows.Forms.FlowLayoutPanel _flpButtons;
		private System.Windows.Forms.Button _bCancel;
		private System.Windows.Forms.Button _bOK;
		private PELTELOR.ElreVia.Controls.Controls.TreeTableView _ttvOptions;
	}
}
