/*
 * Status bar panel that keeps a foreground and a background color as plain settable values. Both
 * are Color.Empty until assigned.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Repräsentiert eine Statusleiste, die einen Text enthält.
	/// </summary>
	internal class TextStatusBarPanel : StatusBarPanel
	{
		#region FIELDS
		private Color _foreColor;
		private Color _backColor;
		#endregion
		#region PROPERTIES
		/// <summary>
		/// The setters only store the value, and nothing in this class repaints the panel.
		/// </summary>
		public Color ForeColor
		{
			get { return this._foreColor; }
			set { this._foreColor = value; }
		}

		public Color BackColor
		{
			get { return _backColor; }
			set { this._backColor = value; }
		}
		#endregion
	}
}
