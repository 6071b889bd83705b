// The collection of editors
namespace PELTELOR.ElreVia.Frame
{
	using System;
	using System.Collections;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// Typed wrapper over CollectionBase for IEditor values. Every member goes through List, so
	/// null items are rejected on add, insert and set, and Remove throws ArgumentException for an
	/// editor that is not in the list.
	/// </summary>
	internal class EditorCollection : CollectionBase
	{
		public IEditor this[int nIndex]
		{
			get { return (IEditor)List[nIndex]; }
			set { List[nIndex] = value; }
		}

		public int Add(IEditor value)
		{
			return List.Add(value);
		}
		
		public bool Contains(IEditor value)
		{
			return List.Contains(value);
		}
		
		public int IndexOf(IEditor value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int nIndex, IEditor value)
		{
			List.Insert(nIndex, value);
		}

		public void Remove(IEditor value)
		{
			List.Remove(value);
		}
	}
}
