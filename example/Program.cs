// The start of ElreVia: does the host's part with the stand-in host and runs the frame plug-in's main window.
using System;
using System.IO;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;

namespace PELTELOR.ElreVia.Example
{
	static class Program
	{
		static readonly Guid FRAME = new Guid("{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}");

		/// <summary>Options on the command line: /menuStructure=file, /keyboard=file, /toolbarStructure=file.</summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string stSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings");
			string stUser = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreVia");
			Engine engine = new Engine(stSettings, stUser, args);
			// The news feed: the local one beside the exe stands in for the news server.
			engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NewsFeed", "news.json")).AbsoluteUri);

			ComponentManager.Singleton.RegisterAssembly("PELTELOR.ElreVia.Frame");
			Form frame = (Form)ComponentManager.Singleton.CreateInstance(FRAME);
			engine.Frame = (IFrame)frame;
			engine.FrameForm = frame;

			// As the host does, an error that a window's event leaves unhandled is reported, not fatal.
			Application.ThreadException += (sender, e) => engine.MessageService.Error(e.Exception.Message);
			Application.Run(frame);
		}
	}
}
