/*
 * Lets the user pick one editor view factory for an object from a list of factory GUIDs. The
 * caller must call Initialize before showing the dialog, because OnLoad reads the object name and
 * factory list and throws if they are missing. OnLoad resolves each GUID through the engine's view
 * factory manager into a list item tagged with its factory. The OK button or a double-click then
 * stores the tagged factory's type GUID in SelectedFactory and the checkbox state in
 * UseAsDefaultFactory, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_edit_object_with.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/edit_object_with.htm")]
	public class EditWithDialog : System.Windows.Forms.Form
	{
		private string					_stObjectName;
		private LList<Guid>				_availableFactories;
		private Guid					_defaultFactory;
		private Guid					_selectedFactory;
		private bool					_bUseAsDefaultFactory;
	
		private System.Windows.Forms.Label _selectLabel;
		private System.Windows.Forms.CheckBox _useAsDefaultCheckBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.ImageList _imageList;
		private System.Windows.Forms.ListView _factoryListView;
		private System.Windows.Forms.ColumnHeader _dummyColumnHeader;

		private System.ComponentModel.IContainer components;

		public EditWithDialog()
		{
			InitializeComponent();
		}

		#region Public Members

		/// <summary>
		/// May be called only once per dialog, because a non-null _stObjectName marks it as done. A
		/// second call throws, even with the same arguments.
		/// </summary>
		public void Initialize(string stObjectName, LList<Guid> availableFactories, Guid defaultFactory)
		{
			if (stObjectName == null)
			{
				throw new ArgumentNullException("stObjectName");
			}
			if (availableFactories == null)
			{
				throw new ArgumentNullException("availableFactories");
			}
			if (_stObjectName != null)
			{
				throw new InvalidOperationException("This dialog has already been initialized.");
			}
			_stObjectName = stObjectName;
			_availableFactories = availableFactories;
			_defaultFactory = defaultFactory;
		}

		public System.Guid SelectedFactory
		{
			get
			{
				return _selectedFactory;
			}
		}

		public bool UseAsDefaultFactory
		{
			get
			{
				return _bUseAsDefaultFactory;
			}
		}

		#endregion

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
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
			
			// Catches a dialog shown without Initialize, which would otherwise fail on the null
			// factory list below.
			if (_stObjectName == null)
			{
				throw new ApplicationException("This dialog has not been initialized yet.");
			}
			// Appends the object name to the caption from the resources, so a caption "X" with
			// object "Foo" becomes "X - Foo".
			Text = string.Format("{0} - {1}", Text, _stObjectName);

			#region Fill listview
			foreach (Guid factory in _availableFactories)
			{
				// Exceptions while resolving a GUID are swallowed, and GUIDs that resolve to null
				// are skipped, so one bad factory drops only its own row.
				try
				{
					IEditorViewFactory editFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetEditorViewFactory(factory);
					if (editFactory != null)
					{
						// An image index of -1 shows the item without an icon. Each icon is
						// appended, so its index is the new Count - 1.
						int index = -1;
						if (editFactory.SmallIcon != null)
						{
							_imageList.Images.Add(editFactory.SmallIcon);
							index = _imageList.Images.Count - 1;
						}
						ListViewItem item = new ListViewItem(editFactory.Name, index);
						item.Tag = editFactory;
						_factoryListView.Items.Add(item);
					}
				}
				catch
				{
				}
			}
			// Selecting an item enables OK through the selection handler. Because the list sorts
			// ascending, this is the alphabetically first factory. A width of -1 sizes the single
			// hidden column to its longest item.
			if (_factoryListView.Items.Count > 0)
			{
				_factoryListView.Items[0].Selected = true;
				_dummyColumnHeader.Width = -1;
			}
			#endregion
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditWithDialog));
			this._selectLabel = new System.Windows.Forms.Label();
			this._imageList = new System.Windows.Forms.ImageList(this.components);
			this._useAsDefaultCheckBox = new System.Windows.Forms.CheckBox();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._factoryListView = new System.Windows.Forms.ListView();
			this._dummyColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// _selectLabel
			// 
			resources.ApplyResources(this._selectLabel, "_selectLabel");
			this._selectLabel.Name = "_selectLabel";
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _useAsDefaultCheckBox
			// 
			resources.ApplyResources(this._useAsDefaultCheckBox, "_useAsDefaultCheckBox");
			this._useAsDefaultCheckBox.Name = "_useAsDefaultCheckBox";
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			// 
			// _factoryListView
			// 
			this._factoryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._dummyColumnHeader});
			this._factoryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._factoryListView.HideSelection = false;
			resources.ApplyResources(this._factoryListView, "_factoryListView");
			this._factoryListView.Name = "_factoryListView";
			this._factoryListView.SmallImageList = this._imageList;
			this._factoryListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._factoryListView.UseCompatibleStateImageBehavior = false;
			this._factoryListView.View = System.Windows.Forms.View.Details;
			this._factoryListView.SelectedIndexChanged += new System.EventHandler(this._factoryListView_SelectedIndexChanged);
			this._factoryListView.DoubleClick += new System.EventHandler(this._factoryListView_DoubleClick);
			// 
			// _dummyColumnHeader
			// 
			resources.ApplyResources(this._dummyColumnHeader, "_dummyColumnHeader");
			// 
			// EditWithDialog
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._factoryListView);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._useAsDefaultCheckBox);
			this.Controls.Add(this._selectLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditWithDialog";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Event Handlers

		private void _factoryListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// OK is enabled only when exactly one item is selected, and _okButton_Click depends on
			// this when it reads SelectedItems[0].
			_okButton.Enabled = _factoryListView.SelectedIndices.Count == 1;
		}

		private void _okButton_Click(object sender, System.EventArgs e)
		{
			_bUseAsDefaultFactory = this._useAsDefaultCheckBox.Checked;
			IEditorViewFactory factory = (IEditorViewFactory)_factoryListView.SelectedItems[0].Tag;
			// The GUID comes from the factory object's TypeGuidAttribute, not from the list given
			// to Initialize.
			_selectedFactory = TypeGuidAttribute.FromObject(factory).Guid;
		}

		private void _factoryListView_DoubleClick(object sender, System.EventArgs e)
		{
			// Does the same as OK, but must set DialogResult and close the form itself, since no
			// button's DialogResult applies here.
			if (_factoryListView.SelectedItems.Count == 1)
			{
				_bUseAsDefaultFactory = this._useAsDefaultCheckBox.Checked;
				IEditorViewFactory factory = (IEditorViewFactory)_factoryListView.SelectedItems[0].Tag;
				_selectedFactory = TypeGuidAttribute.FromObject(factory).Guid;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		#endregion

	}

}
