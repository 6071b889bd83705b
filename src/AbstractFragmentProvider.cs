/*
 * Base for UI Automation providers that sit inside a fragment tree. Navigate answers Parent from
 * the parent stored at construction and hands the child and sibling directions to virtual getters,
 * which return null by default, so an unmodified subclass is a leaf with no siblings. Subclasses
 * must supply the bounding rectangle and runtime id.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Provider;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Base class for UI Automation element providers that are parts of a fragment. Navigation
	/// goes to the parent given at construction or to the overridable child and sibling
	/// getters.
	/// </summary>
	[ComVisible(true)]
	public abstract class AbstractFragmentProvider : AbstractSimpleProvider, IRawElementProviderFragment
	{
		protected AbstractFragmentProvider(IRawElementProviderFragment fragmentParent, IRawElementProviderFragmentRoot fragmentRoot)
		{
			_fragmentParent = fragmentParent;
			_fragmentRoot = fragmentRoot;
		}

		#region IRawElementProviderFragment Member

		public abstract Rect BoundingRectangle { get; }

		public IRawElementProviderFragmentRoot FragmentRoot
		{
			get
			{
				return _fragmentRoot;
			}
		}

		/// <summary>
		/// Null tells UI Automation this element hosts no embedded fragment roots; override only
		/// for elements that host another provider tree.
		/// </summary>
		public virtual IRawElementProviderSimple[] GetEmbeddedFragmentRoots()
		{
			return null;
		}

		public abstract int[] GetRuntimeId();

		/// <summary>
		/// Any direction other than the five handled cases, for example one added later to the
		/// enum, falls through to null.
		/// </summary>
		public IRawElementProviderFragment Navigate(NavigateDirection direction)
		{
			switch (direction)
			{
				case NavigateDirection.Parent:
					return _fragmentParent;
				case NavigateDirection.FirstChild:
					return GetFirstChild();
				case NavigateDirection.LastChild:
					return GetLastChild();
				case NavigateDirection.NextSibling:
					return GetNextSibling();
				case NavigateDirection.PreviousSibling:
					return GetPreviousSibling();
			}
			return null;
		}

		public virtual void SetFocus()
		{
		}
		#endregion

		protected virtual IRawElementProviderFragment GetFirstChild()
		{
			return null;
		}

		protected virtual IRawElementProviderFragment GetLastChild()
		{
			return null;
		}

		protected virtual IRawElementProviderFragment GetNextSibling()
		{
			return null;
		}

		protected virtual IRawElementProviderFragment GetPreviousSibling()
		{
			return null;
		}

		/// <summary>
		/// Protected and not readonly, so a subclass can repoint parent or root after construction
		/// when its element is moved.
		/// </summary>
		protected IRawElementProviderFragment _fragmentParent;
		protected IRawElementProviderFragmentRoot _fragmentRoot;
	}
}
