/*
 * Status bar panel that holds a progress pair, Complete and Total, as plain settable integers.
 */
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Repräsentiert eine Statusleiste, die eine Fortschrittsanzeige enthält.
	/// </summary>
	internal class ProgressStatusBarPanel : StatusBarPanel
	{
		#region FIELDS
		private int _nComplete;
		private int _nTotal;
		#endregion
		#region PROPERTIES
		/// <summary>
		/// There is no range check, so Complete may exceed Total or be negative and is stored as
		/// given.
		/// </summary>
		public int Complete
		{
			get { return _nComplete; }
			set { this._nComplete = value; }
		}
		public int Total
		{
			get { return _nTotal; }
			set { this._nTotal = value; }
		}
		#endregion
	}
}
