/*
 * Dialog that lists the open editor-like views so the user can pick one to activate or close
 * several at once. When the window handle is created, the list is filled and a timer starts that
 * refreshes it on every tick. The timer stops when the handle is destroyed. The activate button
 * and a double click store the chosen view in SelectedView for the caller to read. The
 * close-windows button closes the selected views through the frame and then refills the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopicAttribute("elrevia.chm::/_cds_cmd_window.htm")]
	[AssociatedOnlineHelpTopicAttribute("elrevia.chm::/Windows.htm")]
	[AssociatedOnlineHelpTopicAttribute("core.Frame.Window.chm::/Windows....htm")]
	public class WindowsDialog : Form
	{
		private ImageList _imageList;
		private ListView _windowListView;
		private ColumnHeader _columnHeader;
		private Button _activateButton;
		private Button _closeWindowsButton;
		private Button _tileHorizontallyButton;
		private Button _tileVerticallyButton;
		private Button _closeButton;
		private Timer _timer;
		private IList<IView> _windowList = new List<IView>();

		public WindowsDialog()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
		}

		public IView SelectedView { get; private set; }

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			this.RefillWindowList();
			this.UpdateControlStates();

			// No interval is set in the designer code, so the timer ticks at the WinForms default
			// of 100 ms.
			_timer.Enabled = true;
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);

			_timer.Enabled = false;
		}

		/// <summary>
		/// Rebuilds the list view only when the fetched views differ from the last ones, either in
		/// count or in identity at some position. Otherwise the list and its selection are left
		/// untouched. For example, old [A,B] and new [B,A] differ at index 0, so the list is
		/// rebuilt.
		/// </summary>
		private void RefillWindowList()
		{
			IList<IView> newWindowList = Common.GetEditorLikeViews();
			bool bMustRefill = false;
			if (newWindowList.Count != _windowList.Count)
			{
				bMustRefill = true; // count changed
			}
			else
			{
				// check, whether order or view objects in list changed
				for (int i = 0; i < newWindowList.Count; i++)
				{
					IView viewNew = newWindowList[i];
					IView viewOld = _windowList[i];
					if (!object.Equals(viewNew, viewOld))
					{
						bMustRefill = true; // order changed
						break;
					}
				}
			}

			if (!bMustRefill)
			{
				return; // no more fill needed
			}

			try
			{
				_windowList = newWindowList;
				// in case of ScrollBar
				_windowListView.BeginUpdate();
				_windowListView.Items.Clear();

				foreach (IView view in _windowList)
				{
					// initial
					int nImageIndex = -1;
					// get icon for view
					Icon iconView = Common.GetViewSmallIcon(view);
					if (iconView != null)
					{
						// but only one icon per view
						nImageIndex = _imageList.Images.Count;
						_imageList.Images.Add(iconView);
					}

					string stName;
					if (view is IEditorView)	// Do not use Common.IsEditorLikeView -> does not match Layout if server error occurs.
					{
						stName = Common.GetViewDescription(view, true);
					}
					else
					{
						// View no editor
						stName = Common.GetViewCaption(view);
					}
					// The list view sorts ascending by text, so the display order follows names,
					// not the order of _windowList used to detect changes.
					ListViewItem lvi = _windowListView.Items.Add(stName, nImageIndex);
					lvi.Tag = view;
					// Preselects the item for the editor-like view currently in front, if there is
					// one.
					lvi.Selected = object.Equals(view, Common.EditorLikeViewInFront);
				}
				// fit to longest text
				_columnHeader.Width = -1;
				this.UpdateControlStates();
			}
			finally
			{
				// EndUpdate and Focus run even when filling throws, pairing with BeginUpdate.
				_windowListView.EndUpdate();
				_windowListView.Focus();
			}
		}

		private void UpdateControlStates()
		{
			// Activate needs exactly one selected item, and close needs at least one.
			_activateButton.Enabled = (_windowListView.SelectedItems.Count == 1);
			_closeWindowsButton.Enabled = (_windowListView.SelectedItems.Count > 0);
			_tileHorizontallyButton.Enabled = false;
			_tileVerticallyButton.Enabled = false;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsDialog));
			this._windowListView = new System.Windows.Forms.ListView();
			this._columnHeader = new System.Windows.Forms.ColumnHeader();
			this._imageList = new System.Windows.Forms.ImageList();
			this._activateButton = new System.Windows.Forms.Button();
			this._closeWindowsButton = new System.Windows.Forms.Button();
			this._tileHorizontallyButton = new System.Windows.Forms.Button();
			this._tileVerticallyButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this._timer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// _windowListView
			// 
			resources.ApplyResources(this._windowListView, "_windowListView");
			this._windowListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._columnHeader});
			this._windowListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._windowListView.Name = "_windowListView";
			this._windowListView.SmallImageList = this._imageList;
			this._windowListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._windowListView.UseCompatibleStateImageBehavior = false;
			this._windowListView.View = System.Windows.Forms.View.Details;
			this._windowListView.SelectedIndexChanged += new System.EventHandler(this._windowListView_SelectedIndexChanged);
			this._windowListView.DoubleClick += new System.EventHandler(this._windowListView_DoubleClick);
			// 
			// _columnHeader
			// 
			resources.ApplyResources(this._columnHeader, "_columnHeader");
			// 
			// _imageList
			// 
			this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this._imageList, "_imageList");
			this._imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _activateButton
			// 
			resources.ApplyResources(this._activateButton, "_activateButton");
			this._activateButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._activateButton.Name = "_activateButton";
			this._activateButton.Click += new System.EventHandler(this._activateButton_Click);
			// 
			// _closeWindowsButton
			// 
			resources.ApplyResources(this._closeWindowsButton, "_closeWindowsButton");
			this._closeWindowsButton.Name = "_closeWindowsButton";
			this._closeWindowsButton.Click += new System.EventHandler(this._closeWindowsButton_Click);
			// 
			// _tileHorizontallyButton
			// 
			resources.ApplyResources(this._tileHorizontallyButton, "_tileHorizontallyButton");
			this._tileHorizontallyButton.Name = "_tileHorizontallyButton";
			// 
			// _tileVerticallyButton
			// 
			resources.ApplyResources(this._tileVerticallyButton, "_tileVerticallyButton");
			this._tileVerticallyButton.Name = "_tileVerticallyButton";
			// 
			// _closeButton
			// 
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._closeButton.Name = "_closeButton";
			// 
			// _timer
			// 
			this._timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// WindowsDialog
			// 
			this.AcceptButton = this._activateButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._closeButton;
			this.Controls.Add(this._closeButton);
			this.Controls.Add(this._tileVerticallyButton);
			this.Controls.Add(this._tileHorizontallyButton);
			this.Controls.Add(this._closeWindowsButton);
			this.Controls.Add(this._activateButton);
			this.Controls.Add(this._windowListView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WindowsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void _windowListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// Records the first selected item's view; the button's OK dialog result then closes the
		/// form when it is shown modally.
		/// </summary>
		private void _activateButton_Click(object sender, EventArgs e)
		{
			Debug.Assert(_windowListView.SelectedItems.Count > 0);
			// should be only one
			ListViewItem lvi = _windowListView.SelectedItems[0];
			SelectedView = lvi.Tag as IView;
		}

		private void _closeWindowsButton_Click(object sender, EventArgs e)
		{
			// Each selected item's view is closed through the frame, and then the list is refilled
			// so that it matches the views still open.
			foreach (ListViewItem lvi in _windowListView.SelectedItems)
			{
				IView view = lvi.Tag as IView;
				if (view != null)
				{
					APEnvironment.Engine.Frame.CloseView(view);
				}
			}

			RefillWindowList();
		}

		/// <summary>
		/// Acts like activate, but only with exactly one selection, and sets the result and closes
		/// the form itself.
		/// </summary>
		private void _windowListView_DoubleClick(object sender, EventArgs e)
		{
			if (_windowListView.SelectedItems.Count == 1)
			{
				// should be only one
				ListViewItem lvi = _windowListView.SelectedItems[0];
				SelectedView = lvi.Tag as IView;
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			try
			{
				// A tick that throws is swallowed, so the next tick simply tries again.
				this.RefillWindowList();
			}
			catch
			{
				// if object manager is closed, the refill causes an exception...
			}
		}
	}
}
