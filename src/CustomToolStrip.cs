using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	public class CustomToolStrip : ToolStrip, IMessageFilter
	{
		public event EventHandler Activated;
		internal ToolbarHandler ToolbarHandler { get; set; }
		
		/// <summary>
		/// On a left button release over this strip while the active view is floating, this raises
		/// Activated, clicks the button directly and consumes the message. ToolbarHandler must be
		/// set before any such click.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			const int WM_LBUTTONUP = 514;
			if (m.Msg == WM_LBUTTONUP)
			{
				Control ctrl = Control.FromChildHandle(m.HWnd);
				if (ctrl == this)
				{
					if (Common.IsFloatingView(ToolbarHandler.ActiveViewDuringLastUpdate))
					{
						if (Activated != null)
							Activated(this, EventArgs.Empty);
						// Der After-Event-Handler mit dem __ hat das Problem, dass er zu spät aufgerufen wird,
						// wenn das Bild für den aufgerufenen Befehl bis dahin nicht komplett angezeigt wird.
						// Beispiel: AboutBox wird erst nach dem Schließen komplett gezeichnet.
						// Deshalb Neutralisieren:
						int nX = (int) (m.LParam.ToInt64() & 0xffff);
						// LParam holds x in the low word and y in the high word. For example,
						// 0x00140032 gives x = 50 and y = 20.
						int nY = (int) (m.LParam.ToInt64() >> 16);
						ToolStripItem item = this.GetItemAt(nX, nY);
						if (item is CustomToolStripButton)
							((CustomToolStripButton)item).RaiseClick();
						// Returning true stops normal dispatch, so items other than a
						// CustomToolStripButton get no click here.
						return true;
					}
				}
			}
			return false;
		}
	}
}
