/*
 * Base for simple UI Automation providers that answers property requests from a table filled by
 * subclasses, falls back to GetName for the Name property and returns null for everything else.
 * The host provider is derived from the window handle a subclass returns; with the default zero
 * handle there is no host.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Base class for UI Automation element providers that are are
	/// neither composed nor fragments.
	/// </summary>
	[ComVisible(true)]
	public abstract class AbstractSimpleProvider : IRawElementProviderSimple
	{
		public static readonly int ProviderOptionUseComThreading = (int) (ProviderOptions.UseComThreading);
		
		#region IRawElementProviderSimple Member

		public virtual ProviderOptions ProviderOptions
		{
			get
			{
				return (ProviderOptions.ServerSideProvider | (ProviderOptions) (ProviderOptionUseComThreading));
			}
		}

		public virtual object GetPatternProvider(int patternId)
		{
			return null;
		}

		public virtual object GetPropertyValue(int propertyId)
		{
			// Entries added with AddStaticProperty are checked first, so a static Name entry hides
			// GetName.
			if (_staticProps.ContainsKey(propertyId))
				return _staticProps[propertyId];
			
			if (propertyId == AutomationElementIdentifiers.NameProperty.Id)
				return GetName();
			
			return null;
		}
		#endregion
		
		public IRawElementProviderSimple HostRawElementProvider
		{
			get
			{
				if (GetWindowHandle() != IntPtr.Zero)
					return AutomationInteropProvider.HostProviderFromHandle(GetWindowHandle());
				
				return null;
			}
		}

		protected virtual IntPtr GetWindowHandle()
		{
			return IntPtr.Zero;
		}

		protected virtual string GetName()
		{
			return null;
		}

		protected void AddStaticProperty(int propertyId, object value)
		{
			// Assigning by index replaces an earlier value for the same id instead of throwing.
			_staticProps[propertyId] = value;
		}

		private Dictionary<int, object> _staticProps = new Dictionary<int, object>();
	}
}
