/*
 * Puts a status field description into a status bar panel and hands drawing on to that field. A
 * customized field that implements ICustomizedOwnerDrawnStatusField takes priority. It is given
 * the plain field cast to IOwnerDrawnStatusField, which is null if that cast fails. Otherwise the
 * plain field draws itself if it implements that interface. If neither case applies, nothing is
 * drawn.
 */
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Repräsentiert eine Statusleiste, die den Inhalt von außen wo hin zeichnet.
	/// </summary>
	internal class OwnerDrawnStatusBarPanel : StatusBarPanel
	{
		#region FIELDS
		private readonly StatusFieldInfo _info;
		#endregion
		#region CONSTRUCTORS
		internal OwnerDrawnStatusBarPanel(StatusFieldInfo info)
		{
			// A null info is rejected here because Draw dereferences it without any check.
			if((info == null))
			{
				throw new ArgumentNullException("info");
			}

			this._info = info;
		}
		#endregion
		#region METHODS
		internal void Draw(Graphics g, Rectangle rect)
		{
			ICustomizedOwnerDrawnStatusField customizedOwnerDrawnStatusField = this._info.CustomizedStatusField as ICustomizedOwnerDrawnStatusField;

			if((customizedOwnerDrawnStatusField != null))
			{
				customizedOwnerDrawnStatusField.Draw(this._info.StatusField as IOwnerDrawnStatusField, g, rect);
				return;
			}

			IOwnerDrawnStatusField ownerDrawnStatusField = this._info.StatusField as IOwnerDrawnStatusField;

			if((ownerDrawnStatusField != null))
			{
				ownerDrawnStatusField.Draw(g, rect);
			}
		}
		#endregion
	}
}
