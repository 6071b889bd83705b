using System;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Host;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>
	/// Does the host's part as example/Program.cs does, with the settings, user and application-data
	/// folders in a temporary folder: the stand-in engine, the plug-in registered, the frame created by
	/// its TypeGuid and published as Engine.Frame and as the frame form.
	/// </summary>
	public sealed class FrameHost : IDisposable
	{
		static readonly Guid FRAME = new Guid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}");

		public FrameHost(params string[] args)
		{
			Args = args;
			Root = Path.Combine(Path.GetTempPath(), "elrevia-test-" + Guid.NewGuid().ToString("N"));
			SettingsFolder = Path.Combine(Root, "Settings");
			UserFolder = Path.Combine(Root, "User");
			Directory.CreateDirectory(SettingsFolder);
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings")))
				File.Copy(file, Path.Combine(SettingsFolder, Path.GetFileName(file)));
			// The user's customization files go to the application-data folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "AppData"));
			Environment.SetEnvironmentVariable("HOME", Root);
			// Where its last folder is gone, Mono's file dialog opens the desktop folder and stops on a message box if that is missing too.
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			Engine = new Engine(SettingsFolder, UserFolder, Args);
			Engine.MessageService.Interactive = false;
			ComponentManager.Singleton.RegisterAssembly("PELTELOR.ElreVia.Frame");
		}

		public string[] Args { get; }
		public string Root { get; }
		public string SettingsFolder { get; }
		public string UserFolder { get; }
		public Engine Engine { get; private set; }
		public MainForm Frame { get; private set; }

		/// <summary>Creates and shows the frame; a later call starts the program anew on the same folders.</summary>
		public MainForm Start()
		{
			if (Frame != null)
			{
				Close();
				Engine = new Engine(SettingsFolder, UserFolder, Args);
				Engine.MessageService.Interactive = false;
				ComponentManager.Singleton.RegisterAssembly("PELTELOR.ElreVia.Frame");
			}
			Frame = (MainForm)ComponentManager.Singleton.CreateInstance(FRAME);
			Engine.Frame = Frame;
			Engine.FrameForm = Frame;
			Frame.Show();
			Application.DoEvents();
			return Frame;
		}

		public void Close()
		{
			Frame.CanClose = true;
			Frame.Close();
			Application.DoEvents();
			Frame.Dispose();
			Frame = null;
			Engine.Frame = null;
		}

		public void Dispose()
		{
			if (Frame != null)
				Close();
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
