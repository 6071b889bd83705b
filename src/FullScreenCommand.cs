using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Toggles the full screen mode of the main window.
	/// </summary>
	[TypeGuid("{D156C692-3203-40a4-958B-FE14BD80EDAD}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_full_screen.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.View.chm::/full_screen.htm")]
	public class FullScreenCommand : IToggleCommand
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
		/// Returns false.
		/// </summary>
		public bool RadioCheck
		{
			get { return false; }
		}

		/// <summary>
		/// Returns true iff the commands is checked.
		/// </summary>
		public bool Checked
		{
			get 
			{
				// Without a main window the command reports as unchecked instead of throwing.
				if (APEnvironment.Engine.Frame == null)
					return false;
				return APEnvironment.Engine.Frame.FullScreen;
			}
		}

		/// <summary>
		/// Returns the name of the command.
		/// </summary>
		public string ToolTipText
		{
			get { return this.Name; }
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
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FullScreenCommandDescription"); }
		}

		/// <summary>Indicates whether this command is be visible in a certain place.</summary>
		/// <param name="bContextMenu">True if this command is is to be used in a context menu. False if the command is to be used in any other context.</param>
		/// <returns>True if this command is to be visible.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			// Shown in menus and toolbars but never in context menus.
			return !bContextMenu;
		}

		/// <summary>Gets array of global Type or Interface guids for which this command is applicable.</summary>
		/// <value>Always null; no globally applicable type is defined.</value>
		public string[] AcceptableTargetItfs
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the localized name of this command
		/// </summary>
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FullScreenCommandName"); }
		}

		/// <summary>Indicates whether is command is to be enabled or disabled.</summary>
		/// <value>True if this command should be enabled, False otherwise.</value>
		public bool Enabled
		{
			// Disabled when no main window exists, matching the check in ExecuteBatch.
			get { return APEnvironment.Engine.Frame != null; }
		}

		public void ExecuteBatch(string[] arguments)
		{
			if (null == arguments)
				throw new ArgumentNullException("arguments");
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length);

			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(this.BatchCommand);
			// Each execution flips the current state, so two runs restore the original mode.
			APEnvironment.Engine.Frame.FullScreen = !APEnvironment.Engine.Frame.FullScreen;
		}

		public void AddedToUI()
		{
		}

		/// <summary>
		/// Returns the default icon.
		/// </summary>
		public Icon SmallIcon
		{
			get 
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Frame.Resources.FullScreenSmall.ico");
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

		/// <summary>
		/// Batch path used to invoke this toggle by name.
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{"frame", "togglefullscreen"};

		#endregion
	}
}
