/*
 * Holds a context menu, the control it belongs to, a position and extra command GUIDs together;
 * all four are set only by the constructor, because each setter is private.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PELTELOR.ElreVia.Frame
{
	class DelayedDisplayContextMenuInfo
	{
		public DelayedDisplayContextMenuInfo(ContextMenuStrip contextMenu, Control control, Point clientPos, Guid[] additionalCommandGuids)
		{
			ContextMenu = contextMenu;
			Control = control;
			ClientPos = clientPos;
			AdditionalCommandGuids = additionalCommandGuids;
		}	

		// ---------------------------------------------------------------------

		public ContextMenuStrip ContextMenu { get; private set; }
		public Control Control { get; private set; }
		public Point ClientPos { get; private set; }
		public Guid[] AdditionalCommandGuids { get; private set; }
	}
}
