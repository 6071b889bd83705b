/*
 * Command that asks the main form to create a new vertical tab group. It mirrors the horizontal
 * command: texts come from resource keys, Enabled defers to the main form, and outside a context
 * menu it is always visible. Inside a context menu it is visible only while a control context menu
 * is being shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{53E779A9-4D53-4999-A7B8-E5A88A5A6B34}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_new_vertical_tab_group.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/New_Vertical_Tab_Group.htm")]
	public class NewVerticalTabGroupCommand : IStandardCommand
	{
		#region ICommand Members
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}	
		
		public string ToolTipText { get { return this.Name; } }
		
		/// <summary>
		/// A null frame or one that is not a MainForm hides the command in context menus and leaves
		/// it visible elsewhere.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
            if (bContextMenu)
            {
                MainForm form = APEnvironment.Engine.Frame as MainForm;
                
                return (form != null && form.InShowControlContextMenu);
            }
			
			return true;
		}
		
		public Icon LargeIcon { get { return this.SmallIcon; } }
		
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NewVerticalTabGroupCommandDescription"); }
		}
		
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NewVerticalTabGroupCommandName"); }
		}
		
		/// <summary>
		/// Both a missing MainForm and a false CanNewVerticalTabGroup disable the command.
		/// </summary>
		public bool Enabled
		{ 
			get 
			{
                MainForm form = APEnvironment.Engine.Frame as MainForm;
                return (form != null && form.CanNewVerticalTabGroup);
			} 
		}
			
		/// <summary>
		/// Checks run in this order: null arguments, then argument count, then frame type. So a
		/// one-element array throws BatchTooManyArgumentsException even without a MainForm.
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

			main.NewVerticalTabGroup();		
		}
		
		public void AddedToUI() { }
		
		/// <summary>
		/// The resource is fetched anew on each access, and LargeIcon returns this same value.
		/// </summary>
		public Icon SmallIcon { get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.NewVerticalTabGroupSmall.ico"); } }
		
		public void RemovedFromUI() { }
		
		public Guid Category
		{
			get { return WindowCommandCategory.Guid; }
		}
		
		public string[] BatchCommand { get { return BATCH_COMMAND; } }
		
		#region Data
		
		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "newverttabgroup" };
		
		#endregion
		
		#endregion
	}
}
