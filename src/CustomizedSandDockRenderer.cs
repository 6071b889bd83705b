using System;
using System.Collections.Generic;

using TD.SandDock;
using TD.SandDock.Rendering;

using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The docking renderer of the frame. It also highlights views for the view manager: a
	/// highlighted view's tab shows its text with a marker in front.
	/// </summary>
	internal class CustomizedSandDockRenderer : RendererBase, IViewHighlighter
	{
		/// <summary>
		/// Prefix put before the tab text of a highlighted dock control.
		/// </summary>
		private const string HIGHLIGHT_MARKER = "\u25BA ";

		public CustomizedSandDockRenderer(SandDockManager sandDockManager)
		{
			if (sandDockManager == null)
				throw new ArgumentNullException("sandDockManager");

			_sandDockManager = sandDockManager;
		}

		#region IViewHighlighter Member

		public void HighlightView(IView view, bool highlight)
		{
			if (view == null)
				return;

			DockControl dc = FindDockControl(view);
			if (dc == null)
				return;

			string stOriginal;
			bool bHighlighted = _highlightedTexts.TryGetValue(dc, out stOriginal);
			if (highlight)
			{
				// A caption update during highlighting replaces the marked text; the new text is
				// then the one to restore.
				if (!bHighlighted || dc.TabText != HIGHLIGHT_MARKER + stOriginal)
					_highlightedTexts[dc] = stOriginal = dc.TabText;
				dc.TabText = HIGHLIGHT_MARKER + stOriginal;
			}
			else if (bHighlighted)
			{
				if (dc.TabText == HIGHLIGHT_MARKER + stOriginal)
					dc.TabText = stOriginal;
				_highlightedTexts.Remove(dc);
			}
		}

		#endregion

		/// <summary>
		/// The dock control whose view is <paramref name="view"/> or which hosts its control.
		/// </summary>
		private DockControl FindDockControl(IView view)
		{
			DockControl[] dockControls = _sandDockManager.GetDockControls();
			if (dockControls == null)
				return null;

			foreach (DockControl dc in dockControls)
			{
				DockControlData dcd = dc.Tag as DockControlData;
				if (dcd != null && object.Equals(dcd.View, view))
					return dc;
				if (view.Control != null && dc.Controls.Contains(view.Control))
					return dc;
			}
			return null;
		}

		private readonly SandDockManager _sandDockManager;
		private readonly Dictionary<DockControl, string> _highlightedTexts = new Dictionary<DockControl, string>();
	}
}
