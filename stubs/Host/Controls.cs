// Stand-in for the host's controls libraries (PELTELOR.ElreVia.Controls.*, PELTELOR.ElreVia.ControlsContrib.*): the
// tree table view with its model, nodes, renderers and editors, the progress control, the lengthy operation window
// contract, and the small dialog, UI, color, shortcut and message box helpers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.Controls
{
	internal static class ControlsNamespace { }
}

namespace PELTELOR.ElreVia.Controls.Collections
{
	internal static class ControlsCollectionsNamespace { }
}

namespace PELTELOR.ElreVia.Controls.MessageBoxes
{
	public static class DisplayMessage
	{
		/// <summary>Caption of the library's message boxes.</summary>
		public static string Caption { get; set; }
	}
}

namespace PELTELOR.ElreVia.Controls.CommandBar
{
	public static class CommandBar
	{
		/// <summary>Display text of a shortcut, e.g. "Ctrl+S".</summary>
		public static string GetShortcutText(Shortcut shortcut)
		{
			if (shortcut == Shortcut.None)
				return string.Empty;
			return new KeysConverter().ConvertToString((Keys)shortcut);
		}
	}
}

namespace PELTELOR.ElreVia.ControlsContrib.Common
{
	public static class ColorHelper
	{
		/// <summary>The light selection color of menus: three tenths of the highlight color on the window color.</summary>
		public static Color GetVSNetSelectionColor()
		{
			Color h = SystemColors.Highlight, w = SystemColors.Window;
			return Color.FromArgb((h.R * 3 + w.R * 7) / 10, (h.G * 3 + w.G * 7) / 10, (h.B * 3 + w.B * 7) / 10);
		}
	}
}

namespace PELTELOR.ElreVia.Controls.Common
{
	/// <summary>Remembers the bounds and maximized state of dialogs by id; LoadStates/SaveStates carry them over sessions.</summary>
	public static class DialogHelper
	{
		private const string STATES = "States";
		private static readonly Dictionary<Guid, Rectangle> s_bounds = new Dictionary<Guid, Rectangle>();
		private static readonly Dictionary<Guid, bool> s_maximized = new Dictionary<Guid, bool>();

		/// <summary>Gives the form the bounds and state it had when StoreState was last called with the same id.</summary>
		public static void RestoreStateWithPosition(Form form, Guid id)
		{
			Rectangle bounds;
			if (form == null || !s_bounds.TryGetValue(id, out bounds))
				return;
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = bounds;
			Controls.UIHelper.AssureFormIsVisibleOnScreen(form);
			if (s_maximized[id])
				form.WindowState = FormWindowState.Maximized;
		}

		public static void StoreState(Form form, Guid id)
		{
			if (form == null)
				return;
			s_bounds[id] = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			s_maximized[id] = form.WindowState == FormWindowState.Maximized;
		}

		/// <summary>Reads the states written by SaveStates (one string value "id=x,y,w,h,maximized;...").</summary>
		public static void LoadStates(IOptionKey key)
		{
			if (key == null || !key.HasValue(STATES, typeof(string)))
				return;
			foreach (string entry in ((string)key[STATES]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = entry.Split('=', ',');
				Guid id;
				int x, y, w, h;
				bool bMaximized;
				if (parts.Length == 6 && Guid.TryParse(parts[0], out id) && int.TryParse(parts[1], out x) && int.TryParse(parts[2], out y)
					&& int.TryParse(parts[3], out w) && int.TryParse(parts[4], out h) && bool.TryParse(parts[5], out bMaximized))
				{
					s_bounds[id] = new Rectangle(x, y, w, h);
					s_maximized[id] = bMaximized;
				}
			}
		}

		public static void SaveStates(IOptionKey key)
		{
			if (key == null)
				return;
			List<string> entries = new List<string>();
			foreach (KeyValuePair<Guid, Rectangle> kvp in s_bounds)
				entries.Add(string.Format(CultureInfo.InvariantCulture, "{0}={1},{2},{3},{4},{5}", kvp.Key, kvp.Value.X, kvp.Value.Y, kvp.Value.Width, kvp.Value.Height, s_maximized[kvp.Key]));
			key[STATES] = string.Join(";", entries);
		}
	}
}

namespace PELTELOR.ElreVia.Controls.Controls
{
	public static class UIHelper
	{
		/// <summary>The focused control of the active form and its parents, innermost first, that are a T.</summary>
		public static IEnumerable<T> GetFocusedUiElements<T>()
		{
			List<Control> chain = new List<Control>();
			Control control = Form.ActiveForm;
			while (control != null)
			{
				chain.Insert(0, control);
				ContainerControl container = control as ContainerControl;
				control = container != null ? container.ActiveControl : null;
			}
			foreach (Control c in chain)
				if (c is T)
					yield return (T)(object)c;
		}

		/// <summary>Moves the form to the primary screen if no screen shows any of it.</summary>
		public static void AssureFormIsVisibleOnScreen(Form form)
		{
			if (form.Width < 100 || form.Height < 50)
				form.Bounds = Screen.PrimaryScreen.WorkingArea;
			foreach (Screen screen in Screen.AllScreens)
				if (screen.WorkingArea.IntersectsWith(form.Bounds))
					return;
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			form.Location = new Point(area.Left + Math.Max(0, (area.Width - form.Width) / 2), area.Top + Math.Max(0, (area.Height - form.Height) / 2));
		}
	}

	public delegate TResult LengthyAction<TCallback, TResult>(TCallback callback);

	public delegate TResult AbortAction<TInput, TResult>(TInput input);

	public class LengthyOperationWindowConfiguration
	{
		public string LocalizedHint { get; set; }
		public int DesiredWidth { get; set; }
		public int DesiredHeight { get; set; }
	}

	public interface ILengthyOperationWindow
	{
		T StartProgressAndShowDialog<T>(Form owner, LengthyAction<IProgressCallback, T> lengthyAction, AbortAction<T, T> onAbort, LengthyOperationWindowConfiguration optionalConfiguration = null);
	}

	/// <summary>A task label, a progress bar and an abort button.</summary>
	public class ProgressControl : UserControl
	{
		private readonly Label _taskLabel = new Label { Dock = DockStyle.Top, AutoEllipsis = true };
		private readonly ProgressBar _progressBar = new ProgressBar { Dock = DockStyle.Top };
		private readonly Button _abortButton = new Button { Dock = DockStyle.Right, Text = "Abort" };
		private string _task = string.Empty;

		public ProgressControl()
		{
			_abortButton.Click += delegate { Aborting = true; _abortButton.Enabled = false; };
			Controls.Add(_progressBar);
			Controls.Add(_taskLabel);
			Controls.Add(_abortButton);
		}

		public bool Abortable
		{
			get { return _abortButton.Visible; }
			set { _abortButton.Visible = value; }
		}

		public bool Aborting { get; private set; }

		public ProgressBarStyle Style
		{
			get { return _progressBar.Style; }
			set { _progressBar.Style = value; }
		}

		public void NextTask(string stTask, int nItemsTotal, string stItemsUnit)
		{
			_task = stTask ?? string.Empty;
			_taskLabel.Text = _task;
			_progressBar.Maximum = Math.Max(nItemsTotal, 0);
			_progressBar.Value = 0;
			Application.DoEvents();
		}

		public void TaskProgress(string stItem)
		{
			TaskProgress(stItem, 1);
		}

		public void TaskProgress(string stItem, int nItemsCompletedIncrement)
		{
			_taskLabel.Text = string.IsNullOrEmpty(stItem) ? _task : _task + ": " + stItem;
			_progressBar.Value = Math.Max(0, Math.Min(_progressBar.Maximum, _progressBar.Value + nItemsCompletedIncrement));
			Application.DoEvents();
		}

		public void Finish()
		{
			_progressBar.Value = _progressBar.Maximum;
			Application.DoEvents();
		}
	}

	/// <summary>A row of a tree table model.</summary>
	public interface ITreeTableNode
	{
		ITreeTableNode Parent { get; }
		int ChildCount { get; }
		bool HasChildren { get; }
		ITreeTableNode GetChild(int nIndex);
		int GetIndex(ITreeTableNode node);
		object GetValue(int nColumnIndex);
		void SetValue(int nColumnIndex, object value);
		bool IsEditable(int nColumnIndex);
		void SwapChildren(int nIndex1, int nIndex2);
	}

	public class TreeTableModelEventArgs : EventArgs
	{
		public TreeTableModelEventArgs(ITreeTableNode parentNode, int nIndex, ITreeTableNode node)
		{
			ParentNode = parentNode;
			Index = nIndex;
			Node = node;
		}

		public ITreeTableNode ParentNode { get; }
		public int Index { get; }
		public ITreeTableNode Node { get; }
	}

	public interface ITreeTableViewRenderer
	{
		void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g);
	}

	public interface ITreeTableViewEditor { }

	/// <summary>The columns and root nodes behind an AbstractTreeTableModel; every change tells the views through Changed.</summary>
	public class DefaultTreeTableModel
	{
		private readonly List<Column> _columns = new List<Column>();
		private readonly RootNode _sentinel = new RootNode();

		internal event EventHandler Changed;

		/// <summary>The invisible parent of the root nodes.</summary>
		public ITreeTableNode Sentinel { get { return _sentinel; } }

		public void AddColumn(string stText, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			InsertColumn(_columns.Count, stText, alignment, renderer, editor, bEditable);
		}

		public void InsertColumn(int nIndex, string stText, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			_columns.Insert(nIndex, new Column { Text = stText ?? string.Empty, Alignment = alignment, Renderer = renderer ?? LabelTreeTableViewRenderer.NormalString, Editor = editor, Editable = bEditable });
			OnChanged();
		}

		public void AddRootNode(ITreeTableNode node) { _sentinel.Children.Add(node); OnChanged(); }
		public void InsertRootNode(int nIndex, ITreeTableNode node) { _sentinel.Children.Insert(nIndex, node); OnChanged(); }
		public void RemoveRootNode(int nIndex) { _sentinel.Children.RemoveAt(nIndex); OnChanged(); }
		public void ClearRootNodes() { _sentinel.Children.Clear(); OnChanged(); }

		internal int ColumnCount { get { return _columns.Count; } }
		internal Column GetColumn(int nColumnIndex) { return _columns[nColumnIndex]; }
		internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

		internal class Column
		{
			public string Text;
			public HorizontalAlignment Alignment;
			public ITreeTableViewRenderer Renderer;
			public ITreeTableViewEditor Editor;
			public bool Editable;
		}

		private class RootNode : ITreeTableNode
		{
			public readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();
			public ITreeTableNode Parent { get { return null; } }
			public int ChildCount { get { return Children.Count; } }
			public bool HasChildren { get { return Children.Count > 0; } }
			public ITreeTableNode GetChild(int nIndex) { return Children[nIndex]; }
			public int GetIndex(ITreeTableNode node) { return Children.IndexOf(node); }
			public object GetValue(int nColumnIndex) { return null; }
			public void SetValue(int nColumnIndex, object value) { }
			public bool IsEditable(int nColumnIndex) { return false; }

			public void SwapChildren(int nIndex1, int nIndex2)
			{
				ITreeTableNode node = Children[nIndex1];
				Children[nIndex1] = Children[nIndex2];
				Children[nIndex2] = node;
			}
		}
	}

	/// <summary>Base of the plug-in's tree table models: columns and root nodes live in UnderlyingModel; Raise* makes the views show the change.</summary>
	public abstract class AbstractTreeTableModel
	{
		private readonly DefaultTreeTableModel _underlyingModel = new DefaultTreeTableModel();

		public DefaultTreeTableModel UnderlyingModel { get { return _underlyingModel; } }

		public ITreeTableNode Sentinel { get { return _underlyingModel.Sentinel; } }

		/// <summary>Reports a node inserted below e.ParentNode at e.Index.</summary>
		public void RaiseInserted(TreeTableModelEventArgs e) { _underlyingModel.OnChanged(); }

		/// <summary>Reports a node removed from below e.ParentNode at e.Index.</summary>
		public void RaiseRemoved(TreeTableModelEventArgs e) { _underlyingModel.OnChanged(); }

		/// <summary>Reports a changed node.</summary>
		public void RaiseChanged(TreeTableModelEventArgs e) { _underlyingModel.OnChanged(); }
	}

	public enum CellBoundsPortion { Entire }

	/// <summary>A row of a TreeTableView, standing for one node of its model.</summary>
	public class TreeTableViewNode
	{
		internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode)
		{
			View = view;
			ModelNode = modelNode;
		}

		internal ITreeTableNode ModelNode { get; }
		internal TreeTableViewNode ParentNode;
		internal int Depth;
		/// <summary>Index among the shown rows; -1 while a collapsed parent hides the node.</summary>
		internal int Row = -1;
		internal int Generation;
		internal bool Expanded;
		internal bool SelectedState;

		public TreeTableView View { get; }

		public bool Selected
		{
			get { return SelectedState; }
			set { View.SetSelected(this, value); }
		}

		/// <summary>The values of the node's cells, one per column.</summary>
		public object[] CellValues
		{
			get
			{
				int nCount = View.Model != null ? View.Model.UnderlyingModel.ColumnCount : 0;
				object[] values = new object[nCount];
				for (int i = 0; i < nCount; i++)
					values[i] = ModelNode.GetValue(i);
				return values;
			}
		}

		public void Focus(int nColumnIndex) { View.SetFocusedNode(this); }
		public void EnsureVisible(int nColumnIndex) { View.EnsureNodeVisible(this); }
		public void BeginEdit(int nColumnIndex) { View.BeginEdit(this, nColumnIndex); }
		public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion) { return View.GetCellBounds(this, nColumnIndex); }
	}

	public interface ITreeTableViewEventListener
	{
		void OnBeginEdit(object sender);
		void OnEndEdit(object sender);
		bool ShallOpenToolTip();
	}

	/// <summary>
	/// Shows an AbstractTreeTableModel as a table whose first column is a tree, drawn by the columns' renderers: an optional
	/// header, plus/minus glyphs, selection by mouse and keyboard, in-place edit of editable cells (a text box, or a click
	/// that toggles a check box), scroll bars. Any change of the model marks the rows for a rebuild.
	/// </summary>
	public class TreeTableView : UserControl
	{
		private static readonly List<ITreeTableViewEventListener> s_listeners = new List<ITreeTableViewEventListener>();
		private readonly Dictionary<ITreeTableNode, TreeTableViewNode> _viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>();
		private readonly List<TreeTableViewNode> _all = new List<TreeTableViewNode>();
		private readonly List<TreeTableViewNode> _rows = new List<TreeTableViewNode>();
		private readonly VScrollBar _vScroll = new VScrollBar { Dock = DockStyle.Right, Visible = false, TabStop = false };
		private readonly EditBox _editBox = new EditBox { BorderStyle = BorderStyle.FixedSingle };
		private AbstractTreeTableModel _model;
		private int[] _widths = new int[0];
		private bool _bDirty = true;
		private int _nGeneration;
		private TreeTableViewNode _focused, _anchor, _editNode;
		private int _nEditColumn;
		private object _editValue;
		private Point _lastMouseDown;

		public TreeTableView()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			_vScroll.ValueChanged += delegate { EndEdit(true); Invalidate(); };
			_editBox.KeyDown += OnEditBoxKeyDown;
			_editBox.Leave += delegate { EndEdit(true, true); };
			// The box is part of the tree: focus that leaves it for another control leaves the tree, after the edit ended.
			_editBox.LostFocus += delegate { EndEdit(true, true); if (!ContainsFocus) OnLostFocus(EventArgs.Empty); };
			Controls.Add(_vScroll);
		}

		public static void RegisterEventListener(ITreeTableViewEventListener listener)
		{
			if (listener != null && !s_listeners.Contains(listener))
				s_listeners.Add(listener);
		}

		public event EventHandler SelectionChanged;

		public AbstractTreeTableModel Model
		{
			get { return _model; }
			set
			{
				EndEdit(false);
				bool bHadSelection = _model != null && SelectedNodes.Count > 0;
				if (_model != null)
					_model.UnderlyingModel.Changed -= OnModelChanged;
				_model = value;
				if (_model != null)
					_model.UnderlyingModel.Changed += OnModelChanged;
				_viewNodes.Clear();
				_focused = _anchor = null;
				_vScroll.Value = 0;
				OnModelChanged(this, EventArgs.Empty);
				if (bHadSelection)
					OnSelectionChanged();
			}
		}

		/// <summary>The root rows.</summary>
		public IList<TreeTableViewNode> Nodes
		{
			get
			{
				EnsureRows();
				return _all.FindAll(node => node.ParentNode == null).AsReadOnly();
			}
		}

		/// <summary>The selected rows, top to bottom.</summary>
		public IList<TreeTableViewNode> SelectedNodes
		{
			get
			{
				EnsureRows();
				return _all.FindAll(node => node.SelectedState).AsReadOnly();
			}
		}

		public ITreeTableNode GetModelNode(TreeTableViewNode viewNode)
		{
			return viewNode != null ? viewNode.ModelNode : null;
		}

		/// <summary>The row of a node of the model, or null when the node is not in the model's tree.</summary>
		public TreeTableViewNode GetViewNode(ITreeTableNode node)
		{
			EnsureRows();
			TreeTableViewNode viewNode;
			return node != null && _viewNodes.TryGetValue(node, out viewNode) ? viewNode : null;
		}

		public void DeselectAll()
		{
			EnsureRows();
			bool bChanged = false;
			foreach (TreeTableViewNode node in _all)
			{
				bChanged |= node.SelectedState;
				node.SelectedState = false;
			}
			if (bChanged)
				OnSelectionChanged();
		}

		public bool AllowColumnReorder { get; set; }
		public bool AutoRestoreSelection { get; set; }
		public bool DoNotShrinkColumnsAutomatically { get; set; }
		public bool ForceFocusOnClick { get; set; }
		public bool GridLines { get; set; }
		public ColumnHeaderStyle HeaderStyle { get; set; } = ColumnHeaderStyle.Nonclickable;
		public bool HideSelection { get; set; } = true;
		public bool ImmediateEdit { get; set; }
		public int Indent { get; set; } = 20;
		public bool KeepColumnWidthsAdjusted { get; set; }
		public bool MultiSelect { get; set; }
		public bool NoSearchStrings { get; set; }
		public bool OnlyWhenFocused { get; set; }
		public bool OpenEditOnDblClk { get; set; }
		public bool ReadOnly { get; set; }
		public bool Scrollable { get; set; } = true;
		public bool ShowLines { get; set; } = true;
		public bool ShowPlusMinus { get; set; } = true;
		public bool ShowRootLines { get; set; } = true;
		public ImageList SmallImageList { get; set; }
		public bool ToggleOnDblClk { get; set; }

		#region Rows and layout

		private int RowHeight { get { return Math.Max(Font.Height, SystemInformation.SmallIconSize.Height) + 4; } }
		private int HeaderHeight { get { return HeaderStyle == ColumnHeaderStyle.None ? 0 : Font.Height + 8; } }
		private int TopRow { get { return _vScroll.Visible ? _vScroll.Value : 0; } }
		private int VisibleRows { get { return Math.Max(1, RowsArea.Height / RowHeight); } }

		private Rectangle RowsArea
		{
			get
			{
				return new Rectangle(0, HeaderHeight, ClientSize.Width - (_vScroll.Visible ? _vScroll.Width : 0), Math.Max(0, ClientSize.Height - HeaderHeight));
			}
		}

		private DefaultTreeTableModel.Column GetColumn(int nColumnIndex) { return _model.UnderlyingModel.GetColumn(nColumnIndex); }

		/// <summary>Where column 0's cell starts: the depth's indentation plus the plus/minus glyph of root rows.</summary>
		private int ContentIndent(TreeTableViewNode node)
		{
			return (node.Depth + (ShowRootLines && ShowPlusMinus ? 1 : 0)) * Indent;
		}

		private void OnModelChanged(object sender, EventArgs e)
		{
			_bDirty = true;
			Invalidate();
		}

		/// <summary>Walks the model's tree when it has changed: shown rows, depths, parents; forgets the rows of removed nodes.</summary>
		private void EnsureRows()
		{
			if (!_bDirty)
				return;
			_bDirty = false;
			_nGeneration++;
			_all.Clear();
			_rows.Clear();
			if (_model != null)
				Walk(_model.Sentinel, null, 0, true);
			bool bLostSelection = false;
			foreach (TreeTableViewNode node in new List<TreeTableViewNode>(_viewNodes.Values))
				if (node.Generation != _nGeneration)
				{
					_viewNodes.Remove(node.ModelNode);
					bLostSelection |= node.SelectedState;
					if (node == _focused)
						_focused = null;
					if (node == _anchor)
						_anchor = null;
				}
			UpdateLayout();
			if (bLostSelection)
				OnSelectionChanged();
		}

		private void Walk(ITreeTableNode parent, TreeTableViewNode parentView, int nDepth, bool bShown)
		{
			for (int i = 0; i < parent.ChildCount; i++)
			{
				ITreeTableNode child = parent.GetChild(i);
				TreeTableViewNode node;
				if (!_viewNodes.TryGetValue(child, out node))
					_viewNodes[child] = node = new TreeTableViewNode(this, child);
				node.ParentNode = parentView;
				node.Depth = nDepth;
				node.Generation = _nGeneration;
				node.Row = bShown ? _rows.Count : -1;
				_all.Add(node);
				if (bShown)
					_rows.Add(node);
				if (child.HasChildren)
					Walk(child, node, nDepth + 1, bShown && node.Expanded);
			}
		}

		/// <summary>Column widths from the header texts and the shown cells, stretched or shrunk to the width; the scroll bar.</summary>
		private void UpdateLayout()
		{
			int nCount = _model != null ? _model.UnderlyingModel.ColumnCount : 0;
			int[] widths = new int[nCount];
			for (int c = 0; c < nCount; c++)
			{
				widths[c] = TextRenderer.MeasureText(GetColumn(c).Text, Font).Width + 12;
				foreach (TreeTableViewNode node in _rows)
					widths[c] = Math.Max(widths[c], (c == 0 ? ContentIndent(node) : 0) + MeasureValue(node.ModelNode.GetValue(c)));
			}
			bool bVertical = _rows.Count * RowHeight > ClientSize.Height - HeaderHeight;
			int nTotal = 0, nWidth = ClientSize.Width - (bVertical ? _vScroll.Width : 0);
			foreach (int w in widths)
				nTotal += w;
			if (nCount > 0 && nTotal < nWidth)
				widths[nCount - 1] += nWidth - nTotal;
			else
				for (int c = 0; c < nCount; c++)
					widths[c] = Math.Max(16, (int)((long)widths[c] * Math.Max(nWidth, 0) / nTotal));
			_widths = widths;
			if (_vScroll.Visible != bVertical)
				_vScroll.Visible = bVertical;
			_vScroll.Maximum = Math.Max(0, _rows.Count - 1);
			_vScroll.LargeChange = VisibleRows;
			_vScroll.Value = Math.Max(0, Math.Min(_vScroll.Value, _rows.Count - VisibleRows));
			Invalidate();
		}

		private int MeasureValue(object value)
		{
			if (value is bool)
				return 24;
			IconLabelTreeTableViewCellData cellData = value as IconLabelTreeTableViewCellData;
			if (cellData != null)
				return SystemInformation.SmallIconSize.Width + 12 + TextRenderer.MeasureText(Convert.ToString(cellData.Label), Font).Width;
			return TextRenderer.MeasureText(Convert.ToString(value), Font).Width + 12;
		}

		internal Rectangle GetCellBounds(TreeTableViewNode node, int nColumnIndex)
		{
			if (node.Row < 0 || nColumnIndex < 0 || nColumnIndex >= _widths.Length)
				return Rectangle.Empty;
			int x = 0, nWidth = _widths[nColumnIndex];
			for (int c = 0; c < nColumnIndex; c++)
				x += _widths[c];
			if (nColumnIndex == 0)
			{
				x += ContentIndent(node);
				nWidth = Math.Max(0, nWidth - ContentIndent(node));
			}
			return new Rectangle(x, HeaderHeight + (node.Row - TopRow) * RowHeight, nWidth, RowHeight);
		}

		private void SetTopRow(int nRow)
		{
			if (_vScroll.Visible)
				_vScroll.Value = Math.Max(0, Math.Min(nRow, _rows.Count - VisibleRows));
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			_bDirty = true;
			EnsureRows();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			_bDirty = true;
			EnsureRows();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _model != null)
				_model.UnderlyingModel.Changed -= OnModelChanged;
			base.Dispose(disposing);
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureRows();
			Graphics g = e.Graphics;
			Rectangle area = RowsArea;
			int nHeader = HeaderHeight, x = 0;
			for (int c = 0; c < _widths.Length && nHeader > 0; c++)
			{
				Rectangle r = new Rectangle(x, 0, _widths[c], nHeader);
				g.FillRectangle(SystemBrushes.Control, r);
				ControlPaint.DrawBorder3D(g, r, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
				HorizontalAlignment alignment = GetColumn(c).Alignment;
				TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis
					| (alignment == HorizontalAlignment.Right ? TextFormatFlags.Right : alignment == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left);
				TextRenderer.DrawText(g, GetColumn(c).Text, Font, Rectangle.Inflate(r, -4, 0), SystemColors.ControlText, flags);
				x += _widths[c];
			}
			bool bShowSelection = ContainsFocus || !HideSelection;
			for (int nRow = TopRow; nRow < _rows.Count; nRow++)
			{
				TreeTableViewNode node = _rows[nRow];
				Rectangle row = new Rectangle(area.Left, area.Top + (nRow - TopRow) * RowHeight, area.Width, RowHeight);
				if (row.Top >= area.Bottom)
					break;
				if (node.SelectedState && bShowSelection)
					using (Brush brush = new SolidBrush(ContainsFocus ? ControlsContrib.Common.ColorHelper.GetVSNetSelectionColor() : SystemColors.Control))
						g.FillRectangle(brush, row);
				if (ShowPlusMinus && node.ModelNode.HasChildren && ContentIndent(node) >= Indent)
					DrawGlyph(g, new Rectangle(ContentIndent(node) - Indent, row.Top, Indent, RowHeight), node.Expanded);
				for (int c = 0; c < _widths.Length; c++)
				{
					g.SetClip(Rectangle.Intersect(GetCellBounds(node, c), area));
					GetColumn(c).Renderer.DrawCell(node, c, g);
					g.ResetClip();
				}
				if (GridLines)
					g.DrawLine(SystemPens.Control, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
				if (node == _focused && Focused)
					ControlPaint.DrawFocusRectangle(g, row);
			}
		}

		private static void DrawGlyph(Graphics g, Rectangle area, bool bExpanded)
		{
			Rectangle box = new Rectangle(area.Left + (area.Width - 9) / 2, area.Top + (area.Height - 9) / 2, 8, 8);
			g.FillRectangle(SystemBrushes.Window, box);
			g.DrawRectangle(SystemPens.GrayText, box);
			g.DrawLine(SystemPens.WindowText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
			if (!bExpanded)
				g.DrawLine(SystemPens.WindowText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }

		#endregion

		#region Selection, focus, expansion

		internal void OnSelectionChanged()
		{
			Invalidate();
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void SetSelected(TreeTableViewNode node, bool bSelected)
		{
			if (bSelected && !MultiSelect)
				SelectOnly(node);
			else if (node.SelectedState != bSelected)
			{
				node.SelectedState = bSelected;
				OnSelectionChanged();
			}
		}

		private void SelectOnly(TreeTableViewNode selected)
		{
			SelectWhere(node => node == selected);
		}

		private void SelectRange(TreeTableViewNode from, TreeTableViewNode to)
		{
			int nFirst = Math.Min(from.Row, to.Row), nLast = Math.Max(from.Row, to.Row);
			SelectWhere(node => node.Row >= nFirst && node.Row <= nLast && node.Row >= 0);
		}

		private void SelectWhere(Predicate<TreeTableViewNode> predicate)
		{
			EnsureRows();
			bool bChanged = false;
			foreach (TreeTableViewNode node in _all)
			{
				bool bSelected = predicate(node);
				bChanged |= node.SelectedState != bSelected;
				node.SelectedState = bSelected;
			}
			if (bChanged)
				OnSelectionChanged();
		}

		internal void SetFocusedNode(TreeTableViewNode node)
		{
			_focused = _anchor = node;
			Invalidate();
		}

		private static bool IsBelow(TreeTableViewNode node, TreeTableViewNode ancestor)
		{
			for (TreeTableViewNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
				if (parent == ancestor)
					return true;
			return false;
		}

		/// <summary>Expands or collapses a row; collapsing deselects the rows it hides.</summary>
		private void SetExpanded(TreeTableViewNode node, bool bExpanded)
		{
			if (node.Expanded == bExpanded)
				return;
			EndEdit(true);
			node.Expanded = bExpanded;
			bool bLostSelection = false;
			if (!bExpanded)
				foreach (TreeTableViewNode child in _all)
					if (IsBelow(child, node))
					{
						bLostSelection |= child.SelectedState;
						child.SelectedState = false;
						if (child == _focused)
							_focused = _anchor = node;
					}
			_bDirty = true;
			EnsureRows();
			if (bLostSelection)
				OnSelectionChanged();
		}

		/// <summary>Expands the parents of a row and scrolls it into view.</summary>
		internal void EnsureNodeVisible(TreeTableViewNode node)
		{
			EnsureRows();
			for (TreeTableViewNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
				if (!parent.Expanded)
				{
					parent.Expanded = true;
					_bDirty = true;
				}
			EnsureRows();
			if (node.Row >= 0 && node.Row < TopRow)
				SetTopRow(node.Row);
			else if (node.Row >= TopRow + VisibleRows)
				SetTopRow(node.Row - VisibleRows + 1);
		}

		#endregion

		#region Mouse and keyboard

		private TreeTableViewNode HitTest(Point p, out int nColumnIndex, out bool bGlyph)
		{
			EnsureRows();
			nColumnIndex = -1;
			bGlyph = false;
			if (!RowsArea.Contains(p))
				return null;
			int nRow = TopRow + (p.Y - HeaderHeight) / RowHeight;
			if (nRow >= _rows.Count)
				return null;
			TreeTableViewNode node = _rows[nRow];
			int x = p.X, nLeft = 0;
			for (int c = 0; c < _widths.Length && nColumnIndex < 0; nLeft += _widths[c++])
				if (x < nLeft + _widths[c])
					nColumnIndex = c;
			int nIndent = ContentIndent(node);
			bGlyph = nColumnIndex == 0 && ShowPlusMinus && node.ModelNode.HasChildren && x < nIndent && x >= nIndent - Indent;
			if (nColumnIndex == 0 && x < nIndent)
				nColumnIndex = -1;
			return node;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			EndEdit(true);
			if (!Focused)
				Focus();
			base.OnMouseDown(e);
			_lastMouseDown = e.Location;
			int nColumnIndex;
			bool bGlyph;
			TreeTableViewNode node = HitTest(e.Location, out nColumnIndex, out bGlyph);
			if (node == null)
			{
				if (e.Button == MouseButtons.Left && ModifierKeys == Keys.None && RowsArea.Contains(e.Location))
					DeselectAll();
				return;
			}
			if (bGlyph)
			{
				SetExpanded(node, !node.Expanded);
				return;
			}
			bool bWasSelected = node.SelectedState;
			if (MultiSelect && e.Button == MouseButtons.Left && (ModifierKeys & Keys.Control) != 0)
			{
				SetFocusedNode(node);
				SetSelected(node, !bWasSelected);
				return;
			}
			if (MultiSelect && e.Button == MouseButtons.Left && (ModifierKeys & Keys.Shift) != 0 && _anchor != null)
			{
				SelectRange(_anchor, node);
				_focused = node;
				return;
			}
			if (e.Button != MouseButtons.Right || !bWasSelected)
			{
				SetFocusedNode(node);
				SelectOnly(node);
			}
			if (e.Button == MouseButtons.Left && nColumnIndex >= 0 && (ImmediateEdit || (bWasSelected && IsCheckBoxColumn(nColumnIndex))))
				BeginEdit(node, nColumnIndex);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			int nColumnIndex;
			bool bGlyph;
			TreeTableViewNode node = HitTest(_lastMouseDown, out nColumnIndex, out bGlyph);
			if (node == null || bGlyph)
				return;
			if (ToggleOnDblClk && node.ModelNode.HasChildren)
				SetExpanded(node, !node.Expanded);
			if (OpenEditOnDblClk && nColumnIndex >= 0 && !IsCheckBoxColumn(nColumnIndex))
				BeginEdit(node, nColumnIndex);
			base.OnDoubleClick(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			SetTopRow(TopRow - e.Delta / 40);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
				case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			EnsureRows();
			if (e.Handled || _rows.Count == 0)
				return;
			TreeTableViewNode focused = _focused != null && _focused.Row >= 0 ? _focused : null;
			int nRow = focused != null ? focused.Row : -1, nTarget = -1;
			switch (e.KeyCode)
			{
				case Keys.Up: nTarget = Math.Max(0, nRow - 1); break;
				case Keys.Down: nTarget = Math.Min(_rows.Count - 1, nRow + 1); break;
				case Keys.Home: nTarget = 0; break;
				case Keys.End: nTarget = _rows.Count - 1; break;
				case Keys.PageUp: nTarget = Math.Max(0, nRow - VisibleRows); break;
				case Keys.PageDown: nTarget = Math.Min(_rows.Count - 1, Math.Max(0, nRow) + VisibleRows); break;
				case Keys.Right:
				case Keys.Add:
					if (focused != null && focused.ModelNode.HasChildren && !focused.Expanded)
						SetExpanded(focused, true);
					else if (focused != null && focused.ModelNode.HasChildren && e.KeyCode == Keys.Right)
						nTarget = nRow + 1;
					break;
				case Keys.Left:
				case Keys.Subtract:
					if (focused != null && focused.Expanded)
						SetExpanded(focused, false);
					else if (focused != null && focused.ParentNode != null && e.KeyCode == Keys.Left)
						nTarget = focused.ParentNode.Row;
					break;
				case Keys.F2:
				case Keys.Space:
					for (int c = 0; focused != null && c < _widths.Length; c++)
						if (IsCheckBoxColumn(c) == (e.KeyCode == Keys.Space) && IsEditable(focused, c))
						{
							BeginEdit(focused, c);
							break;
						}
					break;
				case Keys.A:
					if (e.Control && MultiSelect)
						SelectWhere(node => node.Row >= 0);
					break;
			}
			if (nTarget < 0 || nTarget >= _rows.Count)
				return;
			e.Handled = true;
			TreeTableViewNode target = _rows[nTarget];
			if (e.Shift && MultiSelect && _anchor != null)
				SelectRange(_anchor, target);
			else
			{
				_anchor = target;
				SelectOnly(target);
			}
			_focused = target;
			EnsureNodeVisible(target);
		}

		#endregion

		#region In-place edit

		private bool IsCheckBoxColumn(int nColumnIndex)
		{
			return GetColumn(nColumnIndex).Editor is CheckBoxTreeTableViewEditor;
		}

		private bool IsEditable(TreeTableViewNode node, int nColumnIndex)
		{
			return !ReadOnly && _model != null && nColumnIndex >= 0 && nColumnIndex < _model.UnderlyingModel.ColumnCount
				&& GetColumn(nColumnIndex).Editable && GetColumn(nColumnIndex).Editor != null && node.ModelNode.IsEditable(nColumnIndex);
		}

		private static string GetEditText(object value)
		{
			IconLabelTreeTableViewCellData cellData = value as IconLabelTreeTableViewCellData;
			return Convert.ToString(cellData != null ? cellData.Label : value);
		}

		/// <summary>A check box cell toggles; other cells get a text box over the cell (after the icon), committed by Enter or leaving it.</summary>
		internal void BeginEdit(TreeTableViewNode node, int nColumnIndex)
		{
			EndEdit(true);
			EnsureRows();
			if (!IsEditable(node, nColumnIndex))
				return;
			object value = node.ModelNode.GetValue(nColumnIndex);
			if (IsCheckBoxColumn(nColumnIndex))
			{
				Commit(node, nColumnIndex, !(value is bool && (bool)value));
				return;
			}
			EnsureNodeVisible(node);
			Rectangle bounds = GetCellBounds(node, nColumnIndex);
			if (value is IconLabelTreeTableViewCellData)
			{
				bounds.X += SystemInformation.SmallIconSize.Width + 4;
				bounds.Width -= SystemInformation.SmallIconSize.Width + 4;
			}
			_editNode = node;
			_nEditColumn = nColumnIndex;
			_editValue = value;
			_editBox.Font = Font;
			_editBox.Bounds = bounds;
			_editBox.Text = GetEditText(value);
			Controls.Add(_editBox);
			_editBox.BringToFront();
			_editBox.Focus();
			_editBox.SelectAll();
			foreach (ITreeTableViewEventListener listener in s_listeners.ToArray())
				listener.OnBeginEdit(this);
		}

		private void EndEdit(bool bCommit)
		{
			EndEdit(bCommit, false);
		}

		/// <summary>Ends a text edit; while focus is leaving the text box, the box is removed afterwards.</summary>
		private void EndEdit(bool bCommit, bool bLeaving)
		{
			TreeTableViewNode node = _editNode;
			if (node == null)
				return;
			_editNode = null;
			if (bLeaving && IsHandleCreated)
				BeginInvoke(new MethodInvoker(delegate { if (_editNode == null) Controls.Remove(_editBox); }));
			else
			{
				bool bFocus = _editBox.ContainsFocus;
				Controls.Remove(_editBox);
				if (bFocus)
					Focus();
			}
			if (bCommit && _editBox.Text != GetEditText(_editValue))
			{
				IconLabelTreeTableViewCellData cellData = _editValue as IconLabelTreeTableViewCellData;
				Commit(node, _nEditColumn, cellData != null ? new IconLabelTreeTableViewCellData(cellData.Image, _editBox.Text) : (object)_editBox.Text);
			}
			foreach (ITreeTableViewEventListener listener in s_listeners.ToArray())
				listener.OnEndEdit(this);
		}

		/// <summary>Sets the value; a value the node refuses (it throws) is reported and the old value stays.</summary>
		private void Commit(TreeTableViewNode node, int nColumnIndex, object value)
		{
			try
			{
				node.ModelNode.SetValue(nColumnIndex, value);
			}
			catch (Exception ex)
			{
				bool bFocused = ContainsFocus;
				MessageBox.Show(this, ex.Message, MessageBoxes.DisplayMessage.Caption ?? Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				if (bFocused)
					Focus();
			}
			Invalidate();
		}

		private void OnEditBoxKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.Escape)
				return;
			e.Handled = e.SuppressKeyPress = true;
			EndEdit(e.KeyCode == Keys.Enter);
		}

		/// <summary>Keeps Enter and Escape from the dialog's accept and cancel buttons.</summary>
		private class EditBox : TextBox
		{
			protected override bool IsInputKey(Keys keyData)
			{
				Keys key = keyData & Keys.KeyCode;
				return key == Keys.Enter || key == Keys.Escape || base.IsInputKey(keyData);
			}
		}

		#endregion
	}

	/// <summary>Draws a cell's value as text.</summary>
	public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
	{
		public static readonly LabelTreeTableViewRenderer NormalString = new LabelTreeTableViewRenderer(false);

		private readonly bool _bPathEllipsis;

		protected LabelTreeTableViewRenderer(bool bPathEllipsis)
		{
			_bPathEllipsis = bPathEllipsis;
		}

		public virtual void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			Rectangle bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Entire);
			bounds.X += 2;
			bounds.Width -= 2;
			using (Brush brush = GetForeColorBrush(node, nColumnIndex))
			using (StringFormat sf = GetStringFormat(node.View, nColumnIndex))
				g.DrawString(ConvertToString(node.CellValues[nColumnIndex]), node.View.Font, brush, bounds, sf);
		}

		/// <summary>Returns a new brush; the caller disposes it.</summary>
		protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return new SolidBrush(node.View.Enabled ? SystemColors.WindowText : SystemColors.GrayText);
		}

		protected virtual string ConvertToString(object value)
		{
			IconLabelTreeTableViewCellData cellData = value as IconLabelTreeTableViewCellData;
			if (cellData != null)
				value = cellData.Label;
			return value != null ? value.ToString() : string.Empty;
		}

		protected StringFormat GetStringFormat(TreeTableView view, int nColumnIndex)
		{
			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			sf.LineAlignment = StringAlignment.Center;
			sf.Trimming = _bPathEllipsis ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
			HorizontalAlignment alignment = view != null && view.Model != null ? view.Model.UnderlyingModel.GetColumn(nColumnIndex).Alignment : HorizontalAlignment.Left;
			sf.Alignment = alignment == HorizontalAlignment.Right ? StringAlignment.Far : alignment == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
			return sf;
		}
	}

	/// <summary>Draws an IconLabelTreeTableViewCellData: the image, then the label.</summary>
	public class IconLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		public static new readonly IconLabelTreeTableViewRenderer NormalString = new IconLabelTreeTableViewRenderer(false);

		protected IconLabelTreeTableViewRenderer(bool bPathEllipsis) : base(bPathEllipsis) { }

		public override void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			IconLabelTreeTableViewCellData cellData = node.CellValues[nColumnIndex] as IconLabelTreeTableViewCellData;
			Rectangle bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Entire);
			Size icon = SystemInformation.SmallIconSize;
			if (cellData != null && cellData.Image != null)
				g.DrawImage(cellData.Image, bounds.Left + 2, bounds.Top + (bounds.Height - icon.Height) / 2, icon.Width, icon.Height);
			bounds.X += icon.Width + 6;
			bounds.Width -= icon.Width + 6;
			using (Brush brush = GetForeColorBrush(node, nColumnIndex))
			using (StringFormat sf = GetStringFormat(node.View, nColumnIndex))
				g.DrawString(ConvertToString(cellData), node.View.Font, brush, bounds, sf);
		}
	}

	/// <summary>Draws a bool cell value as a check box.</summary>
	public class CheckBoxTreeTableViewRenderer : ITreeTableViewRenderer
	{
		public static readonly CheckBoxTreeTableViewRenderer CheckBox = new CheckBoxTreeTableViewRenderer();

		public void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			Rectangle bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.Entire);
			object value = node.CellValues[nColumnIndex];
			int nSize = Math.Min(13, bounds.Height);
			HorizontalAlignment alignment = node.View.Model.UnderlyingModel.GetColumn(nColumnIndex).Alignment;
			int x = alignment == HorizontalAlignment.Left ? bounds.Left + 4 : alignment == HorizontalAlignment.Right ? bounds.Right - nSize - 4 : bounds.Left + (bounds.Width - nSize) / 2;
			ButtonState state = (value is bool && (bool)value ? ButtonState.Checked : ButtonState.Normal) | (node.View.Enabled ? 0 : ButtonState.Inactive);
			ControlPaint.DrawCheckBox(g, x, bounds.Top + (bounds.Height - nSize) / 2, nSize, nSize, state);
		}
	}

	public class IconLabelTreeTableViewCellData
	{
		public IconLabelTreeTableViewCellData(Image image, object label)
		{
			Image = image;
			Label = label;
		}

		public Image Image { get; }
		public object Label { get; }
	}

	/// <summary>Edits a cell's value as text; SetValue gets the string.</summary>
	public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();
	}

	/// <summary>Edits the label of an IconLabelTreeTableViewCellData; SetValue gets a new cell data with the same image.</summary>
	public class IconTextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly IconTextBoxTreeTableViewEditor TextBox = new IconTextBoxTreeTableViewEditor();
	}

	/// <summary>Toggles a bool cell value; SetValue gets the new bool.</summary>
	public class CheckBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly CheckBoxTreeTableViewEditor CheckBox = new CheckBoxTreeTableViewEditor();
	}
}
