/*
 * Keeps an ordered list of command icons on top of CollectionBase and exposes it two ways: through
 * members typed to the concrete CommandIcon, and through an explicit IList<ICommandIcon>
 * implementation for callers that work with the interface. Both ways store into the same inner
 * list through List, so CollectionBase's validation applies to either, and null items are rejected
 * on add, insert and set. The interface path accepts any ICommandIcon, so an element added that
 * way need not be a CommandIcon.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Dialogs;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// A collection of command icons in a command icon manager
    /// </summary>
    [TypeGuid("34659942-711A-46EE-BAAF-A938585DA567")]
    [StorageVersion("3.5.10.0")]
    public class CommandIconCollection : CollectionBase, IList<ICommandIcon>
    {
        #region implementation of base interface
        public CommandIcon this[int index]
        {
            // Throws InvalidCastException if the element at index was stored through the interface
            // members and is not a CommandIcon.
            get { return (CommandIcon)List[index]; }
            set { List[index] = value; }
        }

        ICommandIcon IList<ICommandIcon>.this[int index]
        {
            get { return (ICommandIcon)List[index]; }
            set { List[index] = value; }
        }

        public bool IsReadOnly
        {
            get { return List.IsReadOnly; }
        }

        public int Add(CommandIcon item)
        {
            return List.Add(item);
        }

        public bool Contains(CommandIcon item)
        {
            return List.Contains(item);
        }

        public int IndexOf(CommandIcon item)
        {
            return List.IndexOf(item);
        }

        public void Insert(int index, CommandIcon item)
        {
            List.Insert(index, item);
        }

        public void Remove(CommandIcon item)
        {
            // Goes through CollectionBase, which throws ArgumentException when the item is not in
            // the list; the interface Remove below returns false instead.
            List.Remove(item);
        }
        #endregion

        #region IList<ICommandIcon> Members

        void ICollection<ICommandIcon>.Add(ICommandIcon item)
        {
            List.Add(item);
        }

        void ICollection<ICommandIcon>.Clear()
        {
            List.Clear();
        }

        bool ICollection<ICommandIcon>.Contains(ICommandIcon item)
        {
            return List.Contains(item);
        }

        void ICollection<ICommandIcon>.CopyTo(ICommandIcon[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        int ICollection<ICommandIcon>.Count
        {
            get { return List.Count; }
        }

        bool ICollection<ICommandIcon>.IsReadOnly
        {
            get { return List.IsReadOnly; }
        }

        IEnumerator<ICommandIcon> IEnumerable<ICommandIcon>.GetEnumerator()
        {
            // Casts each element as it is reached. Adding or removing items during a foreach
            // throws InvalidOperationException from the underlying list enumerator.
            foreach (object item in List)
            {
                yield return (ICommandIcon)item;
            }
        }

        int IList<ICommandIcon>.IndexOf(ICommandIcon item)
        {
            return List.IndexOf(item);
        }

        void IList<ICommandIcon>.Insert(int index, ICommandIcon item)
        {
            List.Insert(index, item);
        }

        bool ICollection<ICommandIcon>.Remove(ICommandIcon item)
        {
            // Looks up the index first, so a missing item returns false instead of reaching
            // List.Remove, which would throw; only the first equal item is removed.
            int idx = List.IndexOf(item);
            if (idx >= 0)
            {
                List.RemoveAt(idx);
                return true;
            }
            return false;
        }

        void IList<ICommandIcon>.RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        #endregion

    }
}
