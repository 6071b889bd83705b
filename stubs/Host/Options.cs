// Stand-in for the host's option storage (PELTELOR.ElreVia.Core.Options): option roots, keys, editors and export, and the
// file-backed OptionStorage: one XML file per option root in OptionStorage.Folder, written on every change.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using PELTELOR.ElreVia.Core.Components;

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

namespace PELTELOR.ElreVia.Core.Options
{
	/// <summary>
	/// The option storage: each OptionRoot is a tree of keys held in memory and written to "&lt;root&gt;.options.xml" in
	/// <see cref="Folder"/> whenever it changes (between BeginUpdate and EndUpdate only once, at the last EndUpdate).
	/// The file format is the one Save/Load use: &lt;Options&gt; with nested &lt;Key Name&gt; and &lt;Value Name Type&gt; elements.
	/// </summary>
	public class OptionStorage : IOptionStorage4
	{
		/// <summary>The folder of the option files; read when an OptionStorage is created.</summary>
		public static string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElreVia");

		/// <summary>The option editors of the loaded plug-ins; null scans the loaded assemblies for [TypeGuid] IOptionEditor classes.</summary>
		public static Func<IEnumerable<IOptionEditor>> EditorSource;

		readonly string _stFolder = Folder;
		readonly Dictionary<OptionRoot, OptionKey> _roots = new Dictionary<OptionRoot, OptionKey>();
		readonly HashSet<OptionRoot> _changedRoots = new HashSet<OptionRoot>();
		int _nUpdateLevel;

		public IOptionKey GetRootKey(OptionRoot root)
		{
			return GetRoot(root);
		}

		/// <summary>The editors whose root is on the same side (user or machine) as the given root.</summary>
		public IOptionEditor[] GetEditors(OptionRoot root)
		{
			IEnumerable<IOptionEditor> editors = EditorSource != null ? EditorSource() : FindEditors();
			return editors.Where(editor => IsMachineRoot(editor.OptionRoot) == IsMachineRoot(root)).ToArray();
		}

		public void BeginUpdate()
		{
			_nUpdateLevel++;
		}

		public void EndUpdate()
		{
			if (_nUpdateLevel > 0 && --_nUpdateLevel == 0)
				foreach (OptionRoot root in _changedRoots.ToArray())
					WriteFile(root);
		}

		public void Save(OptionRoot root, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", NewLineHandling = NewLineHandling.Entitize, CloseOutput = false };
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("Options");
				writer.WriteAttributeString("Root", root.ToString());
				GetRoot(root).Write(writer);
				writer.WriteEndElement();
			}
		}

		public void Load(OptionRoot root, Stream stream)
		{
			GetRoot(root).Read(ReadDocument(stream));
			Changed(root);
		}

		/// <summary>Each key directly under a root (a plug-in's options) is one exportable option.</summary>
		public IEnumerable<IExportableOption> AllExportableOptions
		{
			get
			{
				List<IExportableOption> options = new List<IExportableOption>();
				foreach (OptionRoot root in Enum.GetValues(typeof(OptionRoot)))
					options.AddRange(GetRoot(root).SubKeyNames.Select(name => new ExportableOption(name, root)));
				return options;
			}
		}

		/// <summary>Writes &lt;ExportedOptions&gt; with one &lt;Key Root Name&gt; element per option, in the format of Save.</summary>
		public void Export(IEnumerable<IExportableOption> options, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, IndentChars = "\t", NewLineHandling = NewLineHandling.Entitize, CloseOutput = false };
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("ExportedOptions");
				foreach (IExportableOption option in options)
				{
					OptionKey key = (OptionKey)GetRoot(option.Root).OpenSubKey(option.Name);
					if (key == null)
						continue;
					writer.WriteStartElement("Key");
					writer.WriteAttributeString("Root", option.Root.ToString());
					writer.WriteAttributeString("Name", option.Name);
					key.Write(writer);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>Replaces each key of an exported file in its root; the changed roots are written.</summary>
		public void Import(Stream stream)
		{
			foreach (XmlElement element in ReadDocument(stream).ChildNodes.OfType<XmlElement>().Where(e => e.Name == "Key"))
			{
				OptionRoot root = (OptionRoot)Enum.Parse(typeof(OptionRoot), element.GetAttribute("Root"));
				((OptionKey)GetRoot(root).CreateSubKey(element.GetAttribute("Name"))).Read(element);
				Changed(root);
			}
		}

		internal void Changed(OptionRoot root)
		{
			if (_nUpdateLevel > 0)
				_changedRoots.Add(root);
			else
				WriteFile(root);
		}

		static bool IsMachineRoot(OptionRoot root)
		{
			return root == OptionRoot.Machine || root == OptionRoot.Root || root == OptionRoot.ElreVia;
		}

		static IEnumerable<IOptionEditor> FindEditors()
		{
			string stHost = typeof(IOptionEditor).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic || !assembly.GetReferencedAssemblies().Any(n => n.Name == stHost))
					continue;
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type type in types.Where(t => !t.IsAbstract && Attribute.IsDefined(t, typeof(TypeGuidAttribute), false)))
				{
					bool bEditor;
					// Under Mono a class with a field of a type from a missing assembly (WPF hosts) cannot be tested.
					try { bEditor = typeof(IOptionEditor).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null; }
					catch (TypeLoadException) { bEditor = false; }
					if (bEditor)
						yield return (IOptionEditor)Activator.CreateInstance(type);
				}
			}
		}

		string GetPath(OptionRoot root)
		{
			return Path.Combine(_stFolder, root + ".options.xml");
		}

		OptionKey GetRoot(OptionRoot root)
		{
			OptionKey key;
			if (!_roots.TryGetValue(root, out key))
			{
				key = new OptionKey(this, root);
				_roots[root] = key;
				// A missing or unreadable file starts the root empty.
				try
				{
					if (File.Exists(GetPath(root)))
						using (FileStream stream = File.OpenRead(GetPath(root)))
							key.Read(ReadDocument(stream));
				}
				catch (Exception e) when (e is XmlException || e is IOException || e is FormatException || e is UnauthorizedAccessException)
				{
				}
			}
			return key;
		}

		void WriteFile(OptionRoot root)
		{
			_changedRoots.Remove(root);
			Directory.CreateDirectory(_stFolder);
			string stPath = GetPath(root);
			string stTempPath = stPath + ".tmp";
			using (FileStream stream = File.Create(stTempPath))
				Save(root, stream);
			if (File.Exists(stPath))
				File.Delete(stPath);
			File.Move(stTempPath, stPath);
		}

		static XmlElement ReadDocument(Stream stream)
		{
			XmlDocument document = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
			document.Load(stream);
			return document.DocumentElement;
		}
	}

	class ExportableOption : IExportableOption
	{
		public ExportableOption(string stName, OptionRoot root) { Name = stName; Root = root; }

		public string Name { get; }
		public OptionRoot Root { get; }
	}

	/// <summary>A key of the OptionStorage: named sub keys and named values of type int, long, bool, string, byte[], float or double.</summary>
	class OptionKey : IOptionKey
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>
		{
			{ "Int32", typeof(int) }, { "Int64", typeof(long) }, { "Boolean", typeof(bool) }, { "String", typeof(string) },
			{ "Bytes", typeof(byte[]) }, { "Single", typeof(float) }, { "Double", typeof(double) },
		};

		readonly OptionStorage _storage;
		readonly OptionRoot _root;
		readonly SortedDictionary<string, OptionKey> _subKeys = new SortedDictionary<string, OptionKey>(StringComparer.Ordinal);
		readonly SortedDictionary<string, object> _values = new SortedDictionary<string, object>(StringComparer.Ordinal);

		public OptionKey(OptionStorage storage, OptionRoot root)
		{
			_storage = storage;
			_root = root;
		}

		public IOptionKey CreateSubKey(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			OptionKey key;
			if (!_subKeys.TryGetValue(name, out key))
			{
				key = new OptionKey(_storage, _root);
				_subKeys[name] = key;
				_storage.Changed(_root);
			}
			return key;
		}

		public IOptionKey OpenSubKey(string name)
		{
			OptionKey key;
			return name != null && _subKeys.TryGetValue(name, out key) ? key : null;
		}

		internal string[] SubKeyNames { get { return _subKeys.Keys.ToArray(); } }

		public bool HasSubKey(string name)
		{
			return name != null && _subKeys.ContainsKey(name);
		}

		public bool HasValue(string name, Type type)
		{
			object value;
			return name != null && _values.TryGetValue(name, out value) && (type == null || type.IsInstanceOfType(value));
		}

		/// <summary>A missing value reads as null; setting null removes the value.</summary>
		public object this[string name]
		{
			get
			{
				object value;
				return name != null && _values.TryGetValue(name, out value) ? value : null;
			}
			set
			{
				if (name == null)
					throw new ArgumentNullException("name");
				if (value == null)
				{
					if (!_values.Remove(name))
						return;
				}
				else
				{
					if (!s_types.ContainsValue(value.GetType()))
						throw new ArgumentException("An option value cannot be a " + value.GetType().FullName, "value");
					_values[name] = value is byte[] ? ((byte[])value).Clone() : value;
				}
				_storage.Changed(_root);
			}
		}

		internal void Write(XmlWriter writer)
		{
			foreach (KeyValuePair<string, object> value in _values)
			{
				writer.WriteStartElement("Value");
				writer.WriteAttributeString("Name", value.Key);
				writer.WriteAttributeString("Type", s_types.First(t => t.Value == value.Value.GetType()).Key);
				switch (value.Value)
				{
					case byte[] bytes: writer.WriteString(Convert.ToBase64String(bytes)); break;
					case string st: writer.WriteString(st); break;
					case int n: writer.WriteString(XmlConvert.ToString(n)); break;
					case long l: writer.WriteString(XmlConvert.ToString(l)); break;
					case bool b: writer.WriteString(XmlConvert.ToString(b)); break;
					case float f: writer.WriteString(XmlConvert.ToString(f)); break;
					case double d: writer.WriteString(XmlConvert.ToString(d)); break;
				}
				writer.WriteEndElement();
			}
			foreach (KeyValuePair<string, OptionKey> subKey in _subKeys)
			{
				writer.WriteStartElement("Key");
				writer.WriteAttributeString("Name", subKey.Key);
				subKey.Value.Write(writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>Replaces the sub keys and values with those of the element.</summary>
		internal void Read(XmlElement element)
		{
			_subKeys.Clear();
			_values.Clear();
			foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
			{
				string name = child.GetAttribute("Name");
				if (child.Name == "Key")
				{
					OptionKey key = new OptionKey(_storage, _root);
					key.Read(child);
					_subKeys[name] = key;
				}
				else if (child.Name == "Value")
				{
					string st = child.InnerText;
					switch (child.GetAttribute("Type"))
					{
						case "Int32": _values[name] = XmlConvert.ToInt32(st); break;
						case "Int64": _values[name] = XmlConvert.ToInt64(st); break;
						case "Boolean": _values[name] = XmlConvert.ToBoolean(st); break;
						case "String": _values[name] = st; break;
						case "Bytes": _values[name] = Convert.FromBase64String(st); break;
						case "Single": _values[name] = XmlConvert.ToSingle(st); break;
						case "Double": _values[name] = XmlConvert.ToDouble(st); break;
					}
				}
			}
		}
	}
}
