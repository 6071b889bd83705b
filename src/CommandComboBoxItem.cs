/*
 * Builds the display entry for one command GUID in a combo box. Equality and hashing use only the
 * GUID, so two items for the same command match whatever their text.
 */
using System;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Frame
{
	internal class CommandComboBoxItem
	{
		private Guid _commandGuid;
		private string _displayText;

		internal CommandComboBoxItem(Guid commandGuid)
		{
			_commandGuid = commandGuid;
			ICommand cmd = APEnvironment.Engine.CommandManager.GetCommand(commandGuid);
			if (cmd != null)
			{
				// The richest name available is chosen: the context-free name from
				// ICommandManager5, then the name from ICommandManager3, then the command's own
				// Name. With a category, "File" and "Open" become "File: Open".
				if (APEnvironment.Engine.CommandManager is ICommandManager5)
					_displayText = ((ICommandManager5)APEnvironment.Engine.CommandManager).GetCommandContextlessName(commandGuid);
				else if (APEnvironment.Engine.CommandManager is ICommandManager3)
					_displayText = ((ICommandManager3)APEnvironment.Engine.CommandManager).GetCommandName(commandGuid);
				else
					_displayText = cmd.Name;
				ICommandCategory category = APEnvironment.Engine.CommandManager.GetCategory(cmd.Category);
				if (category != null)
					_displayText = category.Text + ": " + _displayText;
			}
			else
			{
                // An unknown command still gets a label: its cached name or a formatted GUID, then
                // the unavailable suffix.
                string name = CommandInfoCache.Singleton.GetName(_commandGuid);
				if (name == null)
					name = string.Format(Strings.UnknownCommand, _commandGuid);
				name += " " + Strings.UnavailableCommand;

				_displayText = name;
			}
		}

		public override bool Equals(object obj)
		{
			CommandComboBoxItem item = obj as CommandComboBoxItem;
			return (item != null && _commandGuid == item._commandGuid);
		}

		public override int GetHashCode()
		{
			return _commandGuid.GetHashCode();
		}

		public override string ToString()
		{
			return _displayText;
		}
	}
}
