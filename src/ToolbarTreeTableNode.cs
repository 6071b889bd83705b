/*
 * Represents one toolbar as a root row of the customization tree. Its child rows are built from
 * the toolbar's items, and its label shows the name plus a hidden marker. Parent always returns
 * null, which is how ToolbarTreeTableModel tells toolbar rows apart. The model edits the child
 * list through InsertChild and RemoveChildAt while it keeps the toolbar's items in step.
 */
using System;
using System.Drawing;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	internal class ToolbarTreeTableNode : ITreeTableNode
	{
		static ToolbarTreeTableNode()
		{
			// Loaded once in the static constructor, so every toolbar row shares one image.
			IMAGE = Bitmap.FromHicon(APEnvironment.Engine.ResourceManager.GetIcon(typeof(ToolbarTreeTableNode), "PELTELOR.ElreVia.Frame.Resources.PopupMenu.ico").Handle);
		}

		private ToolbarTreeTableModel _model;

		#region Construction
		internal ToolbarTreeTableNode(ToolbarTreeTableModel model, Toolbar toolbar)
		{
			if (model == null) throw new ArgumentNullException("model");
			if (toolbar == null) throw new ArgumentNullException("toolbar");

			_model = model;
			_toolbar = toolbar;

			_childNodes = new LList<ITreeTableNode>();
			// Items for which the model makes no node are skipped, and a trailing append row is
			// added. As a result, even an empty toolbar has one child and HasChildren is true.
			foreach (ToolbarItem item in _toolbar.Items)
			{
				ITreeTableNode node = ToolbarTreeTableModel.CreateTreeTableNode(this, item);
				if (node != null)
					_childNodes.Add(node);
			}
			_childNodes.Add(new EmptyForAppendTreeTableNode(this, false));
		}
		#endregion

		#region Properties
		internal Toolbar Toolbar
		{
			get { return _toolbar; }
		}
		#endregion

		#region Data and child nodes
		private Toolbar _toolbar;
		private LList<ITreeTableNode> _childNodes;

		internal void InsertChild(int index, ITreeTableNode node)
		{
			_childNodes.Insert(index, node);
		}

		internal void RemoveChildAt(int index)
		{
			_childNodes.RemoveAt(index);
		}
		#endregion

		#region ITreeTableNode Members
		public int ChildCount
		{
			get { return _childNodes.Count; }
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			return _childNodes[nIndex];
		}

		public int GetIndex(ITreeTableNode node)
		{
			return _childNodes.IndexOf(node);
		}

		public object GetValue(int nColumnIndex)
		{
			string text = _toolbar.Name;
			// A hidden toolbar shows the Hidden text in brackets after its name.
			if (!_toolbar.Visible)
				text += string.Format(" [{0}]", Strings.Hidden);
			return new IconLabelTreeTableViewCellData(IMAGE, text);
		}

		private static Image IMAGE;

		public bool HasChildren
		{
			get { return _childNodes.Count > 0; }
		}

		public bool IsEditable(int nColumnIndex)
		{
			return true;
		}

		public ITreeTableNode Parent
		{
			get { return null; }
		}

		public void SetValue(int nColumnIndex, object value)
		{
			IconLabelTreeTableViewCellData cell = value as IconLabelTreeTableViewCellData;
			// A value that is not a cell with a non-empty string label is rejected by throwing
			// with the name-required message. Otherwise the toolbar is renamed and the model is
			// told that this row changed.
			if (cell == null ||
				!(cell.Label is string) ||
				string.IsNullOrEmpty((string)cell.Label))
				throw new ApplicationException(Strings.ToolbarNameRequired);
			_toolbar.Name = (string)cell.Label;
			_model.RaiseChanged(new TreeTableModelEventArgs(null, -1, this));
		}
		
		public void SwapChildren(int nIndex1, int nIndex2)
		{ }
		#endregion
	}
}
