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
		/// <summary>The light selection color of Visual Studio .NET style menus.</summary>
		public static Color GetVSNetSelectionColor()
		{
			Color h = SystemColors.Highlight, w = SystemColors.Window;
			return Color.FromArgb((h.R * 3 + w.R * 7) / 10, (h.G * 3 + w.G * 7) / 10, (h.B * 3 + w.B * 7) / 10);
		}
	}
}

namespace PELTELOR.ElreVia.ControlsContrib.CommandBar
{
	internal static class ControlsContribCommandBarNamespace { }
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
			Controls.Add(_abortButton);
			Controls.Add(_progressBar);
			Controls.Add(_taskLabel);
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

	/// <summary>The columns and root nodes behind an AbstractTreeTableModel.</summary>
	public class DefaultTreeTableModel
	{
		private readonly List<Column> _columns = new List<Column>();
		private readonly RootNode _sentinel = new RootNode();

		/// <summary>The invisible parent of the root nodes.</summary>
		public ITreeTableNode Sentinel { get { return _sentinel; } }

		public void AddColumn(string stText, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			InsertColumn(_columns.Count, stText, alignment, renderer, editor, bEditable);
		}

		public void InsertColumn(int nIndex, string stText, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bEditable)
		{
			_columns.Insert(nIndex, new Column { Text = stText, Alignment = alignment, Renderer = renderer, Editor = editor, Editable = bEditable });
		}

		public void AddRootNode(ITreeTableNode node) { _sentinel.Children.Add(node); }
		public void InsertRootNode(int nIndex, ITreeTableNode node) { _sentinel.Children.Insert(nIndex, node); }
		public void RemoveRootNode(int nIndex) { _sentinel.Children.RemoveAt(nIndex); }
		public void ClearRootNodes() { _sentinel.Children.Clear(); }

		internal int ColumnCount { get { return _columns.Count; } }
		internal HorizontalAlignment GetAlignment(int nColumnIndex) { return _columns[nColumnIndex].Alignment; }

		private class Column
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

	/// <summary>Base of the plug-in's tree table models: columns and root nodes live in UnderlyingModel.</summary>
	public abstract class AbstractTreeTableModel
	{
		private readonly DefaultTreeTableModel _underlyingModel = new DefaultTreeTableModel();

		public DefaultTreeTableModel UnderlyingModel { get { return _underlyingModel; } }

		public ITreeTableNode Sentinel { get { return _underlyingModel.Sentinel; } }

		/// <summary>Reports a node inserted below e.ParentNode at e.Index.</summary>
		public void RaiseInserted(TreeTableModelEventArgs e) { }

		/// <summary>Reports a node removed from below e.ParentNode at e.Index.</summary>
		public void RaiseRemoved(TreeTableModelEventArgs e) { }

		/// <summary>Reports a changed node.</summary>
		public void RaiseChanged(TreeTableModelEventArgs e) { }
	}

	public enum CellBoundsPortion { Entire }

	/// <summary>A row of a TreeTableView, standing for one node of its model.</summary>
	public class TreeTableViewNode
	{
		private readonly ITreeTableNode _modelNode;
		private bool _selected;

		internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode)
		{
			View = view;
			_modelNode = modelNode;
		}

		internal ITreeTableNode ModelNode { get { return _modelNode; } }

		public TreeTableView View { get; }

		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (_selected == value)
					return;
				_selected = value;
				View.OnNodeSelectionChanged();
			}
		}

		/// <summary>The values of the node's cells, one per column.</summary>
		public object[] CellValues
		{
			get
			{
				int nCount = View.Model != null ? View.Model.UnderlyingModel.ColumnCount : 0;
				object[] values = new object[nCount];
				for (int i = 0; i < nCount; i++)
					values[i] = _modelNode.GetValue(i);
				return values;
			}
		}

		public void Focus(int nColumnIndex) { View.FocusedNode = this; }
		public void EnsureVisible(int nColumnIndex) { }
		public void BeginEdit(int nColumnIndex) { }
		public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion) { return Rectangle.Empty; }
	}

	public interface ITreeTableViewEventListener
	{
		void OnBeginEdit(object sender);
		void OnEndEdit(object sender);
		bool ShallOpenToolTip();
	}

	/// <summary>Shows an AbstractTreeTableModel as a table whose first column is a tree; Nodes are the root rows.</summary>
	public class TreeTableView : UserControl
	{
		private static readonly List<ITreeTableViewEventListener> s_listeners = new List<ITreeTableViewEventListener>();
		private readonly Dictionary<ITreeTableNode, TreeTableViewNode> _viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>();
		private AbstractTreeTableModel _model;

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
				_model = value;
				_viewNodes.Clear();
				FocusedNode = null;
				OnNodeSelectionChanged();
			}
		}

		/// <summary>The root rows.</summary>
		public IList<TreeTableViewNode> Nodes
		{
			get
			{
				List<TreeTableViewNode> nodes = new List<TreeTableViewNode>();
				if (_model != null)
					for (int i = 0; i < _model.Sentinel.ChildCount; i++)
						nodes.Add(GetViewNode(_model.Sentinel.GetChild(i)));
				return nodes.AsReadOnly();
			}
		}

		/// <summary>The selected rows, top to bottom.</summary>
		public IList<TreeTableViewNode> SelectedNodes
		{
			get
			{
				List<TreeTableViewNode> nodes = new List<TreeTableViewNode>();
				if (_model != null)
					CollectSelected(_model.Sentinel, nodes);
				return nodes.AsReadOnly();
			}
		}

		private void CollectSelected(ITreeTableNode parent, List<TreeTableViewNode> nodes)
		{
			for (int i = 0; i < parent.ChildCount; i++)
			{
				ITreeTableNode child = parent.GetChild(i);
				TreeTableViewNode viewNode;
				if (_viewNodes.TryGetValue(child, out viewNode) && viewNode.Selected)
					nodes.Add(viewNode);
				if (child.HasChildren)
					CollectSelected(child, nodes);
			}
		}

		public ITreeTableNode GetModelNode(TreeTableViewNode viewNode)
		{
			return viewNode != null ? viewNode.ModelNode : null;
		}

		public TreeTableViewNode GetViewNode(ITreeTableNode node)
		{
			if (node == null)
				return null;
			TreeTableViewNode viewNode;
			if (!_viewNodes.TryGetValue(node, out viewNode))
				_viewNodes[node] = viewNode = new TreeTableViewNode(this, node);
			return viewNode;
		}

		public void DeselectAll()
		{
			foreach (TreeTableViewNode node in new List<TreeTableViewNode>(_viewNodes.Values))
				node.Selected = false;
		}

		internal TreeTableViewNode FocusedNode { get; set; }

		internal void OnNodeSelectionChanged()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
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
			object value = node.CellValues[nColumnIndex];
			using (Brush brush = GetForeColorBrush(node, nColumnIndex))
			using (StringFormat sf = GetStringFormat(node.View, nColumnIndex))
				g.DrawString(ConvertToString(value), node.View.Font, brush, bounds, sf);
		}

		/// <summary>Returns a new brush; the caller disposes it.</summary>
		protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			return new SolidBrush(node.Selected ? SystemColors.HighlightText : SystemColors.WindowText);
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
			HorizontalAlignment alignment = view != null && view.Model != null ? view.Model.UnderlyingModel.GetAlignment(nColumnIndex) : HorizontalAlignment.Left;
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
			int nIconWidth = SystemInformation.SmallIconSize.Width;
			if (cellData != null && cellData.Image != null)
				g.DrawImage(cellData.Image, bounds.Left + 2, bounds.Top + (bounds.Height - nIconWidth) / 2, nIconWidth, nIconWidth);
			bounds.X += nIconWidth + 4;
			bounds.Width -= nIconWidth + 4;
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
			bool bChecked = node.CellValues[nColumnIndex] is bool && (bool)node.CellValues[nColumnIndex];
			int nSize = Math.Min(13, bounds.Height);
			ControlPaint.DrawCheckBox(g, bounds.Left + 2, bounds.Top + (bounds.Height - nSize) / 2, nSize, nSize, bChecked ? ButtonState.Checked : ButtonState.Normal);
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

	public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();
	}

	public class IconTextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly IconTextBoxTreeTableViewEditor TextBox = new IconTextBoxTreeTableViewEditor();
	}

	public class CheckBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly CheckBoxTreeTableViewEditor CheckBox = new CheckBoxTreeTableViewEditor();
	}
}
