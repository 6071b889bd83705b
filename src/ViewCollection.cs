/*
 * Keeps a list of IView objects on top of CollectionBase, with a typed indexer, add, insert,
 * remove and lookups so callers need no casts.
 */
using System;
using System.Collections;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	internal class ViewCollection : CollectionBase 
	{
		/// <summary>
		/// The getter casts the stored object back to IView; indexes are zero-based.
		/// </summary>
		public IView this[int nIndex]
		{
			get
			{
				return (IView)List[nIndex];
			}
			set
			{
				List[nIndex] = value;
			}
		}

		public int Add(IView value)
		{
			return this.List.Add(value);
		}

		public bool Contains(IView value)
		{
			return this.List.Contains(value);
		}

		public int IndexOf(IView value)
		{
			return this.List.IndexOf(value);
		}

		public void Insert(int nIndex, IView value)
		{
			List.Insert(nIndex, value);
		}

		public void Remove(IView value)
		{
			List.Remove(value);
		}

		public void CopyTo(Array array)
		{
			List.CopyTo(array, 0);
		}
	}
}
