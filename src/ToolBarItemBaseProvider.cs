/*
 * Exposes one SandBar toolbar item to UI Automation as a leaf element that supports the Invoke and
 * Value patterns. The constructor registers the fixed properties once, while name, bounds and
 * value are read from the item on each request. Sibling navigation goes back through the parent
 * ToolBarProvider by index, and the runtime id is built from the parent path plus that index. The
 * Value pattern returns a JSON description of the item built with ItemInfo.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;

using Newtonsoft.Json;
using TD.SandBar;

using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
    [ComVisible(true)]
    internal class ToolBarItemBaseProvider : AbstractFragmentProvider, IInvokeProvider, IValueProvider
    {
        private const int UIA_PROVIDER_DESCRIPTION_PROPERTY_ID = 30107;

        /// <summary>
        /// Position among the parent's items; used for sibling lookup and as the last runtime-id
        /// part.
        /// </summary>
        protected int _nIndexInParent;
        /// <summary>
        /// Runtime-id parts for the parent chain; the list is kept by reference, not copied, so
        /// later changes by the caller alter this element's runtime id.
        /// </summary>
        protected List<int> _path;
        private ToolbarItemBase _toolBarItem;

        public ToolBarItemBaseProvider(ToolbarItemBase toolBarItem, IRawElementProviderFragment fragmentParent, int nIndexInParent, List<int> path)
            : base(fragmentParent, fragmentParent.FragmentRoot)
        {
            _path = path;
            _nIndexInParent = nIndexInParent;
            _toolBarItem = toolBarItem;
            // These values never change for the element's lifetime, so they are registered once
            // rather than computed per request.
            AddStaticProperty(AutomationElementIdentifiers.LocalizedControlTypeProperty.Id, "ToolBarItem");
            AddStaticProperty(UIA_PROVIDER_DESCRIPTION_PROPERTY_ID, "UI Automation Provider for MenuItem");
            AddStaticProperty(AutomationElementIdentifiers.AutomationIdProperty.Id, "UIA_TOOLBAR_ITEM");
            AddStaticProperty(AutomationElementIdentifiers.IsKeyboardFocusableProperty.Id, true);
            AddStaticProperty(AutomationElementIdentifiers.IsControlElementProperty.Id, true);
            AddStaticProperty(AutomationElementIdentifiers.IsContentElementProperty.Id, true);
            AddStaticProperty(AutomationElementIdentifiers.IsInvokePatternAvailableProperty.Id, true);
            AddStaticProperty(AutomationElementIdentifiers.IsValuePatternAvailableProperty.Id, true);
        }

        protected override string GetName()
        {
            // A ToolbarButton in Tag supplies its cached name; otherwise the item's own text is
            // used.
            ToolbarButton button = _toolBarItem.Tag as ToolbarButton;
            if (button != null)
            {
                return button.CachedName;
            }
            return _toolBarItem.Text;
        }

        public override object GetPatternProvider(int patternId)
        {
            // One object serves both patterns, so Invoke and Value calls land on this instance.
            if (patternId == InvokePatternIdentifiers.Pattern.Id || patternId == ValuePatternIdentifiers.Pattern.Id)
            {
                return this;
            }
            return base.GetPatternProvider(patternId);
        }

        protected override IRawElementProviderFragment GetFirstChild()
        {
            // Toolbar items are leaves, so both child lookups return null.
            return null;
        }

        protected override IRawElementProviderFragment GetLastChild()
        {
            return null;
        }

        protected override IRawElementProviderFragment GetNextSibling()
        {
            // Only a ToolBarProvider parent can navigate by index; with any other parent there are
            // no siblings.
            ToolBarProvider parent = _fragmentParent as ToolBarProvider;
            if (parent != null)
            {
                return parent.GetNextToolBarItem(_nIndexInParent);
            }
            return null;
        }

        protected override IRawElementProviderFragment GetPreviousSibling()
        {
            ToolBarProvider parent = _fragmentParent as ToolBarProvider;
            if (parent != null)
            {
                return parent.GetPreviousToolBarItem(_nIndexInParent);
            }
            return null;
        }

        public override int[] GetRuntimeId()
        {
            // For path [2, 5] and index 3 the id is [AppendRuntimeId, 2, 5, 3]; the leading marker
            // tells UI Automation to prefix the host's runtime id.
            List<int> runtimeId = new List<int>(_path.Count + 1) { AutomationInteropProvider.AppendRuntimeId };
            runtimeId.AddRange(_path);
            runtimeId.Add(_nIndexInParent);
            return runtimeId.ToArray();
        }

        public virtual void Invoke()
        {
            _toolBarItem.PerformActivate();
        }

        public override Rect BoundingRectangle
        {
            get
            {
                // ButtonBounds are treated as relative to the toolbar and shifted by the parent's
                // rectangle: a parent at (100, 40) and a button at (12, 3, 24, 22) give (112, 43,
                // 24, 22).
                Rectangle buttonBounds = _toolBarItem.ButtonBounds;
                Rect parentBounds = Rect.Empty;
                ToolBarProvider parent = _fragmentParent as ToolBarProvider;
                if (parent != null)
                {
                    parentBounds = parent.BoundingRectangle;
                }
                return new Rect(parentBounds.X + buttonBounds.X, parentBounds.Y + buttonBounds.Y, buttonBounds.Width, buttonBounds.Height);
            }
        }

        public void SetValue(string value)
        {
        }

        public virtual string Value
        {
            get
            {
                string name = string.Empty;
                Dictionary<string, string> properties = new Dictionary<string, string>();
                ToolbarButton button = _toolBarItem.Tag as ToolbarButton;
                // Command GUID, tooltip, name and icon are added only when Tag holds a
                // ToolbarButton; the icon goes out as a Base64 image string.
                if (button != null)
                {
                    properties.Add("CmdGuid", button.CommandGuid.ToString());
                    properties.Add("ToolTip", _toolBarItem.ToolTipText);
                    name = button.CachedName;
                    Icon icon = button.CachedIcon;
                    if (icon != null)
                    {
                        Image image = icon.ToBitmap();
                        properties.Add("Icon", ImageConverterHelper.ImageToBase64Sting(image));
                    }
                }
                // Id "-1" makes ItemInfo omit it, and an empty name or property map is omitted
                // too, so a plain item yields only Text, Visible and Enabled, e.g.
                // {"Text":"Open","Visible":true,"Enabled":true}.
                ItemInfo info = new ItemInfo(name, _toolBarItem.Text, "-1", _toolBarItem.Visible, _toolBarItem.Enabled, properties);
                string json = string.Empty;
                try
                {
                    json = JsonConvert.SerializeObject(info, Formatting.None);
                }
                catch (JsonSerializationException)
                {
                    // Only JsonSerializationException is caught; the client then reads the literal
                    // text "Exception" instead of JSON.
                    json = "Exception";
                }
                return json;
            }
        }

        /// <summary>
        /// Value is a description of the item, so clients are told not to write it.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }
    }
}
