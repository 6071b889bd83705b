/*
 * A menu item that raises SelectedChanged when a paint finds it newly selected; losing selection
 * only updates the remembered state and raises nothing.
 */
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	public class CustomToolStripMenuItem : ToolStripMenuItem
	{
		public CustomToolStripMenuItem(string stText)
			: base(stText)
		{
		}

		public event EventHandler SelectedChanged;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_bLastSelected != this.Selected)
			{
				_bLastSelected = this.Selected;
				if (this.Selected)
				{
					if (SelectedChanged != null)
						SelectedChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Starts false, so an item that is already selected on its first paint raises the event.
		/// </summary>
		private bool _bLastSelected;
	}
}
