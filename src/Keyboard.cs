/*
 * Keeps a many-to-many map between keyboard shortcuts and command GUIDs in two hashtables that
 * mirror each other: one maps shortcut names to lists of command GUIDs, the other maps command
 * GUIDs to lists of shortcut names. Within this class, only AssignShortcut and UnassignShortcut
 * change the tables, and each updates both sides together. The lookup methods each read one side
 * and parse the stored names back into Shortcut values. An older form with one command per
 * shortcut is written and read through a legacy property, and AfterDeserialize replays it into the
 * two tables when they come back empty.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;


namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Configuration of shortcuts.
	/// </summary>
	[StorageVersion("3.3.0.0")]
	[TypeGuid("{B4B4A111-3888-43c0-8EB4-423DD6A6C287}")]
	public class Keyboard : GenericObject2, IShortcutConfiguration
	{
		/// <summary>
		/// Keys are Shortcut enum names rather than values, for example "CtrlS". Each name maps to
		/// an ArrayList of command GUIDs.
		/// </summary>
		[DefaultSerialization("ShortcutToCommands")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Brief)]
		private readonly Hashtable _shortcutToCommandsTable = new Hashtable();

		/// <summary>
		/// Inverse of the table above: each command GUID maps to an ArrayList of shortcut names.
		/// </summary>
		[DefaultSerialization("CommandToShortcuts")]
		[StorageVersion("3.3.0.0")]
		[DefaultDuplication(DuplicationMethod.Brief)]
		private readonly Hashtable _commandToShortcutsTable = new Hashtable();

		/// <summary>
		/// Holds only what the legacy property's setter received during loading, and is read in
		/// AfterDeserialize.
		/// </summary>
		[DefaultDuplication(DuplicationMethod.Brief)]
		private StringToGuidDictionary _legacyShortcutToCommand = null;


		[StorageVersion("3.3.0.0")]
		[DefaultSerialization("ShortcutToCommand")]
		public StringToGuidDictionary ShortcutToCommand__ForSerializationOnly__Legacy
		{
			get
			{
				StringToGuidDictionary result = new StringToGuidDictionary();
				
				// Keeps only the first command of each shortcut, so if "CtrlS" maps to [g1, g2],
				// the result maps CtrlS to g1. A key that does not parse as a Shortcut makes
				// Enum.Parse throw, and the empty catch drops that entry.
				foreach (DictionaryEntry entry in _shortcutToCommandsTable)
				{
					try
					{
						string stShortcut = (string)entry.Key;
						Shortcut shortcut = (Shortcut)Enum.Parse(typeof(Shortcut), stShortcut);
						ArrayList commandGuids = (ArrayList)entry.Value;
						if (commandGuids.Count > 0)
							result[stShortcut] = (Guid)commandGuids[0];
					}
					catch { }
				}

				return result;
			}

			set
			{
				_legacyShortcutToCommand = value;
			}
		}


		public override void AfterDeserialize()
		{
			base.AfterDeserialize();

			// The legacy map is used only when the new tables hold nothing, so data that loaded
			// both forms is not assigned twice.
			if (_shortcutToCommandsTable == null || _shortcutToCommandsTable.Count == 0)
			{
				if (_legacyShortcutToCommand != null)
				{
					foreach (DictionaryEntry entry in _legacyShortcutToCommand)
					{
						try
						{
							string stShortcut = (string)entry.Key;
							Shortcut shortcut = (Shortcut)Enum.Parse(typeof(Shortcut), stShortcut);
							Guid commandGuid = (Guid)entry.Value;
							AssignShortcut(commandGuid, shortcut);
						}
						catch { }
					}
				}
			}
		}


		public Shortcut GetShortcut(Guid commandGuid)
		{
			Shortcut[] shortcuts = GetShortcuts(commandGuid);

			// A command without shortcuts yields Shortcut.None instead of failing on an empty
			// array.
			if (shortcuts == null || shortcuts.Length == 0)
				return Shortcut.None;

			return shortcuts[0];
		}


		public Shortcut[] GetShortcuts(Guid commandGuid)
		{
			LList<Shortcut> shortcuts = new LList<Shortcut>();

			ArrayList list = (ArrayList)_commandToShortcutsTable[commandGuid];
			if (list != null)
			{
				foreach (string stShortcut in list)
				{
					try
					{
						// Stored names that no longer parse are skipped, so the result can be
						// shorter than the stored list.
						Shortcut shortcut = (Shortcut)Enum.Parse(typeof(Shortcut), stShortcut);
						shortcuts.Add(shortcut);
					}
					catch { }
				}
			}

			return shortcuts.ToArray();
		}


		public Guid[] GetCommands(Shortcut shortcut)
		{
			LList<Guid> commandGuids = new LList<Guid>();

			try
			{
				// Enum.GetName returns null for a value that has no named member, and then the
				// result stays empty.
				string stShortcut = Enum.GetName(typeof(Shortcut), shortcut);
				if (stShortcut != null)
				{
					ArrayList list = (ArrayList)_shortcutToCommandsTable[stShortcut];
					if (list != null)
					{
						foreach (Guid guid in list)
							commandGuids.Add(guid);
					}
				}
			}
			catch { }

			return commandGuids.ToArray();
		}


		public void AssignShortcut(Guid commandGuid, Shortcut shortcut)
		{
			string stShortcut;
			try
			{
				stShortcut = Enum.GetName(typeof(Shortcut), shortcut);
			}
			catch
			{
				return;
			}

			ArrayList list1 = (ArrayList)_commandToShortcutsTable[commandGuid];
			if (list1 == null)
			{
				list1 = new ArrayList();
				_commandToShortcutsTable[commandGuid] = list1;
			}
			// The Contains checks here and below mean that assigning the same pair twice leaves
			// both lists unchanged. For example, AssignShortcut(g, CtrlS) yields g mapped to
			// ["CtrlS"] and "CtrlS" mapped to [g].
			if (!list1.Contains(stShortcut))
				list1.Add(stShortcut);

			ArrayList list2 = (ArrayList)_shortcutToCommandsTable[stShortcut];
			if (list2 == null)
			{
				list2 = new ArrayList();
				_shortcutToCommandsTable[stShortcut] = list2;
			}
			if (!list2.Contains(commandGuid))
				list2.Add(commandGuid);
		}


		public void UnassignShortcut(Guid commandGuid, Shortcut shortcut)
		{
			string stShortcut;
			try
			{
				stShortcut = Enum.GetName(typeof(Shortcut), shortcut);
			}
			catch
			{
				return;
			}

			ArrayList list1 = (ArrayList)_commandToShortcutsTable[commandGuid];
			if (list1 != null)
			{
				list1.Remove(stShortcut);
				// An empty list is removed together with its key, so a table holds an entry only
				// while that entry has at least one assignment.
				if (list1.Count == 0)
					_commandToShortcutsTable.Remove(commandGuid);
			}

			ArrayList list2 = (ArrayList)_shortcutToCommandsTable[stShortcut];
			if (list2 != null)
			{
				list2.Remove(commandGuid);
				if (list2.Count == 0)
					_shortcutToCommandsTable.Remove(stShortcut);
			}
		}
	}
}
