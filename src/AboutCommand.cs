using System;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using PELTELOR.ElreVia.NavigatorControl;
using PELTELOR.ElreVia.Core.Menus;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{	
	/// <summary>
	/// Shows the about dialog.
	/// </summary>
	[TypeGuid("{EC181567-C559-445f-B629-77E6752D12DA}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/About.htm")]
	[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/About....htm")]
	public class AboutCommand : IStandardCommand
	{
		public AboutCommand()
		{
		}

		#region IStandardCommand Members

		static readonly string[] BATCH_COMMAND = new string[] { "frame", "about" };

		public void AddedToUI()
		{

		}

		public void RemovedFromUI()
		{

		}

		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// Retrieves the guid of the command category of this command
		/// </summary>
		public Guid Category
		{
			get { return HelpCommandCategory.Guid; }
		}

		/// <summary>
		/// Returns a localized description
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AboutCommandDescription"); }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public void ExecuteBatch(string[] arguments)
		{
			if (null == arguments)
				throw new ArgumentNullException("arguments");
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length);

			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(this.BatchCommand);
			Form dlg;
			// An OEM customization can replace the about dialog with its own Form; otherwise the
			// built-in dialog is used.
			if (APEnvironment.Engine.OEMCustomization.HasValue(null, "AboutDialog"))
				dlg = (Form)APEnvironment.Engine.OEMCustomization.GetValue(null, "AboutDialog");
			else
				dlg = new AboutDialog();
			// Modal to the main window; the frame null check above ensures a main window exists.
			dlg.ShowDialog(APEnvironment.FrameForm);

		}

		/// <summary>
		/// Returns the small icon.
		/// </summary>
		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}

		/// <summary>
		/// Returns the localized name of this command
		/// </summary>
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AboutCommandName"); }
		}

		/// <summary>
		/// Not Supported
		/// </summary>
		public Icon SmallIcon
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the name of the command.
		/// </summary>
		public string ToolTipText
		{
			get { return Name; }
		}

		/// <summary>Indicates whether this command is be visible in a certain place.</summary>
		/// <param name="bContextMenu">True if this command is is to be used in a context menu. False if the command is to be used in any other context.</param>
		/// <returns>True if this command is to be visible.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}

		/// <summary>
		/// Not Supported.
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		#endregion
	}

}
