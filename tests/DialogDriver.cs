using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>Drives the frame's menus and modal dialogs as a user would, for the dialog and message-box tests.</summary>
	static class DialogDriver
	{
		/// <summary>Clicks a menu entry, found by the texts (without mnemonics) of its popup and of the entry.</summary>
		public static void ClickMenu(MainForm frame, string stPopup, string stEntry)
		{
			ToolStripMenuItem entry = OpenMenu(frame, stPopup, stEntry);
			((ToolStripMenuItem)entry.OwnerItem).HideDropDown();
			entry.PerformClick();
			Application.DoEvents();
		}

		/// <summary>Opens the popup and returns its entry, both found by their texts without mnemonics.</summary>
		public static ToolStripMenuItem OpenMenu(MainForm frame, string stPopup, string stEntry)
		{
			ToolStripMenuItem popup = frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => Plain(i.Text) == stPopup);
			popup.ShowDropDown();
			Application.DoEvents();
			return popup.DropDownItems.OfType<ToolStripMenuItem>().First(i => Plain(i.Text) == stEntry);
		}

		/// <summary>
		/// Runs code that shows a modal form of type T; once that form is shown, use runs inside its modal loop (from
		/// Application.Idle), then the form is closed if use left it open. Exceptions in use are rethrown once the
		/// modal loop has ended. which picks the form when other visible forms are of type T too. Another modal
		/// dialog shown before it is closed and fails the test.
		/// </summary>
		public static void WhileShown<T>(Action open, Action<T> use, Func<T, bool> which = null) where T : Form
		{
			bool bShown = false;
			Exception failure = null;
			EventHandler idle = null;
			idle = (sender, e) =>
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
				if (form == null)
				{
					// Another modal dialog instead: it is closed so that the test fails instead of waiting.
					Form other = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
					if (other != null)
					{
						failure = failure ?? new InvalidOperationException(other.GetType().Name + " was shown instead of " + typeof(T).Name + ".");
						other.Close();
					}
					return;
				}
				Application.Idle -= idle;
				bShown = true;
				try { use(form); }
				catch (Exception ex) { failure = ex; }
				if (!form.IsDisposed && form.Visible)
					form.Close();
			};
			Application.Idle += idle;
			try { open(); }
			finally { Application.Idle -= idle; }
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
			Assert.True(bShown, typeof(T).Name + " was not shown.");
		}

		/// <summary>The form's control of this name (a designer field name), searched through all children.</summary>
		public static T Find<T>(Control parent, string stName) where T : Control
		{
			return (T)parent.Controls.Find(stName, true).Single();
		}

		/// <summary>Presses Enter in the form: its accept button clicks.</summary>
		public static void PressEnter(Form form)
		{
			form.AcceptButton.PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Makes the form the active window as a window manager does: Xvfb has none, so Form.ActiveForm stays null
		/// until the X root window's _NET_ACTIVE_WINDOW names the form. Disposing removes that property again.
		/// </summary>
		public static IDisposable Activate(Form form)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			IntPtr root = XDefaultRootWindow(display);
			IntPtr property = XInternAtom(display, "_NET_ACTIVE_WINDOW", false);
			IntPtr window = form.Handle;
			XChangeProperty(display, root, property, (IntPtr)33 /* XA_WINDOW */, 32, 0 /* PropModeReplace */, ref window, 1);
			XFlush(display);
			// The X server's notice of the change may come after a first look at the queue.
			DateTime deadline = DateTime.Now.AddSeconds(5);
			do Application.DoEvents(); while (Form.ActiveForm != form && DateTime.Now < deadline);
			return new ActiveWindow(display, root, property);
		}

		/// <summary>Presses and releases the key (an X keysym) in the form as the X server reports it; the message loop takes the key messages from its queue.</summary>
		public static void PressKey(Form form, int keysym) { SendInput(form, 2 /* KeyPress */, display => XKeysymToKeycode(display, (IntPtr)keysym)); }

		/// <summary>Clicks the left mouse button in the control as the X server reports it, and lets the message loop handle the click.</summary>
		public static void Click(Control control) { SendInput(control, 4 /* ButtonPress */, display => 1); }

		/// <summary>Sends the press and the release event (type and type + 1) at (5, 5) in the control's X window, then runs the message loop.</summary>
		static void SendInput(Control control, int nType, Func<IntPtr, uint> detail)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			XInputEvent e = new XInputEvent { display = display, window = control.Handle, root = XDefaultRootWindow(display), x = 5, y = 5, detail = detail(display), same_screen = 1 };
			for (e.type = nType; e.type <= nType + 1; e.type++)
				XSendEvent(display, control.Handle, false, (IntPtr)(1 << (e.type - 2)) /* the event's input mask */, ref e);
			XSync(display, false);
			XCloseDisplay(display);
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		/// <summary>X's XKeyEvent and XButtonEvent (detail: the keycode or the button), padded to the size of an XEvent.</summary>
		[StructLayout(LayoutKind.Sequential, Size = 192)]
		struct XInputEvent
		{
			public int type;
			public IntPtr serial;
			public int send_event;
			public IntPtr display, window, root, subwindow, time;
			public int x, y, x_root, y_root;
			public uint state, detail;
			public int same_screen;
		}

		sealed class ActiveWindow : IDisposable
		{
			readonly IntPtr _display, _root, _property;

			public ActiveWindow(IntPtr display, IntPtr root, IntPtr property) { _display = display; _root = root; _property = property; }

			public void Dispose()
			{
				XDeleteProperty(_display, _root, _property);
				XCloseDisplay(_display);
			}
		}

		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
		[DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string stName, bool bOnlyIfExists);
		[DllImport("libX11.so.6")] static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int nFormat, int nMode, ref IntPtr data, int nElements);
		[DllImport("libX11.so.6")] static extern int XDeleteProperty(IntPtr display, IntPtr window, IntPtr property);
		[DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
		[DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool bPropagate, IntPtr eventMask, ref XInputEvent e);
		[DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool bDiscard);

		static string Plain(string stText) { return (stText ?? "").Replace("&", ""); }
	}
}
