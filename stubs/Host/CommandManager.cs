// Stand-in for the ElreVia host's command manager (ICommandManager..ICommandManager12): it knows the [TypeGuid] ICommand
// and ICommandCategory components of the registered assemblies (one instance each), answers for a command by asking
// the command object, and runs a command as CreateBatchArguments then ExecuteBatch. A command's exceptions reach the
// caller.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Host
{
	public class CommandManager : ICommandManager12
	{
		Dictionary<Guid, ICommand> _commands;
		Dictionary<Guid, ICommandCategory> _categories;

		public ICommand[] Commands => CommandTable().Values.ToArray();
		public ICommandCategory[] Categories => CategoryTable().Values.ToArray();

		/// <summary>The command, or null when no command has this GUID.</summary>
		public ICommand GetCommand(Guid commandGuid)
		{
			return CommandTable().TryGetValue(commandGuid, out ICommand command) ? command : null;
		}

		public ICommand[] GetCommands(Guid categoryGuid)
		{
			return CommandTable().Values.Where(c => c.Category == categoryGuid).ToArray();
		}

		public ICommandCategory GetCategory(Guid categoryGuid)
		{
			return CategoryTable().TryGetValue(categoryGuid, out ICommandCategory category) ? category : null;
		}

		#region Running commands

		public void ExecuteStandardCommand(Guid commandGuid, bool bInvokedByContextMenu)
		{
			Run(commandGuid, CreateStandardCommandBatchArguments(commandGuid, bInvokedByContextMenu));
		}

		public void ExecuteToggleCommand(Guid commandGuid, bool bInvokedByContextMenu)
		{
			ICommand command = Command(commandGuid);
			if (command is IToggleCommand2 toggle2)
				Run(commandGuid, toggle2.CreateBatchArguments(bInvokedByContextMenu));
			else
				Run(commandGuid, As<IToggleCommand>(command).CreateBatchArguments());
		}

		public void ExecuteListCommand(Guid commandGuid, int nIndex, bool bInvokedByContextMenu)
		{
			ICommand command = Command(commandGuid);
			if (command is IListCommand2 list2)
				Run(commandGuid, list2.CreateBatchArguments(nIndex, bInvokedByContextMenu));
			else
				Run(commandGuid, As<IListCommand>(command).CreateBatchArguments(nIndex));
		}

		public void ExecuteTextCommand(Guid commandGuid, string stText, bool bInvokedByContextMenu)
		{
			Run(commandGuid, As<ITextCommand>(Command(commandGuid)).CreateBatchArguments(stText));
		}

		public string[] CreateStandardCommandBatchArguments(Guid commandGuid, bool bInvokedByContextMenu)
		{
			ICommand command = Command(commandGuid);
			if (command is IStandardCommand2 standard2)
				return standard2.CreateBatchArguments(bInvokedByContextMenu);
			return As<IStandardCommand>(command).CreateBatchArguments();
		}

		public void ExecuteCommand(Guid commandGuid, string[] arguments)
		{
			Command(commandGuid).ExecuteBatch(arguments);
		}

		// Null arguments: the command decided not to run (e.g. its dialog was cancelled).
		void Run(Guid commandGuid, string[] arguments)
		{
			if (arguments != null)
				ExecuteCommand(commandGuid, arguments);
		}

		#endregion

		#region Command data, asked from the command

		// Names without their access-key markers: the frame assigns access keys itself (MnemonicTable).
		public string GetCommandName(Guid commandGuid) { return WithoutMnemonics(Command(commandGuid).Name); }
		public string GetCommandContextlessName(Guid commandGuid) { return WithoutMnemonics(Command(commandGuid).Name); }
		public string GetCommandDescription(Guid commandGuid) { return Command(commandGuid).Description; }
		public string GetCommandToolTipText(Guid commandGuid) { return Command(commandGuid).ToolTipText; }
		public Icon GetCommandSmallIcon(Guid commandGuid) { return Command(commandGuid).SmallIcon; }
		public Icon GetCommandLargeIcon(Guid commandGuid) { return Command(commandGuid).LargeIcon; }
		public Guid GetCommandCategory(Guid commandGuid) { return Command(commandGuid).Category; }
		public bool GetCommandEnabled(Guid commandGuid) { return Command(commandGuid).Enabled; }
		public bool IsCommandVisible(Guid commandGuid, bool bContextMenu) { return Command(commandGuid).IsVisible(bContextMenu); }
		public bool GetCommandHidden(Guid commandGuid) { return Command(commandGuid) is IHasConditionalVisibility hcv && hcv.Hidden; }
		public bool GetToggleCommandChecked(Guid commandGuid) { return As<IToggleCommand>(Command(commandGuid)).Checked; }
		public DropDownListStyle GetTextCommandDropDownListStyle(Guid commandGuid) { return As<ITextCommand>(Command(commandGuid)).DropDownListStyle; }
		public string[] GetTextCommandListItems(Guid commandGuid) { return As<ITextCommand>(Command(commandGuid)).ListItems; }
		public string GetTextCommandCurrentText(Guid commandGuid) { return (As<ITextCommand>(Command(commandGuid)) as ITextCommand3)?.CurrentText; }
		public string[] GetListCommandSubcommands(Guid commandGuid) { return As<IListCommand>(Command(commandGuid)).Subcommands; }
		public Icon[] GetListCommandSubcommandIcons(Guid commandGuid) { return (As<IListCommand>(Command(commandGuid)) as IListCommand3)?.SubcommandIcons; }
		public int GetListCommandDefaultIndex(Guid commandGuid) { return As<IListCommand>(Command(commandGuid)) is IListCommand4 list4 ? list4.DefaultIndex : -1; }
		public ICustomizedCommand GetCustomizedCommand(Guid commandGuid) { return Command(commandGuid) as ICustomizedCommand; }
		public void CommandAddedToUI(Guid commandGuid) { Command(commandGuid).AddedToUI(); }
		public void CommandRemovedFromUI(Guid commandGuid) { Command(commandGuid).RemovedFromUI(); }

		#endregion

		ICommand Command(Guid commandGuid)
		{
			ICommand command = GetCommand(commandGuid);
			if (command == null)
				throw new ArgumentException("No command with the GUID " + commandGuid.ToString("B") + " is registered.", "commandGuid");
			return command;
		}

		// "Full &Screen" -> "Full Screen"; "&&" stands for a literal '&'.
		static string WithoutMnemonics(string stName)
		{
			if (stName == null)
				return null;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(stName.Length);
			for (int i = 0; i < stName.Length; i++)
			{
				if (stName[i] != '&')
					sb.Append(stName[i]);
				else if (i + 1 < stName.Length && stName[i + 1] == '&')
					sb.Append(stName[++i]);
			}
			return sb.ToString();
		}

		static T As<T>(ICommand command) where T : class
		{
			T typed = command as T;
			if (typed == null)
				throw new ArgumentException("The command " + command.GetType().FullName + " is not an " + typeof(T).Name + ".", "commandGuid");
			return typed;
		}

		Dictionary<Guid, ICommand> CommandTable()
		{
			return _commands ?? (_commands = Table<ICommand>());
		}

		Dictionary<Guid, ICommandCategory> CategoryTable()
		{
			return _categories ?? (_categories = Table<ICommandCategory>());
		}

		// One shared instance of each [TypeGuid] component that implements T, keyed by its type GUID.
		static Dictionary<Guid, T> Table<T>()
		{
			Dictionary<Guid, T> table = new Dictionary<Guid, T>();
			foreach (T component in ComponentManager.Singleton.GetSharedInstances(typeof(T)).Cast<T>())
			{
				TypeGuidAttribute attribute = TypeGuidAttribute.FromObject(component);
				if (attribute != null && !table.ContainsKey(attribute.Guid))
					table.Add(attribute.Guid, component);
			}
			return table;
		}
	}
}
