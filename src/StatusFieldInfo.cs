/*
 * Pairs a status field with an optional customized field. StatusField is fixed at construction,
 * while CustomizedStatusField stays null until assigned.
 */
using PELTELOR.ElreVia.Frame;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class StatusFieldInfo
	{
		#region FIELDS
		internal readonly IStatusField StatusField;

		internal ICustomizedStatusField CustomizedStatusField;
		#endregion
		#region CONSTRUCTORS
		internal StatusFieldInfo(IStatusField statusField)
		{
			this.StatusField = statusField;
		}
		#endregion
	}
}
