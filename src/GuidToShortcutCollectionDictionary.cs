/*
 * Maps a Guid to a ShortcutCollection over DictionaryBase's hashtable. The getter returns null for
 * a missing key, the setter adds or replaces, and Add throws on a duplicate key.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace PELTELOR.ElreVia.Frame
{
	internal class GuidToShortcutCollectionDictionary : DictionaryBase
	{
		public ShortcutCollection this[Guid key]
		{
			get { return (ShortcutCollection)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public void Add(Guid key, ShortcutCollection value)
		{
			Dictionary.Add(key, value);
		}

		public bool Contains(Guid key)
		{
			return Dictionary.Contains(key);
		}

		public void Remove(Guid key)
		{
			Dictionary.Remove(key);
		}
	}
}
