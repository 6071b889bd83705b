/*
 * Holds a toolbar's items in order on CollectionBase, typed to the concrete ToolbarItem for direct
 * callers and to IToolbarItemBase through an explicit IList implementation. Every member forwards
 * to List, so additions by either route land in one inner list and pass CollectionBase's null
 * check. An IToolbarItemBase that is not a ToolbarItem is accepted by the interface members, but
 * it makes the typed indexer throw InvalidCastException.
 */
namespace PELTELOR.ElreVia.Frame
{
	using System;
	using PELTELOR.ElreVia.Core.Views;
	using System.Collections;
	using System.Collections.Generic;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// A collection of item pictures in a toolbar
    /// </summary>
    [TypeGuid("{3BC3F197-341F-431c-886E-6292B155BC7F}")]
    [StorageVersion("3.3.0.0")]
    public class ToolbarItemCollection : CollectionBase, IList<IToolbarItemBase>
    {
        #region implementation of base interface
        public ToolbarItem this[int nIndex]
        {
            get { return (ToolbarItem)List[nIndex]; }
            set { List[nIndex] = value; }
        }

        public int Add(ToolbarItem value)
        {
            // Returns the index where the item was stored, which equals the Count before the call.
            return List.Add(value);
        }

        public bool Contains(ToolbarItem value)
        {
            return List.Contains(value);
        }

        public int IndexOf(ToolbarItem value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int nIndex, ToolbarItem value)
        {
            List.Insert(nIndex, value);
        }

        public void Remove(ToolbarItem value)
        {
            // Only the first equal item is removed; an item that is not in the list makes
            // CollectionBase throw ArgumentException.
            List.Remove(value);
        }
        #endregion

        #region IList<IToolbarItemBase> Members

        int IList<IToolbarItemBase>.IndexOf(IToolbarItemBase item)
        {
            return List.IndexOf(item);
        }

        void IList<IToolbarItemBase>.Insert(int index, IToolbarItemBase item)
        {
            List.Insert(index, item);
        }

        void IList<IToolbarItemBase>.RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        IToolbarItemBase IList<IToolbarItemBase>.this[int index]
        {
            get { return (IToolbarItemBase)List[index]; }
            set { List[index] = value; }
        }

        void ICollection<IToolbarItemBase>.Add(IToolbarItemBase item)
        {
            List.Add(item);
        }

        void ICollection<IToolbarItemBase>.Clear()
        {
            List.Clear();
        }

        bool ICollection<IToolbarItemBase>.Contains(IToolbarItemBase item)
        {
            return List.Contains(item);
        }

        void ICollection<IToolbarItemBase>.CopyTo(IToolbarItemBase[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        int ICollection<IToolbarItemBase>.Count
        {
            get { return List.Count; }
        }

        bool ICollection<IToolbarItemBase>.IsReadOnly
        {
            get { return List.IsReadOnly; }
        }

        bool ICollection<IToolbarItemBase>.Remove(IToolbarItemBase item)
        {
            // Finds the index first, so a missing item yields false rather than an exception. Null
            // also yields false, because these members never store null items.
            int index = List.IndexOf(item);
            if (index >= 0)
            {
                List.RemoveAt(index);
                return true;
            }

            return false;
        }

        System.Collections.Generic.IEnumerator<IToolbarItemBase> IEnumerable<IToolbarItemBase>.GetEnumerator()
        {
            // Casts each element as the caller iterates; modifying the collection during iteration
            // throws InvalidOperationException.
            foreach (object item in List)
            {
                yield return (IToolbarItemBase) item;
            }
        }

        #endregion
    }
}
