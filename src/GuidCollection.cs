/// <summary>
/// A collection of GUIDS.
/// </summary>
namespace PELTELOR.ElreVia.Frame
{
	using System;
	using System.Collections;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// A collection of GUIDs to identify components.
	/// </summary>
	[TypeGuid("{1653DCF1-116C-4f24-B7C8-43548233F9F0}")]
    [StorageVersion("3.3.0.0")]
    public class GuidCollection : CollectionBase
	{
        #region implementation of base class
		/// <summary>
		/// Guids are boxed in the inner list, so Contains, IndexOf and Remove match by value, not
		/// by reference.
		/// </summary>
		public Guid this[int nIndex]
		{
			get { return (Guid)List[nIndex]; }
			set { List[nIndex] = value; }
		}

		public int Add(Guid value)
		{
			return List.Add(value);
		}
		
		public bool Contains(Guid value)
		{
			return List.Contains(value);
		}
		
		public int IndexOf(Guid value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int nIndex, Guid value)
		{
			List.Insert(nIndex, value);
		}

		public void Remove(Guid value)
		{
			List.Remove(value);
		}
        #endregion
        public void Sort()
        {
            // Sorts InnerList directly, which bypasses CollectionBase's change hooks; the order is
            // Guid.CompareTo order.
            InnerList.Sort();
        }
        public int BinarySearch(Guid value)
        {
            // Gives a valid result only after Sort. A missing value returns the complement of its
            // insertion point, so a GUID that sorts before every element returns -1.
            return InnerList.BinarySearch(value);
        }
        public void CopyTo(Array array)
        {
            // Copies to the start of array, which must have room for Count elements and an element
            // type that accepts Guid.
            this.InnerList.CopyTo(array);
        }
    }
}
