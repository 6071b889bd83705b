/*
 * Command that moves the main form to the next editor view. It is always enabled, has no icon,
 * takes no batch arguments and never appears in context menus. The frame check happens only when
 * the command runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{488224F9-D71A-47a6-8D7B-AA9116AB3B7A}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_next_editor.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Next_Editor.htm")]
	public class NextEditorCommand : IStandardCommand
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
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NextEditorCommandDescription"); }
		}
		
		/// <summary>
		/// The command shows in menus and toolbars but never in a context menu.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}
		
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NextEditorCommandName"); }
		}
		
		/// <summary>
		/// Enabled does not look at the frame or at the open editors, so it is true even when
		/// ExecuteBatch would throw.
		/// </summary>
		public bool Enabled { get { return true; } }
		
		/// <summary>
		/// An empty array with a frame that is not a MainForm throws BatchInteractiveException, and
		/// NextEditorView is then never called.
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

			main.NextEditorView();
		}
		
		/// <summary>
		/// With no small icon, LargeIcon is null as well.
		/// </summary>
		public Icon SmallIcon { get { return null; } }
		
		public Guid Category
		{
			get { return WindowCommandCategory.Guid; }
		}
		
		public string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "nexteditor" };
		
		#endregion
		
		#endregion
	}
}
