/*
 * Serializable record of one editor view's state. It holds the object and factory guids, the
 * selection position and length, whether the view was active, and its floating window location and
 * size. Each public field is stored under the name given in its serialization attribute and is
 * copied shallowly on duplication. The selection position is a long, while its length is an int.
 */
using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{67D53742-11D6-4b52-B866-288560C41C6A}")]
	[StorageVersion("3.3.0.0")]
	public class PersistentEditorView : GenericObject2
	{
		[DefaultSerialization("ObjectGuid")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		public Guid ObjectGuid;
		[DefaultSerialization("FactoryGuid")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		public Guid FactoryGuid;
		[DefaultSerialization("SelectionPosition")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		public long SelectionPosition;
		[DefaultSerialization("SelectionLength")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		public int SelectionLength;
		[DefaultSerialization("Active")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		public bool Active;
		/// <summary>
		/// The four floating location and size fields carry a later storage version than the fields
		/// above and, unlike them, are marked StorageIgnorable.
		/// </summary>
		[DefaultSerialization("FloatingLocationX")]
		[StorageVersion("3.5.2.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageIgnorable]
		public int FloatingLocationX;
		[DefaultSerialization("FloatingLocationY")]
		[StorageVersion("3.5.2.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageIgnorable]
		public int FloatingLocationY;
		[DefaultSerialization("FloatingSizeWidth")]
		[StorageVersion("3.5.2.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageIgnorable]
		public int FloatingSizeWidth;
		[DefaultSerialization("FloatingSizeHeight")]
		[StorageVersion("3.5.2.0")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageIgnorable]
		public int FloatingSizeHeight;
	}
}
