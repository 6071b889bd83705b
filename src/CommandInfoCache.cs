/*
 * Keeps a map from command GUID to the command's name and description, filled from the command
 * manager the first time each GUID is asked for. Toolbar buttons read their captions through it.
 * Before serialization a button stores a Base64 snapshot of its entry, and after loading it hands
 * that snapshot back through PutSerialized. This way, stored text can fill in fields that the live
 * command manager cannot supply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Caches information about commands for use in contexts where the command manager is not available
	/// (e.g. from toolbar class).
	/// </summary>
	class CommandInfoCache
	{
		/// <summary>
		/// Lazy defers building the cache until the first access to Singleton.
		/// </summary>
		static readonly Lazy<CommandInfoCache> s_singleton = new Lazy<CommandInfoCache>(() => new CommandInfoCache());
		public static CommandInfoCache Singleton => s_singleton.Value;

		readonly Dictionary<Guid, Item> _items = new Dictionary<Guid, Item>();

		/// <summary>
		/// The entry made on the first request is kept, so later calls never query the command
		/// manager again. This holds even when FromCommand returned the empty item because the
		/// command was not registered yet.
		/// </summary>
		private Item GetItem(Guid commandGuid)
		{
			if (!_items.TryGetValue(commandGuid, out Item item))
			{
				item = Item.FromCommand(commandGuid);
				_items[commandGuid] = item;
			}
			return item;
		}

		public string GetName(Guid commandGuid)
		{
			return GetItem(commandGuid).Name;
		}

		public string GetDescription(Guid commandGuid)
		{
			return GetItem(commandGuid).Description;
		}

		public Icon GetIcon(Guid commandGuid)
		{
			return GetItem(commandGuid).Icon;
		}

		internal string GetSerialized(Guid commandGuid)
		{
			return GetItem(commandGuid).GetSerialized();
		}

		internal void PutSerialized(Guid commandGuid, string data)
		{
			// GetItem runs first, so live values from the command manager take precedence.
			// Serialized name and description only fill fields that the live lookup left null.
			_items[commandGuid] = Item.FromSerialized(data, GetItem(commandGuid));
		}

		/// <remarks>Immutable, store as such in dictionary.</remarks>
		private class Item
		{
			public string Name { get; private set; }

			public string Description { get; private set; }

			/// <summary>
			/// Always null; icons are neither fetched nor stored.
			/// </summary>
			public Icon Icon => null;

			private Item (string name, string description)
			{
				this.Name = name;
				this.Description = description;
			}

			public static Item FromCommand(Guid commandGuid)
			{
				// Saved so that the finally block restores the caller's UI culture on every path,
				// including exceptions.
				CultureInfo interfaceCulture = Thread.CurrentThread.CurrentUICulture;
				try
				{
					var manager = APEnvironment.Engine.CommandManager as ICommandManager5;
					if (manager != null && manager.GetCommand(commandGuid) != null)
					{
						// always get names in the same language as ElreVia-native names.
						Thread.CurrentThread.CurrentUICulture = EN;

						// SafeCall turns a throwing lookup into null, so one failing field does
						// not discard the other.
						string name = SafeCall(manager.GetCommandContextlessName, commandGuid);
						string description = SafeCall(manager.GetCommandDescription, commandGuid);

						return new Item(name, description);
					}
					else
					{
						return Empty;
					}
				}
				catch
				{
					return Empty;
				}
				finally
				{
					Thread.CurrentThread.CurrentUICulture = interfaceCulture;
				}
			}

			public static Item FromSerialized(string data, Item existingItem)
			{
				try
				{
					if (data == null) { return existingItem; }
					// Malformed Base64 throws into the catch below, which keeps the existing item.
					byte[] bytes = Convert.FromBase64String(data);
					using (var stream = new MemoryStream(bytes))
					{
						using (var reader = new BinaryReader(stream, Encoding.UTF8))
						{
							// The version is read only to advance the stream; its value is not
							// checked.
							int version = reader.ReadInt32();
							// Data with an unknown marker is ignored, and the existing entry is kept
							// instead.
							if(reader.ReadInt32() != MAGIC) { return existingItem; }
							// GetSerialized writes an empty string in place of null, and that
							// becomes null again here so an absent value stays absent after the
							// merge.
							string name = NullIfEmpty(reader.ReadString());
							string description = NullIfEmpty(reader.ReadString());
							// ignored for now: icon
							return new Item(existingItem.Name ?? name, existingItem.Description ?? description);
						}
					}
				}
				catch
				{
					return existingItem;
				}
			}

			public string GetSerialized()
			{
				try
				{
					using (var stream = new MemoryStream())
					{
						using (var writer = new BinaryWriter(stream, Encoding.UTF8))
						{
							// The layout is Int32 version 1, Int32 marker, the length-prefixed
							// UTF-8 name and description, then Int32 0 for the icon, all Base64
							// encoded. FromSerialized reads it in the same order and stops after
							// the description.
							writer.Write(1); // version
							writer.Write(MAGIC);
							writer.Write(Name ?? string.Empty);
							writer.Write(Description ?? string.Empty);
							writer.Write(0); // no icon
							writer.Flush();
							stream.Flush();
							return Convert.ToBase64String(stream.ToArray());
						}
					}
				}
				catch
				{
					return Empty.GetSerialized();
				}
			}

			private static T SafeCall<T>(Func<Guid, T> func, Guid commandGuid) where T : class
			{
				try { return func(commandGuid); }
				catch { return null; }
			}

			private static string NullIfEmpty(string st)
			{
				return st == null ? null : st.Length > 0 ? st : null;
			}

			static readonly CultureInfo EN = new CultureInfo("en");
			static readonly Item Empty = new Item(null, null);
			/// <summary>
			/// Computed from the string's hash code when the type initializes, and compared against
			/// the second Int32 on read.
			/// </summary>
			static readonly int MAGIC = "CDS-34505".GetHashCode();
		}
    }
}
