// Stand-in for the framework's UIAutomationProvider assembly (Mono has none): the provider
// interfaces the plug-in implements and the interop calls it makes. There is no UI Automation
// client here, so the interop calls hand nothing out.

namespace System.Windows.Automation.Provider
{
	[Flags]
	public enum ProviderOptions
	{
		ServerSideProvider = 0x2,
		UseComThreading = 0x20
	}

	public enum NavigateDirection
	{
		Parent = 0,
		NextSibling = 1,
		PreviousSibling = 2,
		FirstChild = 3,
		LastChild = 4
	}

	public interface IRawElementProviderSimple
	{
		ProviderOptions ProviderOptions { get; }
		object GetPatternProvider(int patternId);
		object GetPropertyValue(int propertyId);
		IRawElementProviderSimple HostRawElementProvider { get; }
	}

	public interface IRawElementProviderFragment : IRawElementProviderSimple
	{
		IRawElementProviderFragment Navigate(NavigateDirection direction);
		int[] GetRuntimeId();
		Rect BoundingRectangle { get; }
		IRawElementProviderSimple[] GetEmbeddedFragmentRoots();
		void SetFocus();
		IRawElementProviderFragmentRoot FragmentRoot { get; }
	}

	public interface IRawElementProviderFragmentRoot : IRawElementProviderFragment
	{
		IRawElementProviderFragment ElementProviderFromPoint(double x, double y);
		IRawElementProviderFragment GetFocus();
	}

	public interface IInvokeProvider
	{
		void Invoke();
	}

	public interface IValueProvider
	{
		void SetValue(string value);
		string Value { get; }
		bool IsReadOnly { get; }
	}

	public static class AutomationInteropProvider
	{
		public const int AppendRuntimeId = 3;

		// No UI Automation client asks here, so no window has a host provider.
		public static IRawElementProviderSimple HostProviderFromHandle(IntPtr hwnd)
		{
			return null;
		}

		// The WM_GETOBJECT answer for "no provider".
		public static IntPtr ReturnRawElementProvider(IntPtr hwnd, IntPtr wParam, IntPtr lParam, IRawElementProviderSimple el)
		{
			return IntPtr.Zero;
		}
	}
}
