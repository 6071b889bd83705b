// Stand-in for the ElreVia host's engine and the services it hands to plug-ins (namespace PELTELOR.ElreVia.Host, the
// stand-in's own): resources from the plug-in assemblies, OEM customization (no values unless set), message boxes,
// settings and user folders, the exe's command line, projects and objects (Projects.cs; none open), editors, online
// help and packages (none). A start or a test creates one Engine; it is the shared IEngine10 of the component manager.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.PackageManagement;

// The engine plug-in's copyright, which the About box shows.
[assembly: AssemblyCopyright("Copyright © PELTELOR, ElreVia stand-in host.")]

namespace PELTELOR.ElreVia.Host
{
	[TypeGuid("{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A01}")]
	public class Engine : IEngine10, IOptionFileHandler2
	{
		/// <summary>
		/// Starts a host session: the settings folder holds the shipped defaults (Standard.opt.*), the user folder the
		/// user's files; both are created when missing. Shared service instances of an earlier session are dropped.
		/// </summary>
		public Engine(string stSettingsFolder, string stUserFolder, string[] commandLine)
		{
			SettingsFolder = Path.GetFullPath(stSettingsFolder);
			UserFolder = Path.GetFullPath(stUserFolder);
			Directory.CreateDirectory(SettingsFolder);
			Directory.CreateDirectory(UserFolder);
			CommandLineManager = new CommandLineManager(commandLine ?? new string[0]);
			OptionStorage.Folder = UserFolder;
			ComponentManager.Singleton.ClearSharedInstances();
			ComponentManager.Singleton.SetSharedInstance(this);
			ComponentManager.Singleton.SetSharedInstance(MessageService);
			ComponentManager.Singleton.SetSharedInstance(Projects.ObjectManager);
			if (Current == null)
				Application.AddMessageFilter(new KeyboardHookFilter());
			Current = this;
		}

		/// <summary>The engine of the current session.</summary>
		public static Engine Current { get; private set; }

		/// <summary>Published by the start once the frame exists.</summary>
		public IFrame Frame { get; set; }
		/// <summary>The frame's form, the owner behind [InjectFrameForm].</summary>
		public Form FrameForm { get; set; }

		public string SettingsFolder { get; }
		public string UserFolder { get; }
		public EngineResourceManager ResourceManager { get; } = new EngineResourceManager();
		public CommandManager CommandManager { get; } = new CommandManager();
		public ProjectManager Projects { get; } = new ProjectManager();
		public EngineMessageService MessageService { get; } = new EngineMessageService();
		public EditorManager EditorManager { get; } = new EditorManager();
		public OEMCustomization OEMCustomization { get; } = new OEMCustomization();
		public CommandLineManager CommandLineManager { get; }
		public FileReferenceManager FileReferenceManager { get; } = new FileReferenceManager();
		/// <summary>The online help culture the user chose (null: as the user interface), kept in the host's options.</summary>
		public CultureInfo OnlineHelpCulture
		{
			get { return ComponentManager.Singleton.HostOptions["OnlineHelpCulture"] is string stName ? CultureInfo.GetCultureInfo(stName) : null; }
			set { ComponentManager.Singleton.HostOptions["OnlineHelpCulture"] = value?.Name; }
		}
		/// <summary>The help topics the online help service showed, in order; "" is the homepage.</summary>
		public List<string> ShownHelpTopics { get; } = new List<string>();
		/// <summary>Options may be changed unless a start or a test sets this.</summary>
		public bool IsInOptionProtectionMode { get; set; }
		/// <summary>The frame runs the lengthy operations.</summary>
		public bool LengthyOperationIsActive => Frame != null && Frame.LengthyOperationIsActive;

		/// <summary>True once the frame has called ReportUIReady; UIReady is raised then.</summary>
		public bool IsUIReady { get; private set; }
		public event EventHandler UIReady;

		public void ReportUIReady()
		{
			IsUIReady = true;
			UIReady?.Invoke(this, EventArgs.Empty);
		}

		IResourceManager IEngine.ResourceManager => ResourceManager;
		ICommandManager IEngine.CommandManager => CommandManager;
		IProjectManager IEngine.Projects => Projects;
		IMessageService IEngine.MessageService => MessageService;
		IEditorManager IEngine.EditorManager => EditorManager;
		IOEMCustomization IEngine3.OEMCustomization => OEMCustomization;
		ICommandLineManager IEngine9.CommandLineManager => CommandLineManager;
		IFileReferenceManager IEngine10.FileReferenceManager => FileReferenceManager;

		// The user's option files (OptionFileLocation.AppData) live in the user folder.
		public string GetNativeUserOptionFilePath(string stProfile, string stUser) { return UserFolder; }
		public string GetNativeOptionFilePath(OptionFileLocation location, string stProfile) { return location == OptionFileLocation.Settings ? SettingsFolder : UserFolder; }
	}

	/// <summary>
	/// Windows' part of a thread's keyboard hook, installed once by the first engine: each key message that the thread
	/// takes from its queue goes to the hook the thread installed (stubs/Native), and a nonzero answer eats it.
	/// </summary>
	sealed class KeyboardHookFilter : IMessageFilter
	{
		public bool PreFilterMessage(ref Message m)
		{
			// WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN, WM_SYSKEYUP; Mono sets lParam's bit 31 on key-up as Windows does.
			return (m.Msg == 0x100 || m.Msg == 0x101 || m.Msg == 0x104 || m.Msg == 0x105)
				&& CallKeyboardHook(AppDomain.GetCurrentThreadId(), m.WParam, m.LParam) != 0;
		}

		[DllImport("elrevia_native")]
		static extern int CallKeyboardHook(int threadId, IntPtr wParam, IntPtr lParam);
	}

	/// <summary>Strings from the type's resources; icons and bitmaps from its assembly's manifest resources, blank when missing.</summary>
	public class EngineResourceManager : IResourceManager
	{
		readonly Dictionary<Type, ResourceManager> _managers = new Dictionary<Type, ResourceManager>();
		readonly Dictionary<string, Icon> _icons = new Dictionary<string, Icon>();

		/// <summary>The text, or the key itself when the resources have none.</summary>
		public string GetString(Type type, string stName)
		{
			string stValue = null;
			try
			{
				stValue = GetResourceManager(type).GetString(stName);
			}
			catch (MissingManifestResourceException)
			{
			}
			return stValue ?? stName;
		}

		public Icon GetIcon(Type type, string stResourceName)
		{
			string stKey = type.Assembly.FullName + "|" + stResourceName;
			lock (_icons)
			{
				if (!_icons.TryGetValue(stKey, out Icon icon))
				{
					using (Stream stream = type.Assembly.GetManifestResourceStream(stResourceName))
						icon = Read(stream, s => new Icon(s)) ?? BlankIcon();
					_icons.Add(stKey, icon);
				}
				return icon;
			}
		}

		public Bitmap GetBitmap(Type type, string stResourceName)
		{
			using (Stream stream = type.Assembly.GetManifestResourceStream(stResourceName))
				return Read(stream, s => new Bitmap(s)) ?? new Bitmap(16, 16);
		}

		// A type with a static ResourceManager property (a generated Strings class) uses it; any other type the
		// "<assembly name>.Strings" resources of its assembly.
		ResourceManager GetResourceManager(Type type)
		{
			lock (_managers)
			{
				if (!_managers.TryGetValue(type, out ResourceManager manager))
				{
					PropertyInfo property = type.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
					manager = property != null && typeof(ResourceManager).IsAssignableFrom(property.PropertyType)
						? (ResourceManager)property.GetValue(null, null)
						: new ResourceManager(type.Assembly.GetName().Name + ".Strings", type.Assembly);
					_managers.Add(type, manager);
				}
				return manager;
			}
		}

		static T Read<T>(Stream stream, Func<Stream, T> read) where T : class
		{
			if (stream == null)
				return null;
			try
			{
				// Copied, because GDI+ images keep reading their stream.
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				copy.Position = 0;
				return read(copy);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		// A fully transparent 16x16 icon, 32 bits per pixel.
		static Icon BlankIcon()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
			writer.Write((byte)16); writer.Write((byte)16); writer.Write((byte)0); writer.Write((byte)0);
			writer.Write((short)1); writer.Write((short)32); writer.Write(40 + 16 * 16 * 4 + 16 * 4); writer.Write(22);
			writer.Write(40); writer.Write(16); writer.Write(32); writer.Write((short)1); writer.Write((short)32);
			writer.Write(0); writer.Write(16 * 16 * 4); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
			writer.Write(new byte[16 * 16 * 4]);
			writer.Write(Enumerable.Repeat((byte)0xFF, 16 * 4).ToArray());
			writer.Flush();
			stream.Position = 0;
			return new Icon(stream);
		}
	}

	/// <summary>The OEM customization: no values unless a start or a test sets them with SetValue.</summary>
	public class OEMCustomization : IOEMCustomization
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public string ProductName { get; set; } = "ElreVia";
		/// <summary>The folder name of the product's user files under the application-data folder.</summary>
		public string ProductPathComponent { get; set; } = "ElreVia";

		public void SetValue(string stSection, string stKey, object value) { _values[Key(stSection, stKey)] = value; }
		public void RemoveValue(string stSection, string stKey) { _values.Remove(Key(stSection, stKey)); }

		public bool HasValue(string stSection, string stKey) { return _values.ContainsKey(Key(stSection, stKey)); }

		public object GetValue(string stSection, string stKey)
		{
			if (!_values.TryGetValue(Key(stSection, stKey), out object value))
				throw new KeyNotFoundException("No OEM value " + Key(stSection, stKey) + ".");
			return value;
		}

		public bool GetBoolValue(string stSection, string stKey) { return Convert.ToBoolean(GetValue(stSection, stKey)); }
		public string GetStringValue(string stSection, string stKey) { return Convert.ToString(GetValue(stSection, stKey)); }
		public int GetIntValue(string stSection, string stKey) { return Convert.ToInt32(GetValue(stSection, stKey)); }

		static string Key(string stSection, string stKey) { return (stSection ?? string.Empty) + "/" + stKey; }
	}

	/// <summary>
	/// Message boxes owned by the frame. Every message is also added to Log; with Interactive false (tests) no box is
	/// shown and Prompt answers with the default result. Errors, warnings and information reported before the frame is
	/// published are shown once the frame is visible.
	/// </summary>
	[TypeGuid("{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A02}")]
	public class EngineMessageService : IMessageServiceWithKeys
	{
		public bool Interactive { get; set; } = true;
		public List<string> Log { get; } = new List<string>();

		public void Error(string stMessage) { Show("Error", stMessage, MessageBoxIcon.Error); }
		public void Error(string stMessage, string stMessageKey) { Error(stMessage); }
		public void Error(string stMessage, string stMessageKey, Exception exception) { Error(stMessage); }
		public void Warning(string stMessage) { Show("Warning", stMessage, MessageBoxIcon.Warning); }
		public void Information(string stMessage, string stMessageKey) { Show("Information", stMessage, MessageBoxIcon.Information); }

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult, string stMessageKey)
		{
			return Prompt(stMessage, choice, defaultResult);
		}

		public PromptResult Prompt(string stMessage, PromptChoice choice, PromptResult defaultResult)
		{
			Log.Add("Prompt: " + stMessage);
			if (!Interactive)
				return defaultResult;
			PromptResult[] answers = Answers(choice);
			int nDefault = Math.Max(0, Array.IndexOf(answers, defaultResult));
			MessageBoxDefaultButton defaultButton = nDefault == 0 ? MessageBoxDefaultButton.Button1 : nDefault == 1 ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button3;
			DialogResult result = MessageBox.Show(Owner, stMessage, Caption, Buttons(choice), MessageBoxIcon.Question, defaultButton);
			switch (result)
			{
				case DialogResult.OK: return PromptResult.Ok;
				case DialogResult.Cancel: return PromptResult.Cancel;
				case DialogResult.Yes: return PromptResult.Yes;
				case DialogResult.No: return PromptResult.No;
				case DialogResult.Retry: return PromptResult.Retry;
				case DialogResult.Abort: return PromptResult.Abort;
				case DialogResult.Ignore: return PromptResult.Ignore;
				default: return defaultResult;
			}
		}

		void Show(string stKind, string stMessage, MessageBoxIcon icon)
		{
			Log.Add(stKind + ": " + stMessage);
			if (!Interactive)
				return;
			if (Engine.Current?.Frame != null)
			{
				MessageBox.Show(Owner, stMessage, Caption, MessageBoxButtons.OK, icon);
				return;
			}
			// While the frame is being built, a box's modal loop (a managed one under Mono) would raise
			// Application.Idle into the half-built frame: the message waits until the frame is up.
			if (_pending.Count == 0)
				Application.Idle += ShowPending;
			_pending.Add(Tuple.Create(stMessage, icon));
		}

		readonly List<Tuple<string, MessageBoxIcon>> _pending = new List<Tuple<string, MessageBoxIcon>>();

		void ShowPending(object sender, EventArgs e)
		{
			if (Owner == null)
				return;
			Application.Idle -= ShowPending;
			Tuple<string, MessageBoxIcon>[] pending = _pending.ToArray();
			_pending.Clear();
			foreach (Tuple<string, MessageBoxIcon> message in pending)
				MessageBox.Show(Owner, message.Item1, Caption, MessageBoxButtons.OK, message.Item2);
		}

		static string Caption => Engine.Current?.OEMCustomization.ProductName ?? string.Empty;

		static IWin32Window Owner
		{
			get
			{
				Form form = Engine.Current?.FrameForm;
				return form != null && form.IsHandleCreated && form.Visible ? form : null;
			}
		}

		static MessageBoxButtons Buttons(PromptChoice choice)
		{
			switch (choice)
			{
				case PromptChoice.OkCancel: return MessageBoxButtons.OKCancel;
				case PromptChoice.YesNo: return MessageBoxButtons.YesNo;
				case PromptChoice.YesNoCancel: return MessageBoxButtons.YesNoCancel;
				case PromptChoice.RetryCancel: return MessageBoxButtons.RetryCancel;
				case PromptChoice.AbortRetryIgnore: return MessageBoxButtons.AbortRetryIgnore;
				default: return MessageBoxButtons.OK;
			}
		}

		static PromptResult[] Answers(PromptChoice choice)
		{
			switch (choice)
			{
				case PromptChoice.OkCancel: return new[] { PromptResult.Ok, PromptResult.Cancel };
				case PromptChoice.YesNo: return new[] { PromptResult.Yes, PromptResult.No };
				case PromptChoice.YesNoCancel: return new[] { PromptResult.Yes, PromptResult.No, PromptResult.Cancel };
				case PromptChoice.RetryCancel: return new[] { PromptResult.Retry, PromptResult.Cancel };
				case PromptChoice.AbortRetryIgnore: return new[] { PromptResult.Abort, PromptResult.Retry, PromptResult.Ignore };
				default: return new[] { PromptResult.Ok };
			}
		}
	}

	/// <summary>The open editors; saving an editor saves its object.</summary>
	public class EditorManager : IEditorManager
	{
		public List<IEditor> Editors { get; } = new List<IEditor>();

		public void AddEditor(IEditor editor) { Editors.Add(editor); }
		public void SaveEditor(IEditor editor, bool bCommit) { editor.Save(bCommit); }
		public void CloseEditor(IEditor editor) { Editors.Remove(editor); }
	}

	/// <summary>
	/// The exe's command line: "/name=value" gives an option, "/name" a switch; names are case-insensitive, other
	/// arguments are ignored.
	/// </summary>
	public class CommandLineManager : ICommandLineManager
	{
		readonly Dictionary<string, string> _options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public CommandLineManager(string[] args)
		{
			foreach (string arg in args)
			{
				if (arg.Length < 2 || arg[0] != '/')
					continue;
				int nEquals = arg.IndexOf('=');
				if (nEquals < 0)
					_options[arg.Substring(1)] = null;
				else
					_options[arg.Substring(1, nEquals - 1)] = arg.Substring(nEquals + 1);
			}
		}

		public IEnumerable<ICommandLineSwitchDescription> Switches => new ICommandLineSwitchDescription[0];

		public IEnumerable<ICommandLineOptionDescription> Options => new ICommandLineOptionDescription[]
		{
			new CommandLineOptionDescription("menuStructure", "Loads the menu structure from this file instead of the user's customization."),
			new CommandLineOptionDescription("keyboard", "Loads the keyboard shortcuts from this file instead of the user's customization."),
			new CommandLineOptionDescription("toolbarStructure", "Loads the toolbars from this file instead of the user's customization."),
		};

		/// <summary>The option's value, or null when the command line does not give it.</summary>
		public string GetOption(string stName)
		{
			return _options.TryGetValue(stName, out string stValue) ? stValue : null;
		}
	}

	public class CommandLineOptionDescription : ICommandLineOptionDescription
	{
		public CommandLineOptionDescription(string stName, string stDescription) { CmdName = stName; CmdDescription = stDescription; }

		public string CmdName { get; }
		public string CmdDescription { get; }
		public bool Mandatory => false;
		public bool Unique => true;
		public string AliasFor => null;
		public string DefaultValue => null;
	}

	public class FileReferenceManager : IFileReferenceManager
	{
		public event EventHandler<FileReferenceCancelEventArgs> FileReferencePromptUpdate;

		/// <summary>What the host does when a referenced file changed on disk: asks whether to reload it (true: reload).</summary>
		public bool PromptUpdate(FileReference fileReference)
		{
			FileReferenceCancelEventArgs e = new FileReferenceCancelEventArgs(fileReference);
			FileReferencePromptUpdate?.Invoke(this, e);
			return !e.Cancel;
		}
	}

	[TypeGuid("{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A04}")]
	public class OnlineManager : IOnlineManager
	{
	}

	/// <summary>
	/// The host's online help service (the GUID the frame asks for). There are no help files or viewer here: a topic
	/// shown is written on the console and added to the engine's ShownHelpTopics (the homepage as ""). A context has
	/// help when it names a topic (IHasAssociatedOnlineHelpTopic, or an [AssociatedOnlineHelpTopic] on its class); the
	/// deep search also asks the parents of a control inside its form (a form answers for itself: a dialog asks for its
	/// page's help). The help culture is kept by the engine; no help culture is installed.
	/// </summary>
	[TypeGuid("{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}")]
	public class OnlineHelpService : IOnlineHelpService2
	{
		public bool HasContextSensitiveHelp(object context, bool bDeep) { return Find(context, bDeep) != null; }

		public void ShowContextSensitiveHelp(object context)
		{
			object found = Find(context, true);
			// A context that shows its own help answers null.
			string stTopic = found is IHasAssociatedOnlineHelpTopic hasTopic ? hasTopic.GetOnlineHelpUrl() : found == null ? null : Topic(found);
			if (stTopic != null)
				ShowTopic(stTopic);
		}

		public void ShowTopic(string stTopic)
		{
			Console.WriteLine("Online help: " + (stTopic.Length == 0 ? "homepage" : stTopic));
			Engine.Current.ShownHelpTopics.Add(stTopic);
		}

		public void ShowHomepage() { ShowTopic(string.Empty); }

		public CultureInfo ActiveCulture
		{
			get { return Engine.Current.OnlineHelpCulture; }
			set { Engine.Current.OnlineHelpCulture = value; }
		}

		public CultureInfo[] GetAvailableCultures() { return new CultureInfo[0]; }

		static object Find(object context, bool bDeep)
		{
			for (object current = context; current != null && (current == context || !(current is Form)); current = bDeep ? (current as Control)?.Parent : null)
			{
				if (current is IHasAssociatedOnlineHelpTopic || !string.IsNullOrEmpty(Topic(current)))
					return current;
			}
			return null;
		}

		static string Topic(object context)
		{
			object[] attributes = context.GetType().GetCustomAttributes(typeof(AssociatedOnlineHelpTopicAttribute), true);
			return attributes.Length == 0 ? null : ((AssociatedOnlineHelpTopicAttribute)attributes[0]).Topic;
		}
	}

	/// <summary>The package engine: no packages installed.</summary>
	[TypeGuid("{5C1B2E7A-3D4F-4A86-9E21-7B0C8D9F1A05}")]
	public class PackageEngine : IPackageEngine
	{
		public IEnumerable<IPackageInstallationInfo> GetInstalledPackages() { return new IPackageInstallationInfo[0]; }
	}
}
