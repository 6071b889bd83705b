/*
 * Keeps each MenuItem's Owner in step with the MenuItemCollection that holds it, by subscribing
 * static handlers to the collection's change events. Inserting an item makes the collection its
 * Owner. Removing or clearing items sets their Owner to null, and replacing an item does both, for
 * the old and the new item.
 */
using System;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Hack to ensure that menu items in menu item collections
	/// have their owner fields set appropriately.
	/// </summary>
	internal abstract class SetAndReleaseMenuItemOwner
	{
		public static void Handle(MenuItemCollection collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");

			// Each call adds another set of handlers, and nothing here removes them.
			collection.Cleared += new ClearedEventHandler(SetAndReleaseMenuItemOwner.OnCleared);
			collection.Inserted += new InsertedEventHandler(SetAndReleaseMenuItemOwner.OnInserted);
			collection.Removed += new RemovedEventHandler(SetAndReleaseMenuItemOwner.OnRemoved);
			collection.Set += new SetEventHandler(SetAndReleaseMenuItemOwner.OnSet);
		}

		private static void OnCleared(CollectionWithEvents sender, object[] values)
		{
			foreach (object value in values)
				((MenuItem)value).Owner = null;
		}

		private static void OnInserted(CollectionWithEvents sender, int nIndex, object value)
		{
			((MenuItem)value).Owner = (MenuItemCollection)sender;
		}

		private static void OnRemoved(CollectionWithEvents sender, int nIndex, object value)
		{
			((MenuItem)value).Owner = null;
		}

		private static void OnSet(CollectionWithEvents sender, int nIndex, object oldValue, object newValue)
		{
			((MenuItem)oldValue).Owner = null;
			((MenuItem)newValue).Owner = (MenuItemCollection)sender;
		}
	}
}
