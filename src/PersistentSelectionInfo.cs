/*
 * Remembers a text selection, a position and a length, for each object, keyed by project handle
 * and object guid, and converts those selections to and from XML. StoreSelection and Load both
 * write into the same table and replace any entry with the same key. GetSelection reads from that
 * table. Save writes only the entries of one project whose objects still exist in the object
 * manager. Load tags every entry it reads with the project handle passed in, because the XML holds
 * only object guids.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	internal class PersistentSelectionInfo
	{
		internal bool GetSelection(int nProjectHandle, Guid objectGuid, out long nPosition, out int nLength)
		{
			ObjectId objectId = new ObjectId(nProjectHandle, objectGuid);
			Selection selection;
			// The return value of TryGetValue is ignored; whether an entry was found is judged by
			// selection being non-null.
			_table.TryGetValue(objectId, out selection);
			if (selection != null)
			{
				nPosition = selection.Position;
				nLength = selection.Length;
				return true;
			}
			else
			{
				nPosition = -1;
				nLength = 0;
				return false;
			}
		}

		internal void StoreSelection(int nProjectHandle, Guid objectGuid, long nPosition, int nLength)
		{
			ObjectId objectId = new ObjectId(nProjectHandle, objectGuid);
			Selection selection = new Selection(nPosition, nLength);
			_table[objectId] = selection;
		}

		internal string Save(int nProjectHandle)
		{
			StringBuilder builder = new StringBuilder();
			using (StringWriter stringWriter = new StringWriter(builder))
			{
				using (XmlTextWriter writer = new XmlTextWriter(stringWriter))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();

					// Output shape: a PersistentSelectionInfo root, one Editors element, and one
					// Editor element per kept entry, holding ObjectGuid, Position and Length as
					// text.
					writer.WriteStartElement("PersistentSelectionInfo");
					writer.WriteStartElement("Editors");
					foreach (KeyValuePair<ObjectId, Selection> item in _table)
					{
						// Entries of other projects, and entries whose object no longer exists,
						// are left out of the XML but stay in the table.
						if (item.Key.ProjectHandle == nProjectHandle && APEnvironment.ObjectMgr.ExistsObject(item.Key.ProjectHandle, item.Key.ObjectGuid))
						{
							writer.WriteStartElement("Editor");
							writer.WriteElementString("ObjectGuid", item.Key.ObjectGuid.ToString());
							writer.WriteElementString("Position", item.Value.Position.ToString(CultureInfo.InvariantCulture));
							writer.WriteElementString("Length", item.Value.Length.ToString(CultureInfo.InvariantCulture));
							writer.WriteEndElement();
						}
					}
					writer.WriteEndElement();
					writer.WriteEndElement();

					writer.WriteEndDocument();
				}
			}
			return builder.ToString();
		}

		internal void Load(string stData, int nProjectHandle)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, external resources such as a DTD are not fetched while parsing.
			document.XmlResolver = null;
			document.LoadXml(stData);
			// Expects a root element with an Editors child; if that child is missing, the indexer
			// yields null and this loop throws.
			foreach (XmlNode editorsNode in document.DocumentElement["Editors"].ChildNodes)
			{
				XmlElement editorElement = editorsNode as XmlElement;
				// Only child elements named Editor are read; text, comments and other elements are
				// skipped.
				if (editorElement != null && editorsNode.Name == "Editor")
				{
					// Each Editor needs ObjectGuid, Position and Length children in parseable
					// form, otherwise Load throws partway and keeps the entries already added.
					Guid objectGuid = new Guid(editorElement["ObjectGuid"].InnerText);
					long nPosition = long.Parse(editorElement["Position"].InnerText);
					int nLength = int.Parse(editorElement["Length"].InnerText);
					ObjectId objectId = new ObjectId(nProjectHandle, objectGuid);
					Selection selection = new Selection(nPosition, nLength);
					_table[objectId] = selection;
				}
			}
		}

		/// <summary>
		/// Table key: two ids are equal only when both the project handle and the guid match, and
		/// the hash XORs both parts to agree with that.
		/// </summary>
		private class ObjectId
		{
			internal readonly int ProjectHandle;
			internal readonly Guid ObjectGuid;
			internal ObjectId(int nProjectHandle, Guid objectGuid)
			{
				ProjectHandle = nProjectHandle;
				ObjectGuid = objectGuid;
			}

			public override bool Equals(object obj)
			{
				ObjectId objectId = obj as ObjectId;
				return objectId != null && ProjectHandle == objectId.ProjectHandle && ObjectGuid == objectId.ObjectGuid;
			}
			public override int GetHashCode()
			{
				return ProjectHandle.GetHashCode() ^ ObjectGuid.GetHashCode();
			}
		}

		/// <summary>
		/// Immutable position and length pair; each store puts in a new instance rather than
		/// changing an existing one.
		/// </summary>
		private class Selection
		{
			internal readonly long Position;
			internal readonly int Length;
			internal Selection(long nPosition, int nLength)
			{
				Position = nPosition;
				Length = nLength;
			}
		}

		private readonly LDictionary<ObjectId, Selection> _table = new LDictionary<ObjectId, Selection>();
	}
}
