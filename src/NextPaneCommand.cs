/*
 * Command that moves the main form to the next pane. Like the editor navigation commands, it is
 * always enabled, has no icon, is hidden from context menus and accepts only an empty batch
 * argument array.
 */
using System;
using System.Drawing;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{7B061D57-120E-4897-B840-7E3251EC70A2}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_next_pane.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Next_Pane.htm")]
	public class NextPaneCommand : IStandardCommand
	{
		#region ICommand Members
		
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}	
		
		public string ToolTipText { get { return this.Name; } }
		
		/// <summary>
		/// The command is never offered in a context menu and always offered elsewhere.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}
		
		public Icon LargeIcon { get { return this.SmallIcon; } }
		
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NextPaneCommandDescription"); }
		}
		
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NextPaneCommandName"); }
		}
		
		/// <summary>
		/// The command is enabled without checking the frame; a frame that is not a MainForm is
		/// caught only by ExecuteBatch.
		/// </summary>
		public bool Enabled { get { return true; } }

		/// <summary>
		/// A null array throws ArgumentNullException and a non-empty one throws
		/// BatchTooManyArgumentsException, both before the frame is examined.
		/// </summary>
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);

			var main = APEnvironment.Engine.Frame as MainForm;
			if (main == null)
				throw new BatchInteractiveException(this.BatchCommand);

			main.NextPane();		
		}
		
		public void AddedToUI() { }
		
		/// <summary>
		/// No icon, so LargeIcon also returns null.
		/// </summary>
		public Icon SmallIcon { get { return null; } }
		
		public void RemovedFromUI() { }
		
		public Guid Category
		{
			get { return WindowCommandCategory.Guid; }
		}
		
		public string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "nextpane" };
		
		#endregion
		
		#endregion
	}
}
