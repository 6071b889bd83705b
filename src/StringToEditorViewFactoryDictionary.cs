/*
 * Maps a string to an editor view factory. Keys use the hashtable's default case-sensitive string
 * equality, and a null key throws. The getter returns null when a key is missing.
 */
using System;
using System.Collections;

using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class StringToEditorViewFactoryDictionary : DictionaryBase
	{
		public IEditorViewFactory this[string key]
		{
			get { return (IEditorViewFactory)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public void Add(string key, IEditorViewFactory value)
		{
			Dictionary.Add(key, value);
		}

		public bool Contains(string key)
		{
			return Dictionary.Contains(key);
		}

		public void Remove(string key)
		{
			Dictionary.Remove(key);
		}
	}
}
