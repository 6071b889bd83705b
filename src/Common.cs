/*
 * Static helpers for the frame layer. They turn instance paths and object parent chains from the
 * object manager into GUIDs and dotted signature names. They read command state such as
 * visibility, enabled, checked, icon and text, using the command manager interface when the engine
 * offers it and turning exceptions into neutral defaults. They build menu, keyboard and toolbar
 * option file paths, where OEM customization hooks win over the built-in naming, and they derive
 * view captions, icons, dirty state and editor-like view lists from the engine's frame. The only
 * shared state is a lazily cached legacy-toolbar flag; many members reach the engine through
 * APEnvironment, so it must be set up before they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.CommandBar;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.PlcLogicObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// All members are static, so the class only groups helpers and is never instantiated.
	/// </summary>
	internal abstract class Common
	{
		#region GUIDs of interest
		/// <summary>
		/// Default online help service id for CreateOnlineHelpService; an OEM
		/// "Frame"/"OnlineHelpService" value replaces it.
		/// </summary>
		private static readonly Guid GUID_ONLINEHELPSERVICE = new Guid("{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}");
		#endregion

		#region General helper methods
		/// <summary>
		/// Win32 call returning the number of GDI or USER objects held by the process handle,
		/// chosen by uiFlags; AreSystemHandlesAvailable uses it.
		/// </summary>
		[DllImport("User32", EntryPoint = "GetGuiResources")]
		static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

		/// <summary>
		/// Determines whether or not the given view is a floating view
		/// </summary>
		public static bool IsFloatingView(IView view)
		{
			// Only a frame implementing IFrame11 can report floating geometry; with any other
			// frame the view counts as not floating. Otherwise a view is floating when its
			// floating rectangle is non-empty.
			IFrame11 frame11 = APEnvironment.Engine.Frame as IFrame11;
			return frame11 != null && frame11.GetFloatingRectangle(view, true) != Rectangle.Empty;
		}

		/// <summary>
		/// The path is split at its first two dots only, so the instance part keeps any further
		/// dots: "Dev.App.PLC_PRG.x" gives "Dev", "App" and "PLC_PRG.x". A null path throws
		/// ArgumentNullException, and a path with fewer than two dots (including an empty string)
		/// throws ArgumentException.
		/// </summary>
		public static void SplitInstancePath(string stInstancePath,
			out string stDevice, out string stApplication, out string stInstance)
		{
			if (stInstancePath == null)
				throw new ArgumentNullException("stInstancePath");

			string[] arrayComponents = stInstancePath.Split(new char[] { '.' }, 3);
			if (arrayComponents == null || arrayComponents.Length < 3)
				throw new ArgumentException("Malformed instance path.");

			stDevice = arrayComponents[0];
			stApplication = arrayComponents[1];
			stInstance = arrayComponents[2];
		}

		/// <summary>
		/// Uses only the device and application components to find the application object's GUID;
		/// Guid.Empty is returned when no match is found.
		/// </summary>
		public static Guid GetAppObjectGuid(int nProjectHandle, string stInstancePath)
		{
			string stDevice;
			string stApplication;
			string stInstance;
			SplitInstancePath(stInstancePath, out stDevice, out stApplication, out stInstance);

			// The device and application names go to the object manager together, and the returned
			// GUIDs are checked in order. The first GUID whose stub type implements
			// IApplicationObject wins. The asserts only check in debug builds, so a null result in
			// release would throw at the loop.
			Guid[] arrayGuids = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle, new string[] { stDevice, stApplication });
			Debug.Assert(arrayGuids != null);
			foreach (Guid guid in arrayGuids)
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
				Debug.Assert(mos != null);
				if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
					return guid;
			}
			return Guid.Empty;
		}
		#endregion

		#region GetSignatureName
		/// <summary>
		/// Returns the signature name of the given object.
		/// 
		/// The signature name of an object is a 'human readable' text of the complete path of the object 
		/// to the root of the tree in the node provider. (device name, application name, objectname-XX).
		/// So it's like a 'nice' textual addition to the global id of an object.
		/// 
		/// While the signature name will be unique on a PC for productive objects, test objects (like new objects 
		/// not yet saved on the harddisc will have the same signature name in many cases ("New POU")).
		/// </summary>
		public static string GetSignatureName(IMetaObjectStub mos)
		{
			// Callers must pass a non-null stub; mos.Name is read right away.
			Debug.Assert(mos != null);

			LStringBuilder sb = new LStringBuilder(mos.Name);

			// An application is named as "Device.Application". The device is the nearest device
			// ancestor found by GetDeviceObjectGuid.
			if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
			{
				// application --> return with device name
				Guid deviceGuid = GetDeviceObjectGuid(mos.ProjectHandle, mos.ObjectGuid);
				IMetaObjectStub deviceMos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, deviceGuid);
				Debug.Assert(deviceMos != null);
				sb.Insert(0, deviceMos.Name + ".");
			}
			else
			{
				// For other objects, each ancestor's name is prefixed while walking upward. The
				// walk stops before adding the first device, PLC logic or application ancestor.
				// Example: POU "Foo" in folder "Lib" under application "App" yields "Lib.Foo". An
				// object with no such ancestor gets its whole chain up to the root.
				while (mos.ParentObjectGuid != Guid.Empty)
				{
					mos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid);
					Debug.Assert(mos != null);
					if ((typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
						|| (typeof(IPlcLogicObject).IsAssignableFrom(mos.ObjectType))
						|| (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType)))
						break;

					sb.Insert(0, mos.Name + ".");
				}
			}

			return sb.ToString();
		}
		#endregion
		#region Safe access methods
		/// <summary>
		/// Visibility is taken from ICommandManager3 by GUID when the engine offers it, otherwise
		/// from the command object. A missing command or any exception gives false, so menu
		/// building never sees a throw from here.
		/// </summary>
		public static bool SafeIsVisible(Guid commandGuid, ICommand command, bool bContextMenu)
		{
			try
			{
				// try to use ICommandManager3
				ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
					return commandManager3.IsCommandVisible(commandGuid, bContextMenu);

				// otherwise, default to IsVisible (beware that this may only work on the main thread)
				return command != null ? command.IsVisible(bContextMenu) : false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Same order as SafeIsVisible: the manager by GUID first, then the command's Enabled; a
		/// null command or an exception reports disabled.
		/// </summary>
		public static bool SafeEnabled(Guid commandGuid, ICommand command)
		{
			try
			{
				// try to use ICommandManager3
				ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
					return commandManager3.GetCommandEnabled(commandGuid);

				// otherwise, default to Enabled (beware that this may only work on the main thread)
				return command != null ? command.Enabled : false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Only IToggleCommand instances can be checked. Any other command, including null, returns
		/// false before the manager is consulted, even when ICommandManager3 is present.
		/// </summary>
		public static bool SafeChecked(Guid commandGuid, ICommand command)
		{
			try
			{
				IToggleCommand toggleCommand = command as IToggleCommand;
				if (toggleCommand != null)
				{
					// try to use ICommandManager3
					ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
					if (commandManager3 != null)
						return commandManager3.GetToggleCommandChecked(commandGuid);

					// otherwise, default to Checked (beware that this may only work on the main thread)
					return toggleCommand.Checked;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The small icon comes from the manager if available, else from the command; null when
		/// neither source applies or on any exception.
		/// </summary>
		public static System.Drawing.Icon SafeGetIcon(Guid commandGuid, ICommand command)
		{
			try
			{
				// try to use ICommandManager3
				ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
					return commandManager3.GetCommandSmallIcon(commandGuid);

				// otherwise, default to SmallIcon (beware that this may only work on the main thread)
				return command != null ? command.SmallIcon : null;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// An icon configured in cmdIconConfig takes precedence over the command's own icon. If
		/// cmdIconConfig is null, the call throws inside the try and null is returned without
		/// trying SafeGetIcon.
		/// </summary>
		public static System.Drawing.Icon SafeGetIconFromCmdIconOrCommand(ICommandIconConfiguration cmdIconConfig, Guid commandGuid, ICommand command)
		{
			try
			{
				ICommandIcon icon = cmdIconConfig.FindCommandIcon(commandGuid);
				if (icon != null && icon.SmallIcon != null)
					return icon.SmallIcon;

				// otherwise, default to SmallIcon (beware that this may only work on the main thread)
				return SafeGetIcon(commandGuid, command);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Builds tooltip text plus an optional shortcut suffix. For example, text "Save" with
		/// shortcut text "S" gives "Save (S)". The result is empty rather than null when no text is
		/// found or an exception occurs.
		/// </summary>
		public static string SafeGetToolTipText(Guid commandGuid, ICommand command, Keyboard keyboard)
		{
			try
			{
				string stShortcut = string.Empty;
				// A shortcut is added only when a keyboard is given and the ShortcutsInTooltips
				// option is on.
				if (keyboard != null && OptionsHelper.ShortcutsInTooltips)
				{
					// The OEM flag OmitShortcutInMenu suppresses the suffix only when it is
					// present and true; if it is absent or false, the shortcut is shown.
					if (!APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OmitShortcutInMenu") || !APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "OmitShortcutInMenu"))
					{
						Shortcut shc = keyboard.GetShortcut(commandGuid);
						// Shortcut.None means no key is bound, and then no suffix is added.
						if (shc != Shortcut.None)
							stShortcut = " (" + CommandBar.GetShortcutText(shc) + ")";
					}
				}

				string stText = string.Empty;
				ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
				{
					// try to use the backend
					stText = commandManager3.GetCommandToolTipText(commandGuid);
				}
				else if (command != null)
				{
					stText = command.ToolTipText;
				}
				// Normalized so callers can always concatenate; a null from the manager or the
				// command becomes empty.
				if (stText == null)
					stText = string.Empty;
				return stText + stShortcut;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Uses ICommandManager12 rather than ICommandManager3. The fallback is
		/// ITextCommand3.CurrentText, and the result is null when neither applies or on exception.
		/// </summary>
		public static string SafeGetCurrentText(Guid commandGuid, ICommand command)
		{
			string result;
			try
			{
				// try to use ICommandManager12
				ICommandManager12 commandManager12 = APEnvironment.Engine.CommandManager as ICommandManager12;
				if (commandManager12 != null)
					return commandManager12.GetTextCommandCurrentText(commandGuid);

				// otherwise, default to CurrentText (beware that this may only work on the main thread)
				ITextCommand3 textCommand = command as ITextCommand3;
				if (textCommand != null)
					return textCommand.CurrentText;

				result = null;
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Same source order as the other helpers; the name is never null, and a missing name or an
		/// exception yields an empty string.
		/// </summary>
		public static string SafeGetName(Guid commandGuid, ICommand command)
		{
			try
			{
				string stName = string.Empty;
				ICommandManager3 commandManager3 = APEnvironment.Engine.CommandManager as ICommandManager3;
				if (commandManager3 != null)
				{
					// try to use the backend
					stName = commandManager3.GetCommandName(commandGuid);
				}
				else if (command != null)
				{
					stName = command.Name;
				}
				if (stName == null)
					stName = string.Empty;

				return stName;
			}
			catch
			{
				return string.Empty;
			}
		}


		/// <summary>
		/// Hidden state comes from ICommandManager6, else from a command implementing
		/// IHasConditionalVisibility. Otherwise, or on exception, the command is treated as not
		/// hidden.
		/// </summary>
		public static bool SafeHidden(Guid commandGuid, ICommand command)
		{
			try
			{
				// try to use the command manager
				ICommandManager6 commandManager6 = APEnvironment.Engine.CommandManager as ICommandManager6;
				if (commandManager6 != null)
					return commandManager6.GetCommandHidden(commandGuid);

				// otherwise, default to command
				IHasConditionalVisibility hcv = command as IHasConditionalVisibility;
				if (hcv != null)
					return hcv.Hidden;
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The default list index comes from ICommandManager10, else from
		/// IListCommand4.DefaultIndex. -1 is returned when neither source exists or on any
		/// exception.
		/// </summary>
		public static int SafeGetDefaultIndex(Guid commandGuid, IListCommand command)
		{
			try
			{
				// try to use the command manager
				ICommandManager10 commandManager10 = APEnvironment.Engine.CommandManager as ICommandManager10;
				if (commandManager10 != null)
					return commandManager10.GetListCommandDefaultIndex(commandGuid);

				// otherwise, default to command
				IListCommand4 listCommand4 = command as IListCommand4;
				if (listCommand4 != null)
					return listCommand4.DefaultIndex;
				return -1;
			}
			catch
			{
				return -1;
			}
		}
		#endregion

		#region HelperMethods
		/// <summary>
		/// The search starts at the parent, so the object itself is never tested. It returns the
		/// first ancestor whose type implements IDeviceObject, or Guid.Empty once the root is
		/// passed without finding one.
		/// </summary>
		private static Guid GetDeviceObjectGuid(int nProjectHandle, Guid appObjectGuid)
		{
			IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, appObjectGuid);
			Debug.Assert(mos != null);

			while (mos.ParentObjectGuid != Guid.Empty)
			{
				mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, mos.ParentObjectGuid);
				Debug.Assert(mos != null);
				if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
					return mos.ObjectGuid;
			}
			return Guid.Empty;
		}
		#endregion

		#region Option file path utilities (don't rely on Frame.OptionsService to resolve those)
		/// <summary>
		/// The three Standard wrappers differ only in file extension and OEM hook names.
		/// </summary>
		internal static string GetStandardOptMenuPath(string stProfile, bool bFallbackIfFileDoesNotExist)
		{
			return GetStandardOptXxxPath(stProfile, bFallbackIfFileDoesNotExist, "menu", "StandardOptMenuPathFunc", "StandardOptMenuPath");
		}

		internal static string GetStandardOptKeybPath(string stProfile, bool bFallbackIfFileDoesNotExist)
		{
			return GetStandardOptXxxPath(stProfile, bFallbackIfFileDoesNotExist, "keyb", "StandardOptKeybPathFunc", "StandardOptKeybPath");
		}

		internal static string GetStandardOptTbarPath(string stProfile, bool bFallbackIfFileDoesNotExist)
		{
			return GetStandardOptXxxPath(stProfile, bFallbackIfFileDoesNotExist, "tbar", "StandardOptTbarPathFunc", "StandardOptTbarPath");
		}

		/// <summary>
		/// A null profile means the current profile. An OEM hook, given the profile, can supply the
		/// path; otherwise the path is "Standard (&lt;profile&gt;).opt.&lt;ext&gt;" in the settings
		/// folder. That path is returned when the file exists or no fallback is wanted. Otherwise
		/// an OEM fallback string or "Standard.opt.&lt;ext&gt;" in the settings folder is returned,
		/// and the existence of that fallback is not checked.
		/// </summary>
		private static string GetStandardOptXxxPath(string profile, bool fallbackIfFileDoesNotExist, string ext, string hookProfile, string hookFallback)
		{
			if (profile == null)
				profile = APEnvironment.ProfileName;

			string result = String.Empty;
			if (APEnvironment.Engine.OEMCustomization.HasValue(null, hookProfile))
			{
				// The hook value must be a Func<string, string> that takes the profile name and
				// returns the full path.
				result = (APEnvironment.Engine.OEMCustomization.GetValue(null, hookProfile) as Func<string, string>)(profile);
			}
			else
			{
				string fileName = String.Format("Standard ({0}).opt.{1}", profile, ext);
				// Profile names may contain characters that are illegal in file names. For
				// example, "Standard (A/B).opt.menu" becomes "Standard (A_B).opt.menu".
				fileName = MakeValidFileName(fileName);
				result = Path.Combine(APEnvironment.Engine.SettingsFolder, fileName);
			}

			if (AuthFile.Exists(result) || !fallbackIfFileDoesNotExist)
				return result;

			if (APEnvironment.Engine.OEMCustomization.HasValue(null, hookFallback))
			{
				return APEnvironment.Engine.OEMCustomization.GetStringValue(null, hookFallback);
			}
			else
			{
				return Path.Combine(APEnvironment.Engine.SettingsFolder, String.Format("Standard.opt.{0}", ext));
			}
		}

		internal static string GetElreViaOptMenuPath(string stProfile, string stUser, bool createDirectoryIfNotExisting, OptionFileLocation location)
		{
			return GetElreViaOptXxxPath(stProfile, stUser, createDirectoryIfNotExisting, "menu", "ElreViaOptMenuPathFunc", location);
		}

		internal static string GetElreViaOptKeybPath(string stProfile, string stUser, bool createDirectoryIfNotExisting, OptionFileLocation location)
		{
			return GetElreViaOptXxxPath(stProfile, stUser, createDirectoryIfNotExisting, "keyb", "ElreViaOptKeybPathFunc", location);
		}

		internal static string GetElreViaOptTbarPath(string stProfile, string stUser, bool createDirectoryIfNotExisting, OptionFileLocation location)
		{
			return GetElreViaOptXxxPath(stProfile, stUser, createDirectoryIfNotExisting, "tbar", "ElreViaOptTbarPathFunc", location);
		}

		/// <summary>
		/// An OEM hook taking (profile, user) can supply the path; otherwise BuildOptionFilePath
		/// composes it. There is no existence check or fallback here, unlike the Standard variant.
		/// The containing folder is created only on request, so a caller can write the file right
		/// away.
		/// </summary>
		private static string GetElreViaOptXxxPath(string profile, string user, bool createDirectoryIfNotExisting, string ext, string hook, OptionFileLocation location)
		{
			if (profile == null)
				profile = APEnvironment.ProfileName;

			string result = String.Empty;
			if (APEnvironment.Engine.OEMCustomization.HasValue(null, hook))
			{
				// The hook value must be a Func<string, string, string> taking profile and user.
				result = (APEnvironment.Engine.OEMCustomization.GetValue(null, hook) as Func<string, string, string>)(profile, user);
			}
			else
			{
				result = BuildOptionFilePath(location, profile, user, ext);
			}

			if (createDirectoryIfNotExisting)
			{
				string folder = Path.GetDirectoryName(result);
				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);
			}

			return result;
		}

		/// <summary>
		/// The file name is "&lt;product path component&gt; (&lt;profile&gt;).opt.&lt;ext&gt;",
		/// with invalid characters replaced. For the AppData location with an engine implementing
		/// IOptionFileHandler, the folder comes from that handler. Every other case uses the user's
		/// application data folder plus the product path component as a subfolder.
		/// </summary>
		private static string BuildOptionFilePath(OptionFileLocation location, string profile, string user, string fileExtension)
		{
			string fileName = String.Format("{0} ({1}).opt.{2}", ElreVia, profile, fileExtension);
			fileName = MakeValidFileName(fileName);

			string folder;
			IOptionFileHandler optionFileHandler = APEnvironment.Engine as IOptionFileHandler;
			if (optionFileHandler != null && location == OptionFileLocation.AppData)
			{
				IOptionFileHandler2 optionFileHandler2 = optionFileHandler as IOptionFileHandler2;
				if (optionFileHandler2 != null)
				{
					// IOptionFileHandler2 resolves the per-user folder itself, so no name
					// replacement is needed here.
					folder = optionFileHandler2.GetNativeUserOptionFilePath(null, user);
				}
				else
				{
#pragma warning disable 0618 //called method is marked as obsolete
					folder = optionFileHandler.GetNativeOptionFilePath(location, null);
#pragma warning restore 0618
					// The older handler returns the current user's folder, so the path is
					// upper-cased and the "\<current user>\" segment is swapped for the requested
					// one. For example, C:\Users\A\AppData with user "B" becomes
					// C:\USERS\B\APPDATA. The case change is harmless on the case-insensitive
					// Windows file system.
					if (!String.IsNullOrEmpty(user))
						folder = folder.ToUpperInvariant().Replace(("\\" + Environment.UserName + "\\").ToUpperInvariant(), ("\\" + user + "\\").ToUpperInvariant());
				}
			}
			else
			{
				folder = GetApplicationDataFolder(user);
				folder = Path.Combine(folder, ElreVia);
			}

			return Path.Combine(folder, fileName);
		}

		/// <summary>
		/// With a null user or the current user, the real application data path is returned
		/// unchanged. For another user, the same upper-case segment swap as above is applied; if
		/// the current user's segment is missing, only the casing changes.
		/// </summary>
		private static string GetApplicationDataFolder(string stUser)
		{
			string stSpecialPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			if (stUser == null || stUser == Environment.UserName)
				return stSpecialPath;

			return stSpecialPath.ToUpperInvariant().Replace(("\\" + Environment.UserName + "\\").ToUpperInvariant(), ("\\" + stUser + "\\").ToUpperInvariant());
		}

		private static string MakeValidFileName(string stFileName)
		{
			char[] arrInvalid = Path.GetInvalidFileNameChars();
			foreach (char c in arrInvalid)
				stFileName = stFileName.Replace(c, '_');
			return stFileName;
		}

		/// <summary>
		/// Product path component from OEM customization, used both as the option file name prefix
		/// and as the subfolder name.
		/// </summary>
		private static string ElreVia
		{
			get { return APEnvironment.Engine.OEMCustomization.ProductPathComponent; }
		}
		#endregion

		#region OEM Customization support (hooks)
		/// <summary>
		/// A registered ViewAppearance delegate of the right type supplies the whole caption, and
		/// no library suffix is added. Otherwise the view's own caption is used. For an editor
		/// whose project is not the primary project, the library's short name (its title) is
		/// appended through the Strings.From format.
		/// </summary>
		public static string GetViewCaption(IView view)
		{
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "ViewAppearance"))
			{
				ViewAppearanceDelegate viewAppearance = APEnvironment.Engine.OEMCustomization.GetValue("Frame", "ViewAppearance") as ViewAppearanceDelegate;
				if (viewAppearance != null)
				{
					string caption, description;
					Icon lineIcon, navigatorIcon;
					viewAppearance(view, out caption, out description, out lineIcon, out navigatorIcon);
					return caption;
				}
			}
			string viewCaption = view.Caption;
			IProject projectPrimary = APEnvironment.Engine.Projects.PrimaryProject;
			IEditorView editorView = view as IEditorView;
			if (editorView != null && projectPrimary != null && editorView.Editor.ProjectHandle != projectPrimary.Handle)
			{
				string libraryName = GetLibraryName(editorView.Editor.ProjectHandle, false);
				if (libraryName != null)
					viewCaption = viewCaption + " " + String.Format(Strings.From, libraryName);
			}

			return viewCaption;
		}

		/// <summary>
		/// Works like GetViewCaption, but uses the full library name "Title, Version (Company)" and
		/// appends it on a new line.
		/// </summary>
		public static string GetViewDescription(IView view, bool bNormalizeNewline)
		{
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "ViewAppearance"))
			{
				ViewAppearanceDelegate viewAppearance = APEnvironment.Engine.OEMCustomization.GetValue("Frame", "ViewAppearance") as ViewAppearanceDelegate;
				if (viewAppearance != null)
				{
					string caption, description;
					Icon lineIcon, navigatorIcon;
					viewAppearance(view, out caption, out description, out lineIcon, out navigatorIcon);
					return description;
				}
			}
			string viewDescription = view.Description;
			IProject projectPrimary = APEnvironment.Engine.Projects.PrimaryProject;
			IEditorView editorView = view as IEditorView;
			if (editorView != null && projectPrimary != null && editorView.Editor.ProjectHandle != projectPrimary.Handle)
			{
				string libraryName = GetLibraryName(editorView.Editor.ProjectHandle, true);
				if (libraryName != null)
					viewDescription = viewDescription + "\r\n" + String.Format(Strings.From, libraryName);
			}

			// A null description is returned as is. With normalization, CRLF is handled before
			// lone CR, so "Desc\r\nMore" becomes "Desc - More" and not two separators.
			if (viewDescription != null & bNormalizeNewline)
				return viewDescription.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", " - ");

			return viewDescription;
		}

		/// <summary>
		/// With a ViewAppearance delegate, the small icon is the delegate's line icon; otherwise it
		/// is the view's own.
		/// </summary>
		public static Icon GetViewSmallIcon(IView view)
		{
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "ViewAppearance"))
			{
				ViewAppearanceDelegate viewAppearance = APEnvironment.Engine.OEMCustomization.GetValue("Frame", "ViewAppearance") as ViewAppearanceDelegate;
				if (viewAppearance != null)
				{
					Icon lineIcon, navigatorIcon;
					string stCaption, stDescription;
					viewAppearance(view, out stCaption, out stDescription, out lineIcon, out navigatorIcon);
					return lineIcon;
				}
			}
			return view.SmallIcon;
		}

		/// <summary>
		/// With a ViewAppearance delegate, the large icon is the delegate's navigator icon;
		/// otherwise it is the view's own.
		/// </summary>
		public static Icon GetViewLargeIcon(IView view)
		{
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "ViewAppearance"))
			{
				ViewAppearanceDelegate viewAppearance = APEnvironment.Engine.OEMCustomization.GetValue("Frame", "ViewAppearance") as ViewAppearanceDelegate;
				if (viewAppearance != null)
				{
					string stCaption, stDescription;
					Icon lineIcon, navigatorIcon;
					viewAppearance(view, out stCaption, out stDescription, out lineIcon, out navigatorIcon);
					return navigatorIcon;
				}
			}
			return view.LargeIcon;
		}
		#endregion

		#region Online help
		internal static IOnlineHelpService CreateOnlineHelpService()
		{
			Guid guidOnlineHelpService = GUID_ONLINEHELPSERVICE;

			// The OEM value must be a boxed Guid; the cast throws for any other type.
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OnlineHelpService"))
				guidOnlineHelpService = (Guid)APEnvironment.Engine.OEMCustomization.GetValue("Frame", "OnlineHelpService");

			return APEnvironment.CreateOnlineHelpService(guidOnlineHelpService);
		}
		#endregion

		#region Dirty state
		/// <summary>
		/// Every view implementing IHasCommittableChanges is asked to commit, and the loop does not
		/// stop at the first refusal. Cancelled is reported only when a view refused and cancelling
		/// was allowed. Otherwise the project's Dirty flag decides, and a null project is Clean
		/// without asking any view.
		/// </summary>
		internal static DirtyState GetDirtyState(IProject project, bool duringProjectClose, bool allowCancel)
		{
			if (project == null)
				return DirtyState.Clean;

			bool bNeedCancel = false;

			// enumerate all views (primary plus secondary views like the cross reference view)
			if (APEnvironment.Engine.Frame != null)
			{
				foreach (IView view in APEnvironment.Engine.Frame.GetViews())
				{
					IHasCommittableChanges hcc = view as IHasCommittableChanges;
					if (hcc != null)
					{
						if (!hcc.CommitChanges(project.Handle, duringProjectClose, allowCancel))
							bNeedCancel = true;
					}
				}
			}

			if (bNeedCancel && allowCancel)
				return DirtyState.Cancelled;

			if (project.Dirty)
				return DirtyState.Dirty;

			return DirtyState.Clean;
		}
		#endregion

		#region Legacy Toolbar handling
		/// <summary>
		/// Null until first read; after that the OEM setting is cached for the rest of the process,
		/// so later changes to it are not seen.
		/// </summary>
		private static bool? s_legacyToolbarHandling = null;

		/// <summary>
		/// True only when the OEM "Frame"/"LegacyToolbarHandling" value exists and is true.
		/// </summary>
		internal static bool LegacyToolBarHandling
		{
			get
			{
				if (!s_legacyToolbarHandling.HasValue)
				{
					if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "LegacyToolbarHandling"))
					{
						if (APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "LegacyToolbarHandling"))
							s_legacyToolbarHandling = true;
						else
							s_legacyToolbarHandling = false;
					}
					else
					{
						s_legacyToolbarHandling = false;
					}
				}
				return s_legacyToolbarHandling.Value;
			}
		}
		#endregion

		#region Editor-like view helpers
		/// <summary>
		/// A view is editor-like when it is an editor view that is not a controlled external editor
		/// view, or when the frame reports its dock situation as Attached. The second check needs
		/// the frame to implement IFrame5 and the view info to implement IViewInfo2.
		/// </summary>
		internal static bool IsEditorLikeView(IView view)
		{
			if ((view is IEditorView) && !(view is IControlledExternalEditorView))
				return true;

			// is this a view attached to the frame that has docking status "Attached"?
			IFrame5 frame5 = APEnvironment.Engine.Frame as IFrame5;
			IViewInfo2 viewInfo = (frame5 != null) ? (frame5.GetViewInfo(view) as IViewInfo2) : null;
			if ((viewInfo != null) && (viewInfo.DockSituation == DockSituation.Attached))
				return true;

			return false;
		}

		internal static IList<IView> GetEditorLikeViews()
		{
			// Copies the enumeration into a list, so callers get a snapshot that stays fixed as
			// views open or close.
			return new LList<IView>(EnumerateEditorLikeViews());
		}

		internal static int CountEditorLikeViews()
		{
			// Counts by enumerating, so each call queries the frame's views again.
			int i = 0;
			foreach (IView view in EnumerateEditorLikeViews())
				i++;
			return i;
		}

		/// <summary>
		/// Lazy through yield: the frame's views are read only when the sequence is enumerated.
		/// With no frame, nothing is yielded.
		/// </summary>
		internal static IEnumerable<IView> EnumerateEditorLikeViews()
		{
			if (APEnvironment.Engine.Frame != null)
			{
				foreach (IView view in APEnvironment.Engine.Frame.GetViews())
				{
					if (IsEditorLikeView(view))
						yield return view;
				}
			}
		}

		/// <summary>
		/// Returns the active view only if it is editor-like; otherwise null, even when other
		/// editor-like views exist.
		/// </summary>
		internal static IView EditorLikeViewInFront
		{
			get
			{
				if (APEnvironment.Engine.Frame == null)
					return null;
				IView viewActive = APEnvironment.Engine.Frame.ActiveView;
				if ((viewActive != null) && IsEditorLikeView(viewActive))
					return viewActive;
				return null;
			}
		}
		#endregion

		#region Get library name from an object of a project
		/// <summary>
		/// Reads Title, Version and Company from the project's first project-info object. Null is
		/// returned unless all three are present with the expected types; Company is required even
		/// when only the title is returned. Example: Title "Util", a version text "1.2", Company
		/// "X" give "Util, 1.2 (X)" with fullName, and "Util" without it.
		/// </summary>
		public static string GetLibraryName(int projectHandle, bool fullName)
		{
			// The query is lazy, so FirstOrDefault stops after the first project-info object.
			// Objects are loaded for reading only for stubs that passed the type filter.
			var projectInfo = APEnvironment.ObjectMgr.GetAllObjects(projectHandle)
				.Select(objectGuid => APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid))
				.Where(mos => typeof(IProjectInfoObject).IsAssignableFrom(mos.ObjectType))
				.Select(mos => APEnvironment.ObjectMgr.GetObjectToRead(mos.ProjectHandle, mos.ObjectGuid).Object)
				.OfType<IProjectInfoObject>()
				.FirstOrDefault();
			if (projectInfo == null)
				return null;

			string title = projectInfo.GetValue("Title") as string;
			IVersion version;
			if (title != null && (version = projectInfo.GetValue("Version") as IVersion) != null)
            {
                string company = projectInfo.GetValue("Company") as string;
                if (company != null)
                {
                    if (fullName)
                    {
                        return $"{title}, {version.ToString()} ({company})";
                    }
                    else
                        return title;
                }
            }

			return null;
		}
		#endregion

		#region ToolStripItemCollection handling
		/// <summary>
		/// Only hides separators and never shows them again. It hides a separator at index 0, one
		/// whose next available item is also a separator, and one at the last index. Example: [Sep,
		/// A, Sep, Sep, B, Sep] keeps only A, the separator at index 3, and B visible.
		/// </summary>
		internal static void UpdateSeperatorVisibility(ToolStripItemCollection items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				bool separator = false;
				if (items[i] is ToolStripSeparator)
					separator = true;

				if (i < items.Count && i > 0)
				{
					// Hidden items are skipped, so two separators with only unavailable items
					// between them still count as adjacent, and the first one is hidden.
					if (GetNextAvailableItem(items, i) is ToolStripSeparator)
					{
						if (separator)
						{
							items[i].Visible = false;
							items[i].Available = false;
						}
					}
					else if (separator && i == items.Count - 1)
					{
						items[i].Available = false;
						items[i].Visible = false;
					}
				}
				else
				{
					if (items[i] is ToolStripSeparator)
					{
						items[i].Visible = false;
						items[i].Available = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first Available item after startIndex, or null when none follows.
		/// </summary>
		private static ToolStripItem GetNextAvailableItem(ToolStripItemCollection items, int startIndex)
		{
			for (int i = startIndex; i < items.Count; i++)
			{
				if (i + 1 < items.Count && items[i + 1].Available)
					return items[i + 1];
			}
			return null;
		}

		internal static bool AreSystemHandlesAvailable()
		{
			// The Process object wraps a native handle, so it is disposed after the two counts are
			// read.
			using (Process process = Process.GetCurrentProcess())
			{
				int gdiHandleCount = GetGuiResources(process.Handle, (int)GetGuiResources_Flags.GR_GDIOBJECTS);
				int userHandleCount = GetGuiResources(process.Handle, (int)GetGuiResources_Flags.GR_USEROBJECTS);
				// Both the GDI count and the USER count must be below 9500 for the result to be
				// true.
				return gdiHandleCount < 9500 && userHandleCount < 9500; //9500 is not a strict system value!
			}
		}
		#endregion
	}
}
