using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The frame's own options. They live in the user root of the host's option storage, under a
	/// sub key named by the frame's type guid. Values are stored as plain types (string, bool, int,
	/// byte[]); a missing value reads as the default.
	/// </summary>
	internal static class OptionsHelper
	{
		#region Window

		/// <summary>
		/// Rectangle.Empty when nothing was stored; MainForm.OnLoad maximizes the window then.
		/// </summary>
		public static Rectangle Bounds
		{
			get
			{
				IOptionKey key = OpenFrameKey();
				if (key == null || !key.HasValue(BOUNDS_LEFT, typeof(int)) || !key.HasValue(BOUNDS_TOP, typeof(int)) ||
					!key.HasValue(BOUNDS_WIDTH, typeof(int)) || !key.HasValue(BOUNDS_HEIGHT, typeof(int)))
					return Rectangle.Empty;
				return new Rectangle((int)key[BOUNDS_LEFT], (int)key[BOUNDS_TOP], (int)key[BOUNDS_WIDTH], (int)key[BOUNDS_HEIGHT]);
			}
			set
			{
				IOptionKey key = CreateFrameKey();
				key[BOUNDS_LEFT] = value.Left;
				key[BOUNDS_TOP] = value.Top;
				key[BOUNDS_WIDTH] = value.Width;
				key[BOUNDS_HEIGHT] = value.Height;
			}
		}

		public static FormWindowState State
		{
			get { return (FormWindowState)GetValue(STATE, (int)FormWindowState.Normal); }
			set { SetValue(STATE, (int)value); }
		}

		/// <summary>
		/// Toolbar state of the legacy toolbar handling (ToolbarHandler.SaveState/LoadState).
		/// </summary>
		public static string BarManager
		{
			get { return GetValue<string>(BAR_MANAGER, null); }
			set { SetValue(BAR_MANAGER, value); }
		}

		#endregion

		#region Views

		/// <summary>
		/// Docking layouts of earlier versions; read only as a fallback, never written.
		/// </summary>
		public static string DockingManager
		{
			get { return GetValue<string>(DOCKING_MANAGER, null); }
		}

		public static string DockingManager2
		{
			get { return GetValue<string>(DOCKING_MANAGER_2, null); }
		}

		/// <summary>
		/// The current docking layout (SandDockManager.GetLayout).
		/// </summary>
		public static string DockingManager3
		{
			get { return GetValue<string>(DOCKING_MANAGER_3, null); }
			set { SetValue(DOCKING_MANAGER_3, value); }
		}

		/// <summary>
		/// XML table of the open views, written together with DockingManager3.
		/// </summary>
		public static string ViewInfoTable
		{
			get { return GetValue<string>(VIEW_INFO_TABLE, null); }
			set { SetValue(VIEW_INFO_TABLE, value); }
		}

		/// <summary>
		/// Each perspective is one exported XML document; they are read back in the order saved.
		/// </summary>
		public static IEnumerable<byte[]> LoadPerspectives()
		{
			List<byte[]> result = new List<byte[]>();
			IOptionKey frameKey = OpenFrameKey();
			IOptionKey key = frameKey != null ? frameKey.OpenSubKey(PERSPECTIVES) : null;
			if (key != null && key.HasValue(COUNT, typeof(int)))
			{
				int nCount = (int)key[COUNT];
				for (int i = 0; i < nCount; i++)
				{
					string name = i.ToString(CultureInfo.InvariantCulture);
					if (key.HasValue(name, typeof(byte[])))
						result.Add((byte[])key[name]);
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces the stored perspectives; entries beyond the new count are no longer read.
		/// </summary>
		public static void SavePerspectives(IEnumerable<byte[]> perspectives)
		{
			if (perspectives == null)
				throw new ArgumentNullException("perspectives");

			IOptionKey key = CreateFrameKey().CreateSubKey(PERSPECTIVES);
			int nCount = 0;
			foreach (byte[] perspective in perspectives)
			{
				key[nCount.ToString(CultureInfo.InvariantCulture)] = perspective;
				nCount++;
			}
			key[COUNT] = nCount;
		}

		/// <summary>
		/// Null when nothing was stored for the profile.
		/// </summary>
		public static byte[] LoadViewStartupConfiguration(string stProfile)
		{
			IOptionKey frameKey = OpenFrameKey();
			IOptionKey key = frameKey != null ? frameKey.OpenSubKey(VIEW_STARTUP_CONFIGURATIONS) : null;
			string name = stProfile ?? string.Empty;
			if (key == null || !key.HasValue(name, typeof(byte[])))
				return null;
			return (byte[])key[name];
		}

		public static void SaveViewStartupConfiguration(string stProfile, byte[] configuration)
		{
			CreateFrameKey().CreateSubKey(VIEW_STARTUP_CONFIGURATIONS)[stProfile ?? string.Empty] = configuration;
		}

		/// <summary>
		/// The table of default editor view factories kept by ViewFactoryManager; null when none was
		/// stored or the stored text is no XML.
		/// </summary>
		public static XmlDocument DefaultEditorViewFactories
		{
			get { return LoadXml(GetValue<string>(DEFAULT_EDITOR_VIEW_FACTORIES, null)); }
			set { SetValue(DEFAULT_EDITOR_VIEW_FACTORIES, value != null ? value.OuterXml : null); }
		}

		#endregion

		#region Customization

		/// <summary>
		/// The menu structure in the historical XML format. Nothing writes it any more; it is read
		/// once, converted and then deleted (MenuCustomizationLoader).
		/// </summary>
		public static XmlDocument MenuStructure
		{
			get { return LoadXml(GetValue<string>(MENU_STRUCTURE, null)); }
		}

		/// <summary>
		/// The option key has no remove, so the value is cleared.
		/// </summary>
		public static void DeleteMenuStructure()
		{
			IOptionKey key = OpenFrameKey();
			if (key != null && key.HasValue(MENU_STRUCTURE, typeof(string)))
				key[MENU_STRUCTURE] = null;
		}

		/// <summary>
		/// The menu, keyboard and toolbar customization, each an archive written by Customization.
		/// </summary>
		public static byte[] NewMenuStructure
		{
			get { return GetValue<byte[]>(NEW_MENU_STRUCTURE, null); }
			set { SetValue(NEW_MENU_STRUCTURE, value); }
		}

		public static byte[] Keyboard
		{
			get { return GetValue<byte[]>(KEYBOARD, null); }
			set { SetValue(KEYBOARD, value); }
		}

		public static byte[] ToolbarStructure
		{
			get { return GetValue<byte[]>(TOOLBAR_STRUCTURE, null); }
			set { SetValue(TOOLBAR_STRUCTURE, value); }
		}

		/// <summary>
		/// On unless switched off in the customization dialog.
		/// </summary>
		public static bool ShortcutsInTooltips
		{
			get { return GetValue(SHORTCUTS_IN_TOOLTIPS, true); }
			set { SetValue(SHORTCUTS_IN_TOOLTIPS, value); }
		}

		/// <summary>
		/// The language last chosen for a localized menu text; stored by culture name, null when
		/// none was chosen or the name is unknown.
		/// </summary>
		public static CultureInfo LastSelectedCulture
		{
			get
			{
				string name = GetValue<string>(LAST_SELECTED_CULTURE, null);
				if (string.IsNullOrEmpty(name))
					return null;
				try
				{
					return CultureInfo.GetCultureInfo(name);
				}
				catch (ArgumentException)
				{
					return null;
				}
			}
			set { SetValue(LAST_SELECTED_CULTURE, value != null ? value.Name : null); }
		}

		#endregion

		#region Dialogs

		/// <summary>
		/// DialogHelper keeps the states of the dialogs (StoreState/RestoreStateWithPosition) in
		/// memory during a session; they are read from the options when the frame has loaded and
		/// written back when it closes.
		/// </summary>
		public static void LoadDialogStates()
		{
			IOptionKey frameKey = OpenFrameKey();
			IOptionKey key = frameKey != null ? frameKey.OpenSubKey(DIALOG_STATES) : null;
			if (key != null)
				DialogHelper.LoadStates(key);
		}

		public static void SaveDialogStates()
		{
			DialogHelper.SaveStates(CreateFrameKey().CreateSubKey(DIALOG_STATES));
		}

		#endregion

		#region Proxy

		public static bool UseProxySettings
		{
			get { return GetValue(USE_PROXY_SETTINGS, false); }
			set { SetValue(USE_PROXY_SETTINGS, value); }
		}

		public static string ProxyUri
		{
			get { return GetValue<string>(PROXY_URI, null); }
			set { SetValue(PROXY_URI, value); }
		}

		public static string ProxyUsername
		{
			get { return GetValue<string>(PROXY_USERNAME, null); }
			set { SetValue(PROXY_USERNAME, value); }
		}

		/// <summary>
		/// Stored encrypted with Encryption.EncryptString. The key is derived from the frame's type
		/// guid, which is no secret: this keeps the password out of plain sight in the option file,
		/// nothing more. Empty when nothing was stored.
		/// </summary>
		public static string ProxyPassword
		{
			get { return Encryption.DecryptString(GetValue<string>(PROXY_PASSWORD, null), FRAME_KEY); }
			set { SetValue(PROXY_PASSWORD, Encryption.EncryptString(value, FRAME_KEY)); }
		}

		#endregion

		#region Helpers

		/// <summary>
		/// The key is looked up on every access, because loading the option storage replaces its
		/// keys. Null when the frame has stored nothing yet.
		/// </summary>
		private static IOptionKey OpenFrameKey()
		{
			return APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).OpenSubKey(FRAME_KEY);
		}

		private static IOptionKey CreateFrameKey()
		{
			return APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(FRAME_KEY);
		}

		private static T GetValue<T>(string name, T defaultValue)
		{
			IOptionKey key = OpenFrameKey();
			if (key == null || !key.HasValue(name, typeof(T)))
				return defaultValue;
			return (T)key[name];
		}

		private static void SetValue(string name, object value)
		{
			CreateFrameKey()[name] = value;
		}

		private static XmlDocument LoadXml(string xml)
		{
			if (string.IsNullOrEmpty(xml))
				return null;
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xml);
				return doc;
			}
			catch (XmlException)
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// The type guid of MainForm.
		/// </summary>
		private const string FRAME_KEY = "{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}";

		private const string BOUNDS_LEFT = "BoundsLeft";
		private const string BOUNDS_TOP = "BoundsTop";
		private const string BOUNDS_WIDTH = "BoundsWidth";
		private const string BOUNDS_HEIGHT = "BoundsHeight";
		private const string STATE = "State";
		private const string BAR_MANAGER = "BarManager";
		private const string DOCKING_MANAGER = "DockingManager";
		private const string DOCKING_MANAGER_2 = "DockingManager2";
		private const string DOCKING_MANAGER_3 = "DockingManager3";
		private const string VIEW_INFO_TABLE = "ViewInfoTable";
		private const string PERSPECTIVES = "Perspectives";
		private const string COUNT = "Count";
		private const string VIEW_STARTUP_CONFIGURATIONS = "ViewStartupConfigurations";
		private const string DEFAULT_EDITOR_VIEW_FACTORIES = "DefaultEditorViewFactories";
		private const string MENU_STRUCTURE = "MenuStructure";
		private const string NEW_MENU_STRUCTURE = "NewMenuStructure";
		private const string KEYBOARD = "Keyboard";
		private const string TOOLBAR_STRUCTURE = "ToolbarStructure";
		private const string SHORTCUTS_IN_TOOLTIPS = "ShortcutsInTooltips";
		private const string LAST_SELECTED_CULTURE = "LastSelectedCulture";
		private const string DIALOG_STATES = "DialogStates";
		private const string USE_PROXY_SETTINGS = "UseProxySettings";
		private const string PROXY_URI = "ProxyUri";
		private const string PROXY_USERNAME = "ProxyUsername";
		private const string PROXY_PASSWORD = "ProxyPassword";
	}
}
