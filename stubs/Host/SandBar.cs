// Stand-in for the TD.SandBar toolbar and menu library. The frame builds its menus and toolbars
// with WinForms MenuStrip/ToolStrip; of SandBar it only creates a SandBarManager and a
// WhidbeyRenderer (inside MyToolBarRenderer), the rest is named by dead code and the UI Automation
// providers. So these are the types and members src names, with no behaviour.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	public enum MenuProjection { Down, Up, Left, Right }

	public enum ToolBarGlyphType { }

	public interface IPopupMenuHost { }

	public interface IToolBarRenderer : IDisposable
	{
		event EventHandler RedrawRequired;
		TextFormatFlags ItemTextFormatFlags { get; set; }
		void AddConsumer(object consumer);
		void RemoveConsumer(object consumer);
		void DrawContainerBackground(Graphics graphics, Rectangle bounds, Rectangle layoutBounds);
		void DrawFloatingFormBackground(Graphics graphics, Rectangle bounds);
		void DrawFloatingFormText(string text, Graphics graphics, Font font, Rectangle bounds);
		void DrawMenuBarBackground(MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawStatusBarBackground(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawStatusBarGripper(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawSystemButton(Graphics graphics, Rectangle bounds, ToolBarGlyphType glyphType, DrawItemState state, bool floating);
		void DrawToolBarActionsButton(Graphics graphics, Rectangle bounds, bool vertical, bool chevron, DrawItemState state, bool designMode);
		void DrawToolBarBackground(ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical);
		void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical);
		void DrawToolBarItem(ToolbarItemBase item, Graphics graphics, Font font, bool vertical, DrawItemState state, ToolBarTextAlign textAlign);
		void DrawToolBarSeparator(Graphics graphics, Rectangle bounds, bool vertical);
		void StartToolBarRender(ToolBar toolbar, bool vertical, bool rightToLeft);
		void FinishToolBarRender();
		void DrawComboBox(ComboBox comboBox, Graphics graphics, Rectangle bounds, DrawItemState state, bool rightToLeft);
	}

	public interface IMenuRenderer
	{
		TextFormatFlags MenuTextFormatFlags { get; }
		Color ShadowColor { get; }
		void DrawMenuActionsButton(Graphics graphics, Rectangle bounds, int marginWidth, DrawItemState state, bool designMode);
		void DrawMenuBackground(Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft, bool rightAligned);
		void DrawMenuItem(Graphics graphics, MenuButtonItem item, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial);
		void DrawMenuSeparator(Graphics graphics, Rectangle bounds, int marginWidth, bool rightToLeft);
	}

	public interface IContainerBarRenderer
	{
		void DrawContainerBarBackground(ContainerBar containerBar, Graphics graphics, Rectangle bounds, Rectangle clientBounds);
		void DrawContainerBarClientBackground(Graphics graphics, Rectangle bounds);
		void DrawContainerBarText(string text, Graphics graphics, Font font, Rectangle bounds);
		void DrawContainerBarTitleBarBackground(Graphics graphics, Rectangle bounds, bool active);
		void DrawContainerBarToolBarBackground(Graphics graphics, Rectangle bounds);
		void LayoutContainerBar(Rectangle bounds, Size toolbarSize, out Rectangle titlebarBounds, out Rectangle toolbarBounds, out Rectangle clientBounds, out Rectangle gripperBounds);
	}

	/// <summary>Draws nothing.</summary>
	public class WhidbeyRenderer : IToolBarRenderer, IMenuRenderer, IContainerBarRenderer
	{
		/// <summary>
		/// Every drawing method below has an empty body and RedrawRequired is never raised here,
		/// while SandBar's WhidbeyRenderer paints toolbars, menus and container bars in the Visual
		/// Studio 2005 look.
		/// </summary>
		public WhidbeyRenderer() { }

		public event EventHandler RedrawRequired;
		public TextFormatFlags ItemTextFormatFlags { get; set; }
		public TextFormatFlags MenuTextFormatFlags { get { return TextFormatFlags.Default; } }
		public Color ShadowColor { get { return SystemColors.ControlDark; } }
		public void AddConsumer(object consumer) { }
		public void RemoveConsumer(object consumer) { }
		public void DrawContainerBackground(Graphics graphics, Rectangle bounds, Rectangle layoutBounds) { }
		public void DrawFloatingFormBackground(Graphics graphics, Rectangle bounds) { }
		public void DrawFloatingFormText(string text, Graphics graphics, Font font, Rectangle bounds) { }
		public void DrawMenuBarBackground(MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical) { }
		public void DrawStatusBarBackground(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical) { }
		public void DrawStatusBarGripper(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical) { }
		public void DrawSystemButton(Graphics graphics, Rectangle bounds, ToolBarGlyphType glyphType, DrawItemState state, bool floating) { }
		public void DrawToolBarActionsButton(Graphics graphics, Rectangle bounds, bool vertical, bool chevron, DrawItemState state, bool designMode) { }
		public void DrawToolBarBackground(ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical) { }
		public void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical) { }
		public void DrawToolBarItem(ToolbarItemBase item, Graphics graphics, Font font, bool vertical, DrawItemState state, ToolBarTextAlign textAlign) { }
		public void DrawToolBarSeparator(Graphics graphics, Rectangle bounds, bool vertical) { }
		public void StartToolBarRender(ToolBar toolbar, bool vertical, bool rightToLeft) { }
		public void FinishToolBarRender() { }
		public void DrawComboBox(ComboBox comboBox, Graphics graphics, Rectangle bounds, DrawItemState state, bool rightToLeft) { }
		public void DrawMenuActionsButton(Graphics graphics, Rectangle bounds, int marginWidth, DrawItemState state, bool designMode) { }
		public void DrawMenuBackground(Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft, bool rightAligned) { }
		public void DrawMenuItem(Graphics graphics, MenuButtonItem item, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial) { }
		public void DrawMenuSeparator(Graphics graphics, Rectangle bounds, int marginWidth, bool rightToLeft) { }
		public void DrawContainerBarBackground(ContainerBar containerBar, Graphics graphics, Rectangle bounds, Rectangle clientBounds) { }
		public void DrawContainerBarClientBackground(Graphics graphics, Rectangle bounds) { }
		public void DrawContainerBarText(string text, Graphics graphics, Font font, Rectangle bounds) { }
		public void DrawContainerBarTitleBarBackground(Graphics graphics, Rectangle bounds, bool active) { }
		public void DrawContainerBarToolBarBackground(Graphics graphics, Rectangle bounds) { }
		/// <summary>
		/// All of the bounds go to the client area and the title bar, toolbar and gripper get empty
		/// rectangles, so no container-bar chrome is laid out; SandBar's renderer reserves room for
		/// those parts.
		/// </summary>
		public void LayoutContainerBar(Rectangle bounds, Size toolbarSize, out Rectangle titlebarBounds, out Rectangle toolbarBounds, out Rectangle clientBounds, out Rectangle gripperBounds)
		{
			titlebarBounds = toolbarBounds = gripperBounds = Rectangle.Empty;
			clientBounds = bounds;
		}
		public void Dispose() { }
	}

	public class SandBarManager : Component
	{
		public SandBarManager() { }
		/// <summary>
		/// The toolbar is ignored here; SandBar's manager places it in one of the toolbar
		/// containers it manages.
		/// </summary>
		public void AddToolbar(ToolBar toolbar) { }
		/// <summary>
		/// Always null in this stub, whereas SandBar's manager returns one of its toolbar
		/// containers for the given dock style.
		/// </summary>
		public ToolBarContainer FindSuitableContainer(DockStyle dockStyle) { return null; }
		/// <summary>
		/// Always an empty array, as this stub keeps no containers; SandBar's manager lists the
		/// toolbar containers it manages.
		/// </summary>
		public ToolBarContainer[] GetContainers() { return new ToolBarContainer[0]; }
	}

	public class ToolBarContainer : Control { }

	public class ContainerBar : Control { }

	public class ToolBar : Control
	{
		public ToolbarItemBaseCollection Items { get; } = new ToolbarItemBaseCollection();
		public bool DrawActionsButton { get; set; }
		public int DockLine { get; set; }
		public Guid Guid { get; set; }
	}

	public class MenuBar : ToolBar { }

	public class ToolbarItemBaseCollection : Collection<ToolbarItemBase> { }

	public class ToolbarItemBase : Component
	{
		public event EventHandler Activate;
		public string Text { get; set; }
		public object Tag { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public string ToolTipText { get; set; }
		public bool BeginGroup { get; set; }
		public Icon Icon { get; set; }
		public Rectangle ButtonBounds { get; set; }
		public void PerformActivate() { Activate?.Invoke(this, EventArgs.Empty); }
	}

	public class ButtonItem : ToolbarItemBase { }

	public class DropDownMenuItem : ToolbarItemBase
	{
		public event MenuItemBase.BeforePopupEventHandler BeforePopup;
	}

	public class ComboBoxItem : ToolbarItemBase
	{
		public ComboBox ComboBox { get; } = new ComboBox();
		public ComboBoxStyle DropDownStyle { get { return ComboBox.DropDownStyle; } set { ComboBox.DropDownStyle = value; } }
		public int MinimumControlWidth { get; set; }
	}

	public class MenuItemBase : ToolbarItemBase
	{
		public delegate void BeforePopupEventHandler(object sender, EventArgs e);
		public Collection<MenuButtonItem> Items { get; } = new Collection<MenuButtonItem>();
		public MenuItemBase Parent { get; set; }
		public Control Popup { get; set; }
		public MenuProjection MenuDirection { get; set; }
		public bool Checked { get; set; }
	}

	public class MenuBarItem : MenuItemBase
	{
		/// <summary>
		/// Does nothing here; in SandBar it drops the item's menu down.
		/// </summary>
		public void Show() { }
	}

	public class MenuButtonItem : MenuItemBase
	{
		public Shortcut Shortcut { get; set; }
	}
}
