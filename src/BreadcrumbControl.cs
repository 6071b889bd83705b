/*
 * Shows, for the object open in the front editor, a row of clickable crumbs: a root crumb, then
 * every project-structure node from the top down to that object. OnPaint rebuilds the crumb list
 * whenever _crumbs is null, and Update, OnSizeChanged or a switch of front editor set it to null.
 * Each paint lays the crumbs out right to left and folds the leftmost into a chevron when width
 * runs out. Mouse clicks go through HitTest to open an object or to pop up a list of children or
 * ancestors. The gradient background comes from screen pixels just outside the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.Frame
{
	public class BreadcrumbControl : UserControl
	{
		/// <summary>
		/// Set by Initialize; Update and OnPaint dereference it, so Initialize must run before the
		/// control is updated or painted.
		/// </summary>
		private MainForm _mainForm;
		private MenuStrip _menuBar;
		/// <summary>
		/// The front editor that Update last saw, kept so a switch of editor can be detected.
		/// </summary>
		private IEditorView _editorViewInFront;
		/// <summary>
		/// One element of the shown path. The bounds are recomputed on every paint, and an empty
		/// rectangle means the part is neither drawn nor hit by HitTest.
		/// </summary>
		private class Crumb
		{
			public Icon Icon { get; set; }
			public string Text { get; set; }
			public int ProjectHandle { get; set; }
			public Guid ObjectGuid { get; set; }
			public Rectangle IconBounds { get; set; }
			public Rectangle TextBounds { get; set; }
			public Rectangle ArrowBounds { get; set; }
			/// <summary>
			/// Set on crumbs folded away for lack of width. Only the rightmost folded crumb keeps
			/// ArrowBounds, where it draws the double angle that lists its node and ancestors.
			/// </summary>
			public bool Chevron { get; set; }
			/// <summary>
			/// True while this crumb's list is open, so OnPaint keeps the crumb highlighted during
			/// that time.
			/// </summary>
			public bool ContextMenuOpen { get; set; }
		}
		/// <summary>
		/// Root first, front object last; null means the next OnPaint rebuilds it.
		/// </summary>
		private LList<Crumb> _crumbs;
		/// <summary>
		/// False only when the OEM customization has HideBreadcrumbControl set to true; the crumb
		/// list then stays empty, so only the background is painted.
		/// </summary>
		private bool _display;
		/// <summary>
		/// Icon of the root crumb, and the fallback for nodes whose object has no icon.
		/// </summary>
		private static readonly Icon ICON_TOPLEVELSMALL;
		private IContainer components;

		public BreadcrumbControl()
		{
			InitializeComponent();
			// The control repaints on every mouse move and timer tick, so double buffering and
			// painting only in WM_PAINT keep it from flickering.
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			// With Selectable off, the control cannot receive focus.
			SetStyle(ControlStyles.Selectable, false);
			_display = true;
			// The value is read only if the key exists, so a missing key leaves the control shown.
			if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "HideBreadcrumbControl") &&
				APEnvironment.Engine.OEMCustomization.GetBoolValue("Frame", "HideBreadcrumbControl"))
				_display = false;
		}

		static BreadcrumbControl()
		{
			ICON_TOPLEVELSMALL = APEnvironment.Engine.ResourceManager.GetIcon(
				typeof(BreadcrumbControl), "PELTELOR.ElreVia.Frame.Resources.TopLevelSmall.ico");
		}

		internal void Initialize(MainForm mainForm, MenuStrip menuBar)
		{
			_mainForm = mainForm;
			_menuBar = menuBar;
		}

		/// <summary>
		/// A resize rebuilds the crumbs through OnSizeChanged, but a pure move does not. A new
		/// front editor clears the crumbs here, with or without a change of bounds.
		/// </summary>
		internal void Update(Rectangle newBounds)
		{
			bool update;
			if (Bounds != newBounds)
			{
				Bounds = newBounds;
				update = !object.Equals(_editorViewInFront, _mainForm.EditorViewInFront);
				_editorViewInFront = _mainForm.EditorViewInFront;
			}
			else if (!object.Equals(_editorViewInFront, _mainForm.EditorViewInFront))
			{
				_editorViewInFront = _mainForm.EditorViewInFront;
				update = true;
			}
			else
			{
				update = false;
			}
			// Clearing _crumbs also makes GetColors resample the screen on the next background
			// paint.
			if (update)
			{
				_crumbs = null;
				Invalidate();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// A new width changes what fits, so the crumbs are rebuilt and the chevron point is
			// recomputed.
			_crumbs = null;
			Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			Rectangle clientBounds = new Rectangle(Point.Empty, Size);
			Rectangle screenBounds = RectangleToScreen(clientBounds);
			if (screenBounds.Height == 0)
				screenBounds.Height = 1;
			Color color1;
			Color color2;
			// Example: at screen (100,50) with size 300x20, the colors are read at (98,50) and
			// (400,72), so the gradient blends with what surrounds the control.
			GetColors(screenBounds, out color1, out color2);
			using (LinearGradientBrush brush = new LinearGradientBrush(clientBounds,
				color1, color2, LinearGradientMode.Horizontal))
			{
				e.Graphics.FillRectangle(brush, clientBounds);
			}
		}
		
		/// <summary>
		/// Cache of the sampled gradient colors, keyed by screen bounds so the screen is read again
		/// only after a move, a resize or a crumb reset.
		/// </summary>
		private Rectangle? _cachedScreenBounds;
		private Color? _cachedColor1;
		private Color? _cachedColor2;
		
		private void GetColors(Rectangle screenBounds, out Color color1, out Color color2)
		{
			if (!_cachedScreenBounds.HasValue || screenBounds != _cachedScreenBounds.Value || _crumbs == null)
			{
				_cachedScreenBounds = screenBounds;
				_cachedColor1 = null;
				_cachedColor2 = null;
			}
			if (!_cachedColor1.HasValue)
				_cachedColor1 = GetPixelColor(screenBounds.X - 2, screenBounds.Y);
			if (!_cachedColor2.HasValue)
				_cachedColor2 = GetPixelColor(screenBounds.Right, screenBounds.Bottom + 2);
			color1 = _cachedColor1.Value;
			color2 = _cachedColor2.Value;
		}
		
		/// <summary>
		/// Win32 imports used only by GetPixelColor to read one pixel from the screen device
		/// context.
		/// </summary>
		[DllImport("user32.dll")]
		static extern IntPtr GetDC(IntPtr hwnd);
		
		[DllImport("user32.dll")]
		static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);
		
		[DllImport("gdi32.dll")]
		static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// OnPaint hit-tests the cursor, so a repaint clears the hover highlight.
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Invalidate();
			Crumb crumb;
			bool arrow;
			// Only the left button acts: a chevron lists ancestors, an arrow lists children, and
			// icon or text opens the object.
			if (e.Button == MouseButtons.Left && HitTest(e.Location, out crumb, out arrow))
			{
				if (crumb.Chevron)
				{
					IProjectStructure projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(crumb.ProjectHandle);
					// A missing project or node leaves node null; PSNodeToMenuUp then builds an
					// empty list.
					IPSNode node = (projectStructure != null) ? projectStructure.FindNode(crumb.ObjectGuid, true) : null;

					crumb.ContextMenuOpen = true;
					ToolStripMenuItem item = new ToolStripMenuItem();
					PSNodeToMenuUp(node, item);
					ShowList(crumb, item);
				}
				else if (arrow)
				{
					IProjectStructure projectStructure = APEnvironment.ObjectMgr.GetProjectStructure(crumb.ProjectHandle);
					IPSNode node = (projectStructure != null) ? projectStructure.FindNode(crumb.ObjectGuid, true) : null;

					crumb.ContextMenuOpen = true;
					ToolStripMenuItem item = new ToolStripMenuItem();
					// With a null node, PSNodeToMenuDown lists the project's top-level nodes
					// instead.
					PSNodeToMenuDown(projectStructure, node, item);
					ShowList(crumb, item);
				}
				else
				{
					Open(crumb.ProjectHandle, crumb.ObjectGuid);
				}
			}
			Invalidate();
		}
		
		/// <summary>
		/// Shows the item's list under the crumb's arrow, on its own as the item is on no tool strip;
		/// the crumb stays highlighted until the list closes.
		/// </summary>
		private void ShowList(Crumb crumb, ToolStripMenuItem item)
		{
			ToolStripDropDown list = item.DropDown;
			list.OwnerItem = null;
			list.Closed += (sender, e) => { crumb.ContextMenuOpen = false; Invalidate(); };
			// The list drops from the arrow's left edge at the control's bottom edge.
			list.Show(this, new Point(crumb.ArrowBounds.Left, Height));
		}

		/// <summary>
		/// Fills item with the children of node, or with the project's top-level nodes when node is
		/// null. It skips objects whose type implements IHiddenObject or that any hidden-object
		/// adorner hides, and sorts by name with string.Compare, which is culture-sensitive. Each
		/// entry opens its object through Open.
		/// </summary>
		private static void PSNodeToMenuDown(IProjectStructure projectStructure, IPSNode node, ToolStripMenuItem item)
		{
			IPSNode[] childNodes;
			if (node != null)
				childNodes = node.GetNodes();
			else if (projectStructure != null)
				childNodes = projectStructure.GetNodes();
			else
				childNodes = null;
			if (childNodes != null)
			{
				LList<ToolStripMenuItem> menuItems = new LList<ToolStripMenuItem>();
				foreach (IPSNode childNode in childNodes)
				{
					// mos is declared inside the loop, so each Click lambda captures its own
					// child's stub.
					IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(childNode.ProjectHandle, childNode.ObjectGuid);
					if (typeof(IHiddenObject).IsAssignableFrom(mos.ObjectType))
						continue;
					if (APEnvironment.HiddenObjectAdorners.Any(hoa => hoa.ShouldBeHidden(mos)))
						continue;
					ToolStripMenuItem newItem = new ToolStripMenuItem(childNode.GetName(true));
					Icon icon = APEnvironment.Engine.Frame.GetIconForObject(mos, false);
					if (icon != null)
						newItem.Image = Bitmap.FromHicon(icon.Handle);
					newItem.Click += (sender, e) => Open(mos.ProjectHandle, mos.ObjectGuid);
					menuItems.Add(newItem);
				}
				menuItems.Sort((item1, item2) => string.Compare(item1.Text, item2.Text));
				foreach (ToolStripMenuItem menuItem in menuItems)
					item.DropDownItems.Add(menuItem);
			}
		}

		/// <summary>
		/// Adds node and then every ancestor up to the top, nearest first, with no sorting and no
		/// hidden-object filter.
		/// </summary>
		private static void PSNodeToMenuUp(IPSNode node, ToolStripMenuItem item)
		{
			while (node != null)
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(node.ProjectHandle, node.ObjectGuid);
				ToolStripMenuItem newItem = new ToolStripMenuItem(node.GetName(true));
				Icon icon = APEnvironment.Engine.Frame.GetIconForObject(mos, false);
				if (icon != null)
					newItem.Image = Bitmap.FromHicon(icon.Handle);
				newItem.Click += (sender, e) => Open(mos.ProjectHandle, mos.ObjectGuid);
				item.DropDownItems.Add(newItem);
				node = node.ParentNode;
			}
		}

		/// <summary>
		/// Does nothing if the object no longer exists, because crumbs and list entries can outlive
		/// it. Otherwise it opens the type's default editor. If no editor view results, it selects
		/// the object in the first navigator view that contains it and activates that view; if no
		/// navigator has it, nothing happens.
		/// </summary>
		private static void Open(int projectHandle, Guid objectGuid)
		{
			if (!APEnvironment.ObjectMgr.ExistsObject(projectHandle, objectGuid))
				return;
			IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
			Type type = mos.ObjectType;
			Type[] embeddedTypes = mos.EmbeddedObjectTypes;
			Guid guid = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(type, embeddedTypes);
			IEditorView editorView = APEnvironment.Engine.Frame.OpenEditorView(mos, guid, null);
			if (editorView != null)
				return;
			foreach (IView view in APEnvironment.Engine.Frame.GetViews())
			{
				INavigatorControl navigatorControl = view as INavigatorControl;
				if (navigatorControl != null)
				{
					ISVNode targetNode = null;
					foreach (ISVNode node in navigatorControl.AllSVNodes)
					{
						if (node.ProjectHandle == projectHandle && node.ObjectGuid == objectGuid)
						{
							targetNode = node;
							break;
						}
					}
					if (targetNode != null)
					{
						// Replaces the navigator's whole selection with this one node.
						navigatorControl.SelectedSVNodes = new [] { targetNode };
						APEnvironment.Engine.Frame.ActiveView = navigatorControl;
						return;
					}
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			
			if (_crumbs == null)
			{
				_crumbs = new LList<Crumb>();
				if (_display)
				{
					IEditorView editorViewInFront = _mainForm.EditorViewInFront;
					// -1 and Guid.Empty stand for no front editor, and the handle check below then
					// skips the project lookup.
					int projectHandle = editorViewInFront != null ? editorViewInFront.Editor.ProjectHandle : -1;
					Guid objectGuid = editorViewInFront != null ? editorViewInFront.Editor.ObjectGuid : Guid.Empty;
					IProjectStructure projectStructure = projectHandle >= 0 && APEnvironment.ObjectMgr.ExistsProject(projectHandle) ? APEnvironment.ObjectMgr.GetProjectStructure(projectHandle) : null;
					IPSNode node = projectStructure != null ? projectStructure.FindNode(objectGuid, true) : null;
					// Walks up from the object, inserting at the front: for a path A > B > C, C
					// goes in first, then B, then A, giving [A, B, C].
					while (node != null)
					{
						Crumb crumb = new Crumb();
						IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(node.ProjectHandle, node.ObjectGuid);
						Icon icon = APEnvironment.Engine.Frame.GetIconForObject(mos, false);
						if (icon == null)
							icon = ICON_TOPLEVELSMALL;
						crumb.Icon = icon;
						crumb.Text = node.GetName(true);
						crumb.ProjectHandle = node.ProjectHandle;
						crumb.ObjectGuid = node.ObjectGuid;
						_crumbs.Insert(0, crumb);
						node = node.ParentNode;
					}
					// The root crumb appears only when a path exists, giving [root, A, B, C]. Its
					// empty guid leads its arrow to the project's top level when FindNode returns
					// no node.
					if (_crumbs.Count > 0)
					{
						Crumb rootCrumb = new Crumb();
						rootCrumb.Icon = ICON_TOPLEVELSMALL;
						rootCrumb.Text = string.Empty;
						rootCrumb.ProjectHandle = _crumbs[0].ProjectHandle;
						rootCrumb.ObjectGuid = Guid.Empty;
						_crumbs.Insert(0, rootCrumb);
					}
				}
			}
			
			// Layout runs from the right edge, so the front object is flush right and has no
			// arrow; every other crumb has a 16 px arrow to its right, then its text, then an 18
			// px icon slot. Example: Width 300, last text 50 wide: text at 249, icon at 231; the
			// next crumb's arrow starts at 215.
			int x = Width - 1;
			for (int i = _crumbs.Count - 1; i >= 0; i--)
			{
				int oldX = x;
				if (i == _crumbs.Count - 1)
				{
					_crumbs[i].ArrowBounds = Rectangle.Empty;
				}
				else
				{
					_crumbs[i].ArrowBounds = new Rectangle(x - 16, 0, 16, Height - 1);
					x -= 16;
				}
				
				Size textSize = TextRenderer.MeasureText(e.Graphics, _crumbs[i].Text, Font);
				_crumbs[i].TextBounds = new Rectangle(x - textSize.Width, 0, textSize.Width, Height - 1);
				x -= textSize.Width;
				
				Size iconSize = (_crumbs[i].Icon != null) ? new Size(18, 16) : Size.Empty;
				_crumbs[i].IconBounds = new Rectangle(x - iconSize.Width, (Height - iconSize.Height) / 2, iconSize.Width, iconSize.Height);
				x -= iconSize.Width;
				
				_crumbs[i].Chevron = false;
				// Once fewer than 16 px remain, crumb i gives up its icon and text and turns its
				// arrow slot into the chevron. All crumbs left of it get empty bounds, so they are
				// neither drawn nor clickable.
				if (x < 16)
				{
					_crumbs[i].ArrowBounds = new Rectangle(oldX - 16, 0, 16, Height);
					_crumbs[i].TextBounds = Rectangle.Empty;
					_crumbs[i].IconBounds = Rectangle.Empty;
					_crumbs[i].Chevron = true;
					for (int j = 0; j < i; j++)
					{
						_crumbs[j].ArrowBounds = Rectangle.Empty;
						_crumbs[j].TextBounds = Rectangle.Empty;
						_crumbs[j].IconBounds = Rectangle.Empty;
						_crumbs[j].Chevron = true;
					}
					break;
				}
			}
			
			Crumb crumbInHitTest;
			bool arrowInHitTest;
			// Uses the bounds just computed, so the hover highlight matches this layout.
			HitTest(PointToClient(Control.MousePosition), out crumbInHitTest, out arrowInHitTest);
			
			foreach (Crumb c in _crumbs)
			{
				// Fills and outlines the union of icon, text and arrow, then outlines icon and
				// text alone, which splits the open-object part from the arrow.
				if (c == crumbInHitTest || c.ContextMenuOpen)
				{
					Rectangle itemBounds = Rectangle.Empty;
					UnionIgnoringEmpty(ref itemBounds, c.IconBounds);
					UnionIgnoringEmpty(ref itemBounds, c.TextBounds);
					Rectangle arrowBounds = c.ArrowBounds;
					Rectangle bounds = Rectangle.Empty;
					UnionIgnoringEmpty(ref bounds, itemBounds);
					UnionIgnoringEmpty(ref bounds, arrowBounds);
					using (Brush brush = new SolidBrush(Color.FromArgb(198, 211, 239)))
					using (Pen pen = new Pen(Color.FromArgb(49, 105, 198)))
					{
						e.Graphics.FillRectangle(brush, bounds);
						e.Graphics.DrawRectangle(pen, bounds);
						e.Graphics.DrawRectangle(pen, itemBounds);
					}
				}
				if (!c.IconBounds.IsEmpty && c.Icon != null)
					e.Graphics.DrawIcon(c.Icon, c.IconBounds.X + 2, c.IconBounds.Y);
				if (!c.TextBounds.IsEmpty)
					TextRenderer.DrawText(e.Graphics, c.Text, Font, c.TextBounds, Color.Black, TextFormatFlags.VerticalCenter);
				if (!c.ArrowBounds.IsEmpty)
				{
					if (c.Chevron)
					{
						// Two left-pointing angles, 4 px apart, centred in the slot.
						using (Pen pen = new Pen(Color.Black, 2f))
						{
							e.Graphics.DrawLine(pen, c.ArrowBounds.X + c.ArrowBounds.Width / 2, c.ArrowBounds.Y + c.ArrowBounds.Height / 2, c.ArrowBounds.X + c.ArrowBounds.Width / 2 + 3, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 - 3);
							e.Graphics.DrawLine(pen, c.ArrowBounds.X + c.ArrowBounds.Width / 2, c.ArrowBounds.Y + c.ArrowBounds.Height / 2, c.ArrowBounds.X + c.ArrowBounds.Width / 2 + 3, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 + 3);
							e.Graphics.DrawLine(pen, c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 4, c.ArrowBounds.Y + c.ArrowBounds.Height / 2, c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 1, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 - 3);
							e.Graphics.DrawLine(pen, c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 4, c.ArrowBounds.Y + c.ArrowBounds.Height / 2, c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 1, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 + 3);
						}
					}
					else
					{
						// A right-pointing triangle 4 px wide and 8 px tall, centred in the arrow
						// slot.
						Point[] pts = new Point[3];
						pts[0] = new Point(c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 2, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 - 4);
						pts[1] = new Point(c.ArrowBounds.X + c.ArrowBounds.Width / 2 + 2, c.ArrowBounds.Y + c.ArrowBounds.Height / 2);
						pts[2] = new Point(c.ArrowBounds.X + c.ArrowBounds.Width / 2 - 2, c.ArrowBounds.Y + c.ArrowBounds.Height / 2 + 4);
						e.Graphics.FillPolygon(Brushes.Black, pts);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first crumb, root first, whose icon or text contains the point (arrow false)
		/// or whose arrow does (arrow true). Empty rectangles contain no point, so folded crumbs
		/// never match. It returns false before the first paint.
		/// </summary>
		private bool HitTest(Point pt, out Crumb crumb, out bool arrow)
		{
			if (_crumbs != null)
			{
				foreach (Crumb c in _crumbs)
				{
					if (c.IconBounds.Contains(pt) || c.TextBounds.Contains(pt))
					{
						crumb = c;
						arrow = false;
						return true;
					}
					if (c.ArrowBounds.Contains(pt))
					{
						crumb = c;
						arrow = true;
						return true;
					}
				}
			}
			crumb = null;
			arrow = false;
			return false;
		}

		/// <summary>
		/// Rectangle.Union with an empty rectangle would stretch the result to the origin, so empty
		/// inputs are skipped.
		/// </summary>
		private static void UnionIgnoringEmpty(ref Rectangle rect, Rectangle rect2)
		{
			if (rect.IsEmpty)
				rect = rect2;
			else if (!rect2.IsEmpty)
				rect = Rectangle.Union(rect, rect2);
		}

		private static Color GetBackgroundColor()
		{
			return InterpolateColors(SystemColors.Window, SystemColors.Control, 0.8f);
		}

		/// <summary>
		/// Blends each channel linearly and drops alpha: red 255 to 200 at 0.8 gives 255 + (-55 ×
		/// 0.8) = 211. Convert.ToByte throws if a result leaves 0..255, which a percentage outside
		/// 0..1 can cause.
		/// </summary>
		protected internal static Color InterpolateColors(Color color1, Color color2, float percentage)
		{
			int r1 = color1.R;
			int g1 = color1.G;
			int b1 = color1.B;
			int r2 = color2.R;
			int g2 = color2.G;
			int b2 = color2.B;
			byte red = Convert.ToByte(r1 + ((r2 - r1) * percentage));
			byte green = Convert.ToByte(g1 + ((g2 - g1) * percentage));
			byte blue = Convert.ToByte(b1 + ((b2 - b1) * percentage));
			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Reads from the screen device context and releases it at once. A COLORREF holds red in
		/// the low byte and blue in the third byte. A point off screen returns CLR_INVALID, which
		/// decodes to white.
		/// </summary>
		private static Color GetPixelColor(int x, int y)
		{
			IntPtr hdc = GetDC(IntPtr.Zero);
			uint pixel = GetPixel(hdc, x, y);
			ReleaseDC(IntPtr.Zero, hdc);
			return Color.FromArgb((int)(pixel & 0x000000FF), (int)(pixel & 0x0000FF00) >> 8,
				(int)(pixel & 0x00FF0000) >> 16);
		}

		/// <summary>
		/// Repaints on each tick of the 250 ms timer; this redraws layout and highlight but does
		/// not rebuild the crumb list.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Disposing components also disposes the timer it owns, which stops the ticks.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The timer is added to components so that Dispose releases it, and it is enabled at once.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BreadcrumbControl));
			Timer timer = new Timer(components);
			SuspendLayout();
			timer.Enabled = true;
			timer.Interval = 250;
			timer.Tick += new EventHandler(OnTimerTick);
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Name = "BreadcrumbControl";
			ResumeLayout(false);
		}
	}
}
