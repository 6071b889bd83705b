/*
 * Exposes a SandBar context menu bar item to UI Automation. It adds fixed control type,
 * description and automation id properties, reports the bounds of the item's popup form in desktop
 * coordinates, and creates ContextMenuItemProvider children for its first and last items on
 * demand. Each child gets a path made of this item's path plus this item's own index in its
 * parent.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms;
using System.Windows.Automation.Provider;
using TD.SandBar;

namespace PELTELOR.ElreVia.Frame
{
	[ComVisible(true)]
	class ContextMenuBarItemProvider : MenuBarItemProvider
	{
		private const int ProviderDescriptionPropertyId = 30107;

		public ContextMenuBarItemProvider(MenuBarItem contextMenuBarItem, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
			: base(contextMenuBarItem, fragmentParent, nIndexInParent, path)
		{
			AddStaticProperty(AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "ContextMenuBarItem");
			AddStaticProperty(ProviderDescriptionPropertyId, "UI Automation Provider for ContextMenuBar");
			AddStaticProperty(AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_CONTEXT_MENU");
		}

		public override Rect BoundingRectangle
		{
			get
			{
				Form popup = (Form)_menuItem.Popup;
				// The popup must exist when the bounds are read; the assert checks this only in
				// debug builds.
				Debug.Assert(popup != null);
				System.Drawing.Rectangle r = popup.DesktopBounds;
				return new Rect(r.X, r.Y, r.Width, r.Height);
			}
		}

		protected override IRawElementProviderFragment GetFirstChild()
		{
			if (_menuItem.Items.Count > 0)
			{
				int nIndex = 0;
				// Example: with _path [0, 2] and _nIndexInParent 1, the child path is [0, 2, 1];
				// the capacity is sized for exactly one extra entry.
				List<int> pathTo = new List<int>(_path.Count + 1);
				pathTo.AddRange(_path);
				pathTo.Add(_nIndexInParent);
				return new ContextMenuItemProvider(_menuItem.Items[nIndex], this, nIndex, pathTo);
			}
			return null;
		}

		protected override IRawElementProviderFragment GetLastChild()
		{
			if (_menuItem.Items.Count > 0)
			{
				// With three items the last child gets index 2, and an empty item list yields no
				// child at all.
				int nIndex = _menuItem.Items.Count - 1;
				List<int> pathTo = new List<int>(_path.Count + 1);
				pathTo.AddRange(_path);
				pathTo.Add(_nIndexInParent);
				return new ContextMenuItemProvider(_menuItem.Items[nIndex], this, nIndex, pathTo);
			}
			return null;
		}
	}
}
