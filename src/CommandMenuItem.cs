using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// A menu item that is associated with a command. It displays
	/// the name, description, icon and shortcut of the command.
	/// Depending on whether the command object or the command box
	/// is used later, the behavior of the menu item might be
	/// slightly different. This menu item can contain a shortcut
	/// and define a value for defaultOnly.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	[TypeGuid("{4D95056A-D9E8-46ae-BBC1-71EFE0F082BE}")]
	public class CommandMenuItem : MenuItem, ICommandMenuItem, IHasCachedCommandInfo
	{
		[DefaultSerialization("CommandGuid")]
		[DefaultDuplication(DuplicationMethod.Simple)]
		[StorageVersion("3.3.0.0")]
		private Guid _commandGuid;

		/// <summary>
		/// Stored copy of the command's cached info, so name, description and icon can be shown on
		/// load even before the command itself is available.
		/// </summary>
		[DefaultSerialization("InfoCache")]
		[DefaultDuplication(DuplicationMethod.Brief)]
		[StorageIgnorable]
		[StorageVersion("3.5.6.0")]
		private string _serializedInfoCache = null;


		public CommandMenuItem()
		{
		}


		public CommandMenuItem(Guid commandGuid)
		{
			_commandGuid = commandGuid;
		}


		public Guid CommandGuid
		{
			get { return _commandGuid; }
		}


		public override void Accept(IMenuItemVisitor visitor)
		{
			if (visitor == null)
				throw new ArgumentNullException("visitor");
			visitor.Visit(this);
		}


		/// <summary>
		/// Read from the shared cache by command GUID, not from this item.
		/// </summary>
		public string CachedName
		{
			get { return CommandInfoCache.Singleton.GetName(_commandGuid); }
		}


		public string CachedDescription
		{
			get { return CommandInfoCache.Singleton.GetDescription(_commandGuid); }
		}


		public Icon CachedIcon
		{
			get { return CommandInfoCache.Singleton.GetIcon(_commandGuid); }
		}


		/// <summary>
		/// Captures the current cache entry so it is written along with the item.
		/// </summary>
		public override void BeforeSerialize()
		{
			base.BeforeSerialize();
			_serializedInfoCache = CommandInfoCache.Singleton.GetSerialized(_commandGuid);
		}


		/// <summary>
		/// Hands the stored entry back to the shared cache once the GUID and cache string are
		/// loaded.
		/// </summary>
		public override void AfterDeserialize()
		{
			base.AfterDeserialize();
			CommandInfoCache.Singleton.PutSerialized(_commandGuid, _serializedInfoCache);
		}
	}
}
