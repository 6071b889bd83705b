using System;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// An abstract super class for toolbar items.
	/// </summary>
	public abstract class ToolbarItem : GenericObject2, IToolbarAcceptor, IToolbarItemBase
	{
		/// <summary>
		/// Accepts the given visitor
		/// </summary>
		/// <param name="visitor">the visitor</param>
		public abstract void Accept(IToolbarVisitor visitor);

		/// <summary>
		/// Notify the item of a change of owner or index.
		/// </summary>
		/// <param name="owner">The new owner (or null)</param>
		/// <param name="index">The new index in the owner toolbar</param>
		public void SetOwnerAndIndex(Toolbar owner, int index)
		{
			// Previous and Next rely on these values, and only this call updates them.
			this._owner = owner;
			this._index = index;
		}

		/// <summary>
		/// The previous item in the toolbar or
		/// null if there is no (more) previous item.
		/// </summary>
		public ToolbarItem Previous
		{
			get
			{
				if (_owner == null) { return null; }

				// The stored index can be outdated after moves or removals, so both bounds are
				// checked instead of trusting it.
				int index = this._index - 1;

				if (index < 0) { return null; }
				if (index >= _owner.Items.Count) { return null; }

				return this._owner.Items[index];
			}
		}

		/// <summary>
		/// The next item in the toolbar or
		/// null if there is no (more) next item.
		/// </summary>
		public ToolbarItem Next
		{
			get
			{
				if (_owner == null) { return null; }

				int index = this._index + 1;

				if (index < 0) { return null; }
				if (index >= _owner.Items.Count) { return null; }

				return this._owner.Items[index];
			}
		}
		/// <summary>
		/// -1 marks an item that has not been told its owner and index yet.
		/// </summary>
		int _index = -1;
		Toolbar _owner;
	}
	
	/// <summary>
	/// Represents a toolbar button
	/// </summary>
	[TypeGuid("{D7C09FFF-B12F-47d8-BD4F-3D60B8672B7F}")]
#pragma warning disable 618
	[StorageVersion("3.3.0.0")]
#pragma warning restore 618
	public class ToolbarButton : ToolbarItem, ICommandToolbarItem, IHasCachedCommandInfo
	{
		#region Public members

		/// <summary>
		/// Constructs a new toolbar button
		/// </summary>
		public ToolbarButton() {}
		
		/// <summary>
		/// Constructs a new toolbar button
		/// </summary>
		/// <param name="commandGuid">the command guid</param>
		public ToolbarButton(Guid commandGuid)
		{
			_commandGuid = commandGuid;
		}
		
		/// <summary>
		/// The command guid
		/// </summary>
		/// <value>the command guid</value>
		public Guid CommandGuid
		{
			get	{ return _commandGuid; }
		}
		
		#endregion
		
		#region Structural members
		
		[DefaultSerialization("CommandGuid")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageVersion("3.3.0.0")]
		Guid _commandGuid;

		/// <summary>
		/// Snapshot of the command's cached name and description; it may be absent when loading
		/// older data.
		/// </summary>
		[DefaultSerialization("InfoCache")]
		[DefaultDuplication(DuplicationMethod.Deep)]
		[StorageVersion("3.5.6.0")]
		[StorageIgnorable]
		string _serializedInfoCache;

		#endregion
		
		#region Internal members

		/// <summary>
		/// Accepts the given visitor
		/// </summary>
		/// <param name="visitor">the visitor</param>
		public override void Accept(IToolbarVisitor visitor)
		{
			if (visitor == null)
			{
				throw new ArgumentNullException("visitor");
			}
			
			visitor.Visit(this);
		}

		/// <summary>
		/// Name of the command represented by the button ignoring context.
		/// </summary>
		public string CachedName
		{
			get
			{
				return CommandInfoCache.Singleton.GetName(_commandGuid);
			}
		}

		/// <summary>
		/// Description of the command represented by the button ignoring context.
		/// </summary>
		public string CachedDescription
		{
			get
			{
				return CommandInfoCache.Singleton.GetDescription(_commandGuid);
			}
		}

		/// <summary>
		/// Icon of the command represented by the button.
		/// </summary>
		public Icon CachedIcon
		{
			get
			{
				return CommandInfoCache.Singleton.GetIcon(_commandGuid);
			}
		}
		
		#region GenericObject2 Members
		/// <summary>
		/// Implements Object.BeforeSerialize()
		/// </summary>
		public override void BeforeSerialize()
		{
			base.BeforeSerialize();
			// The cache entry is written into the field right before saving, so the stored data
			// reflects the info known at that moment.
			_serializedInfoCache = CommandInfoCache.Singleton.GetSerialized(_commandGuid);
		}
		/// <summary>
		/// Implements Object.AfterDeserialize()
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			// Loaded values only fill gaps; info already gathered from the live command manager
			// wins.
			CommandInfoCache.Singleton.PutSerialized(_commandGuid, _serializedInfoCache);
		}
		#endregion

		#endregion
	}
	
	
	/// <summary>
	/// Represents a toolbar separator
	/// </summary>
	[TypeGuid("{E16C184C-DB87-476b-8425-06ED4E6B0EEC}")]
#pragma warning disable 618
	[StorageVersion("3.3.0.0")]
#pragma warning restore 618
	public class ToolbarSeparator : ToolbarItem, ISeparatorToolbarItem
	{
		#region Internal members

		/// <summary>
		/// Accepts the given visitor
		/// </summary>
		/// <param name="visitor">the visitor</param>
		public override void Accept(IToolbarVisitor visitor)
		{
			if (visitor == null)
			{
				throw new ArgumentNullException("visitor");
			}
			
			visitor.Visit(this);
		}
		
		#endregion
	}
	
	
	/// <summary>
	/// A placeholder in the toolbar for commands of a specific category.
	/// It is used for automatic placement of newly registered commands.
	/// </summary>
	[TypeGuid("{2D795A36-0226-4f42-BE32-D1636F3AEA6C}")]
#pragma warning disable 618
	[StorageVersion("3.3.0.0")]
#pragma warning restore 618
	public class ToolbarSlot : ToolbarItem, ISlotToolbarItem
	{
		#region Public members

		/// <summary>
		/// Constructs a new toolbar slot
		/// </summary>
		public ToolbarSlot() {}
		
		/// <summary>
		/// Constructs a new toolbar slot
		/// </summary>
		/// <param name="categoryGuid">the category guid</param>
		public ToolbarSlot(Guid categoryGuid)
		{
			_categoryGuid = categoryGuid;
		}
		
		/// <summary>
		/// The category guid
		/// </summary>
		/// <value>the category guid</value>
		public Guid CategoryGuid
		{
			get	{ return _categoryGuid; }
		}
		
		#endregion
		
		#region Internal members

		/// <summary>
		/// Accepts the given visitor
		/// </summary>
		/// <param name="visitor">the visitor</param>
		public override void Accept(IToolbarVisitor visitor)
		{
			if (visitor == null)
			{
				throw new ArgumentNullException("visitor");
			}
			
			visitor.Visit(this);
		}
		#endregion

		#region Structural members
		
		[DefaultSerialization("CategoryGuid")]
		[DefaultDuplication(DuplicationMethod.Shallow)]
		[StorageVersion("3.3.0.0")]
		Guid _categoryGuid;

		#endregion
	}

}
