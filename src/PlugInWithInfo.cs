using System.Reflection;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Properties are set only in the constructor and never change afterwards; no argument is
	/// checked for null.
	/// </summary>
	class PlugInWithInfo
	{
		/// <summary>
		/// Der Anzeigename des Plugins.
		/// </summary>
		internal string Title { get; private set; }

		/// <summary>
		/// Die Assembly des Plugins.
		/// </summary>
		internal Assembly Assembly { get; private set; }

		/// <summary>
		/// Resourcename der Plugin-Info-Datei in der Assembly.
		/// </summary>
		internal string ResourceName { get; private set; }

		/// <summary>
		/// Konstruktor für die Klasse PlugInWithInfo
		/// </summary>
		/// <param name="title">Anzeigename des Plugins</param>
		/// <param name="assembly">Assembly des Plugins</param>
		/// <param name="resourceName">Resourcename der Plugin-Info-Datei in der Assembly</param>
		internal PlugInWithInfo(string title,Assembly assembly,string resourceName)
		{
			Title = title;
			Assembly = assembly;
			ResourceName = resourceName;
		}
		/// <summary>
		/// Ausgabe in eine Textdarstellung
		/// </summary>
		/// <returns>Titel des Plugins</returns>
		public override string ToString()
		{
			// A list control shows each entry through ToString, so the plugin appears under its
			// title; a null title yields no text for that entry.
			return Title;
		}
	}
}
