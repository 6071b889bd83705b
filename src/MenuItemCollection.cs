/*
 * Holds the items of a popup menu in order, together with a reference to a PopupMenuItem in
 * Parent. Items can be reached through members typed to the concrete MenuItem and through an
 * explicit IList<IMenuItemBase> implementation; both read and write the same List inherited from
 * CollectionWithEvents. The interface members accept any IMenuItemBase, so the typed indexer's
 * cast to MenuItem fails with InvalidCastException for an element added that way that is not a
 * MenuItem.
 */
namespace PELTELOR.ElreVia.Frame
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.Utilities;

    /// <summary>
    /// A collection of menu items in a popup menu
    /// </summary>
    [TypeGuid("{ECFE37EE-799A-4726-8A90-4A469D277E8D}")]
    [StorageVersion("3.3.0.0")]
    public class MenuItemCollection : CollectionWithEvents, IList<IMenuItemBase>
    {
        private PopupMenuItem _parent;

        /// <summary>
        /// A plain stored reference; this class neither sets it nor passes it on to the items it
        /// holds.
        /// </summary>
        public PopupMenuItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        #region implementation of base interface
        public MenuItem this[int nIndex]
        {
            get { return (MenuItem)List[nIndex]; }
            set { List[nIndex] = value; }
        }

        public int Add(MenuItem value)
        {
            return List.Add(value);
        }

        public bool Contains(MenuItem value)
        {
            return List.Contains(value);
        }

        public int IndexOf(MenuItem value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int nIndex, MenuItem value)
        {
            List.Insert(nIndex, value);
        }

        public void Remove(MenuItem value)
        {
            List.Remove(value);
        }
        #endregion

        #region IList<IMenuItemBase> Members

        int IList<IMenuItemBase>.IndexOf(IMenuItemBase item)
        {
            return List.IndexOf(item);
        }

        void IList<IMenuItemBase>.Insert(int index, IMenuItemBase item)
        {
            List.Insert(index, item);
        }

        void IList<IMenuItemBase>.RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        IMenuItemBase IList<IMenuItemBase>.this[int index]
        {
            get { return (IMenuItemBase)List[index]; }
            set { List[index] = value; }
        }

        void ICollection<IMenuItemBase>.Add(IMenuItemBase item)
        {
            List.Add(item);
        }

        void ICollection<IMenuItemBase>.Clear()
        {
            List.Clear();
        }

        bool ICollection<IMenuItemBase>.Contains(IMenuItemBase item)
        {
            return List.Contains(item);
        }

        void ICollection<IMenuItemBase>.CopyTo(IMenuItemBase[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        int ICollection<IMenuItemBase>.Count
        {
            get { return List.Count; }
        }

        bool ICollection<IMenuItemBase>.IsReadOnly
        {
            get { return List.IsReadOnly; }
        }

        bool ICollection<IMenuItemBase>.Remove(IMenuItemBase item)
        {
            // The index is looked up through the interface IndexOf, which is List.IndexOf. A
            // missing item therefore returns false without any remove call on List, and only the
            // first equal item is removed.
            int index = ((IList<IMenuItemBase>)this).IndexOf(item);
            if (index >= 0)
            {
                List.RemoveAt(index);
                return true;
            }
            return false;
        }

        IEnumerator<IMenuItemBase> IEnumerable<IMenuItemBase>.GetEnumerator()
        {
            // Casts each element only when enumeration reaches it.
            foreach (object item in List)
            {
                yield return (IMenuItemBase)item;
            }
        }

        #endregion
    }
}
