using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Menus;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Command for displaying the properties of selected objects
	/// </summary>
	[TypeGuid("{748E63E2-68E6-4364-B7DC-8C09A4891A15}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_properties.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_f_dlg_properties.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.View.chm::/properties_command.htm")]
	public class PropertiesCommand : IStandardCommand
	{

		#region IStandardCommand Members

		/// <summary>
		/// Not Supported
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}

		/// <summary>
		/// Returns the name of the command.
		/// </summary>
		public string ToolTipText
		
		{
			get { return this.Name; }
		}

		/// <summary>Indicates whether this command is be visible in a certain place.</summary>
		/// <param name="bContextMenu">True if this command is is to be used in a context menu. False if the command is to be used in any other context.</param>
		/// <returns>True if this command is to be visible.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			// Outside context menus the command is always shown; in a context menu only when the
			// active view is a navigator.
			if (!bContextMenu)
			{
				return true;
			}
			else
			{
				return APEnvironment.Engine.Frame != null
					&& APEnvironment.Engine.Frame.ActiveView as NavigatorControl.INavigatorControl != null;
			}
		}

		/// <summary>
		/// Returns the small icon.
		/// </summary>
		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		/// <summary>
		/// Returns a localized description
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PropertiesCommandDescription"); }
		}

		/// <summary>
		/// Returns the localized name of this command
		/// </summary>
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PropertiesCommandName"); }
		}

		/// <summary>Returns true if there is a selected SVNode</summary>
		public bool Enabled
		{
			get { return SelectedSVNode != null; }
		}

		/// <summary>
		/// Batch executed the commmand
		/// </summary>
		/// <param name="arguments">empty array or arguments defining what is to be displayed</param>
		/// <example>
		/// arguments[0]: project handle, arguments[1]: object GUID, arguments[2] (optional): tab to activate
		/// </example>
		public void ExecuteBatch(string[] arguments)
		{
			if (null == arguments)
				throw new ArgumentNullException("arguments");

			// Accepted argument counts are 0, 2 or 3; a lone project handle without an object GUID
			// is rejected.
			if (arguments.Length == 1 || arguments.Length > 3)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length);

			// The dialog needs a main window, so a headless run fails here.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(this.BatchCommand);

			Guid objectGuid = Guid.Empty;
			int nProjectHandle = -1;
			if (arguments.Length >= 2)
			{
				// All three checks must pass, for example "3" and a GUID of an object in project
				// 3; any failure reports the object as not existing.
				if (!Int32.TryParse(arguments[0], out nProjectHandle) || !Guid.TryParse(arguments[1], out objectGuid) || !APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, objectGuid))
					throw new BatchExecutionException(this.BatchCommand, "Object not existing");
			}
			
			PropertiesDialog propertiesDialog = new PropertiesDialog();

			ISVNode node = SelectedSVNode;
			// Without arguments the single selected node is used; if nothing or several nodes are
			// selected, nothing is shown.
			if (arguments.Length == 0 && null != node)
			{
				nProjectHandle = node.ProjectHandle;
				objectGuid = node.ObjectGuid;
			}

			// -1 and an empty GUID mean no target was resolved, so no dialog opens.
			if (-1 < nProjectHandle && Guid.Empty != objectGuid)
			{
				propertiesDialog.Editor.SetObject(nProjectHandle, objectGuid);
				propertiesDialog.Editor.Reload();
				if (arguments.Length == 3 && !String.IsNullOrEmpty(arguments[2]))
				{
					propertiesDialog.SetActiveTab(arguments[2]);
				}
				// The dialog is registered as an editor so that saving and closing go through the
				// editor manager; it is saved only when the user confirms with OK.
				APEnvironment.Engine.EditorManager.AddEditor(propertiesDialog);
				DialogResult result = propertiesDialog.Form.ShowDialog(APEnvironment.FrameForm);
				APEnvironment.Engine.EditorManager.SaveEditor(propertiesDialog, DialogResult.OK == result);
				APEnvironment.Engine.EditorManager.CloseEditor(propertiesDialog);
			}
		}

		public void AddedToUI()
		{
		}

		/// <summary>
		/// Returns the properties icon.
		/// </summary>
		public Icon SmallIcon
		{
			get 
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.PropertiesSmall.ico");
			}
		}

		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Retrieves the guid of the command category of this command
		/// </summary>
		public Guid Category
		{
			get { return ViewCommandCategory.Guid; }
		}

		/// <summary>
		/// BatchCommand
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		#region BatchCommand interface

		private static readonly string[] BATCH_COMMAND = new string[] { "frame", "properties" };

		#endregion 


		#region private methods

		ISVNode SelectedSVNode
		{
			get
			{
				IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;

				if (null != primaryProject)
				{
					ISVNode[] selectedSVNodes = primaryProject.SelectedSVNodes;
					// Only an unambiguous single selection counts; multiple selections yield null.
					if (selectedSVNodes == null || selectedSVNodes.Length != 1)
						return null;
					return selectedSVNodes[0];
				}
				return null;
			}
		} 
		#endregion
	}
}
