/*
 * Two read-only leaf rows for a tree-table control, each holding a name, description, mandatory
 * and unique flags and an alias taken once in its constructor. A grid reads the stored values by
 * column index through GetValue. The second class adds a default-value column, which shifts its
 * description one column right. Neither row has children or a parent, and any attempt to edit or
 * reorder throws.
 */
using System;

using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Frame
{
	internal class SwitchTreeTableNode : ITreeTableNode
	{
		private string _name;
		private string _description;
		private bool _mandatory;
		private bool _unique;
		private string _aliasFor;
		
		public SwitchTreeTableNode(string name, string description, bool mandatory, bool unique, string aliasFor)
		{
			_name = name; 
			_description = description;
			_mandatory = mandatory; 
			_unique = unique;
			_aliasFor = aliasFor;
		}
		
		#region ITreeTableNode Members
		public ITreeTableNode GetChild(int nIndex)
		{
			// ChildCount is 0, so every index is out of range.
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			// Returns -1 (not found) for any node, since this row never has children.
			return -1;
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		/// <summary>
		/// Column map: 0 name, 1 unique, 2 mandatory, 3 alias, 4 description. The flags come back
		/// as boxed bools, and any other index, such as 5 or -1, throws.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				case 0:
					return _name;
				case 1:
					return _unique;
				case 2:
					return _mandatory;
				case 3:
					return _aliasFor;
				case 4:
					return _description;
				default:
					throw new ArgumentOutOfRangeException("Out of range nColumnIndex");
			}
		}

		public void SetValue(int nColumnIndex, object value)
		{
			// IsEditable is false for every column, so a caller that checks it first never gets
			// here.
			throw new InvalidOperationException("This node is read-only.");
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			throw new ArgumentOutOfRangeException("nIndex1");
		}

		public bool HasChildren
		{
			get 
			{
				return false;
			}
		}

		public int ChildCount
		{
			get 
			{
				return 0;
			}
		}

		public ITreeTableNode Parent
		{
			get 
			{
				// The row keeps no reference to its container, so it always reports no parent.
				return null;
			}
		}
		#endregion
	}
	
	internal class OptionTreeTableNode : ITreeTableNode
	{
		private string _name;
		private string _description;
		private bool _mandatory;
		private bool _unique;
		private string _aliasFor;
        private string _defaultValue; 
 
		public OptionTreeTableNode(string name, string description, bool mandatory, bool unique, string aliasFor, string defaultValue)
		{
			_name = name; 
			_description = description;
			_mandatory = mandatory; 
			_unique = unique;
			_aliasFor = aliasFor;
            _defaultValue = defaultValue;
		}
		
		#region ITreeTableNode Members
		public ITreeTableNode GetChild(int nIndex)
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		/// <summary>
		/// Columns 0 to 3 match SwitchTreeTableNode, but column 4 is the default value and 5 is the
		/// description, so index 4 means different data in the two classes.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			switch (nColumnIndex)
			{
				case 0:
					return _name;
				case 1:
					return _unique;
				case 2:
					return _mandatory;
				case 3:
					return _aliasFor;
                case 4:
					return _defaultValue;
				case 5:
					return _description;
				default:
					throw new ArgumentOutOfRangeException("Out of range nColumnIndex");
			}
		}

		public void SetValue(int nColumnIndex, object value)
		{
			throw new InvalidOperationException("This node is read-only.");
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
			throw new ArgumentOutOfRangeException("nIndex1");
		}

		public bool HasChildren
		{
			get 
			{
				return false;
			}
		}

		public int ChildCount
		{
			get 
			{
				return 0;
			}
		}

		public ITreeTableNode Parent
		{
			get 
			{
				return null;
			}
		}
		#endregion
	}
}
