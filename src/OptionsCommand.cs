using System;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Opens the options dialog.
	/// </summary>
	[TypeGuid("{3E80809E-1BBE-4f49-8667-74991E16FE82}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_f_dlg_options.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Preferences.Options.chm::/options.htm")]
	public class OptionsCommand : IStandardCommand
	{
		#region IStandardCommand Members

		static readonly string[] BATCH_COMMAND = new string[] { "frame", "options" };

		public void AddedToUI()
		{
		}

		public void RemovedFromUI()
		{

		}

		/// <summary>
		/// Retrieves the guid of the command category of this command
		/// </summary>
		public Guid Category
		{
			get { return PreferencesCommandCategory.Guid; }
		}

		public void ExecuteBatch(string[] arguments)
		{
			if (null == arguments)
				throw new ArgumentNullException("arguments");
			// At most one argument is accepted: the GUID of the sub-page to preselect.
			if (arguments.Length > 1)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 1);

			// Guid.Parse throws on a malformed argument before any dialog is shown; with no
			// argument, Guid.Empty means no preselection.
			Guid selectedSubPage = arguments.Length == 0 ? Guid.Empty : Guid.Parse(arguments[0]);

			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(this.BatchCommand);

			// In option protection mode the user gets an error and the dialog is not opened.
			if (APEnvironment.Engine.IsInOptionProtectionMode)
			{
				APEnvironment.MessageService.Error(Strings.OptionProtectionMode, "OptionProtectionMode");
				return;
			}

			try
			{
				// BeginUpdate is paired with EndUpdate in finally, so the update scope is closed
				// even when the dialog throws.
				APEnvironment.OptionStorage.BeginUpdate();
				OptionsDialog dlg = new OptionsDialog();
				dlg.Preselection = selectedSubPage;
				// Parented to the currently active form when there is one, so the dialog stays on
				// top of a modal window that launched it.
				dlg.ShowDialog((IWin32Window)Form.ActiveForm ?? APEnvironment.FrameForm);
			}
			catch (Exception ex)
			{
				// Errors are reported to the user instead of propagating out of the command.
				APEnvironment.MessageService.Error(ex.Message, "OptionsCommandError", ex);
			}
			finally
			{
				APEnvironment.OptionStorage.EndUpdate();
			}
		}

		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		/// <summary>
		/// Returns a localized description
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "OptionsCommandDescription"); }
		}

		public bool Enabled
		{
			get { return true; }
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
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "OptionsCommandName"); }
		}

		/// <summary>
		/// Not Supported.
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
		/// Not Supported
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		#endregion
	}
}
