using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// A menuitem that has no content but acts like a separator.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	[TypeGuid("{FA2250E7-2525-4040-A54D-22E8C8F901A3}")]
	public class SeparatorMenuItem : MenuItem, ISeparatorMenuItem
	{
		/// <summary>
		/// Double dispatch, so visitors can treat separators apart from other items.
		/// </summary>
		public override void Accept(IMenuItemVisitor visitor)
		{
			if (visitor == null)
				throw new ArgumentNullException("visitor");
			visitor.Visit(this);
		}
	}
}
