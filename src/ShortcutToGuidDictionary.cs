/*
 * Maps a Shortcut to a Guid. Because Guid is a value type, the getter throws on a missing key when
 * it unboxes null. Add throws on a duplicate key.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{
	internal class ShortcutToGuidDictionary : DictionaryBase
	{
		public Guid this[Shortcut key]
		{
			get { return (Guid)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public void Add(Shortcut key, Guid value)
		{
			Dictionary.Add(key, value);
		}

		public bool Contains(Shortcut key)
		{
			return Dictionary.Contains(key);
		}

		public void Remove(Shortcut key)
		{
			Dictionary.Remove(key);
		}
	}
}
