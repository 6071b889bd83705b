using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Fills the main window's status bar: a standard text panel first (help texts such as the
	/// docking hint), then one panel per status field that can be drawn. The progress of a lengthy
	/// operation is shown in the progress strip below it, which is hidden otherwise.
	/// </summary>
	internal class StatusFieldManager
	{
		#region CONSTRUCTORS
		/// <summary>
		/// The view manager is not needed for the panels.
		/// </summary>
		internal StatusFieldManager(MainForm mainForm, IViewManager viewMgr, StatusBar statusBar, StatusStrip progressStatusStrip)
		{
			if (statusBar == null)
				throw new ArgumentNullException("statusBar");
			if (progressStatusStrip == null)
				throw new ArgumentNullException("progressStatusStrip");

			_statusBar = statusBar;
			_statusBar.DrawItem += new StatusBarDrawItemEventHandler(OnStatusBarDrawItem);

			_standardPanel = new TextStatusBarPanel();
			_standardPanel.AutoSize = StatusBarPanelAutoSize.Spring;
			_standardPanel.Style = StatusBarPanelStyle.OwnerDraw;
			_standardPanel.ForeColor = SystemColors.ControlText;
			_standardPanel.BackColor = SystemColors.Control;
			_statusBar.Panels.Add(_standardPanel);

			_progressStatusStrip = progressStatusStrip;
			_progressLabel = new ToolStripStatusLabel();
			_progressLabel.Spring = true;
			_progressLabel.TextAlign = ContentAlignment.MiddleLeft;
			_progressBar = new ToolStripProgressBar();
			_abortButton = new ToolStripButton(Strings.Abort);
			_abortButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
			_abortButton.Click += new EventHandler(OnAbortButtonClick);
			_progressStatusStrip.Items.AddRange(new ToolStripItem[] { _progressLabel, _progressBar, _abortButton });
			_progressStatusStrip.Visible = false;
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Called on every Application.Idle. The panels of the status fields are created on the
		/// first call; owner-drawn panels are repainted at most once per REPAINT_INTERVAL, since
		/// the fields do not tell when they change.
		/// </summary>
		internal void UpdatePanels()
		{
			if (_ownerDrawnPanels == null)
			{
				CreateFieldPanels();
			}

			if (_ownerDrawnPanels.Count > 0 && unchecked(Environment.TickCount - _nLastRepaint) >= REPAINT_INTERVAL)
			{
				_nLastRepaint = Environment.TickCount;
				_statusBar.Invalidate();
			}
		}

		internal void UpdateStandardPanel(string text)
		{
			text = text ?? string.Empty;
			if (_standardPanel.Text != text)
			{
				_standardPanel.Text = text;
			}
		}

		/// <summary>
		/// Shows the progress strip. A total of zero or less shows a running bar without count. The
		/// abort button is shown when an abort handler is given. The strip is painted at once,
		/// since lengthy operations usually block the message loop.
		/// </summary>
		internal void ShowProgress(string text, int nCompleted, int nTotal, EventHandler abortOrNull)
		{
			_progressLabel.Text = text ?? string.Empty;
			if (nTotal > 0)
			{
				_progressBar.Style = ProgressBarStyle.Continuous;
				_progressBar.Maximum = nTotal;
				_progressBar.Value = Math.Max(0, Math.Min(nCompleted, nTotal));
			}
			else
			{
				_progressBar.Style = ProgressBarStyle.Marquee;
			}
			_abortHandler = abortOrNull;
			_abortButton.Visible = abortOrNull != null;
			_progressStatusStrip.Visible = true;
			_progressStatusStrip.Update();
		}

		internal void HideProgress()
		{
			_abortHandler = null;
			_progressStatusStrip.Visible = false;
			_progressLabel.Text = string.Empty;
			_progressBar.Value = 0;
		}

		/// <summary>
		/// A field gets a panel if it draws itself or if its customization draws it; any other
		/// field has nothing to show. A customization belongs to the field whose type guid it names.
		/// </summary>
		private void CreateFieldPanels()
		{
			_ownerDrawnPanels = new List<OwnerDrawnStatusBarPanel>();
			foreach (IStatusField field in APEnvironment.StatusFields)
			{
				StatusFieldInfo info = new StatusFieldInfo(field);
				TypeGuidAttribute fieldGuid = TypeGuidAttribute.FromObject(field);
				if (fieldGuid != null)
				{
					foreach (ICustomizedStatusField customized in APEnvironment.CustomizedStatusFields)
					{
						if (customized.StatusFieldGuid == fieldGuid.Guid)
						{
							info.CustomizedStatusField = customized;
							break;
						}
					}
				}

				if (field is IOwnerDrawnStatusField || info.CustomizedStatusField is ICustomizedOwnerDrawnStatusField)
				{
					OwnerDrawnStatusBarPanel panel = new OwnerDrawnStatusBarPanel(info);
					panel.Style = StatusBarPanelStyle.OwnerDraw;
					_ownerDrawnPanels.Add(panel);
					_statusBar.Panels.Add(panel);
				}
			}
		}
		#endregion

		#region EVENT HANDLERS
		private void OnStatusBarDrawItem(object sender, StatusBarDrawItemEventArgs e)
		{
			TextStatusBarPanel textPanel = e.Panel as TextStatusBarPanel;
			if (textPanel != null)
			{
				using (Brush brush = new SolidBrush(textPanel.BackColor))
				{
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
				TextRenderer.DrawText(e.Graphics, textPanel.Text, e.Font, e.Bounds, textPanel.ForeColor,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
				return;
			}

			OwnerDrawnStatusBarPanel ownerDrawnPanel = e.Panel as OwnerDrawnStatusBarPanel;
			if (ownerDrawnPanel != null)
			{
				ownerDrawnPanel.Draw(e.Graphics, e.Bounds);
			}
		}

		private void OnAbortButtonClick(object sender, EventArgs e)
		{
			if (_abortHandler != null)
			{
				_abortHandler(this, EventArgs.Empty);
			}
		}
		#endregion

		#region FIELDS
		private const int REPAINT_INTERVAL = 1000;

		private readonly StatusBar _statusBar;
		private readonly TextStatusBarPanel _standardPanel;
		private List<OwnerDrawnStatusBarPanel> _ownerDrawnPanels;
		private int _nLastRepaint;

		private readonly StatusStrip _progressStatusStrip;
		private readonly ToolStripStatusLabel _progressLabel;
		private readonly ToolStripProgressBar _progressBar;
		private readonly ToolStripButton _abortButton;
		private EventHandler _abortHandler;
		#endregion
	}
}
