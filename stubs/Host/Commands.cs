// Stand-in for the host's command API: the command interfaces the plug-in's commands implement
// (PELTELOR.ElreVia.Core.Commands), the batch exceptions they throw, and the command manager
// chain ICommandManager..ICommandManager12 (PELTELOR.ElreVia.Core) through which the frame asks for
// command data and runs commands.
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Core.Commands
{
	public interface ICommand
	{
		Guid Category { get; }
		string Name { get; }
		string Description { get; }
		string ToolTipText { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		bool Enabled { get; }
		string[] BatchCommand { get; }
		bool IsVisible(bool bContextMenu);
		void AddedToUI();
		void RemovedFromUI();
		void ExecuteBatch(string[] arguments);
	}

	public interface IStandardCommand : ICommand
	{
		string[] CreateBatchArguments();
	}

	public interface IStandardCommand2 : IStandardCommand
	{
		string[] CreateBatchArguments(bool bInvokedByContextMenu);
	}

	public interface IToggleCommand : ICommand
	{
		bool Checked { get; }
		string[] CreateBatchArguments();
	}

	public interface IToggleCommand2 : IToggleCommand
	{
		string[] CreateBatchArguments(bool bInvokedByContextMenu);
	}

	public interface IListCommand : ICommand
	{
		string[] Subcommands { get; }
		string[] CreateBatchArguments(int nIndex);
	}

	public interface IListCommand2 : IListCommand
	{
		string[] CreateBatchArguments(int nIndex, bool bInvokedByContextMenu);
	}

	public interface IListCommand3 : IListCommand2
	{
		Icon[] SubcommandIcons { get; }
	}

	public interface IListCommand4 : IListCommand3
	{
		int DefaultIndex { get; }
	}

	public enum DropDownListStyle
	{
		Sorted,
		Unsorted,
		DropDownList
	}

	public interface ITextCommand : ICommand
	{
		DropDownListStyle DropDownListStyle { get; }
		string[] ListItems { get; }
		string[] CreateBatchArguments(string stText);
	}

	public interface ITextCommand3 : ITextCommand
	{
		string CurrentText { get; }
	}

	public interface ICommandCategory
	{
		string Text { get; }
		string Description { get; }
	}

	public interface ICustomizedCommand
	{
	}

	public class BatchInteractiveException : Exception
	{
		public BatchInteractiveException(string[] batchCommand)
			: base("The command " + string.Join(" ", batchCommand ?? new string[0]) + " can only be executed interactively.")
		{
		}
	}

	public class BatchTooManyArgumentsException : Exception
	{
		public BatchTooManyArgumentsException(string[] batchCommand, int nActualArguments)
			: base("Too many arguments (" + nActualArguments + ") for the command " + string.Join(" ", batchCommand ?? new string[0]) + ".")
		{
		}

		public BatchTooManyArgumentsException(string[] batchCommand, int nActualArguments, int nMaxArguments)
			: base("Too many arguments (" + nActualArguments + ", at most " + nMaxArguments + ") for the command " + string.Join(" ", batchCommand ?? new string[0]) + ".")
		{
		}
	}

	public class BatchExecutionException : Exception
	{
		public BatchExecutionException(string[] batchCommand, string stMessage)
			: base(string.Join(" ", batchCommand ?? new string[0]) + ": " + stMessage)
		{
		}
	}
}

namespace PELTELOR.ElreVia.Core
{
	public class CancelledByUserException : Exception
	{
	}

	public interface ICommandManager
	{
		ICommand[] Commands { get; }
		ICommandCategory[] Categories { get; }
		ICommand GetCommand(Guid commandGuid);
		ICommand[] GetCommands(Guid categoryGuid);
		ICommandCategory GetCategory(Guid categoryGuid);
	}

	public interface ICommandManager2 : ICommandManager
	{
		void ExecuteStandardCommand(Guid commandGuid, bool bInvokedByContextMenu);
		void ExecuteToggleCommand(Guid commandGuid, bool bInvokedByContextMenu);
		void ExecuteListCommand(Guid commandGuid, int nIndex, bool bInvokedByContextMenu);
		void ExecuteTextCommand(Guid commandGuid, string stText, bool bInvokedByContextMenu);
	}

	public interface ICommandManager3 : ICommandManager2
	{
		string GetCommandName(Guid commandGuid);
		string GetCommandDescription(Guid commandGuid);
		string GetCommandToolTipText(Guid commandGuid);
		Icon GetCommandSmallIcon(Guid commandGuid);
		Icon GetCommandLargeIcon(Guid commandGuid);
		Guid GetCommandCategory(Guid commandGuid);
		bool GetCommandEnabled(Guid commandGuid);
		bool IsCommandVisible(Guid commandGuid, bool bContextMenu);
		bool GetToggleCommandChecked(Guid commandGuid);
		DropDownListStyle GetTextCommandDropDownListStyle(Guid commandGuid);
		string[] GetTextCommandListItems(Guid commandGuid);
		string[] GetListCommandSubcommands(Guid commandGuid);
		void CommandAddedToUI(Guid commandGuid);
		void CommandRemovedFromUI(Guid commandGuid);
		string[] CreateStandardCommandBatchArguments(Guid commandGuid, bool bInvokedByContextMenu);
		void ExecuteCommand(Guid commandGuid, string[] arguments);
	}

	public interface ICommandManager4 : ICommandManager3
	{
	}

	public interface ICommandManager5 : ICommandManager4
	{
		string GetCommandContextlessName(Guid commandGuid);
	}

	public interface ICommandManager6 : ICommandManager5
	{
		bool GetCommandHidden(Guid commandGuid);
	}

	public interface ICommandManager7 : ICommandManager6
	{
	}

	public interface ICommandManager8 : ICommandManager7
	{
		Icon[] GetListCommandSubcommandIcons(Guid commandGuid);
	}

	public interface ICommandManager9 : ICommandManager8
	{
		ICustomizedCommand GetCustomizedCommand(Guid commandGuid);
	}

	public interface ICommandManager10 : ICommandManager9
	{
		int GetListCommandDefaultIndex(Guid commandGuid);
	}

	public interface ICommandManager11 : ICommandManager10
	{
	}

	public interface ICommandManager12 : ICommandManager11
	{
		string GetTextCommandCurrentText(Guid commandGuid);
	}
}
