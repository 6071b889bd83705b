/*
 * Base for fragment-root automation providers: the instance is its own fragment root, and hit
 * testing, focus, runtime id and bounds return null or an empty rectangle until a subclass
 * overrides them.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Provider;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Base class for UI Automation element providers that are root elements of fragments.
	/// </summary>
	[ComVisible(true)]
	public abstract class AbstractFragmentRootProvider : AbstractFragmentProvider, IRawElementProviderFragmentRoot
	{
		public AbstractFragmentRootProvider()
			: base(null, null)
		{
			// The base constructor receives only null arguments, so the root reference is pointed
			// at this instance here, once it exists.
			_fragmentRoot = this;
		}

		public virtual IRawElementProviderFragment ElementProviderFromPoint(double x, double y)
		{
			return null;
		}

		public virtual IRawElementProviderFragment GetFocus()
		{
			return null;
		}

		public override Rect BoundingRectangle
		{
			get
			{
				return new Rect();
			}
		}

		public override int[] GetRuntimeId()
		{
			return null;
		}
	}
}
