/*
 * Builds a fixed-size modal form with a category list, a folder list, description and
 * environment-variable label pairs, and OK and Cancel buttons, taking text and placement from the
 * form's resources. The OK and Cancel buttons carry matching dialog results, so clicking either
 * closes ShowDialog with that result; Enter and Escape trigger them as the accept and cancel
 * buttons.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Frame
{
	public class DirectoriesDialog : Form
	{
		private Hashtable _editors = new Hashtable();
		private Hashtable _editorControls = new Hashtable();
		private Button _cancelButton;
		private Button _okButton;
		private ImageList _imageList;
		private Label _divider;
		private Label _categoryLabel;
		private TreeTableView _categoryList;
		private TreeTableView _folderList;
		private Label _descriptionKeyLabel;
		private Label _envVarKeyLabel;
		private Label _descriptionValueLabel;
		private Label _envVarValueLabel;
		private System.ComponentModel.IContainer components;
		
		public DirectoriesDialog()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Disposes the designer container, which owns the image list, while the base Form disposes
		/// the controls added to it.
		/// </summary>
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
			base.OnLoad (e);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirectoriesDialog));
			this._cancelButton = new Button();
			this._okButton = new Button();
			this._imageList = new ImageList(this.components);
			this._divider = new Label();
			this._categoryLabel = new Label();
			this._categoryList = new TreeTableView();
			this._folderList = new TreeTableView();
			this._descriptionKeyLabel = new Label();
			this._envVarKeyLabel = new Label();
			this._descriptionValueLabel = new Label();
			this._envVarValueLabel = new Label();
			this.SuspendLayout();
			// 
			// _cancelButton
			// 
			this._cancelButton.AccessibleDescription = null;
			this._cancelButton.AccessibleName = null;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.BackgroundImage = null;
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Font = null;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// _okButton
			// 
			this._okButton.AccessibleDescription = null;
			this._okButton.AccessibleName = null;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.BackgroundImage = null;
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Font = null;
			this._okButton.Name = "_okButton";
			this._okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _divider
			// 
			this._divider.AccessibleDescription = null;
			this._divider.AccessibleName = null;
			resources.ApplyResources(this._divider, "_divider");
			this._divider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._divider.Font = null;
			this._divider.Name = "_divider";
			// 
			// _categoryLabel
			// 
			this._categoryLabel.AccessibleDescription = null;
			this._categoryLabel.AccessibleName = null;
			resources.ApplyResources(this._categoryLabel, "_categoryLabel");
			this._categoryLabel.BackColor = System.Drawing.Color.DarkGray;
			this._categoryLabel.ForeColor = System.Drawing.Color.White;
			this._categoryLabel.Name = "_categoryLabel";
			this._categoryLabel.UseMnemonic = false;
			// 
			// _categoryList
			// 
			this._categoryList.AccessibleDescription = null;
			this._categoryList.AccessibleName = null;
			resources.ApplyResources(this._categoryList, "_categoryList");
			this._categoryList.BackColor = System.Drawing.SystemColors.Window;
			this._categoryList.BackgroundImage = null;
			this._categoryList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._categoryList.DoNotShrinkColumnsAutomatically = false;
			this._categoryList.Font = null;
			this._categoryList.GridLines = false;
			this._categoryList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._categoryList.HideSelection = false;
			this._categoryList.ImmediateEdit = false;
			this._categoryList.Indent = 20;
			this._categoryList.KeepColumnWidthsAdjusted = true;
			this._categoryList.Model = null;
			this._categoryList.MultiSelect = false;
			this._categoryList.Name = "_categoryList";
			this._categoryList.OpenEditOnDblClk = false;
			this._categoryList.Scrollable = true;
			this._categoryList.ShowLines = false;
			this._categoryList.ShowPlusMinus = false;
			this._categoryList.ShowRootLines = false;
			this._categoryList.SelectionChanged += new System.EventHandler(this.OnCategoryListSelectionChanged);
			// 
			// _folderList
			// 
			this._folderList.AccessibleDescription = null;
			this._folderList.AccessibleName = null;
			resources.ApplyResources(this._folderList, "_folderList");
			this._folderList.BackColor = System.Drawing.SystemColors.Window;
			this._folderList.BackgroundImage = null;
			this._folderList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._folderList.DoNotShrinkColumnsAutomatically = false;
			this._folderList.Font = null;
			this._folderList.GridLines = false;
			this._folderList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._folderList.HideSelection = false;
			this._folderList.ImmediateEdit = false;
			this._folderList.Indent = 20;
			this._folderList.KeepColumnWidthsAdjusted = true;
			this._folderList.Model = null;
			this._folderList.MultiSelect = false;
			this._folderList.Name = "_folderList";
			this._folderList.OpenEditOnDblClk = false;
			this._folderList.Scrollable = true;
			this._folderList.ShowLines = false;
			this._folderList.ShowPlusMinus = false;
			this._folderList.ShowRootLines = false;
			// 
			// _descriptionKeyLabel
			// 
			this._descriptionKeyLabel.AccessibleDescription = null;
			this._descriptionKeyLabel.AccessibleName = null;
			resources.ApplyResources(this._descriptionKeyLabel, "_descriptionKeyLabel");
			this._descriptionKeyLabel.Name = "_descriptionKeyLabel";
			// 
			// _envVarKeyLabel
			// 
			this._envVarKeyLabel.AccessibleDescription = null;
			this._envVarKeyLabel.AccessibleName = null;
			resources.ApplyResources(this._envVarKeyLabel, "_envVarKeyLabel");
			this._envVarKeyLabel.Name = "_envVarKeyLabel";
			// 
			// _descriptionValueLabel
			// 
			this._descriptionValueLabel.AccessibleDescription = null;
			this._descriptionValueLabel.AccessibleName = null;
			resources.ApplyResources(this._descriptionValueLabel, "_descriptionValueLabel");
			this._descriptionValueLabel.Font = null;
			this._descriptionValueLabel.Name = "_descriptionValueLabel";
			// 
			// _envVarValueLabel
			// 
			this._envVarValueLabel.AccessibleDescription = null;
			this._envVarValueLabel.AccessibleName = null;
			resources.ApplyResources(this._envVarValueLabel, "_envVarValueLabel");
			this._envVarValueLabel.Font = null;
			this._envVarValueLabel.Name = "_envVarValueLabel";
			// 
			// DirectoriesDialog
			// 
			this.AcceptButton = this._okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._envVarValueLabel);
			this.Controls.Add(this._descriptionValueLabel);
			this.Controls.Add(this._envVarKeyLabel);
			this.Controls.Add(this._descriptionKeyLabel);
			this.Controls.Add(this._folderList);
			this.Controls.Add(this._categoryList);
			this.Controls.Add(this._categoryLabel);
			this.Controls.Add(this._divider);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DirectoriesDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		private void OnCategoryListSelectionChanged(object sender, EventArgs e)
		{
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
		}

		private void OnOkButtonClick(object sender, EventArgs e)
		{
		}
		
	}
}
