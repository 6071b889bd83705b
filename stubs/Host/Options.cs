// Stand-in for the host's option storage API (PELTELOR.ElreVia.Core.Options): option roots, keys, editors and export.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.Options
{
	public enum OptionRoot { User, Machine, ElreVia, Root, UserRoot, Preferences }

	public enum OptionFileLocation { User, Global, AppData, Settings }

	public interface IOptionKey
	{
		IOptionKey CreateSubKey(string name);
		/// <summary>Returns null if the sub key does not exist.</summary>
		IOptionKey OpenSubKey(string name);
		bool HasSubKey(string name);
		bool HasValue(string name, Type type);
		object this[string name] { get; set; }
	}

	public interface IOptionEditor
	{
		OptionRoot OptionRoot { get; }
		string Name { get; }
		string Description { get; }
		Icon SmallIcon { get; }
		Icon LargeIcon { get; }
		Control CreateControl();
		bool Save(Control control, ref string stMessage, ref Control failedControl);
	}

	public interface IOptionEditor2 : IOptionEditor
	{
		bool IsVisible();
	}

	public interface IValidateableControl
	{
		bool Validate(ref string stMessage, ref Control failedControl);
	}

	public interface IExportableOption
	{
		string Name { get; }
		OptionRoot Root { get; }
	}

	public interface IOptionStorage
	{
		IOptionKey GetRootKey(OptionRoot root);
		IOptionEditor[] GetEditors(OptionRoot root);
		void BeginUpdate();
		void EndUpdate();
		void Save(OptionRoot root, Stream stream);
		void Load(OptionRoot root, Stream stream);
	}

	public interface IOptionStorage4 : IOptionStorage
	{
		IEnumerable<IExportableOption> AllExportableOptions { get; }
		void Export(IEnumerable<IExportableOption> options, Stream stream);
		void Import(Stream stream);
	}
}
