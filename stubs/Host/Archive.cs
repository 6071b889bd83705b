// Stand-in for the host's XML archive reader and writer (PELTELOR.ElreVia.Core.Objects): they store GenericObject2
// objects through their [DefaultSerialization] fields and properties in a plain XML format of the stand-in's own:
//   <Archive Version="1"> value </Archive>
// where a value is one of
//   <Null/>, <String>, <Guid>, <Boolean>, <Int32>, <Int64>, <Single>, <Double>, <Bytes> (base64), <Culture> (culture name),
//   <Enum Class="type">name</Enum>,
//   <Object Type="{type guid}"> <Field Name="serialization name"> value </Field>... </Object>,
//   <List Type|Class="..."> value... </List>, <Array Class="element type"> value... </Array>,
//   <Dictionary Type|Class="..."> <Entry> key value </Entry>... </Dictionary>.
// Objects and collections name their class by its [TypeGuid] (Type="{...}") or, without one, by its CLR name (Class="...").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
	/// <summary>Members and classes of the archive format, shared by reader and writer.</summary>
	static class ArchiveFormat
	{
		const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Guid, Type> s_typesByGuid = new Dictionary<Guid, Type>();

		/// <summary>The [DefaultSerialization] fields and properties of the type, base classes first.</summary>
		public static IEnumerable<KeyValuePair<string, MemberInfo>> GetMembers(Type type)
		{
			List<Type> hierarchy = new List<Type>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				hierarchy.Insert(0, t);
			foreach (Type t in hierarchy)
				foreach (MemberInfo member in t.GetFields(MEMBERS).Cast<MemberInfo>().Concat(t.GetProperties(MEMBERS)))
				{
					DefaultSerializationAttribute attr = (DefaultSerializationAttribute)Attribute.GetCustomAttribute(member, typeof(DefaultSerializationAttribute), false);
					if (attr != null)
						yield return new KeyValuePair<string, MemberInfo>(attr.Name, member);
				}
		}

		public static void WriteClass(XmlWriter writer, Type type)
		{
			TypeGuidAttribute attr = (TypeGuidAttribute)Attribute.GetCustomAttribute(type, typeof(TypeGuidAttribute), false);
			if (attr != null)
				writer.WriteAttributeString("Type", attr.Guid.ToString("B"));
			else
				writer.WriteAttributeString("Class", type.FullName);
		}

		public static Type ReadClass(XmlElement element)
		{
			if (element.HasAttribute("Type"))
				return FindType(new Guid(element.GetAttribute("Type")));
			string stName = element.GetAttribute("Class");
			Type type = Type.GetType(stName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(stName)).FirstOrDefault(t => t != null);
			if (type == null)
				throw new InvalidDataException("Unknown class " + stName);
			return type;
		}

		/// <summary>Finds the class with the [TypeGuid] among the loaded assemblies that use the host.</summary>
		static Type FindType(Guid typeGuid)
		{
			lock (s_typesByGuid)
			{
				Type type;
				if (s_typesByGuid.TryGetValue(typeGuid, out type))
					return type;
				string stHost = typeof(TypeGuidAttribute).Assembly.GetName().Name;
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (assembly.IsDynamic || (assembly != typeof(TypeGuidAttribute).Assembly && !assembly.GetReferencedAssemblies().Any(n => n.Name == stHost)))
						continue;
					Type[] types;
					try { types = assembly.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in types)
					{
						TypeGuidAttribute attr = (TypeGuidAttribute)Attribute.GetCustomAttribute(t, typeof(TypeGuidAttribute), false);
						if (attr != null)
							s_typesByGuid[attr.Guid] = t;
					}
				}
				if (!s_typesByGuid.TryGetValue(typeGuid, out type))
					throw new InvalidDataException("Unknown type guid " + typeGuid.ToString("B"));
				return type;
			}
		}
	}

	/// <summary>Writes one object graph as XML; BeforeSerialize is called on each GenericObject2 before its members are written.</summary>
	public class XmlArchiveWriter : IArchiveWriter3
	{
		XmlWriter _writer;

		public bool SupportsCanonicalRepresentation { get { return true; } }

		/// <summary>Canonical output lists dictionary entries sorted by key, so that equal contents give equal files.</summary>
		public bool WriteCanonicalRepresentation { get; set; }

		public void Initialize(Stream stream, Encoding encoding)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = encoding ?? Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineHandling = NewLineHandling.Entitize;
			settings.CloseOutput = false;
			_writer = XmlWriter.Create(stream, settings);
		}

		public void Save(IArchivable obj)
		{
			if (_writer == null)
				throw new InvalidOperationException("Initialize was not called.");
			_writer.WriteStartDocument();
			_writer.WriteStartElement("Archive");
			_writer.WriteAttributeString("Version", "1");
			WriteValue(obj);
			_writer.WriteEndElement();
			_writer.WriteEndDocument();
			_writer.Flush();
		}

		void WriteValue(object value)
		{
			switch (value)
			{
				case null: _writer.WriteStartElement("Null"); _writer.WriteEndElement(); break;
				case string st: _writer.WriteElementString("String", st); break;
				case Guid guid: _writer.WriteElementString("Guid", guid.ToString("B")); break;
				case bool b: _writer.WriteElementString("Boolean", XmlConvert.ToString(b)); break;
				case int n: _writer.WriteElementString("Int32", XmlConvert.ToString(n)); break;
				case long l: _writer.WriteElementString("Int64", XmlConvert.ToString(l)); break;
				case float f: _writer.WriteElementString("Single", XmlConvert.ToString(f)); break;
				case double d: _writer.WriteElementString("Double", XmlConvert.ToString(d)); break;
				case byte[] bytes: _writer.WriteElementString("Bytes", Convert.ToBase64String(bytes)); break;
				case CultureInfo culture: _writer.WriteElementString("Culture", culture.Name); break;
				case Enum e:
					_writer.WriteStartElement("Enum");
					_writer.WriteAttributeString("Class", e.GetType().FullName);
					_writer.WriteString(e.ToString());
					_writer.WriteEndElement();
					break;
				case GenericObject2 obj:
					obj.BeforeSerialize();
					_writer.WriteStartElement("Object");
					ArchiveFormat.WriteClass(_writer, obj.GetType());
					foreach (KeyValuePair<string, MemberInfo> member in ArchiveFormat.GetMembers(obj.GetType()))
					{
						_writer.WriteStartElement("Field");
						_writer.WriteAttributeString("Name", member.Key);
						FieldInfo field = member.Value as FieldInfo;
						WriteValue(field != null ? field.GetValue(obj) : ((PropertyInfo)member.Value).GetValue(obj, null));
						_writer.WriteEndElement();
					}
					_writer.WriteEndElement();
					break;
				case Array array:
					_writer.WriteStartElement("Array");
					_writer.WriteAttributeString("Class", array.GetType().GetElementType().FullName);
					foreach (object item in array)
						WriteValue(item);
					_writer.WriteEndElement();
					break;
				case IDictionary dictionary:
					_writer.WriteStartElement("Dictionary");
					ArchiveFormat.WriteClass(_writer, dictionary.GetType());
					IEnumerable<DictionaryEntry> entries = dictionary.Cast<DictionaryEntry>();
					if (WriteCanonicalRepresentation)
						entries = entries.OrderBy(entry => Convert.ToString(entry.Key, CultureInfo.InvariantCulture), StringComparer.Ordinal);
					foreach (DictionaryEntry entry in entries)
					{
						_writer.WriteStartElement("Entry");
						WriteValue(entry.Key);
						WriteValue(entry.Value);
						_writer.WriteEndElement();
					}
					_writer.WriteEndElement();
					break;
				case IList list:
					_writer.WriteStartElement("List");
					ArchiveFormat.WriteClass(_writer, list.GetType());
					foreach (object item in list)
						WriteValue(item);
					_writer.WriteEndElement();
					break;
				default:
					throw new NotSupportedException("The XML archive cannot store a " + value.GetType().FullName);
			}
		}
	}

	/// <summary>
	/// Reads what XmlArchiveWriter wrote. Collections that a field already holds are filled in place (so readonly collection
	/// fields keep their instance and its event handlers); AfterDeserialize is called on each GenericObject2 after its members.
	/// </summary>
	public class XmlArchiveReader : IArchiveReader
	{
		XmlElement _root;

		public void Initialize(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			document.PreserveWhitespace = true;
			document.Load(stream);
			if (document.DocumentElement == null || document.DocumentElement.Name != "Archive")
				throw new InvalidDataException("The stream holds no XML archive.");
			_root = Elements(document.DocumentElement).FirstOrDefault();
		}

		public IArchivable Load()
		{
			if (_root == null)
				throw new InvalidOperationException("Initialize was not called or the archive is empty.");
			return (IArchivable)ReadValue(_root, null);
		}

		/// <summary>Reads the archive's root object into the given object of the same class.</summary>
		public void Fill(IArchivable obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			if (_root == null || _root.Name != "Object" || !ArchiveFormat.ReadClass(_root).IsInstanceOfType(obj))
				throw new InvalidDataException("The archive holds no " + obj.GetType().FullName);
			ReadObject(_root, (GenericObject2)obj);
		}

		static IEnumerable<XmlElement> Elements(XmlElement parent)
		{
			return parent.ChildNodes.OfType<XmlElement>();
		}

		/// <summary>Reads a value; existing is the value the member holds now, reused for a list or dictionary of the same class.</summary>
		static object ReadValue(XmlElement element, object existing)
		{
			string st = element.InnerText;
			switch (element.Name)
			{
				case "Null": return null;
				case "String": return st;
				case "Guid": return new Guid(st);
				case "Boolean": return XmlConvert.ToBoolean(st);
				case "Int32": return XmlConvert.ToInt32(st);
				case "Int64": return XmlConvert.ToInt64(st);
				case "Single": return XmlConvert.ToSingle(st);
				case "Double": return XmlConvert.ToDouble(st);
				case "Bytes": return Convert.FromBase64String(st);
				case "Culture": return CultureInfo.GetCultureInfo(st);
				case "Enum": return Enum.Parse(ArchiveFormat.ReadClass(element), st);
				case "Object":
					GenericObject2 obj = (GenericObject2)Activator.CreateInstance(ArchiveFormat.ReadClass(element), true);
					ReadObject(element, obj);
					return obj;
				case "Array":
					XmlElement[] items = Elements(element).ToArray();
					Array array = Array.CreateInstance(ArchiveFormat.ReadClass(element), items.Length);
					for (int i = 0; i < items.Length; i++)
						array.SetValue(ReadValue(items[i], null), i);
					return array;
				case "List":
					IList list = (IList)Reuse(element, existing);
					list.Clear();
					foreach (XmlElement item in Elements(element))
						list.Add(ReadValue(item, null));
					return list;
				case "Dictionary":
					IDictionary dictionary = (IDictionary)Reuse(element, existing);
					dictionary.Clear();
					foreach (XmlElement entry in Elements(element))
					{
						XmlElement[] pair = Elements(entry).ToArray();
						dictionary[ReadValue(pair[0], null)] = ReadValue(pair[1], null);
					}
					return dictionary;
				default:
					throw new InvalidDataException("Unknown archive element " + element.Name);
			}
		}

		static object Reuse(XmlElement element, object existing)
		{
			Type type = ArchiveFormat.ReadClass(element);
			return existing != null && existing.GetType() == type ? existing : Activator.CreateInstance(type, true);
		}

		static void ReadObject(XmlElement element, GenericObject2 obj)
		{
			Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();
			foreach (KeyValuePair<string, MemberInfo> member in ArchiveFormat.GetMembers(obj.GetType()))
				members[member.Key] = member.Value;
			foreach (XmlElement fieldElement in Elements(element))
			{
				MemberInfo member;
				XmlElement valueElement = Elements(fieldElement).FirstOrDefault();
				// Members the class no longer has are skipped, members missing in the archive keep their initial value.
				if (!members.TryGetValue(fieldElement.GetAttribute("Name"), out member) || valueElement == null)
					continue;
				FieldInfo field = member as FieldInfo;
				if (field != null)
				{
					object current = field.GetValue(obj);
					object value = ReadValue(valueElement, current);
					if (!ReferenceEquals(value, current))
						field.SetValue(obj, value);
				}
				else
				{
					PropertyInfo property = (PropertyInfo)member;
					if (property.CanWrite)
						property.SetValue(obj, ReadValue(valueElement, null), null);
					else
						ReadValue(valueElement, property.GetValue(obj, null));
				}
			}
			obj.AfterDeserialize();
		}
	}
}
