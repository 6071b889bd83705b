using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Keeps the main window reachable when the monitor it was last shown on is gone.
	/// </summary>
	internal static class MultiMonitorHandling
	{
		/// <summary>
		/// If the main window (its restore bounds when maximized or minimized) lies on no screen,
		/// it is moved to the top left of the primary screen's working area, shrunk to fit. The
		/// window state is kept.
		/// </summary>
		internal static void TryMoveFrameToPrimaryMonitor()
		{
			Form form = APEnvironment.Engine.Frame as MainForm;
			if (form == null)
				return;

			Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			if (bounds.IsEmpty)
				return;
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.WorkingArea.IntersectsWith(bounds))
					return;
			}

			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Rectangle newBounds = new Rectangle(area.Location, new Size(Math.Min(bounds.Width, area.Width), Math.Min(bounds.Height, area.Height)));
			FormWindowState state = form.WindowState;
			if (state != FormWindowState.Normal)
				form.WindowState = FormWindowState.Normal;
			form.Bounds = newBounds;
			if (state != FormWindowState.Normal)
				form.WindowState = state;
		}
	}
}
