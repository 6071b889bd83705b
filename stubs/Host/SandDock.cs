// Stand-in for the TD.SandDock docking library: the types and members the frame uses, with plain
// behaviour. Documents are tabbed in a container docked Fill in the DockSystemContainer, tool
// windows in containers docked at its sides (each with a splitter), floating windows in a form of
// their own. A container holds tab groups (ControlLayoutSystem) in a tree of SplitLayoutSystems
// and paints their tab strips itself; its DockControls are its direct children. The layout is
// saved to and restored from a small XML string.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TD.SandDock.Rendering;

namespace TD.SandDock.Rendering
{
	public class RendererBase
	{
		public RendererBase() { }
	}
}

namespace TD.SandDock
{
	public enum DockSituation { None, Docked, Document, Floating }

	public enum ContainerDockLocation { Left, Right, Top, Bottom, Center }

	public enum DockSide { Right, Bottom }

	public enum WindowOpenMethod { OnScreenSelect, OnScreenActivate }

	public enum DockControlCloseAction { HideOnly, Dispose }

	public enum DocumentOverflowMode { None, Menu }

	public class DockControlEventArgs : EventArgs
	{
		public DockControlEventArgs(DockControl dockControl) { DockControl = dockControl; }
		public DockControl DockControl { get; private set; }
	}

	public class DockControlClosingEventArgs : DockControlEventArgs
	{
		public DockControlClosingEventArgs(DockControl dockControl) : base(dockControl) { }
		public bool Cancel { get; set; }
	}

	public class ResolveDockControlEventArgs : EventArgs
	{
		public ResolveDockControlEventArgs(Guid guid) { Guid = guid; }
		public Guid Guid { get; private set; }
		public DockControl DockControl { get; set; }
	}

	public class ShowControlContextMenuEventArgs : EventArgs
	{
		public ShowControlContextMenuEventArgs(DockControl dockControl, Point position) { DockControl = dockControl; Position = position; }
		public DockControl DockControl { get; private set; }
		/// <summary>Client coordinates of DockControl.</summary>
		public Point Position { get; private set; }
	}

	public delegate void ShowControlContextMenuEventHandler(object sender, ShowControlContextMenuEventArgs e);

	public class ActiveFilesListEventArgs : EventArgs
	{
		public ActiveFilesListEventArgs(Control control, Point position) { Control = control; Position = position; }
		public Control Control { get; private set; }
		/// <summary>Client coordinates of Control.</summary>
		public Point Position { get; private set; }
	}

	public delegate void ActiveFilesListEventHandler(object sender, ActiveFilesListEventArgs e);

	/// <summary>
	/// Nothing in this stub reads these flags, since it has no drag docking; in SandDock they limit
	/// where the user may dock, tab or float a window by dragging it.
	/// </summary>
	public class DockingRules
	{
		public bool AllowDockLeft { get; set; } = true;
		public bool AllowDockRight { get; set; } = true;
		public bool AllowDockTop { get; set; } = true;
		public bool AllowDockBottom { get; set; } = true;
		public bool AllowTab { get; set; } = true;
		public bool AllowFloat { get; set; } = true;
	}

	/// <summary>Where a control was last fixed: Docked with a side (Center for documents) or Floating.</summary>
	public class MetaData
	{
		public DockSituation LastFixedDockSituation { get; internal set; }
		public ContainerDockLocation LastFixedDockSide { get; internal set; }
	}

	/// <summary>Hosts the dock controls in DockSystemContainer and raises their events.</summary>
	public class SandDockManager : Component
	{
		public SandDockManager() { }

		public event EventHandler<DockControlEventArgs> DockControlActivated;
		/// <summary>Raised when a closed tool window (not a document: its opener announces it) opens.</summary>
		public event EventHandler<DockControlEventArgs> DockControlAdded;
		public event EventHandler<DockControlClosingEventArgs> DockControlClosing;
		public event EventHandler<DockControlEventArgs> DockControlRemoved;
		public event EventHandler<ResolveDockControlEventArgs> ResolveDockControl;
		/// <summary>Never raised: the stand-in has no drag docking.</summary>
		public event EventHandler DockingStarted;
		/// <summary>
		/// Never raised here either, while SandDock raises it when the user finishes a drag-docking
		/// operation.
		/// </summary>
		public event EventHandler DockingFinished;
		public event ShowControlContextMenuEventHandler ShowControlContextMenu;
		public event ActiveFilesListEventHandler ShowActiveFilesList;

		public Form OwnerForm { get; set; }
		/// <summary>
		/// Stored but never read: DockContainer paints tabs and buttons itself with system colours,
		/// whereas SandDock draws its docking UI through the renderer set here.
		/// </summary>
		public RendererBase Renderer { get; set; }
		public bool IntegralClose { get; set; }
		public bool SelectTabsOnDrag { get; set; }
		/// <summary>
		/// Never read here, so documents are always tabbed in the Fill container; in SandDock this
		/// switches tabbed documents on or off.
		/// </summary>
		public bool EnableTabbedDocuments { get; set; } = true;
		public DocumentOverflowMode DocumentOverflow { get; set; }
		public int MaximumDockContainerSize { get; set; } = 500;

		public Control DockSystemContainer
		{
			get { return _host; }
			set
			{
				if (_host == value)
					return;
				foreach (DockContainer c in _containers.Where(c => c.Situation != DockSituation.Floating))
				{
					c.Parent = null;
					if (c.Splitter != null)
						c.Splitter.Parent = null;
				}
				_host = value;
				if (_host != null)
				{
					foreach (DockContainer c in _containers.Where(c => c.Situation != DockSituation.Floating))
					{
						_host.Controls.Add(c);
						if (c.Splitter != null)
							_host.Controls.Add(c.Splitter);
					}
					Documents.Parent = _host;
					ArrangeZOrder();
					if (_clickFilter == null)
					{
						_clickFilter = new ClickFilter(this);
						Application.AddMessageFilter(_clickFilter);
						_host.Disposed += (s, e) => Application.RemoveMessageFilter(_clickFilter);
					}
				}
			}
		}

		/// <summary>The last activated control in the document container.</summary>
		public DockControl ActiveTabbedDocument { get; private set; }

		public DockControl[] GetDockControls() { return _controls.ToArray(); }

		public DockContainer[] GetDockContainers() { return _containers.ToArray(); }

		/// <summary>The open persisted controls, by container and tab group.</summary>
		public string GetLayout()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("SandDockLayout"));
			foreach (DockContainer c in _containers)
			{
				XmlElement split = WriteLayout(doc, c.LayoutSystem);
				if (split == null)
					continue;
				XmlElement ce = doc.CreateElement("Container");
				ce.SetAttribute("Situation", c.Situation.ToString());
				ce.SetAttribute("Location", c.DockLocation.ToString());
				Rectangle r = c.Situation == DockSituation.Floating ? c.FindForm().Bounds : new Rectangle(0, 0, c.DockSize, c.DockSize);
				ce.SetAttribute("Bounds", string.Join(",", r.X, r.Y, r.Width, r.Height));
				ce.AppendChild(split);
				root.AppendChild(ce);
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// Closes the open persisted controls missing from the layout and places the listed ones, raising
		/// ResolveDockControl for each Guid that no control here has.
		/// </summary>
		public void SetLayout(string layout)
		{
			if (string.IsNullOrEmpty(layout))
				return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(layout);
			HashSet<Guid> guids = new HashSet<Guid>();
			foreach (XmlElement e in doc.GetElementsByTagName("Control"))
				guids.Add(new Guid(e.GetAttribute("Guid")));
			foreach (DockControl dc in GetDockControls())
				if (dc.IsOpen && dc.PersistState && !guids.Contains(dc.Guid))
					dc.Close();
			foreach (XmlElement ce in doc.DocumentElement.GetElementsByTagName("Container"))
			{
				DockSituation situation = (DockSituation)Enum.Parse(typeof(DockSituation), ce.GetAttribute("Situation"));
				ContainerDockLocation location = (ContainerDockLocation)Enum.Parse(typeof(ContainerDockLocation), ce.GetAttribute("Location"));
				int[] b = ce.GetAttribute("Bounds").Split(',').Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				DockContainer container = null;
				foreach (XmlElement ge in ce.GetElementsByTagName("Group"))
				{
					List<DockControl> members = new List<DockControl>();
					foreach (XmlElement e in ge.GetElementsByTagName("Control"))
					{
						DockControl dc = Resolve(new Guid(e.GetAttribute("Guid")));
						if (dc != null && !members.Contains(dc))
							members.Add(dc);
					}
					if (members.Count == 0)
						continue;
					if (container == null)
					{
						container = situation == DockSituation.Floating ? new FloatingForm(this, new Rectangle(b[0], b[1], b[2], b[3])).Area
							: situation == DockSituation.Document ? Documents : GetContainer(location, true);
					}
					ControlLayoutSystem group = situation == DockSituation.Document && container.Groups.Any() ? container.Groups.First() : container.AddGroup();
					foreach (DockControl dc in members)
						Attach(dc, group);
					DockControl selected = members.FirstOrDefault(dc => dc.Guid.ToString() == ge.GetAttribute("Selected"));
					if (selected != null)
						group.SelectedControl = selected;
					if (ge.GetAttribute("Collapsed") == "True" && situation == DockSituation.Docked)
						group.Collapsed = true;
				}
				if (container != null && situation == DockSituation.Docked)
					container.DockSize = b[2];
				if (container != null && container.Form != null)
					container.Form.Show();
			}
			Relayout();
		}

		#region Internals

		private Control _host;
		private readonly List<DockControl> _controls = new List<DockControl>();
		private readonly List<DockContainer> _containers = new List<DockContainer>();
		private DockContainer _documents;
		private DockControl _active;
		private ClickFilter _clickFilter;

		internal DockContainer Documents
		{
			get
			{
				if (_documents == null)
				{
					_documents = new DockContainer(this, DockSituation.Document, ContainerDockLocation.Center);
					_documents.Dock = DockStyle.Fill;
					_containers.Insert(0, _documents);
				}
				return _documents;
			}
		}

		internal DockControl Active { get { return _active; } }

		private DockControl Resolve(Guid guid)
		{
			DockControl dc = _controls.FirstOrDefault(c => c.Guid == guid);
			if (dc == null && ResolveDockControl != null)
			{
				ResolveDockControlEventArgs e = new ResolveDockControlEventArgs(guid);
				ResolveDockControl(this, e);
				dc = e.DockControl;
			}
			return dc != null && !dc.IsDisposed ? dc : null;
		}

		private static XmlElement WriteLayout(XmlDocument doc, LayoutSystemBase layout)
		{
			XmlElement e;
			ControlLayoutSystem group = layout as ControlLayoutSystem;
			if (group != null)
			{
				e = doc.CreateElement("Group");
				e.SetAttribute("Selected", group.SelectedControl == null ? "" : group.SelectedControl.Guid.ToString());
				e.SetAttribute("Collapsed", group.Collapsed.ToString());
				foreach (DockControl dc in group.Items.Where(dc => dc.PersistState))
					e.AppendChild(doc.CreateElement("Control")).Attributes.Append(doc.CreateAttribute("Guid")).Value = dc.Guid.ToString();
			}
			else
			{
				e = doc.CreateElement("Split");
				foreach (LayoutSystemBase child in ((SplitLayoutSystem)layout).Items)
				{
					XmlElement ce = WriteLayout(doc, child);
					if (ce != null)
						e.AppendChild(ce);
				}
			}
			return e.HasChildNodes ? e : null;
		}

		internal void Register(DockControl dc) { _controls.Add(dc); }

		internal void Unregister(DockControl dc)
		{
			_controls.Remove(dc);
			Forget(dc);
		}

		private void Forget(DockControl dc)
		{
			if (_active == dc)
				_active = null;
			if (ActiveTabbedDocument == dc)
				ActiveTabbedDocument = Documents.Groups.Select(g => g.SelectedControl).FirstOrDefault(c => c != null && c != dc);
		}

		/// <summary>The side container for a location, created on request (Center is the document container).</summary>
		internal DockContainer GetContainer(ContainerDockLocation location, bool create)
		{
			if (location == ContainerDockLocation.Center)
				return Documents;
			DockContainer c = _containers.FirstOrDefault(x => x.Situation == DockSituation.Docked && x.DockLocation == location);
			if (c == null && create)
			{
				c = new DockContainer(this, DockSituation.Docked, location);
				c.DockSize = 250;
				_containers.Add(c);
				if (_host != null)
				{
					_host.Controls.Add(c);
					_host.Controls.Add(c.Splitter);
					ArrangeZOrder();
				}
			}
			return c;
		}

		internal void AddFloating(DockContainer c) { _containers.Add(c); }

		internal void RemoveContainer(DockContainer c)
		{
			if (c == _documents)
				return;
			_containers.Remove(c);
			if (c.Form != null)
			{
				c.Form.Hide();
				c.Form.BeginInvokeDispose();
			}
			else
			{
				c.Parent = null;
				c.Splitter.Parent = null;
				c.Splitter.Dispose();
				c.Dispose();
			}
		}

		/// <summary>Outer side containers first, each followed by its splitter; the document container last (Fill).</summary>
		private void ArrangeZOrder()
		{
			if (_host == null)
				return;
			_host.SuspendLayout();
			foreach (DockContainer c in _containers.Where(x => x.Situation == DockSituation.Docked))
			{
				c.BringToFront();
				c.Splitter.BringToFront();
			}
			Documents.BringToFront();
			_host.ResumeLayout();
		}

		/// <summary>Adds dc to group (moving it if it is open elsewhere); raises DockControlAdded if a tool window was closed.</summary>
		internal void Attach(DockControl dc, ControlLayoutSystem group)
		{
			bool wasOpen = dc.IsOpen;
			Size size = dc.NaturalSize;
			if (wasOpen)
				Detach(dc);
			dc.LayoutSystem = group;
			group.Items.Add(dc);
			if (group.SelectedControl == null)
				group.SelectedControl = dc;
			DockContainer container = group.DockContainer;
			if (dc.Parent != container)
			{
				dc.Visible = false;
				container.Controls.Add(dc);
			}
			if (container.Situation == DockSituation.Floating)
				dc.MetaData.LastFixedDockSituation = DockSituation.Floating;
			else
			{
				dc.MetaData.LastFixedDockSituation = DockSituation.Docked;
				dc.MetaData.LastFixedDockSide = container.DockLocation;
				dc.WasDocked = true;
			}
			if (container.Situation == DockSituation.Docked && container.Groups.Sum(g => g.Items.Count) == 1)
				container.FitTo(size);
			container.Relayout();
			if (container.Form != null)
				container.Form.UpdateText();
			if (!wasOpen && !(dc is TabbedDocument))
				DockControlAdded?.Invoke(this, new DockControlEventArgs(dc));
		}

		/// <summary>Takes dc out of its group; empty groups and side or floating containers go away.</summary>
		internal void Detach(DockControl dc)
		{
			ControlLayoutSystem group = dc.LayoutSystem;
			if (group == null)
				return;
			if (dc.DockSituation == DockSituation.Floating)
				dc.FloatingBounds = dc.FindForm().Bounds;
			DockContainer container = group.DockContainer;
			group.Items.Remove(dc);
			container.Controls.Remove(dc);
			dc.LayoutSystem = null;
			if (group.SelectedControl == dc)
				group.SelectedControl = group.Items.FirstOrDefault();
			if (group.Items.Count == 0)
				group.Remove();
			if (container.Disposing || container.IsDisposed)
				return;
			if (container.LayoutSystem.Items.Count == 0)
				RemoveContainer(container);
			else
				container.Relayout();
		}

		internal bool Close(DockControl dc)
		{
			if (dc.IsOpen)
			{
				DockControlClosingEventArgs e = new DockControlClosingEventArgs(dc);
				DockControlClosing?.Invoke(this, e);
				if (e.Cancel)
					return false;
				bool hadFocus = dc.ContainsFocus;
				DockContainer container = dc.LayoutSystem.DockContainer;
				Detach(dc);
				Forget(dc);
				DockControlRemoved?.Invoke(this, new DockControlEventArgs(dc));
				if (hadFocus && container.Situation == DockSituation.Document && ActiveTabbedDocument != null)
					ActiveTabbedDocument.Activate();
			}
			if (dc.CloseAction == DockControlCloseAction.Dispose && !dc.IsDisposed)
				dc.Dispose();
			return true;
		}

		internal void SetActive(DockControl dc)
		{
			if (dc == null || dc == _active || !dc.IsOpen)
				return;
			_active = dc;
			if (dc.DockSituation == DockSituation.Document)
				ActiveTabbedDocument = dc;
			foreach (DockContainer c in _containers)
				foreach (ControlLayoutSystem g in c.Groups.Where(g => g.IsPoppedUp && g != dc.LayoutSystem).ToList())
					g.IsPoppedUp = false;
			foreach (DockContainer c in _containers)
				c.Invalidate();
			DockControlActivated?.Invoke(this, new DockControlEventArgs(dc));
		}

		/// <summary>
		/// Activates the dock control when it holds the focus, else once the focus has moved into it: a docking library
		/// activates a window when it gets the focus, after the old one lost it, and a mouse-down (and, under Mono,
		/// Enter) comes before that.
		/// </summary>
		internal void ActivateOnFocus(DockControl dc)
		{
			if (dc.IsHandleCreated && !dc.ContainsFocus)
				dc.BeginInvoke(new MethodInvoker(() => { if (dc.ContainsFocus) SetActive(dc); }));
			else
				SetActive(dc);
		}

		/// <summary>
		/// A mouse button pressed in a dock control's content activates it (the focus alone does not tell when it
		/// comes back from another window).
		/// </summary>
		private sealed class ClickFilter : IMessageFilter
		{
			private readonly SandDockManager _manager;

			internal ClickFilter(SandDockManager manager) { _manager = manager; }

			public bool PreFilterMessage(ref Message m)
			{
				if (m.Msg == 0x201 || m.Msg == 0x204 || m.Msg == 0x207)
				{
					for (Control c = Control.FromChildHandle(m.HWnd); c != null; c = c.Parent)
					{
						DockControl dc = c as DockControl;
						if (dc != null)
						{
							if (_manager._controls.Contains(dc))
								_manager.ActivateOnFocus(dc);
							break;
						}
					}
				}
				return false;
			}
		}

		internal void RaiseContextMenu(DockControl dc, Point position) { ShowControlContextMenu?.Invoke(this, new ShowControlContextMenuEventArgs(dc, position)); }

		internal void RaiseActiveFilesList(Control control, Point position) { ShowActiveFilesList?.Invoke(this, new ActiveFilesListEventArgs(control, position)); }

		private void Relayout()
		{
			foreach (DockContainer c in _containers)
				c.Relayout();
		}

		#endregion
	}

	/// <summary>A dockable control; the hosted control fills it.</summary>
	public class DockControl : ContainerControl
	{
		internal DockControl(SandDockManager manager, Control control, string text)
		{
			_manager = manager;
			Guid = Guid.NewGuid();
			Text = text;
			NaturalSize = Size = control != null && control.Width > 0 ? control.Size : new Size(250, 200);
			if (control != null)
			{
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
			}
			manager.Register(this);
		}

		public Guid Guid { get; set; }
		public bool AllowClose { get; set; } = true;
		public bool AllowCollapse { get; set; } = true;
		public bool ShowOptions { get; set; } = true;
		public bool PersistState { get; set; } = true;
		public DockControlCloseAction CloseAction { get; set; }
		public DockingRules DockingRules { get; } = new DockingRules();
		public MetaData MetaData { get; } = new MetaData();
		public string ToolTipText { get; set; }
		public ControlLayoutSystem LayoutSystem { get; internal set; }
		public bool IsOpen { get { return LayoutSystem != null; } }

		public string TabText
		{
			get { return _tabText ?? Text; }
			set { _tabText = value; Repaint(); }
		}

		public Image TabImage
		{
			get { return _tabImage; }
			set { _tabImage = value; Repaint(); }
		}

		public DockSituation DockSituation
		{
			get { return LayoutSystem == null ? DockSituation.None : LayoutSystem.DockContainer.Situation; }
		}

		/// <summary>Auto-hide of the control's tab group; only docked (side) groups collapse.</summary>
		public bool Collapsed
		{
			get { return LayoutSystem != null && LayoutSystem.Collapsed; }
			set
			{
				if (DockSituation == DockSituation.Docked)
					LayoutSystem.Collapsed = value;
			}
		}

		/// <summary>The tab in DockContainer client coordinates.</summary>
		public Rectangle TabBounds { get; internal set; }

		public Point FloatingLocation { get { return CurrentFloatingBounds.Location; } }

		public Size FloatingSize { get { return CurrentFloatingBounds.Size; } }

		public void Open()
		{
			if (IsOpen)
				Show(WindowOpenMethod.OnScreenActivate);
			else if (MetaData.LastFixedDockSituation == DockSituation.Floating)
				OpenFloating();
			else
				OpenDocked(WindowOpenMethod.OnScreenActivate);
		}

		/// <summary>Center joins the document tab group; a side gets a new tab group there.</summary>
		public void OpenDocked(ContainerDockLocation location)
		{
			DockContainer c = _manager.GetContainer(location, true);
			ControlLayoutSystem group = location == ContainerDockLocation.Center ? DocumentGroup() : c.AddGroup();
			if (LayoutSystem != group)
				_manager.Attach(this, group);
			Show(WindowOpenMethod.OnScreenSelect);
		}

		/// <summary>Docks at the last fixed side, tabbed into the first group there.</summary>
		public void OpenDocked(WindowOpenMethod openMethod)
		{
			if (DockSituation != DockSituation.Docked && DockSituation != DockSituation.Document)
			{
				ContainerDockLocation location = WasDocked ? MetaData.LastFixedDockSide
					: this is TabbedDocument ? ContainerDockLocation.Center : ContainerDockLocation.Right;
				DockContainer c = _manager.GetContainer(location, true);
				_manager.Attach(this, location == ContainerDockLocation.Center ? DocumentGroup() : c.Groups.FirstOrDefault() ?? c.AddGroup());
			}
			Show(openMethod);
		}

		public void OpenFloating()
		{
			OpenFloating(CurrentFloatingBounds, WindowOpenMethod.OnScreenActivate);
		}

		public void OpenFloating(Rectangle bounds, WindowOpenMethod openMethod)
		{
			if (DockSituation == DockSituation.Floating && LayoutSystem.Items.Count == 1 && LayoutSystem.DockContainer.Groups.Count() == 1)
				FindForm().Bounds = bounds;
			else
			{
				FloatingForm form = new FloatingForm(_manager, bounds);
				_manager.Attach(this, form.Area.AddGroup());
				form.Show();
			}
			Show(openMethod);
		}

		/// <summary>Opens tabbed into the group of an open control, else docked as by Open.</summary>
		public void OpenWith(DockControl dockControl)
		{
			if (dockControl == null || !dockControl.IsOpen)
			{
				Open();
				return;
			}
			if (dockControl != this)
			{
				_manager.Attach(this, dockControl.LayoutSystem);
				if (DockSituation == DockSituation.Floating)
					FindForm().Show();
			}
			Show(WindowOpenMethod.OnScreenSelect);
		}

		/// <summary>Shows, selects and focuses the control, opening it if needed.</summary>
		public void Activate()
		{
			if (IsOpen)
				Show(WindowOpenMethod.OnScreenActivate);
			else
				Open();
		}

		public void Close() { _manager.Close(this); }

		/// <summary>Moves the control from its document tab group into a new group on that side of it.</summary>
		public void Split(DockSide side)
		{
			if (DockSituation != DockSituation.Document || LayoutSystem.Items.Count < 2)
				return;
			ControlLayoutSystem group = LayoutSystem.Split(side == DockSide.Bottom);
			LayoutSystem.Items.Remove(this);
			if (LayoutSystem.SelectedControl == this)
				LayoutSystem.SelectedControl = LayoutSystem.Items[0];
			LayoutSystem = group;
			group.Items.Add(this);
			group.SelectedControl = this;
			group.DockContainer.Relayout();
			Show(WindowOpenMethod.OnScreenActivate);
		}

		#region Internals

		private readonly SandDockManager _manager;
		private string _tabText;
		private Image _tabImage;

		internal Rectangle FloatingBounds { get; set; }
		internal Size NaturalSize { get; private set; }
		internal Rectangle BarBounds { get; set; }
		internal bool WasDocked { get; set; }

		private Rectangle CurrentFloatingBounds
		{
			get
			{
				if (DockSituation == DockSituation.Floating)
					return FindForm().Bounds;
				if (FloatingBounds.Width > 0)
					return FloatingBounds;
				Point p = _manager.OwnerForm != null ? _manager.OwnerForm.Location + new Size(150, 150) : new Point(150, 150);
				return new Rectangle(p, NaturalSize + new Size(16, 40));
			}
		}

		private ControlLayoutSystem DocumentGroup()
		{
			DockContainer c = _manager.Documents;
			DockControl doc = _manager.ActiveTabbedDocument;
			if (doc != null && doc != this && doc.DockSituation == DockSituation.Document)
				return doc.LayoutSystem;
			return c.Groups.FirstOrDefault() ?? c.AddGroup();
		}

		private void Repaint()
		{
			if (LayoutSystem == null)
				return;
			LayoutSystem.DockContainer.Relayout();
			FloatingForm form = LayoutSystem.DockContainer.Form;
			if (form != null)
				form.UpdateText();
		}

		internal void Show(WindowOpenMethod openMethod)
		{
			ControlLayoutSystem group = LayoutSystem;
			if (group == null)
				return;
			group.SelectedControl = this;
			if (group.Collapsed)
				group.IsPoppedUp = true;
			DockContainer container = group.DockContainer;
			container.Relayout();
			if (container.Form != null)
			{
				container.Form.UpdateText();
				if (!container.Form.Visible)
					container.Form.Show();
			}
			if (openMethod == WindowOpenMethod.OnScreenActivate)
			{
				if (container.Form != null)
					container.Form.Activate();
				if (!ContainsFocus && !SelectNextControl(null, true, true, true, false))
					Focus();
				_manager.SetActive(this);
			}
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			_manager.ActivateOnFocus(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Parent == null || !Parent.Disposing)
					_manager.Detach(this);
				_manager.Unregister(this);
			}
			base.Dispose(disposing);
		}

		#endregion
	}

	/// <summary>A tool window.</summary>
	public class DockableWindow : DockControl
	{
		public DockableWindow(SandDockManager manager, Control control, string text) : base(manager, control, text) { }
	}

	/// <summary>A document; it is not persisted in the layout by default.</summary>
	public class TabbedDocument : DockControl
	{
		public TabbedDocument(SandDockManager manager, Control control, string text) : base(manager, control, text) { PersistState = false; }
	}

	public abstract class LayoutSystemBase
	{
		internal SplitLayoutSystem Parent;
		internal DockContainer Owner;
		internal Rectangle Bounds;

		public DockContainer DockContainer { get { return Parent != null ? Parent.DockContainer : Owner; } }

		/// <summary>Takes this out of its parent; a split left with one child is replaced by it.</summary>
		internal void Remove()
		{
			SplitLayoutSystem parent = Parent;
			if (parent == null)
				return;
			parent.Items.Remove(this);
			Parent = null;
			if (parent.Items.Count == 1 && parent.Parent != null)
			{
				LayoutSystemBase only = parent.Items[0];
				SplitLayoutSystem grand = parent.Parent;
				grand.Items[grand.Items.IndexOf(parent)] = only;
				only.Parent = grand;
			}
			else if (parent.Items.Count == 0 && parent.Parent != null)
				parent.Remove();
		}
	}

	/// <summary>Child layout systems side by side, or stacked if Vertical.</summary>
	public class SplitLayoutSystem : LayoutSystemBase
	{
		internal readonly List<LayoutSystemBase> Items = new List<LayoutSystemBase>();
		internal bool Vertical;

		internal SplitLayoutSystem(bool vertical) { Vertical = vertical; }

		public ReadOnlyCollection<LayoutSystemBase> LayoutSystems { get { return Items.AsReadOnly(); } }
	}

	/// <summary>A tab group: the selected control is shown below the tab strip.</summary>
	public class ControlLayoutSystem : LayoutSystemBase
	{
		internal readonly List<DockControl> Items = new List<DockControl>();
		private bool _collapsed;
		private bool _poppedUp;

		internal ControlLayoutSystem() { }

		public ReadOnlyCollection<DockControl> Controls { get { return Items.AsReadOnly(); } }

		public DockControl SelectedControl { get; internal set; }

		public bool Collapsed
		{
			get { return _collapsed; }
			set
			{
				if (_collapsed == value)
					return;
				_collapsed = value;
				_poppedUp = false;
				if (DockContainer != null)
					DockContainer.Relayout();
			}
		}

		/// <summary>A collapsed group shown for the moment; it collapses again when another control is activated.</summary>
		public bool IsPoppedUp
		{
			get { return _poppedUp; }
			internal set
			{
				if (_poppedUp == value)
					return;
				_poppedUp = value;
				if (DockContainer != null)
					DockContainer.Relayout();
			}
		}

		/// <summary>A new empty group beside (or below) this one.</summary>
		internal ControlLayoutSystem Split(bool vertical)
		{
			ControlLayoutSystem group = new ControlLayoutSystem();
			SplitLayoutSystem parent = Parent;
			if (parent.Vertical != vertical && parent.Items.Count > 1)
			{
				SplitLayoutSystem split = new SplitLayoutSystem(vertical) { Parent = parent };
				parent.Items[parent.Items.IndexOf(this)] = split;
				split.Items.Add(this);
				Parent = split;
				parent = split;
			}
			parent.Vertical = vertical;
			parent.Items.Insert(parent.Items.IndexOf(this) + 1, group);
			group.Parent = parent;
			return group;
		}
	}

	/// <summary>
	/// Holds tab groups and paints their tab strips. Side containers show the tabs of collapsed groups
	/// in a bar at their outer edge and shrink to it when nothing else is shown.
	/// </summary>
	public class DockContainer : ContainerControl
	{
		private const int BarSize = 24;
		private readonly SandDockManager _manager;
		private readonly ToolTip _toolTip = new ToolTip();
		private string _toolTipText;
		private object _pressed;
		private Rectangle _bar;
		private int _dockSize;
		private Font _boldFont;

		internal DockContainer(SandDockManager manager, DockSituation situation, ContainerDockLocation location)
		{
			_manager = manager;
			Situation = situation;
			DockLocation = location;
			LayoutSystem = new SplitLayoutSystem(location == ContainerDockLocation.Left || location == ContainerDockLocation.Right) { Owner = this };
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			if (situation == DockSituation.Docked)
			{
				Dock = (DockStyle)Enum.Parse(typeof(DockStyle), location.ToString());
				Splitter = new Splitter { Dock = Dock, MinSize = BarSize, MinExtra = 50 };
				Splitter.SplitterMoved += (s, e) => { if (Visible && !AllCollapsed) _dockSize = Vertical ? Width - BarWidth : Height - BarWidth; };
			}
		}

		public SplitLayoutSystem LayoutSystem { get; private set; }

		internal DockSituation Situation { get; private set; }
		internal ContainerDockLocation DockLocation { get; private set; }
		internal Splitter Splitter { get; private set; }
		internal FloatingForm Form { get { return Parent as FloatingForm; } }

		/// <summary>Width (left, right) or height (top, bottom) without the bar of collapsed tabs.</summary>
		internal int DockSize
		{
			get { return _dockSize; }
			set { _dockSize = Math.Max(BarSize, Math.Min(value, _manager.MaximumDockContainerSize)); Relayout(); }
		}

		internal IEnumerable<ControlLayoutSystem> Groups { get { return Leaves(LayoutSystem); } }

		private static IEnumerable<ControlLayoutSystem> Leaves(LayoutSystemBase layout)
		{
			ControlLayoutSystem group = layout as ControlLayoutSystem;
			return group != null ? new[] { group } : ((SplitLayoutSystem)layout).Items.SelectMany(Leaves);
		}

		private bool Vertical { get { return DockLocation == ContainerDockLocation.Left || DockLocation == ContainerDockLocation.Right; } }
		private bool HasBar { get { return Situation == DockSituation.Docked && Groups.Any(g => g.Collapsed); } }
		private int BarWidth { get { return HasBar ? BarSize : 0; } }
		private bool AllCollapsed { get { return Groups.Any() && Groups.All(g => g.Collapsed && !g.IsPoppedUp); } }
		private int StripHeight { get { return Font.Height + 8; } }

		/// <summary>Sizes a side container to the control's size.</summary>
		internal void FitTo(Size size)
		{
			DockSize = Vertical ? size.Width : size.Height + StripHeight;
		}

		internal ControlLayoutSystem AddGroup()
		{
			ControlLayoutSystem group = new ControlLayoutSystem { Parent = LayoutSystem };
			LayoutSystem.Items.Add(group);
			return group;
		}

		private static bool Shown(LayoutSystemBase layout)
		{
			ControlLayoutSystem group = layout as ControlLayoutSystem;
			return group != null ? group.Items.Count > 0 && (!group.Collapsed || group.IsPoppedUp) : ((SplitLayoutSystem)layout).Items.Any(Shown);
		}

		internal void Relayout()
		{
			if (Situation == DockSituation.Docked)
			{
				int size = AllCollapsed ? BarSize : _dockSize + BarWidth;
				if (Vertical)
					Width = size;
				else
					Height = size;
				Splitter.Visible = !AllCollapsed;
			}
			PerformLayout();
			Invalidate();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			Rectangle area = ClientRectangle;
			_bar = Rectangle.Empty;
			if (HasBar)
			{
				switch (DockLocation)
				{
					case ContainerDockLocation.Left: _bar = new Rectangle(0, 0, BarSize, area.Height); area = Rectangle.FromLTRB(BarSize, 0, area.Right, area.Bottom); break;
					case ContainerDockLocation.Right: _bar = new Rectangle(area.Right - BarSize, 0, BarSize, area.Height); area.Width -= BarSize; break;
					case ContainerDockLocation.Top: _bar = new Rectangle(0, 0, area.Width, BarSize); area = Rectangle.FromLTRB(0, BarSize, area.Right, area.Bottom); break;
					default: _bar = new Rectangle(0, area.Bottom - BarSize, area.Width, BarSize); area.Height -= BarSize; break;
				}
				int pos = Vertical ? _bar.Y + 2 : _bar.X + 2;
				foreach (DockControl dc in Groups.Where(g => g.Collapsed).SelectMany(g => g.Items))
				{
					int length = TextRenderer.MeasureText(dc.TabText ?? "", Font).Width + (dc.TabImage != null ? 20 : 0) + 10;
					dc.BarBounds = Vertical ? new Rectangle(_bar.X + 1, pos, BarSize - 2, length) : new Rectangle(pos, _bar.Y + 1, length, BarSize - 2);
					pos += length + 2;
				}
			}
			Place(LayoutSystem, area);
		}

		private void Place(LayoutSystemBase layout, Rectangle r)
		{
			layout.Bounds = r;
			ControlLayoutSystem group = layout as ControlLayoutSystem;
			if (group != null)
			{
				bool shown = Shown(group);
				int x = r.X + 2;
				foreach (DockControl dc in group.Items)
				{
					if (shown)
					{
						int width = TextRenderer.MeasureText(dc.TabText ?? "", Font).Width + (dc.TabImage != null ? 20 : 0) + (IsDocument ? 26 : 10);
						dc.TabBounds = new Rectangle(x, r.Y + 2, width, StripHeight - 2);
						x += width;
					}
					else
						dc.TabBounds = group.Collapsed ? dc.BarBounds : Rectangle.Empty;
					bool visible = shown && dc == group.SelectedControl;
					if (visible)
						dc.Bounds = Rectangle.FromLTRB(r.X, r.Y + StripHeight, r.Right, Math.Max(r.Y + StripHeight, r.Bottom));
					dc.Visible = visible;
				}
				return;
			}
			SplitLayoutSystem split = (SplitLayoutSystem)layout;
			List<LayoutSystemBase> shownItems = split.Items.Where(Shown).ToList();
			foreach (LayoutSystemBase hidden in split.Items.Except(shownItems))
				Place(hidden, Rectangle.Empty);
			// The shown children share the space evenly, with a 4-pixel gap and the last one
			// taking the rounding remainder (width 100 for three gives 30, 30 and 32), and the
			// user cannot drag between groups; SandDock keeps a size for each child and lets the
			// user resize them.
			int n = shownItems.Count, gap = 4;
			for (int i = 0; i < n; i++)
			{
				if (split.Vertical)
				{
					int h = (r.Height - gap * (n - 1)) / n;
					Place(shownItems[i], new Rectangle(r.X, r.Y + i * (h + gap), r.Width, i == n - 1 ? r.Bottom - (r.Y + i * (h + gap)) : h));
				}
				else
				{
					int w = (r.Width - gap * (n - 1)) / n;
					Place(shownItems[i], new Rectangle(r.X + i * (w + gap), r.Y, i == n - 1 ? r.Right - (r.X + i * (w + gap)) : w, r.Height));
				}
			}
		}

		private bool IsDocument { get { return Situation == DockSituation.Document; } }

		private Font BoldFont
		{
			get
			{
				if (_boldFont == null || _boldFont.Size != Font.Size)
					_boldFont = new Font(Font, FontStyle.Bold);
				return _boldFont;
			}
		}

		// The buttons at the right end of a group's strip.
		private Rectangle Button(ControlLayoutSystem group, int index)
		{
			Rectangle r = group.Bounds;
			return new Rectangle(r.Right - 18 * (index + 1), r.Y + (StripHeight - 16) / 2, 16, 16);
		}

		private static Rectangle TabClose(DockControl dc)
		{
			Rectangle t = dc.TabBounds;
			return new Rectangle(t.X + t.Width - 16, t.Y + t.Height / 2 - 6, 16, 12);
		}

		/// <summary>What is at p: a DockControl (its tab), or a group button as (group, "close"/"collapse"/"menu") or (dc, "x").</summary>
		private object HitTest(Point p, out DockControl dc)
		{
			dc = null;
			foreach (ControlLayoutSystem group in Groups)
			{
				if (group.Bounds.IsEmpty || group.Items.Count == 0)
					continue;
				DockControl selected = group.SelectedControl;
				if (IsDocument)
				{
					if (_manager.DocumentOverflow == DocumentOverflowMode.Menu && Button(group, 0).Contains(p))
						return Tuple.Create(group, "menu");
				}
				else
				{
					if (selected != null && selected.AllowClose && Button(group, 0).Contains(p))
					{
						dc = selected;
						return Tuple.Create(group, "close");
					}
					if (Situation == DockSituation.Docked && selected != null && selected.AllowCollapse && Button(group, 1).Contains(p))
					{
						dc = selected;
						return Tuple.Create(group, "collapse");
					}
				}
				foreach (DockControl d in group.Items)
				{
					if (d.TabBounds.Contains(p))
					{
						dc = d;
						return IsDocument && d.AllowClose && TabClose(d).Contains(p) ? (object)Tuple.Create(d, "x") : d;
					}
				}
			}
			foreach (DockControl d in Groups.Where(g => g.Collapsed).SelectMany(g => g.Items))
			{
				if (_bar.Contains(p) && d.BarBounds.Contains(p))
				{
					dc = d;
					return d;
				}
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			DockControl dc;
			_pressed = HitTest(e.Location, out dc);
			if (_pressed is DockControl)
				dc.Activate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			DockControl dc;
			object hit = HitTest(e.Location, out dc);
			object pressed = _pressed;
			_pressed = null;
			if (e.Button == MouseButtons.Right && dc != null)
			{
				dc.Activate();
				_manager.RaiseContextMenu(dc, dc.PointToClient(PointToScreen(e.Location)));
				return;
			}
			if (e.Button != MouseButtons.Left || hit == null || !hit.Equals(pressed))
				return;
			Tuple<ControlLayoutSystem, string> button = hit as Tuple<ControlLayoutSystem, string>;
			if (hit is Tuple<DockControl, string> || (button != null && button.Item2 == "close"))
				dc.Close();
			else if (button != null && button.Item2 == "collapse")
				button.Item1.Collapsed = !button.Item1.Collapsed;
			else if (button != null && button.Item2 == "menu")
				_manager.RaiseActiveFilesList(this, e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			DockControl dc;
			string text = HitTest(e.Location, out dc) is DockControl ? dc.ToolTipText ?? dc.TabText : null;
			if (text != _toolTipText)
			{
				_toolTipText = text;
				_toolTip.SetToolTip(this, text);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(IsDocument ? SystemColors.AppWorkspace : SystemColors.Control);
			DockControl active = _manager.Active;
			foreach (ControlLayoutSystem group in Groups.Where(Shown))
			{
				Rectangle strip = new Rectangle(group.Bounds.X, group.Bounds.Y, group.Bounds.Width, StripHeight);
				bool activeGroup = active != null && active.LayoutSystem == group;
				g.FillRectangle(SystemBrushes.Control, strip);
				g.DrawLine(SystemPens.ControlDark, strip.Left, strip.Bottom - 1, strip.Right, strip.Bottom - 1);
				foreach (DockControl dc in group.Items)
				{
					bool selected = dc == group.SelectedControl;
					Rectangle t = dc.TabBounds;
					if (selected)
						g.FillRectangle(activeGroup ? SystemBrushes.Window : SystemBrushes.ControlLightLight, t);
					g.DrawRectangle(SystemPens.ControlDark, t.X, t.Y, t.Width - 1, t.Height - 1);
					Rectangle text = PaintImage(g, dc, t);
					if (IsDocument && dc.AllowClose)
					{
						text.Width -= 16;
						TextRenderer.DrawText(g, "×", Font, TabClose(dc), SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
					}
					TextRenderer.DrawText(g, dc.TabText, selected && activeGroup ? BoldFont : Font, text, selected ? SystemColors.ControlText : SystemColors.GrayText,
						TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				}
				DockControl sel = group.SelectedControl;
				if (IsDocument && _manager.DocumentOverflow == DocumentOverflowMode.Menu)
					PaintButton(g, Button(group, 0), "▾");
				if (!IsDocument && sel != null && sel.AllowClose)
					PaintButton(g, Button(group, 0), "×");
				if (Situation == DockSituation.Docked && sel != null && sel.AllowCollapse)
					PaintButton(g, Button(group, 1), group.Collapsed ? "□" : "–");
			}
			if (!_bar.IsEmpty)
			{
				g.FillRectangle(SystemBrushes.ControlLight, _bar);
				foreach (DockControl dc in Groups.Where(x => x.Collapsed).SelectMany(x => x.Items))
				{
					Rectangle t = dc.BarBounds;
					g.DrawRectangle(SystemPens.ControlDark, t.X, t.Y, t.Width - 1, t.Height - 1);
					Rectangle text = PaintImage(g, dc, t);
					using (StringFormat format = new StringFormat { Trimming = StringTrimming.EllipsisCharacter, LineAlignment = StringAlignment.Center })
					{
						if (Vertical)
							format.FormatFlags = StringFormatFlags.DirectionVertical;
						g.DrawString(dc.TabText, Font, SystemBrushes.ControlText, text, format);
					}
				}
			}
		}

		/// <summary>Paints the tab image at the start of the tab and returns the rest for the text.</summary>
		private Rectangle PaintImage(Graphics g, DockControl dc, Rectangle t)
		{
			bool down = Vertical && !_bar.IsEmpty && _bar.Contains(t.Location);
			if (dc.TabImage != null)
				g.DrawImage(dc.TabImage, down ? new Rectangle(t.X + (t.Width - 16) / 2, t.Y + 3, 16, 16) : new Rectangle(t.X + 3, t.Y + (t.Height - 16) / 2, 16, 16));
			int skip = dc.TabImage != null ? 21 : 4;
			return down ? Rectangle.FromLTRB(t.X, t.Y + skip, t.Right, t.Bottom) : Rectangle.FromLTRB(t.X + skip, t.Y, t.Right, t.Bottom);
		}

		private void PaintButton(Graphics g, Rectangle r, string glyph)
		{
			TextRenderer.DrawText(g, glyph, Font, r, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_toolTip.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>The form of floating controls; closing it closes them.</summary>
	internal class FloatingForm : Form
	{
		private readonly SandDockManager _manager;

		internal FloatingForm(SandDockManager manager, Rectangle bounds)
		{
			_manager = manager;
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Bounds = bounds;
			Owner = manager.OwnerForm;
			Area = new DockContainer(manager, DockSituation.Floating, ContainerDockLocation.Center) { Dock = DockStyle.Fill };
			Controls.Add(Area);
			manager.AddFloating(Area);
		}

		internal DockContainer Area { get; private set; }

		internal void UpdateText()
		{
			DockControl dc = Area.Groups.Select(g => g.SelectedControl).FirstOrDefault(c => c != null);
			Text = dc != null ? dc.TabText : "";
		}

		internal void BeginInvokeDispose()
		{
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(Dispose));
			else
				Dispose();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			ControlLayoutSystem group = Area.Groups.FirstOrDefault(g => g.SelectedControl != null && g.SelectedControl.ContainsFocus) ?? Area.Groups.FirstOrDefault();
			if (group != null)
				_manager.SetActive(group.SelectedControl);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			e.Cancel = true;
			foreach (DockControl dc in Area.Groups.SelectMany(g => g.Items).ToList())
				if (dc.AllowClose)
					dc.Close();
		}
	}
}
