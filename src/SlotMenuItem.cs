using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// A menu item that refers to a slot. Depending on the  menu editor settings,
	/// the name and description are either taken from the slot definiton or
	/// explicitly from the custom resources of this menu item.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	[TypeGuid("{CC0203C4-9CF0-4fd0-957B-3D89B7BBE0F6}")]
	public class SlotMenuItem : MenuItem, ISlotMenuItem
	{
		/// <summary>
		/// Identifies the slot this entry refers to; the empty GUID is kept as loaded.
		/// </summary>
		[DefaultSerialization("CategoryGuid")]
		[DefaultDuplication(DuplicationMethod.Simple)]
		[StorageVersion("3.3.0.0")]
		private Guid _categoryGuid;

		/// <summary>
		/// Parameterless constructor used when the item is created from storage.
		/// </summary>
		public SlotMenuItem()
		{
		}


		public SlotMenuItem(Guid categoryGuid)
		{
			_categoryGuid = categoryGuid;
		}


		public Guid CategoryGuid
		{
			get { return _categoryGuid; }
		}


		public override void Accept(IMenuItemVisitor visitor)
		{
			if (visitor == null)
				throw new ArgumentNullException("visitor");
			visitor.Visit(this);
		}
	}
}
