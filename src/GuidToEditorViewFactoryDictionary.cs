/*
 * Maps a Guid to an editor view factory over DictionaryBase's hashtable. The getter returns null
 * for a missing key, Add throws on a duplicate key, and Keys and Values expose the underlying
 * hashtable's collections.
 */
using System;
using System.Collections;

using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class GuidToEditorViewFactoryDictionary : DictionaryBase
	{
		public IEditorViewFactory this[Guid key]
		{
			get { return (IEditorViewFactory)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public void Add(Guid key, IEditorViewFactory value)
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

		public ICollection Keys
		{
			get { return Dictionary.Keys; }
		}

		public ICollection Values
		{
			get { return Dictionary.Values; }
		}	
	}
}
