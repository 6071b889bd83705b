/*
 * Modal dialog that lists option categories and shows the selected editor's page in a panel. On
 * load it snapshots the user and machine option stores into byte arrays. Cancel, or closing
 * through the window frame, loads those snapshots back into storage. OK asks each page created so
 * far to save; a refusal shows that page and keeps the dialog open. Editors that report long
 * operations can lock the buttons and list through OperationStatusCallback.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using System;
using System.Drawing;
using System.ComponentModel;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Utilities;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core;
using System.Diagnostics;
using PELTELOR.ElreVia.MessageService;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using ELREVIA.Engine;

namespace PELTELOR.ElreVia.Frame
{
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Approved classes as this one shall not be refactored on the fly."), SuppressMessage("Minor Code Smell", "S1450:Private fields only used as local variables in methods should become local variables", Justification = "Approved classes as this one shall not be refactored on the fly.")]
    public class OptionsDialog : Form, IHasAssociatedOnlineHelpTopic
    {
        //= private
        private byte[] _userOptionData;
        /// <summary>
        /// Machine-store snapshot taken in OnLoad, like the user one above; OnCancelButtonClick
        /// loads both back.
        /// </summary>
        private byte[] _machineOptionData;
        /// <summary>
        /// Set once the cancel handler has run, so OnFormClosing does not restore the snapshots a
        /// second time.
        /// </summary>
        private bool _cancelClicked;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Panel _panel;
        private System.Windows.Forms.Label _divider;
        private System.Windows.Forms.Label _categoryLabel;
        private System.Windows.Forms.ImageList _imageList;
        private PELTELOR.ElreVia.Controls.Controls.TreeTableView _categoryList;
        private System.ComponentModel.IContainer components;

        //= internal
        internal Guid Preselection;

        public OptionsDialog()
        {
            InitializeComponent();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
         
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                Cursor = Cursors.WaitCursor;

                // The model is built first because the selection loop below walks the view nodes
                // created from it.
                _categoryList.Model = new CategoryListModel();

                ChunkedMemoryStream stream = new ChunkedMemoryStream();
                // Snapshots are taken before any page is shown or saved, so Cancel returns the
                // stores to their state at opening.
                APEnvironment.OptionStorage.Save(OptionRoot.User, stream);
                stream.Close();
                _userOptionData = stream.ToArray();

                stream = new ChunkedMemoryStream();
                APEnvironment.OptionStorage.Save(OptionRoot.Machine, stream);
                stream.Close();
                _machineOptionData = stream.ToArray();

                bool preselectionFound = false;

                foreach (TreeTableViewNode categoryListNode in _categoryList.Nodes)
                {
                    CategoryListItem item = _categoryList.GetModelNode(categoryListNode) as CategoryListItem;
                    IOptionEditor optionEditor = item != null ? item.OptionEditor : null;
                    // Categories are matched by the editor type's guid; the first match is
                    // selected and focused and the search stops.
                    if (optionEditor != null && TypeGuidAttribute.FromObject(optionEditor).Guid == Preselection)
                    {
                        preselectionFound = true;
                        categoryListNode.Selected = true;
                        categoryListNode.Focus(0);
                        break;
                    }
                }

                // Falls back to the first category; with an empty list nothing is selected and the
                // panel stays empty.
                if (!preselectionFound && _categoryList.Nodes.Count > 0)
                {
                    _categoryList.Nodes[0].Selected = true;
                    _categoryList.Nodes[0].Focus(0);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows one category's page under its name. The control is created only on first display
        /// and cached on the item, so switching back reuses the same instance with its pending
        /// edits, and each editor registers the status callback once.
        /// </summary>
        private void DisplayItem(CategoryListItem item)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                _categoryLabel.Text = item.OptionEditor.Name;
                _categoryList.Focus();

                // Clearing detaches the previous page without disposing it, since the item keeps
                // that control for later display and for saving.
                _panel.Controls.Clear();

                if (item.Control == null)
                {
                    item.Control = item.OptionEditor.CreateControl();
                    var operationStatusProvider = item.OptionEditor as IOperationStatusProvider;
                    if (operationStatusProvider != null)
                        operationStatusProvider.RegisterCallback(OperationStatusCallback);
                }

                if (item.Control != null)
                {
                    _panel.Controls.Add(item.Control);
                    // DPI adaptation runs on every display, including reused controls.
                    APEnvironment.DpiAdapter.AdaptControl(item.Control);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// While an editor reports an operation in progress, OK, Cancel and the list are disabled
        /// so nothing is saved, restored or switched mid-operation; other status values change
        /// nothing.
        /// </summary>
        public void OperationStatusCallback(OperationStatus status)
        {
            switch (status)
            {
                case OperationStatus.IsInProgress:
                    _okButton.Enabled = false;
                    _cancelButton.Enabled = false;
                    _categoryList.Enabled = false;
                    Cursor = Cursors.WaitCursor;
                    break;

                case OperationStatus.NoOperationInProgress:
                    _okButton.Enabled = true;
                    _cancelButton.Enabled = true;
                    _categoryList.Enabled = true;
                    Cursor = Cursors.Default;
                    break;
            }
        }

        #region Initialize Component
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._panel = new System.Windows.Forms.Panel();
            this._divider = new System.Windows.Forms.Label();
            this._categoryLabel = new System.Windows.Forms.Label();
            this._categoryList = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _panel
            // 
            resources.ApplyResources(this._panel, "_panel");
            this._panel.Name = "_panel";
            // 
            // _divider
            // 
            this._divider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this._divider, "_divider");
            this._divider.Name = "_divider";
            // 
            // _categoryLabel
            // 
            this._categoryLabel.BackColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this._categoryLabel, "_categoryLabel");
            this._categoryLabel.ForeColor = System.Drawing.Color.White;
            this._categoryLabel.Name = "_categoryLabel";
            this._categoryLabel.UseMnemonic = false;
            // 
            // _categoryList
            // 
            this._categoryList.AllowColumnReorder = false;
            this._categoryList.AutoRestoreSelection = false;
            this._categoryList.BackColor = System.Drawing.SystemColors.Window;
            this._categoryList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._categoryList.DoNotShrinkColumnsAutomatically = false;
            this._categoryList.ForceFocusOnClick = false;
            this._categoryList.GridLines = false;
            this._categoryList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._categoryList.HideSelection = false;
            this._categoryList.ImmediateEdit = false;
            this._categoryList.Indent = 20;
            this._categoryList.KeepColumnWidthsAdjusted = true;
            resources.ApplyResources(this._categoryList, "_categoryList");
            this._categoryList.Model = null;
            this._categoryList.MultiSelect = false;
            this._categoryList.Name = "_categoryList";
            this._categoryList.NoSearchStrings = false;
            this._categoryList.OnlyWhenFocused = false;
            this._categoryList.OpenEditOnDblClk = false;
            this._categoryList.ReadOnly = false;
            this._categoryList.Scrollable = true;
            this._categoryList.ShowLines = false;
            this._categoryList.ShowPlusMinus = false;
            this._categoryList.ShowRootLines = false;
            this._categoryList.ToggleOnDblClk = false;
            this._categoryList.SelectionChanged += new System.EventHandler(this.OnCategoryListSelectionChanged);
            // 
            // OptionsDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._categoryList);
            this.Controls.Add(this._categoryLabel);
            this.Controls.Add(this._divider);
            this.Controls.Add(this._panel);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        #region Button Action
        private void OnCategoryListSelectionChanged(object sender, EventArgs e)
        {
            // Acts only on exactly one selected node; an empty selection keeps the current page.
            if (_categoryList.SelectedNodes.Count == 1)
            {
                TreeTableViewNode selected = _categoryList.SelectedNodes[0];
                CategoryListItem item = _categoryList.GetModelNode(selected) as CategoryListItem;
                if (item != null)
                {
                    DisplayItem(item);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base runs first; the restore below then runs only if Cancel was not already
            // handled.
            base.OnFormClosing(e);

            // If user clicked on the X-Button of the Dialog, execute the Cancel Click
            if (DialogResult == DialogResult.Cancel && !_cancelClicked)
            {
                OnCancelButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Restores the user store, then the machine store, from the load-time snapshots. A failure
        /// is reported, yet the flag is still set and the button's Cancel result still closes the
        /// dialog.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                ChunkedMemoryStream stream = new ChunkedMemoryStream(_userOptionData);
                APEnvironment.OptionStorage.Load(OptionRoot.User, stream);
                stream.Close();

                stream = new ChunkedMemoryStream(_machineOptionData);
                APEnvironment.OptionStorage.Load(OptionRoot.Machine, stream);
                stream.Close();
            }
            catch (Exception ex)
            {
                APEnvironment.Engine.MessageService.Error(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
                _cancelClicked = true;
            }
        }

        /// <summary>
        /// Saves each category whose page was created, in list order; categories never shown have
        /// no control and are skipped. On the first refusal it reports the editor's message,
        /// switches to that page, focuses the named control and returns before the result is set,
        /// leaving later pages unsaved and earlier ones saved.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                foreach (TreeTableViewNode categoryListNode in _categoryList.Nodes)
                {
                    CategoryListItem item = _categoryList.GetModelNode(categoryListNode) as CategoryListItem;
                    Control control = item != null ? item.Control : null;
                    string message = null;
                    Control focusControl = null;
                    if (control != null && !item.OptionEditor.Save(control, ref message, ref focusControl))
                    {
                        if (message != null)
                        {
                            APEnvironment.Engine.MessageService.Error(message);
                        }
                        DisplayItem(item);
                        if (focusControl != null)
                        {
                            focusControl.Focus();
                        }
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception is reported, execution continues past finally and the result
                // is still set to OK.
                APEnvironment.Engine.MessageService.Error(ex.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // OK carries no DialogResult: the dialog closes here, unless a page refused to save.
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region IHasAssociatedOnlineHelpTopic Member
        public string GetOnlineHelpKeyword()
        {
            return null;
        }

        public string GetOnlineHelpUrl()
        {
            IOnlineHelpService ohs = APEnvironment.CreateOnlineHelpService();
            System.Diagnostics.Debug.Assert(ohs != null);
            // If the current page has context-sensitive help, it is shown directly and null is
            // returned; otherwise the dialog's general help page is returned.
            if ((this._panel.Controls.Count > 0) && ohs.HasContextSensitiveHelp(this._panel.Controls[0], true))
            {
                ohs.ShowContextSensitiveHelp(this._panel.Controls[0]);
                return null;
            }

            return "elrevia.chm::/_cds_f_dlg_options.htm";
        }
        #endregion
    }
}
