/*
 * Provides a command that opens the directories dialog, reachable from the frame's UI and from
 * batch input as "frame directories". Its name, tooltip and description come from the engine's
 * resource manager, and it is always enabled and grouped under the preferences category. Batch
 * execution takes no arguments and needs a frame, because it shows a modal dialog owned by the
 * frame form.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuidAttribute("{C9AB5D22-6E90-4ec4-BB4F-4AE5FC257A65}")]
	public class DirectoriesCommand : IStandardCommand, ICommand
	{
		public DirectoriesCommand()
		{
		}
		
		#region "ICommand Member"

		public string[] CreateBatchArguments()
		{
			return new string[]{};
		}

		public string ToolTipText
		{
			get{ return Name; }
		}

		/// <summary>
		/// Returns false when asked about a context menu, so the command is offered only outside
		/// context menus.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}

		public Icon LargeIcon
		{
			// Reuses SmallIcon, which is null, so both icon sizes are null.
			get{ return SmallIcon; }
		}

		public string Description
		{
			get{ return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DirectoriesCommandDescription"); }
		}

		public string Name
		{
			get{ return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DirectoriesCommandName"); }
		}

		public bool Enabled
		{
			get{ return true; }
		}

		static readonly string[] BATCH_COMMAND = {"frame", "directories"};

		/// <summary>
		/// Checks run in order: null arguments, then any argument, e.g. one argument reports 1
		/// given against 0 allowed, then a missing frame.
		/// </summary>
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException( "arguments" );
			if (arguments.Length > 0)
				throw new BatchTooManyArgumentsException( BatchCommand, arguments.Length, 0 );
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException( BatchCommand );
			DirectoriesDialog dialog = new DirectoriesDialog();
			// Blocks until the dialog closes, and its result is not read.
			dialog.ShowDialog( APEnvironment.FrameForm );
		}

		public void AddedToUI(){}

		public Icon SmallIcon
		{
			get{ return null; }
		}

		public void RemovedFromUI(){}

		public Guid Category
		{
			get{ return PreferencesCommandCategory.Guid;}
		}

		public string[] BatchCommand
		{
			get{ return BATCH_COMMAND; }
		}

		#endregion
	}
}
