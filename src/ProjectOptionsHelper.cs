using System;
using System.Text;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// The frame's options for the primary project: the open editor views and their selections.
	/// They live in the user root of the host's option storage, under the frame's key, in a sub key
	/// per project named by the project's path. Without a primary project (or one never saved)
	/// nothing is read or written.
	/// </summary>
	internal static class ProjectOptionsHelper
	{
		/// <summary>
		/// Stored as an archive of the XML archive writer; null when nothing was stored or the data
		/// cannot be read.
		/// </summary>
		public static TabbedEditorViewConfiguration TabbedEditorViewConfiguration
		{
			get
			{
				IOptionKey key = OpenProjectKey();
				if (key == null || !key.HasValue(TABBED_EDITOR_VIEW_CONFIGURATION, typeof(byte[])))
					return null;
				try
				{
					using (ChunkedMemoryStream stream = new ChunkedMemoryStream((byte[])key[TABBED_EDITOR_VIEW_CONFIGURATION]))
					{
						IArchiveReader reader = APEnvironment.CreateXmlArchiveReader();
						reader.Initialize(stream);
						return reader.Load() as TabbedEditorViewConfiguration;
					}
				}
				catch
				{
					return null;
				}
			}
			set
			{
				IOptionKey key = CreateProjectKey();
				if (key == null)
					return;
				if (value == null)
				{
					key[TABBED_EDITOR_VIEW_CONFIGURATION] = null;
					return;
				}
				using (ChunkedMemoryStream stream = new ChunkedMemoryStream())
				{
					IArchiveWriter writer = APEnvironment.CreateXmlArchiveWriter();
					writer.Initialize(stream, Encoding.UTF8);
					writer.Save(value);
					key[TABBED_EDITOR_VIEW_CONFIGURATION] = stream.ToArray();
				}
			}
		}

		/// <summary>
		/// The XML text of PersistentSelectionInfo.Save; null when nothing was stored.
		/// </summary>
		public static string PersistentSelectionInfo
		{
			get
			{
				IOptionKey key = OpenProjectKey();
				if (key == null || !key.HasValue(PERSISTENT_SELECTION_INFO, typeof(string)))
					return null;
				return (string)key[PERSISTENT_SELECTION_INFO];
			}
			set
			{
				IOptionKey key = CreateProjectKey();
				if (key != null)
					key[PERSISTENT_SELECTION_INFO] = value;
			}
		}

		/// <summary>
		/// Null without a primary project with a path.
		/// </summary>
		private static string GetProjectKeyName()
		{
			IProject project = APEnvironment.Engine.Projects.PrimaryProject;
			if (project == null || string.IsNullOrEmpty(project.Path))
				return null;
			return project.Path;
		}

		private static IOptionKey OpenProjectKey()
		{
			string name = GetProjectKeyName();
			if (name == null)
				return null;
			IOptionKey frameKey = APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).OpenSubKey(FRAME_KEY);
			IOptionKey projectsKey = frameKey != null ? frameKey.OpenSubKey(PROJECTS) : null;
			return projectsKey != null ? projectsKey.OpenSubKey(name) : null;
		}

		private static IOptionKey CreateProjectKey()
		{
			string name = GetProjectKeyName();
			if (name == null)
				return null;
			return APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey(FRAME_KEY).CreateSubKey(PROJECTS).CreateSubKey(name);
		}

		/// <summary>
		/// The type guid of MainForm, the same key OptionsHelper uses.
		/// </summary>
		private const string FRAME_KEY = "{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}";
		private const string PROJECTS = "Projects";
		private const string TABBED_EDITOR_VIEW_CONFIGURATION = "TabbedEditorViewConfiguration";
		private const string PERSISTENT_SELECTION_INFO = "PersistentSelectionInfo";
	}
}
