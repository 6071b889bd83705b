/*
 * Implements the SandBar toolbar, menu and container bar renderer interfaces by forwarding calls
 * to one WhidbeyRenderer it creates and owns. The only change in behaviour is in
 * DrawToolBarBackground, which paints a plain control-colour background when a toolbar has no
 * visible items. Redraw requests from the inner renderer are re-raised with this instance as
 * sender, so consumers see the wrapper rather than the inner object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;
using ToolBar = TD.SandBar.ToolBar;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Derived from TD.SandBar.WhidbeyRenderer and TD.SandBar.OfficeRendererBase
	/// </summary>
	internal class MyToolBarRenderer : IToolBarRenderer, IMenuRenderer, IContainerBarRenderer
	{
		internal MyToolBarRenderer()
		{
			// The inner renderer is created per wrapper, so each wrapper has its own consumers and
			// settings.
			_whidbeyRenderer = new WhidbeyRenderer();
			_whidbeyRenderer.RedrawRequired += new EventHandler(OnRedrawRequired);
		}
		
		/// <summary>
		/// Replaces the sender with this wrapper; if nothing is subscribed to RedrawRequired, the
		/// notification is dropped.
		/// </summary>
		private void OnRedrawRequired(object sender, EventArgs e)
		{
			if (RedrawRequired != null)
				RedrawRequired(this, e);
		}

		#region IToolBarRenderer Member

		public void AddConsumer(object consumer)
		{
			// Consumers are tracked by the inner renderer, not by this wrapper.
			_whidbeyRenderer.AddConsumer(consumer);
		}

		public void DrawContainerBackground(Graphics graphics, Rectangle bounds, Rectangle layoutBounds)
		{
			_whidbeyRenderer.DrawContainerBackground(graphics, bounds, layoutBounds);
		}

		public void DrawFloatingFormBackground(Graphics graphics, Rectangle bounds)
		{
			_whidbeyRenderer.DrawFloatingFormBackground(graphics, bounds);
		}

		public void DrawFloatingFormText(string text, Graphics graphics, Font font, Rectangle bounds)
		{
			_whidbeyRenderer.DrawFloatingFormText(text, graphics, font, bounds);
		}

		public void DrawMenuBarBackground(MenuBar menubar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			_whidbeyRenderer.DrawMenuBarBackground(menubar, graphics, bounds, vertical);
		}

		public void DrawStatusBarBackground(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			_whidbeyRenderer.DrawStatusBarBackground(statusBar, graphics, bounds, vertical);
		}

		public void DrawStatusBarGripper(StatusBar statusBar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			_whidbeyRenderer.DrawStatusBarGripper(statusBar, graphics, bounds, vertical);
		}

		public void DrawSystemButton(Graphics graphics, Rectangle bounds, ToolBarGlyphType glyphType, DrawItemState state, bool floating)
		{
			_whidbeyRenderer.DrawSystemButton(graphics, bounds, glyphType, state, floating);
		}

		public void DrawToolBarActionsButton(Graphics graphics, Rectangle bounds, bool vertical, bool chevron, DrawItemState state, bool designMode)
		{
			_whidbeyRenderer.DrawToolBarActionsButton(graphics, bounds, vertical, chevron, state, designMode);
		}

		/// <summary>
		/// Scans the items and stops at the first visible one. Example: a toolbar whose three items
		/// are all hidden gets a plain SystemColors.Control fill, while a single visible item is
		/// enough for the inner renderer to draw the usual background. An empty Items collection
		/// counts as having no visible item.
		/// </summary>
		public void DrawToolBarBackground(ToolBar toolbar, Graphics graphics, Rectangle bounds, bool vertical)
		{
			bool visible = false;
			foreach (ToolbarItemBase ti in toolbar.Items)
			{
				if (ti.Visible)
				{
					visible = true;
					break;
				}
			}
			if (visible)
			{
				_whidbeyRenderer.DrawToolBarBackground(toolbar, graphics, bounds, vertical);
			}
			else
			{
				// Clear takes no rectangle, so bounds and vertical go unused in this branch and
				// the inner renderer is not called.
				graphics.Clear(SystemColors.Control);
			}
		}

		public void DrawToolBarGrabHandle(Graphics graphics, Rectangle bounds, bool vertical)
		{
			_whidbeyRenderer.DrawToolBarGrabHandle(graphics, bounds, vertical);
		}

		public void DrawToolBarItem(ToolbarItemBase item, Graphics graphics, Font font, bool vertical, DrawItemState state, ToolBarTextAlign textAlign)
		{
			// Items are still drawn by the inner renderer even when the background branch chose
			// the plain fill.
			_whidbeyRenderer.DrawToolBarItem(item, graphics, font, vertical, state, textAlign);
		}

		public void DrawToolBarSeparator(Graphics graphics, Rectangle bounds, bool vertical)
		{
			_whidbeyRenderer.DrawToolBarSeparator(graphics, bounds, vertical);
		}

		public void FinishToolBarRender()
		{
			_whidbeyRenderer.FinishToolBarRender();
		}

		public TextFormatFlags ItemTextFormatFlags
		{
			get
			{
				// Reads and writes pass straight through, so setting the flags here changes the
				// inner renderer's text formatting.
				return _whidbeyRenderer.ItemTextFormatFlags;
			}
			set
			{
				_whidbeyRenderer.ItemTextFormatFlags = value;
			}
		}

		/// <summary>
		/// Raised only through OnRedrawRequired.
		/// </summary>
		public event EventHandler RedrawRequired;

		public void RemoveConsumer(object consumer)
		{
			_whidbeyRenderer.RemoveConsumer(consumer);
		}

		public void StartToolBarRender(ToolBar toolbar, bool vertical, bool rightToLeft)
		{
			// Passed through unchanged; the wrapper keeps no per-render state, so
			// DrawToolBarBackground decides from toolbar.Items alone on each call.
			_whidbeyRenderer.StartToolBarRender(toolbar, vertical, rightToLeft);
		}
		#endregion

		#region IComboBoxRenderer Member

		public void DrawComboBox(ComboBox comboBox, Graphics graphics, Rectangle bounds, DrawItemState state, bool rightToLeft)
		{
			_whidbeyRenderer.DrawComboBox(comboBox, graphics, bounds, state, rightToLeft);
		}

		#endregion

		#region IDisposable Member

		public void Dispose()
		{
			// Disposes the inner renderer that this wrapper created; the wrapper holds no
			// resources of its own.
			_whidbeyRenderer.Dispose();
		}

		#endregion

		#region IMenuRenderer Member

		public void DrawMenuActionsButton(Graphics graphics, Rectangle bounds, int marginWidth, DrawItemState state, bool designMode)
		{
			_whidbeyRenderer.DrawMenuActionsButton(graphics, bounds, marginWidth, state, designMode);
		}

		public void DrawMenuBackground(Graphics graphics, Rectangle bounds, int marginWidth, int breakOffset, int breakSize, MenuProjection menuDirection, bool rightToLeft, bool rightAligned)
		{
			_whidbeyRenderer.DrawMenuBackground(graphics, bounds, marginWidth, breakOffset, breakSize, menuDirection, rightToLeft, rightAligned);
		}

		public void DrawMenuItem(Graphics graphics, MenuButtonItem item, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial)
		{
			_whidbeyRenderer.DrawMenuItem(graphics, item, host, marginWidth, state, drawSpecial);
		}

		public void DrawMenuSeparator(Graphics graphics, Rectangle bounds, int marginWidth, bool rightToLeft)
		{
			_whidbeyRenderer.DrawMenuSeparator(graphics, bounds, marginWidth, rightToLeft);
		}

		public TextFormatFlags MenuTextFormatFlags
		{
			get
			{
				// Read-only here, unlike ItemTextFormatFlags.
				return _whidbeyRenderer.MenuTextFormatFlags;
			}
		}

		public Color ShadowColor
		{
			get
			{
				return _whidbeyRenderer.ShadowColor;
			}
		}

		#endregion

		#region IContainerBarRenderer Member

		public void DrawContainerBarBackground(ContainerBar containerBar, Graphics graphics, Rectangle bounds, Rectangle clientBounds)
		{
			_whidbeyRenderer.DrawContainerBarBackground(containerBar, graphics, bounds, clientBounds);
		}

		public void DrawContainerBarClientBackground(Graphics graphics, Rectangle bounds)
		{
			_whidbeyRenderer.DrawContainerBarClientBackground(graphics, bounds);
		}

		public void DrawContainerBarText(string text, Graphics graphics, Font font, Rectangle bounds)
		{
			_whidbeyRenderer.DrawContainerBarText(text, graphics, font, bounds);
		}

		public void DrawContainerBarTitleBarBackground(Graphics graphics, Rectangle bounds, bool active)
		{
			_whidbeyRenderer.DrawContainerBarTitleBarBackground(graphics, bounds, active);
		}

		public void DrawContainerBarToolBarBackground(Graphics graphics, Rectangle bounds)
		{
			_whidbeyRenderer.DrawContainerBarToolBarBackground(graphics, bounds);
		}

		public void LayoutContainerBar(Rectangle bounds, Size toolbarSize, out Rectangle titlebarBounds, out Rectangle toolbarBounds, out Rectangle clientBounds, out Rectangle gripperBounds)
		{
			// The out rectangles come straight from the inner renderer's layout.
			_whidbeyRenderer.LayoutContainerBar(bounds, toolbarSize, out titlebarBounds, out toolbarBounds, out clientBounds, out gripperBounds);
		}

		#endregion

		/// <summary>
		/// Set once in the constructor and never null afterwards, so the forwarding calls need no
		/// checks.
		/// </summary>
		private readonly WhidbeyRenderer _whidbeyRenderer;
	}
}
