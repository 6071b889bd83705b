/*
 * Most-recently-used list of views: Put moves or adds a view to the front, Remove drops it, and
 * enumeration runs from newest to oldest.
 */
using System.Collections;
using System.Collections.Generic;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	internal class ViewHistory : IEnumerable<IView>
	{
		private readonly LList<IView> _list = new LList<IView>();

		internal void Put(IView view)
		{
			// Null views are ignored rather than stored.
			if (view == null)
			{
				return;
			}
			// Removing before inserting makes a repeated Put move the view to the front instead of
			// duplicating it.
			_list.Remove(view);
			_list.Insert(0, view);
		}

		internal void Remove(IView view)
		{
			if (view == null)
			{
				return;
			}
			_list.Remove(view);
		}

		public IEnumerator<IView> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
