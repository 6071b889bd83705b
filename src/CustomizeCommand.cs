using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Opens the customization dialog and stores the resulting menu, keyboard and toolbar settings.
	/// </summary>
	[TypeGuid("{98F9E1BD-125F-4590-96A9-24150E53C5BF}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_f_dlg_customize.htm")]
	[AssociatedOnlineHelpTopic("core.Frame.Preferences.Customize.chm::/core_frame_preferences_customize_home.htm")]
	public class CustomizeCommand : IStandardCommand
	{
		#region IStandardCommand Members

		static readonly string[] BATCH_COMMAND = new string[] { "frame", "customize" };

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
			get { return PreferencesCommandCategory.Guid; }
		}

		/// <summary>
		/// Returns a localized description
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CustomizeCommandDescription"); }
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

			// The customization data lives on MainForm, so any other frame type is treated like
			// having no frame at all.
			MainForm mainForm = APEnvironment.Engine.Frame as MainForm;
			if (mainForm == null)
				throw new BatchInteractiveException(this.BatchCommand);

			if (APEnvironment.Engine.IsInOptionProtectionMode)
			{
				APEnvironment.MessageService.Error(Strings.OptionProtectionMode, "OptionProtectionMode");
				return;
			}

			// A visitor is applied to the menu structure before the dialog and again after the
			// rebuild; the two passes differ only in the constructor flag.
			UIChangedVisitor changesVisitor = new UIChangedVisitor(false);
			mainForm.Customization.MenuStructure.Accept(changesVisitor);

			CustomizationDialog2 customizationDialog = new CustomizationDialog2();
			Guid settingsGuid = new Guid("{81D137D5-5455-4162-A57E-956D9A53BB18}");
			// The dialog's size and position are restored and stored under a fixed settings GUID
			// so they persist across sessions.
			DialogHelper.RestoreStateWithPosition(customizationDialog, settingsGuid);
			customizationDialog.ShowDialog(APEnvironment.FrameForm);
			DialogHelper.StoreState(customizationDialog, settingsGuid);

			using (new WaitCursor(APEnvironment.FrameForm))
			{
				ChunkedMemoryStream menuStructureStream = new ChunkedMemoryStream();
				ChunkedMemoryStream keyboardStream = new ChunkedMemoryStream();
				ChunkedMemoryStream toolbarStructureStream = new ChunkedMemoryStream();
				mainForm.Customization.SaveMenuStructure(menuStructureStream);
				mainForm.Customization.SaveKeyboard(keyboardStream);
				mainForm.Customization.SaveToolbarStructure(toolbarStructureStream);

				// Streams are closed before ToArray; ToArray is still called afterwards to read
				// their contents.
				menuStructureStream.Close();
				keyboardStream.Close();
				toolbarStructureStream.Close();

				// The same byte arrays are kept in OptionsHelper and written to disk, so memory
				// and files stay in sync.
				OptionsHelper.NewMenuStructure = menuStructureStream.ToArray();
				OptionsHelper.Keyboard = keyboardStream.ToArray();
				OptionsHelper.ToolbarStructure = toolbarStructureStream.ToArray();

				AuthFile.WriteAllBytes(Common.GetElreViaOptMenuPath(null, null, true, Core.Options.OptionFileLocation.Settings), OptionsHelper.NewMenuStructure);
				AuthFile.WriteAllBytes(Common.GetElreViaOptKeybPath(null, null, true, Core.Options.OptionFileLocation.Settings), OptionsHelper.Keyboard);
				AuthFile.WriteAllBytes(Common.GetElreViaOptTbarPath(null, null, true, Core.Options.OptionFileLocation.Settings), OptionsHelper.ToolbarStructure);

				// Menus and toolbars are rebuilt only after saving, so they reflect the stored
				// customization.
				mainForm.MenuHandler.Rebuild();
				mainForm.ToolbarHandler.Rebuild();

				changesVisitor = new UIChangedVisitor(true);
				mainForm.Customization.MenuStructure.Accept(changesVisitor);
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
		/// Returns the localized name of this command
		/// </summary>
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CustomizeCommandName"); }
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

		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		#endregion
	}
}
