/*
 * A typed list of Shortcut values boxed into CollectionBase's inner list. Duplicates are allowed,
 * and Add returns the new index. Remove takes out only the first equal entry and throws
 * ArgumentException when none exists.
 */
using System;
using System.Collections;

using System.Windows.Forms;

namespace PELTELOR.ElreVia.Frame
{

	internal class ShortcutCollection : CollectionBase
	{
		public Shortcut this[int nIndex]
		{
			get { return (Shortcut)List[nIndex]; }
			set { List[nIndex] = value; }
		}

		public int Add(Shortcut value)
		{
			return List.Add(value);
		}

		public bool Contains(Shortcut value)
		{
			return List.Contains(value);
		}

		public int IndexOf(Shortcut value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int nIndex, Shortcut value)
		{
			List.Insert(nIndex, value);
		}

		public void Remove(Shortcut value)
		{
			List.Remove(value);
		}
	}

}
