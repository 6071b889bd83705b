/*
 * Opens the windows dialog modally over the frame form and activates the view the user selects.
 * The dialog's saved layout is restored before it is shown and stored afterwards under a fixed
 * GUID. The command is always enabled and hidden from context menus.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{9561D563-8BF4-42f5-BCEA-82DBAB9F85FA}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/Windows.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Windows....htm")]
	public class WindowsCommand : IStandardCommand
	{
		#region ICommand Members
		
		public void AddedToUI() { }		
		
		public void RemovedFromUI() { }
		
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		public string ToolTipText { get { return this.Name; } }
		
		public Icon LargeIcon { get { return this.SmallIcon; } }
		
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "WindowsCommandDescription"); }
		}
		
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}
		
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "WindowsCommandName"); }
		}
		
		public bool Enabled { get { return true; } }
		
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);

			// Only the presence of a frame is checked, not its type, because the dialog result is
			// applied through the frame's ActiveView.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(this.BatchCommand);

			WindowsDialog dlg = new WindowsDialog();
			// Fixed key shared by the restore and store calls; changing it separates the dialog
			// from its earlier saved layout.
			Guid guidLayout = new Guid("{EEE5AFDF-95B8-4EC2-A867-ECD2EA75CA90}");
			DialogHelper.RestoreStateWithPosition(dlg, guidLayout);
			// The active view changes only when the result is OK and a view is selected;
			// cancelling, or OK with no selection, leaves it as it was.
			if(dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK && dlg.SelectedView != null)
				APEnvironment.Engine.Frame.ActiveView = dlg.SelectedView;

			// This runs after any dialog result, so the layout is stored even when the dialog is
			// cancelled.
			DialogHelper.StoreState(dlg, guidLayout);
		}

		public Icon SmallIcon { get { return null; } }

		public Guid Category
		{
			get { return WindowCommandCategory.Guid; }
		}
		
		public string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "windows" };
		
		#endregion
		
		#endregion
	}
}
