using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Borderless pop-up listing open editors and other visible views in two lists. The caller
    /// fills it with Initialize, forwards navigation keys to the Handle* methods and reads Result
    /// afterwards.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_switching_windows.htm")]    
    public class ActiveViewSwitcherForm : Form
    {
        #region Fields

        /// <summary>
        /// Icon edge length used by OnDrawSubItem to place both the icon and the text.
        /// </summary>
        private const int IMAGE_SIZE = 16;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel _overallPanel;
        private System.Windows.Forms.Label _selectedViewDescriptionLabel;
        private System.Windows.Forms.PictureBox _selectedViewIconPictureBox;
        private System.Windows.Forms.Panel _selectionPanel;
        private System.Windows.Forms.ListView _activeViewsListView;
        private System.Windows.Forms.Label _activeViewsLabel;
        private System.Windows.Forms.Label _selectedObjectTypeLabel;
        private System.Windows.Forms.ImageList _imageList;
        private System.Windows.Forms.ListView _activeEditorViewsListView;
        private System.Windows.Forms.Label _activeEditorViewsLabel;

        #endregion

        #region Constructors

        public ActiveViewSwitcherForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Overriden form/control methods

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= 0x20000; // CS_DROPSHADOW
                return cp;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// A null sequence leaves both lists empty. Items keep the enumeration order. Each call
        /// appends to the image list and to the lists, so it is meant to run once per form.
        /// </summary>
        internal void Initialize(IEnumerable<IView> views)
        {
            if (views == null)
                return;

            MainForm frame = (MainForm)APEnvironment.Engine.Frame;

            foreach (IView view in views)
            {
                // Skip all invisible views.
                if (frame.GetVisibility(view) == ViewVisibility.None)
                    continue;

                // Get the small icon of the view.
                Icon viewIcon = Common.GetViewSmallIcon(view);

                // Determine the image index for the view.
                int imageIndex;
                if (viewIcon != null)
                {
                    _imageList.Images.Add(viewIcon);
                    // The icon just added is the last image, so its index is Count - 1. A view
                    // without an icon gets -1, which OnDrawSubItem skips.
                    imageIndex = _imageList.Images.Count - 1;
                }
                else
                    imageIndex = -1;

                // Create the list view item for the view.
                ListViewItem item = new ListViewItem();
                item.ImageIndex = imageIndex;
                item.Text = Common.GetViewCaption(view);
                // Result reads the view back from this Tag.
                item.Tag = view;
                
                // Add the list view item to the list.
                // Note that visible editors are treated differently than all other views.

                if (Common.IsEditorLikeView(view))
                    _activeEditorViewsListView.Items.Add(item);
                else
                    _activeViewsListView.Items.Add(item);
            }
        }

        /// <summary>
        /// The editor list wins if both lists have a selection. OnSelectedIndexChanged normally
        /// leaves only one list selected. Returns null when neither has a selection.
        /// </summary>
        internal IView Result
        {
            get
            {
                // The view selected in the editors view list (there can only be one selected item)

                if (_activeEditorViewsListView.SelectedItems.Count > 0)
                {
                    object result = _activeEditorViewsListView.SelectedItems[0].Tag;
                    if (result is IView)
                        return (IView)result;
                }

                // The view selected in the activate views list (there can only be one selected item)

                if (_activeViewsListView.SelectedItems.Count > 0)
                {
                    object result = _activeViewsListView.SelectedItems[0].Tag;
                    if (result is IView)
                        return (IView)result;
                }

                // Neither editor view list nor active views list have a selection, so return null

                return null;
            }
        }

        /// <summary>
        /// Wraps within the focused list and never crosses to the other one. Does nothing without
        /// focus or selection.
        /// </summary>
        internal void HandleTabKey()
        {
            if (_activeEditorViewsListView.ContainsFocus)
            {
                SelectNextInListView(_activeEditorViewsListView, true);
                return;
            }

            if (_activeViewsListView.ContainsFocus)
            {
                SelectNextInListView(_activeViewsListView, true);
                return;
            }
        }

        internal void HandleShiftTabKey()
        {
            if (_activeEditorViewsListView.ContainsFocus)
            {
                SelectPreviousInListView(_activeEditorViewsListView, true);
                return;
            }

            if (_activeViewsListView.ContainsFocus)
            {
                SelectPreviousInListView(_activeViewsListView, true);
                return;
            }
        }

        /// <summary>
        /// Order: previous item, else the last item of the other list, else wrap to the last item
        /// of this list. With editors [a, b] and views [c], Up on a selects c; with no views it
        /// selects b.
        /// </summary>
        internal void HandleUpKey()
        {
            ListView currentListView;
            ListView otherListView;

            if (_activeEditorViewsListView.ContainsFocus)
            {
                currentListView = _activeEditorViewsListView;
                otherListView = _activeViewsListView;
            }
            else if (_activeViewsListView.ContainsFocus)
            {
                currentListView = _activeViewsListView;
                otherListView = _activeEditorViewsListView;
            }
            else
                return;                     // Neither one of the lists has the focus

            // Try to move selection to previous item in current list view.

            if (SelectPreviousInListView(currentListView, false))
                return;

            // That failed, so try to move selection to the last item in the other list view.

            if (SelectLastInListView(otherListView))
                return;

            // That also failed, so move selection to the last item in the current list view.

            SelectLastInListView(currentListView);
        }

        /// <summary>
        /// Mirror of HandleUpKey: next item, else the first of the other list, else wrap to the
        /// first of this list.
        /// </summary>
        internal void HandleDownKey()
        {
            ListView currentListView;
            ListView otherListView;

            if (_activeEditorViewsListView.ContainsFocus)
            {
                currentListView = _activeEditorViewsListView;
                otherListView = _activeViewsListView;
            }
            else if (_activeViewsListView.ContainsFocus)
            {
                currentListView = _activeViewsListView;
                otherListView = _activeEditorViewsListView;
            }
            else
                return;                     // Neither one of the list views has focus

            // Try to move selection to next item in current list view.

            if (SelectNextInListView(currentListView, false))
                return;

            // That failed, so try to move selection to first item in other list view.

            if (SelectFirstInListView(otherListView))
                return;

            // That also failed, so move selection to first item in the current list view.

            SelectFirstInListView(currentListView);
        }

        /// <summary>
        /// Jumps to the same row in the other list, clamped to its last row. Row 3 with a two-item
        /// other list selects row 1. An empty other list gives -1 and nothing happens.
        /// </summary>
        internal void HandleLeftKey()
        {
            ListView currentListView;
            ListView otherListView;

            if (_activeEditorViewsListView.ContainsFocus)
            {
                currentListView = _activeEditorViewsListView;
                otherListView = _activeViewsListView;
            }
            else if (_activeViewsListView.ContainsFocus)
            {
                currentListView = _activeViewsListView;
                otherListView = _activeEditorViewsListView;
            }
            else
                return;                             // Neither one of the list views has focus.

            if (currentListView.SelectedIndices.Count == 0)
                return;                             // No item is selected, so we can't do anything else.

            // The new selected index is the one of the selected item of the current list view,
            // but the maximum index is the last one of the other list view.
            int index = currentListView.SelectedIndices[0];
            if (index >= otherListView.Items.Count)
                index = otherListView.Items.Count - 1;
            if (index < 0)
                return;

            // Move the selection to the found index.
            otherListView.Focus();
            otherListView.Select();
            otherListView.Items[index].Selected = true;
            otherListView.Items[index].EnsureVisible();
        }

        /// <summary>
        /// With only two lists, left and right both mean "the other list".
        /// </summary>
        internal void HandleRightKey()
        {
            HandleLeftKey();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns false on null or empty so callers can try the next fallback.
        /// </summary>
        private static bool SelectFirstInListView(ListView listView)
        {
            if (listView == null)
                return false;
            if (listView.Items.Count == 0)
                return false;

            // Focus must move before the item is selected. OnSelectedIndexChanged uses
            // ContainsFocus to decide which list to clear, and would otherwise clear this one.
            listView.Focus();
            listView.Select();
            listView.Items[0].Selected = true;
            listView.Items[0].EnsureVisible();
            return true;
        }

        private static bool SelectLastInListView(ListView listView)
        {
            if (listView == null)
                return false;
            if (listView.Items.Count == 0)
                return false;

            listView.Focus();
            listView.Select();
            listView.Items[listView.Items.Count - 1].Selected = true;
            listView.Items[listView.Items.Count - 1].EnsureVisible();
            return true;
        }

        /// <summary>
        /// Uses only the first selected index, since MultiSelect is off. Returns false without a
        /// selection, or at the end when wrapping is not requested.
        /// </summary>
        private static bool SelectNextInListView(ListView listView, bool jumpToStartIfAtEnd)
        {
            if (listView == null)
                return false;

            // If nothing is selected in this list view, don't do anything else.

            if (listView.SelectedIndices.Count == 0)
                return false;

            // The index of the next item we want to select.

            int index = listView.SelectedIndices[0] + 1;

            // Make sure the index is not out of bounds (after the last item), if that occurs select
            // the first item or exit this method.

            if (index >= listView.Items.Count)
            {
                if (jumpToStartIfAtEnd == true)
                    index = 0;
                else
                    return false;
            }

            // Drops the old selection before marking the new item.
            listView.SelectedItems.Clear();

            // Select the next item if the index is not out of bounds.

            if (index < listView.Items.Count)
            {
                listView.Focus();
                listView.Select();
                listView.Items[index].Selected = true;
                listView.Items[index].EnsureVisible();

                return true;
            }

            return false;
        }

        /// <summary>
        /// With wrapping, index 0 in a five-item list moves to index 4.
        /// </summary>
        private static bool SelectPreviousInListView(ListView listView, bool jumpToEndIfAtStart)
        {
            if (listView == null)
                return false;

            // If nothing is selected in this list view, don't do anything else.

            if (listView.SelectedIndices.Count == 0)
                return false;

            // The index of the previous item we want to select.

            int index = listView.SelectedIndices[0] - 1;

            // Make sure the index is not out of bounds (before the first item), if that occurs select
            // the last item or exit this method.

            if (index < 0)
            {
                if (jumpToEndIfAtStart == true)
                    index = listView.Items.Count - 1;
                else
                    return false;
            }

            listView.SelectedItems.Clear();

            // Select the previous item if the index is not out of bounds.

            if (index < listView.Items.Count)
            {
                listView.Focus();
                listView.Select();
                listView.Items[index].Selected = true;
                listView.Items[index].EnsureVisible();

                return true;
            }

            return false;
        }

        #endregion

        #region Overriden form methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Center form
            CenterToParent();

            // Select the first editor view or the first active view.
            // Note that the editors view is the default section and should take the
            // selection if editor windows are available.

            if (_activeEditorViewsListView.Items.Count > 0)
            {
                // Focus comes first for the same reason as in SelectFirstInListView.
                _activeEditorViewsListView.Focus();
                _activeEditorViewsListView.Select();
                _activeEditorViewsListView.Items[0].Selected = true;
            }
            else if (_activeViewsListView.Items.Count > 0)
            {
                _activeViewsListView.Focus();
                _activeViewsListView.Select();
                _activeViewsListView.Items[0].Selected = true;
            }

            // Resize the columns so that the whole width of the listboxes is used.
            _activeEditorViewsListView.Columns[0].Width = _activeEditorViewsListView.Width - SystemInformation.VerticalScrollBarWidth - 4;
            // Fills the single column while keeping room for a vertical scrollbar even when none
            // is shown. A 300 px list with a 17 px scrollbar gets a 279 px column.
            _activeViewsListView.Columns[0].Width = _activeViewsListView.Width - SystemInformation.VerticalScrollBarWidth - 4;
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Both lists are owner-drawn. The selected row is drawn as a hot push button.
        /// </summary>
        private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Erase the background of the item
            e.DrawBackground();

            // Isert a margin at the left hand side of the item
            if (e.Item.Selected)
                ButtonRenderer.DrawButton(e.Graphics, e.Bounds, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
            // The icon sits 4 px from the left, centred vertically. A row 20 px high puts it 2 px
            // below the top.
            Rectangle itemImageBounds = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + ((e.Bounds.Height - IMAGE_SIZE) / 2), IMAGE_SIZE, IMAGE_SIZE);
            // Text starts 24 px in, leaving 4 px after the icon, which ends at 20 px.
            Rectangle itemTextBounds = new Rectangle(e.Bounds.X + IMAGE_SIZE + 8, e.Bounds.Y, e.Bounds.Width - IMAGE_SIZE - 8, e.Bounds.Height);

            // draw the item image
            int imageIndex = e.Item.ImageIndex;
            if (imageIndex >= 0)
                _imageList.Draw(e.Graphics, itemImageBounds.X, itemImageBounds.Y, imageIndex);

            // Draw the item text
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.FormatFlags = StringFormatFlags.NoWrap;
            e.Graphics.DrawString(e.Item.Text, Font, Brushes.Black, itemTextBounds, format);
        }

        /// <summary>
        /// Handles both lists. The focused list keeps its selection and the other one is cleared.
        /// That clearing raises this event again for the other list, and the second pass only
        /// clears an already empty list.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Any failure, such as a view without a small icon, leaves the previous preview
            // contents shown.
            try
            {
                // Unselect items as soon as an item in the different
                // list view than the last one changed its selection.
                if (_activeEditorViewsListView.ContainsFocus)
                    _activeViewsListView.SelectedItems.Clear();
                else if (_activeViewsListView.ContainsFocus)
                    _activeEditorViewsListView.SelectedItems.Clear();
                      
                // Read after the clearing so the preview matches the focused list.
                IView selectedView = this.Result;

                if (selectedView is IEditorView)
                {
                    Icon icon = Common.GetViewSmallIcon(selectedView);

                    // get the view description from the editor view, including the project
                    // prefix.
                    string description = Common.GetViewDescription(selectedView, true);

                    // Get the object type name
                    IEditorView editorView = (IEditorView)selectedView;
                    // The type label comes from the first registered factory, or stays empty when
                    // there is none.
                    IMetaObjectStub metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(editorView.Editor.ProjectHandle, editorView.Editor.ObjectGuid);
                    IObjectFactory factory = null;
                    IObjectFactory[] factories = APEnvironment.ObjectMgr.ObjectFactoryManager.GetFactories(metaObject.ObjectType);
                    if (factories != null && factories.Length > 0)
                        factory = factories[0];

                    _selectedViewIconPictureBox.Image = Bitmap.FromHicon(icon.Handle);
                    _selectedViewDescriptionLabel.Text = description;
                    _selectedObjectTypeLabel.Text = factory != null ? factory.Name : String.Empty;
                }
                else if (selectedView != null)
                {
                    // Get the small icon of the view.
                    Icon icon = Common.GetViewSmallIcon(selectedView);

                    // Get the caption of the view as description.
                    string description = Common.GetViewCaption(selectedView);

                    // Use the icon and description for updating the controls.
                    _selectedViewIconPictureBox.Image = Bitmap.FromHicon(icon.Handle);
                    _selectedViewDescriptionLabel.Text = description;
                    _selectedObjectTypeLabel.Text = String.Empty;
                }
                else
                {
                    // Show the "no icon" icon.
                    _selectedViewIconPictureBox.Image = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.Empty.ico").Handle);
                    _selectedViewDescriptionLabel.Text = String.Empty;
                    _selectedObjectTypeLabel.Text = String.Empty;
                }
            }
            catch
            {
                // Ignored, all operations are only convenience stuff.
            }
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ColumnHeader activeViewsColumnHeader;
            System.Windows.Forms.ColumnHeader activeEditorViewsColumnHeader;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActiveViewSwitcherForm));
            this._overallPanel = new System.Windows.Forms.Panel();
            this._selectionPanel = new System.Windows.Forms.Panel();
            this._activeEditorViewsLabel = new System.Windows.Forms.Label();
            this._activeEditorViewsListView = new System.Windows.Forms.ListView();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._activeViewsListView = new System.Windows.Forms.ListView();
            this._activeViewsLabel = new System.Windows.Forms.Label();
            this._selectedObjectTypeLabel = new System.Windows.Forms.Label();
            this._selectedViewDescriptionLabel = new System.Windows.Forms.Label();
            this._selectedViewIconPictureBox = new System.Windows.Forms.PictureBox();
            activeViewsColumnHeader = new System.Windows.Forms.ColumnHeader();
            activeEditorViewsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._overallPanel.SuspendLayout();
            this._selectionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectedViewIconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _overallPanel
            // 
            this._overallPanel.BackColor = System.Drawing.SystemColors.Window;
            this._overallPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._overallPanel.Controls.Add(this._selectionPanel);
            this._overallPanel.Controls.Add(this._selectedObjectTypeLabel);
            this._overallPanel.Controls.Add(this._selectedViewDescriptionLabel);
            this._overallPanel.Controls.Add(this._selectedViewIconPictureBox);
            resources.ApplyResources(this._overallPanel, "_overallPanel");
            this._overallPanel.Name = "_overallPanel";
            // 
            // _selectionPanel
            // 
            this._selectionPanel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._selectionPanel.Controls.Add(this._activeEditorViewsLabel);
            this._selectionPanel.Controls.Add(this._activeEditorViewsListView);
            this._selectionPanel.Controls.Add(this._activeViewsListView);
            this._selectionPanel.Controls.Add(this._activeViewsLabel);
            resources.ApplyResources(this._selectionPanel, "_selectionPanel");
            this._selectionPanel.Name = "_selectionPanel";
            // 
            // _activeEditorViewsLabel
            // 
            resources.ApplyResources(this._activeEditorViewsLabel, "_activeEditorViewsLabel");
            this._activeEditorViewsLabel.Name = "_activeEditorViewsLabel";
            // 
            // _activeEditorViewsListView
            // 
            this._activeEditorViewsListView.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._activeEditorViewsListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._activeEditorViewsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            activeEditorViewsColumnHeader});
            resources.ApplyResources(this._activeEditorViewsListView, "_activeEditorViewsListView");
            this._activeEditorViewsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._activeEditorViewsListView.MultiSelect = false;
            this._activeEditorViewsListView.Name = "_activeEditorViewsListView";
            this._activeEditorViewsListView.OwnerDraw = true;
            this._activeEditorViewsListView.SmallImageList = this._imageList;
            this._activeEditorViewsListView.UseCompatibleStateImageBehavior = false;
            this._activeEditorViewsListView.View = System.Windows.Forms.View.Details;
            this._activeEditorViewsListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.OnDrawSubItem);
            this._activeEditorViewsListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _activeViewsListView
            // 
            this._activeViewsListView.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._activeViewsListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._activeViewsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            activeViewsColumnHeader});
            resources.ApplyResources(this._activeViewsListView, "_activeViewsListView");
            this._activeViewsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._activeViewsListView.MultiSelect = false;
            this._activeViewsListView.Name = "_activeViewsListView";
            this._activeViewsListView.OwnerDraw = true;
            this._activeViewsListView.SmallImageList = this._imageList;
            this._activeViewsListView.UseCompatibleStateImageBehavior = false;
            this._activeViewsListView.View = System.Windows.Forms.View.Details;
            this._activeViewsListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.OnDrawSubItem);
            this._activeViewsListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // _activeViewsLabel
            // 
            resources.ApplyResources(this._activeViewsLabel, "_activeViewsLabel");
            this._activeViewsLabel.Name = "_activeViewsLabel";
            // 
            // _selectedObjectTypeLabel
            // 
            resources.ApplyResources(this._selectedObjectTypeLabel, "_selectedObjectTypeLabel");
            this._selectedObjectTypeLabel.Name = "_selectedObjectTypeLabel";
            // 
            // _selectedViewDescriptionLabel
            // 
            resources.ApplyResources(this._selectedViewDescriptionLabel, "_selectedViewDescriptionLabel");
            this._selectedViewDescriptionLabel.Name = "_selectedViewDescriptionLabel";
            // 
            // _selectedViewIconPictureBox
            // 
            resources.ApplyResources(this._selectedViewIconPictureBox, "_selectedViewIconPictureBox");
            this._selectedViewIconPictureBox.Name = "_selectedViewIconPictureBox";
            this._selectedViewIconPictureBox.TabStop = false;
            // 
            // ActiveViewSwitcherForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ControlBox = false;
            this.Controls.Add(this._overallPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActiveViewSwitcherForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this._overallPanel.ResumeLayout(false);
            this._overallPanel.PerformLayout();
            this._selectionPanel.ResumeLayout(false);
            this._selectionPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectedViewIconPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
