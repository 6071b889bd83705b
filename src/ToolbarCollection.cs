/*
 * Keeps toolbars in order on top of CollectionBase, exposing them through members typed to the
 * concrete Toolbar and through an explicit IList<IToolbar> implementation. Both routes share the
 * inner list through List, so CollectionBase rejects null on add, insert and set either way. An
 * IToolbar that is not a Toolbar can be added through the interface members, and it then makes the
 * typed indexer throw InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
    [TypeGuid("{5A0B8E34-8215-4978-A9FF-D487ABEC7488}")]
    [StorageVersion("3.3.0.0")]
    public class ToolbarCollection : CollectionBase, IList<IToolbar>
    {
        #region implementation of base interface
        public Toolbar this[int nIndex]
        {
            get { return (Toolbar)List[nIndex]; }
            set { List[nIndex] = value; }
        }

        public int Add(Toolbar value)
        {
            return List.Add(value);
        }

        public bool Contains(Toolbar value)
        {
            return List.Contains(value);
        }

        public int IndexOf(Toolbar value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int nIndex, Toolbar value)
        {
            List.Insert(nIndex, value);
        }

        public void Remove(Toolbar value)
        {
            // CollectionBase throws ArgumentException if value is not present; the interface
            // Remove gives a true or false result instead.
            List.Remove(value);
        }
        #endregion

        #region IList<IToolbar> Members

        int IList<IToolbar>.IndexOf(IToolbar item)
        {
            return List.IndexOf(item);
        }

        void IList<IToolbar>.Insert(int index, IToolbar item)
        {
            List.Insert(index, item);
        }

        void IList<IToolbar>.RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        IToolbar IList<IToolbar>.this[int index]
        {
            get { return (IToolbar)List[index]; }
            set { List[index] = value; }
        }

        void ICollection<IToolbar>.Add(IToolbar item)
        {
            List.Add(item);
        }

        void ICollection<IToolbar>.Clear()
        {
            List.Clear();
        }

        bool ICollection<IToolbar>.Contains(IToolbar item)
        {
            return List.Contains(item);
        }

        void ICollection<IToolbar>.CopyTo(IToolbar[] array, int arrayIndex)
        {
            // Copies into a typed array, so an element that is not an IToolbar makes the copy fail
            // with an exception.
            List.CopyTo(array, arrayIndex);
        }

        int ICollection<IToolbar>.Count
        {
            get { return List.Count; }
        }

        bool ICollection<IToolbar>.IsReadOnly
        {
            get { return List.IsReadOnly; }
        }

        bool ICollection<IToolbar>.Remove(IToolbar item)
        {
            // Checking the index first turns a missing toolbar into a false result instead of the
            // ArgumentException that List.Remove would throw.
            int index = ((IList<IToolbar>)this).IndexOf(item);
            if (index >= 0)
            {
                List.RemoveAt(index);
                return true;
            }
            return false;
        }

        IEnumerator<IToolbar> IEnumerable<IToolbar>.GetEnumerator()
        {
            // The cast runs for each element as enumeration reaches it; changing the collection
            // during the loop throws InvalidOperationException.
            foreach (object item in List)
            {
                yield return (IToolbar) item;
            }
        }

        #endregion
    }
}
