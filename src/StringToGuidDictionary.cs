/*
 * Maps a string to a Guid; the attributes on the class tie it to the framework's type and storage
 * mechanism. Keys are case-sensitive. The getter throws on a missing key when it unboxes null, and
 * Add throws on a duplicate key.
 */
using System;
using System.Collections;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuidAttribute("{A5838E6D-986E-4f15-B3C3-D1C0E306737D}")]
	[StorageVersionAttribute("3.3.0.0")]
	public class StringToGuidDictionary : DictionaryBase
	{
		public Guid this[string key]
		{
			get { return (Guid)Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public void Add(string key, Guid value)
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
