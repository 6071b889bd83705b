using System;
using System.Collections.Generic;
using System.Text;

using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Remembers which editor view factory was found for an object type and its embedded types,
	/// null included. The cache is emptied whenever the view factory manager's default editor view
	/// factories change.
	/// </summary>
	internal class ViewFactoryCache
	{
		internal ViewFactoryCache(IViewFactoryManager viewFactoryMgr)
		{
			if (viewFactoryMgr == null)
				throw new ArgumentNullException("viewFactoryMgr");

			ViewFactoryManager ownViewFactoryMgr = viewFactoryMgr as ViewFactoryManager;
			if (ownViewFactoryMgr != null)
			{
				ownViewFactoryMgr.DefaultEditorViewFactoryChanged += new EventHandler(OnDefaultEditorViewFactoryChanged);
			}
		}

		internal bool TryGetCached(Type objectType, Type[] embeddedObjectTypes, out IEditorViewFactory factory)
		{
			return _cache.TryGetValue(MakeTypeString(objectType, embeddedObjectTypes), out factory);
		}

		/// <summary>
		/// A later entry for the same types replaces the earlier one.
		/// </summary>
		internal void Add(IEditorViewFactory factoryOrNull, Type objectType, Type[] embeddedObjectTypes)
		{
			_cache[MakeTypeString(objectType, embeddedObjectTypes)] = factoryOrNull;
		}

		private void OnDefaultEditorViewFactoryChanged(object sender, EventArgs e)
		{
			_cache.Clear();
		}

		/// <summary>
		/// The same key as ViewFactoryManager's: type A.B with embedded C.D and E.F gives
		/// "A.B/C.D,E.F".
		/// </summary>
		private static string MakeTypeString(Type objectType, Type[] embeddedObjectTypes)
		{
			StringBuilder sb = new StringBuilder();
			if (objectType != null)
			{
				sb.Append(objectType.FullName);
			}
			if (embeddedObjectTypes != null)
			{
				for (int i = 0; i < embeddedObjectTypes.Length; i++)
				{
					sb.Append(i == 0 ? '/' : ',');
					sb.Append(embeddedObjectTypes[i].FullName);
				}
			}
			return sb.ToString();
		}

		private readonly Dictionary<string, IEditorViewFactory> _cache = new Dictionary<string, IEditorViewFactory>();
	}
}
