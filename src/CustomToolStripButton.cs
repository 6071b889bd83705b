/*
 * A tool strip button whose Click handlers can be raised from code through RaiseClick.
 */
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	class CustomToolStripButton : ToolStripButton
	{
		public void RaiseClick()
		{
			this.OnClick(EventArgs.Empty);
		}
	}
}
