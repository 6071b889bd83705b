/*
 * Shows and edits the properties of one project object in a modal dialog. SetObject stores the
 * project handle and object guid, and Reload then clears the cached object and runs Initialize,
 * which is the only caller of Initialize here. Initialize fills the common tab and adds one tab
 * for each registered properties view. Those views are IEditors kept in _editors, and Save and
 * Reload pass each call on to all of them. _metaObject caches either the read or the modify
 * instance of the object; SetObject, Reload and Save clear it. OK renames the object when its name
 * text changed, and Apply saves with commit.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Refactoring;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// A dialog which can show the properties of an object.
	/// </summary>
	[AssociatedOnlineHelpTopicAttribute("elrevia.chm::/_cds_f_dlg_properties.htm")]
    [AssociatedOnlineHelpTopicAttribute("core.Frame.View.chm::/properties_command.htm")]
    public class PropertiesDialog : Form, IEditor, IModalEditorView
	{
		#region constants

		/// <summary>
		/// Padding in pixels on each side of a plugin tab page; Initialize counts it twice per axis
		/// when working out how much the dialog must grow.
		/// </summary>
		private static readonly int HORZ_MARGIN = 16;
		private static readonly int VERT_MARGIN = 16;
		#endregion

		#region fields

		/// <summary>
		/// Together with _objectGuid this identifies the edited object for every ObjectMgr lookup;
		/// both are set only by SetObject.
		/// </summary>
		private int _nProjectHandle;
		private Guid _objectGuid;

		///<summary>This is a cached value</summary>
		private IMetaObject _metaObject;
		/// <summary>
		/// Initialize builds the title as "original - full name" from this stored text, so repeated
		/// calls do not keep extending the title.
		/// </summary>
		private String _stOriginalText;

		//data-members should be listed AFTER constants and static fields
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _applyButton;
		private System.Windows.Forms.Panel _buttonPanel;
		private System.Windows.Forms.TabControl _tabControl;
		private System.Windows.Forms.TabPage _commonTabPage;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox _openWithTextBox;
		private System.Windows.Forms.Label _openWithLabel;
		private System.Windows.Forms.TextBox _objectTypeTextBox;
		private System.Windows.Forms.Label _objectTypeLabel;
		private System.Windows.Forms.TextBox _fullNameTextBox;
		private System.Windows.Forms.Label _fullNameLabel;
		private System.Windows.Forms.TextBox _nameTextBox;
		private System.Windows.Forms.PictureBox _iconPictureBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Holds the property views added as tabs; Initialize replaces it, and Save and Reload
		/// iterate it.
		/// </summary>
		private EditorCollection _editors = new EditorCollection();

		#endregion

        #region static members
        /// <summary>
        /// Configuration context passed to the rename refactoring query in OnOkButtonClick.
        /// </summary>
        static private readonly Guid ConfigContext_Navigator = new Guid("{5146F6D9-6EE8-4406-B2EF-E0096E431E34}");
        #endregion
        #region constructor / destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertiesDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_stOriginalText = this.Text;
		}

		/// <summary>
		/// Clean up resources.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region public methods

		/// <summary>
		/// Reads the object stub to fill the common tab with the default editor name, the object
		/// type name and the icon, then rebuilds the plugin tabs and grows the dialog so they fit.
		/// </summary>
		private void Initialize()
		{
			IMetaObjectStub metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
			Debug.Assert(metaObjectStub != null);

            Type objectType = metaObjectStub.ObjectType;
            Type[] embeddedObjectTypes = metaObjectStub.EmbeddedObjectTypes;
            Guid guidFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(objectType, embeddedObjectTypes);
            IEditorViewFactory editorViewFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetEditorViewFactory(guidFactory);

			//
			// get the factory of the object. Note the following crazyness is because IObjectManager.GetObjectToRead is
			// expensive; call it only if required
			//
			IObjectFactory factory = null;
            // Only object types that implement IObjectFactoryResolver have their object loaded to
            // ask for a factory; for other types the first factory registered for the type is
            // used, and if there is none the type box stays empty.
            if (typeof(IObjectFactoryResolver).IsAssignableFrom(metaObjectStub.ObjectType))
            {
                IObjectFactoryResolver factoryResolver = APEnvironment.ObjectMgr.GetObjectToRead(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid).Object as IObjectFactoryResolver;
                if (factoryResolver != null)
                    factory = factoryResolver.ObjectFactory;
            }
            if (factory == null)
            {
                IObjectFactory[] objectFactories = APEnvironment.ObjectMgr.ObjectFactoryManager.GetFactories(metaObjectStub.ObjectType);
                Debug.Assert(objectFactories != null);
                if (objectFactories.Length > 0)
                    factory = objectFactories[0];
            }

			// Tries the icon with true first and falls back to false; if both return null, the
			// picture box keeps whatever image it already had.
			Icon icon = APEnvironment.Engine.Frame.GetIconForObject(metaObjectStub, true);
			if (icon == null)
				icon = APEnvironment.Engine.Frame.GetIconForObject(metaObjectStub, false);

			// fill dialog
			this.Text = String.Format("{0} - {1}", _stOriginalText, APEnvironment.ObjectMgr.GetFullName(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid));
			_nameTextBox.Text = metaObjectStub.Name;
			_fullNameTextBox.Text = APEnvironment.ObjectMgr.GetFullName(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
			_objectTypeTextBox.Text = (factory != null) ? factory.Name : String.Empty;
			_openWithTextBox.Text = (editorViewFactory != null) ? editorViewFactory.Name : String.Empty;
			if (icon != null)
				_iconPictureBox.Image = Bitmap.FromHicon(icon.Handle);

			// remove all other Tabpages
			for (int i = _tabControl.TabPages.Count-1; i >= 1; i--)
				_tabControl.TabPages.RemoveAt(i);
			// Page 0 is the common tab, so the loop above removes only pages left from an earlier
			// call; the new collection means editors from those pages are no longer saved or
			// reloaded with the dialog.
			_editors = new EditorCollection();
			// The common tab's size is the baseline; any view whose size plus margins exceeds it
			// makes the dialog grow.
			int nPropertyTabWidth = _commonTabPage.Width;
			int nPropertyTabHeight = _commonTabPage.Height;
            int cxPropertyTabExtend = 0, cyPropertyTabExtend = 0;
			// add tab pages of registered plugins
            foreach (Guid guidEditorViewFactory in APEnvironment.Engine.Frame.ViewFactoryManager.GetEditorViewFactories(objectType, embeddedObjectTypes))
			{
				IEditorViewFactory propertiesViewFactory = APEnvironment.Engine.Frame.ViewFactoryManager.GetEditorViewFactory(guidEditorViewFactory);
                // Factories that are not IPropertiesEditorViewFactory are skipped, and so are
                // views that are not IEditor; an exception while creating or initializing a view
                // is caught, and the loop goes on with the next factory.
                if (propertiesViewFactory is IPropertiesEditorViewFactory)
                {
                    try
                    {
                        IPropertiesEditorView propertiesView = ((IPropertiesEditorViewFactory)propertiesViewFactory).Create(metaObjectStub);
                        // the property views are also IEditors and need saving/closeing together with this dialog
                        if (propertiesView is IEditor)
                        {
                            _editors.Add((IEditor)propertiesView);

                            TabPage tabPage = new TabPage();
                            tabPage.Text = propertiesViewFactory.Name;
                            // The tab takes the view control's name, which is what SetActiveTab
                            // matches against.
                            tabPage.Name = propertiesView.Control.Name;
                            tabPage.Padding = new Padding(HORZ_MARGIN, VERT_MARGIN, HORZ_MARGIN, VERT_MARGIN);
                            _tabControl.TabPages.Add(tabPage);
                            // Views that implement IPropertiesEditorView2 also receive the OK and
                            // Apply buttons; other views get only the dialog.
                            IPropertiesEditorView2 view2 = propertiesView as IPropertiesEditorView2;
                            if (view2 != null)
                                view2.Initialize(this, _okButton, _applyButton);
                            else
                                propertiesView.Initialize(this);
                            tabPage.Controls.Add(propertiesView.Control);
                            // Example: with a 400 px wide common tab and a 420 px wide view, 420 +
                            // 32 - 400 = 52, so the dialog grows by 52 px. The largest value over
                            // all views wins, and it never drops below 0.
                            cxPropertyTabExtend = Math.Max(cxPropertyTabExtend, propertiesView.Control.Width + 2 * HORZ_MARGIN - nPropertyTabWidth);
                            cyPropertyTabExtend = Math.Max(cyPropertyTabExtend, propertiesView.Control.Height + 2 * VERT_MARGIN - nPropertyTabHeight);

                            // Docking comes after the size was measured, because fill docking
                            // sizes the control to the tab page.
                            propertiesView.Control.Dock = System.Windows.Forms.DockStyle.Fill;
                        }
                    }
                    catch { }
                }
			}
            // The dialog only grows, never shrinks, and is re-centred on its parent after growing.
            if (cxPropertyTabExtend > 0 || cyPropertyTabExtend > 0)
            {
                this.Size = new Size(Size.Width + cxPropertyTabExtend, Size.Height + cyPropertyTabExtend);
                CenterToParent();
            }
            UpdateControlStates();
        }

        // Support for open dialog with requested tab open
        /// <summary>
        /// Set the active tab if a tabname is there (Object can also use parameter)
        /// </summary>
        /// <param name="stTabName">name of the tabpage</param>
        internal void SetActiveTab(string stTabName)
        {
            try
            {
                // Matches the tab name exactly; if no tab matches, the selection is unchanged, and
                // any exception is swallowed.
                if (_tabControl != null && _tabControl.TabPages != null && _tabControl.TabPages.Count > 0)
                {
                    for (int i = 0; i < _tabControl.TabPages.Count; i++)
                    {
                        if (_tabControl.TabPages[i].Name == stTabName)
                        {
                            _tabControl.SelectTab(i);
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Calling GetObjectToRead fills the cache if it is empty. Apply is enabled only while the
        /// cache holds an instance with IsToModify set, which GetObjectToModify provides.
        /// </summary>
        private void UpdateControlStates()
		{
			IMetaObject metaObject = GetObjectToRead();
			Debug.Assert(metaObject != null);
			_nameTextBox.ReadOnly = !metaObject.Object.CanRename;
			_applyButton.Enabled = _metaObject != null && _metaObject.IsToModify;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesDialog));
            this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._applyButton = new System.Windows.Forms.Button();
			this._buttonPanel = new System.Windows.Forms.Panel();
			this._tabControl = new System.Windows.Forms.TabControl();
			this._commonTabPage = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this._openWithTextBox = new System.Windows.Forms.TextBox();
			this._openWithLabel = new System.Windows.Forms.Label();
			this._objectTypeTextBox = new System.Windows.Forms.TextBox();
			this._objectTypeLabel = new System.Windows.Forms.Label();
			this._fullNameTextBox = new System.Windows.Forms.TextBox();
			this._fullNameLabel = new System.Windows.Forms.Label();
			this._nameTextBox = new System.Windows.Forms.TextBox();
			this._iconPictureBox = new System.Windows.Forms.PictureBox();
			this._buttonPanel.SuspendLayout();
			this._tabControl.SuspendLayout();
			this._commonTabPage.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._iconPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			// 
			// _applyButton
			// 
			resources.ApplyResources(this._applyButton, "_applyButton");
			this._applyButton.Name = "_applyButton";
			this._applyButton.Click += new System.EventHandler(this.OnApplyButtonClick);
			// 
			// _buttonPanel
			// 
			this._buttonPanel.Controls.Add(this._okButton);
			this._buttonPanel.Controls.Add(this._cancelButton);
			this._buttonPanel.Controls.Add(this._applyButton);
			resources.ApplyResources(this._buttonPanel, "_buttonPanel");
			this._buttonPanel.Name = "_buttonPanel";
			// 
			// _tabControl
			// 
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.Controls.Add(this._commonTabPage);
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			// 
			// _commonTabPage
			// 
			this._commonTabPage.Controls.Add(this.panel1);
			resources.ApplyResources(this._commonTabPage, "_commonTabPage");
			this._commonTabPage.Name = "_commonTabPage";
            this._commonTabPage.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this._openWithTextBox);
            this.panel1.Controls.Add(this._openWithLabel);
            this.panel1.Controls.Add(this._objectTypeTextBox);
            this.panel1.Controls.Add(this._objectTypeLabel);
            this.panel1.Controls.Add(this._fullNameTextBox);
            this.panel1.Controls.Add(this._fullNameLabel);
            this.panel1.Controls.Add(this._nameTextBox);
            this.panel1.Controls.Add(this._iconPictureBox);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // _openWithTextBox
            // 
            resources.ApplyResources(this._openWithTextBox, "_openWithTextBox");
            this._openWithTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._openWithTextBox.Name = "_openWithTextBox";
            this._openWithTextBox.ReadOnly = true;
            // 
            // _openWithLabel
            // 
            resources.ApplyResources(this._openWithLabel, "_openWithLabel");
            this._openWithLabel.Name = "_openWithLabel";
            // 
            // _objectTypeTextBox
            // 
            resources.ApplyResources(this._objectTypeTextBox, "_objectTypeTextBox");
            this._objectTypeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._objectTypeTextBox.Name = "_objectTypeTextBox";
            this._objectTypeTextBox.ReadOnly = true;
            // 
            // _objectTypeLabel
            // 
            resources.ApplyResources(this._objectTypeLabel, "_objectTypeLabel");
            this._objectTypeLabel.Name = "_objectTypeLabel";
            // 
            // _fullNameTextBox
            // 
            resources.ApplyResources(this._fullNameTextBox, "_fullNameTextBox");
            this._fullNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._fullNameTextBox.Name = "_fullNameTextBox";
            this._fullNameTextBox.ReadOnly = true;
            // 
            // _fullNameLabel
            // 
            resources.ApplyResources(this._fullNameLabel, "_fullNameLabel");
            this._fullNameLabel.Name = "_fullNameLabel";
            // 
            // _nameTextBox
            // 
            resources.ApplyResources(this._nameTextBox, "_nameTextBox");
            this._nameTextBox.Name = "_nameTextBox";
            // 
            // _iconPictureBox
            // 
            resources.ApplyResources(this._iconPictureBox, "_iconPictureBox");
            this._iconPictureBox.Name = "_iconPictureBox";
            this._iconPictureBox.TabStop = false;
            // 
            // PropertiesDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._tabControl);
            this.Controls.Add(this._buttonPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this._buttonPanel.ResumeLayout(false);
            this._tabControl.ResumeLayout(false);
            this._commonTabPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._iconPictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion


		#region IEditor Members

		/// <summary>
		/// Gets the object to read. The object should not be modified via this instance.
		/// </summary>
		/// <returns>A <see cref="IMetaObject"/> instance specifying the metadata of the object to edit.</returns>
		public IMetaObject GetObjectToRead()
		{
			// Returns the cached instance whether it was fetched for reading or for modifying.
			if (_metaObject == null)
				_metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
			return _metaObject;
		}

		#endregion

		#region IModalEditorView Members

		/// <summary>
		/// Gets the guid of the edited object.
		/// </summary>
		/// <value>The object guid.</value>
		public Guid ObjectGuid
		{
			get { return _objectGuid; }
		}

		/// <summary>
		/// Reloads this instance.
		/// </summary>
		public void Reload()
		{
			// Clearing the cache makes Initialize and the views read fresh state; Initialize
			// recreates the views, and the loop below then reloads the new ones.
			_metaObject = null;
			Initialize();
			foreach (IEditor editor in _editors)
				editor.Reload();
		}

		/// <summary>
		/// Sets the object.
		/// </summary>
		/// <param name="nProjectHandle">The project handle.</param>
		/// <param name="objectGuid">The object GUID.</param>
		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			// Does not refresh the controls; Reload must follow before the dialog shows the new
			// object.
			_nProjectHandle = nProjectHandle;
			_objectGuid = objectGuid;
			_metaObject = null;
		}

		#endregion

		#region IEditor Members

		/// <summary>
		/// Gets the handle of the project containing the edited object.
		/// </summary>
		public int ProjectHandle
		{
			get { return _nProjectHandle; }
		}

		/// <summary>
		/// Saves this editor (if acceptable, the object's temporary data are set via <see cref="IObjectManager.SetObject"/>).
		/// </summary>
		/// <param name="bCommit">Set to <c>true</c> if the changes should be committed too (e. g. in case of file documents).</param>
		public void Save(bool bCommit)
		{
			// An exception from any view's Save skips the remaining views, shows the message, and
			// turns the dialog's own write-back into a non-committing one.
			try
			{
				foreach (IEditor editor in _editors)
					editor.Save(bCommit);
			}
			catch (Exception e)
			{
				APEnvironment.Engine.MessageService.Error(e.Message);
				bCommit = false;
			}

			// The object is written back only if a modifiable instance was obtained; views that
			// implement IObjectPropertiesControl are told about it only when the changes were
			// committed.
			if (_metaObject != null && _metaObject.IsToModify)
			{
				APEnvironment.ObjectMgr.SetObject(_metaObject, bCommit, Editor);
				if (bCommit)
				{
					foreach (IEditor editor in _editors)
					{
						IObjectPropertiesControl control = editor as IObjectPropertiesControl;
						if (control != null)
							control.ChangesCommitted();
					}
				}
			}

			// Clearing the cache makes the next access fetch the stored object afresh;
			// UpdateControlStates then refreshes the name box and the Apply button.
			_metaObject = null;
			UpdateControlStates();
		}

		/// <summary>
		/// Gets the object to modify. Any changes to the returned <see cref="IMetaObject"/> instance must be send via <see cref="IEditor.Save(bool)"/>
		/// to take effect.
		/// </summary>
		/// <returns></returns>
		public IMetaObject GetObjectToModify()
		{
			try
			{
				// An existing modifiable instance is reused, so several tabs that ask for it share
				// one copy; a cached read instance is replaced. On failure the method returns
				// null.
				if (_metaObject == null || !_metaObject.IsToModify)
					_metaObject = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid);
				// Refreshing here enables Apply as soon as a view obtains a modifiable instance.
				UpdateControlStates();
				return _metaObject;
			}
			catch
			{
				return null;
			}
		}

		#endregion

		#region private methods

		private void OnOkButtonClick(object sender, EventArgs e)
		{
			// The stub gives the stored name, which is compared with the edited text.
			IMetaObjectStub metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid);
			Debug.Assert(metaObject != null);

			// OK carries no DialogResult, so the dialog closes only where this handler sets OK. A
			// rename happens only when the name text has changed.
			if (metaObject.Name != _nameTextBox.Text)
			{
				try
				{
					// If no refactoring service is available the result is null and the rename
					// happens directly. Refactored falls through to RenameObject, and any other
					// result leaves the dialog open.
					var result = APEnvironment.RefactoringServiceOrNull?.AutomaticRefactoringHelper.TryQueryAndPerformRenameOfObject(ConfigContext_Navigator, _nProjectHandle, _objectGuid, _nameTextBox.Text);
					if (result != null)
					{
						switch (result.Value)
						{
							// On Cancel the dialog closes without renaming.
							case AutomaticRefactoringQueryResult.Cancel: DialogResult = DialogResult.OK; return;
							case AutomaticRefactoringQueryResult.Refactored:
								break;
							default: return;	// this is unexpected
						}
					}
					// Any exception from the rename is shown as an error message by the handler
					// below.
					APEnvironment.ObjectMgr.RenameObject(_nProjectHandle, _objectGuid, _nameTextBox.Text);
				}
				catch (Exception ex)
				{
					APEnvironment.Engine.MessageService.Error(ex.Message);
					// The dialog stays open, so the user can correct the name.
					return;
				}
			}
			// Reached when the name is unchanged or the rename succeeded.
			DialogResult = DialogResult.OK;
		}

		private void OnApplyButtonClick(object sender, EventArgs e)
		{
			// Apply saves and commits all views and the object without closing the dialog.
			Save(true);
		}

		#endregion
		/// <summary>
		/// This is the editor that Save passes to ObjectMgr.SetObject.
		/// </summary>
		public IEditor Editor { get { return this; } }
		public System.Windows.Forms.Form Form { get { return this; } }
	}
}
