// Stand-in for the ElreVia host framework's utility library (namespace PELTELOR.ElreVia.Utilities: collections,
// events, streams, file access, image conversion) and its Win32 wrappers (namespace PELTELOR.ElreVia.PInvoke),
// written in managed code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Utilities
{
	public class LList<T> : List<T>
	{
		public LList() { }
		public LList(IEnumerable<T> collection) : base(collection) { }
	}

	public class LDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		public LDictionary() { }
	}

	public class LQueue<T> : Queue<T>
	{
		public LQueue() { }
	}

	public class LStack<T> : Stack<T>
	{
		public LStack() { }
	}

	public class LHashSet<T> : HashSet<T>
	{
		public LHashSet() { }
	}

	public class LStringBuilder
	{
		readonly StringBuilder _sb;

		public LStringBuilder() { _sb = new StringBuilder(); }
		public LStringBuilder(string stValue) { _sb = new StringBuilder(stValue); }

		public int Length => _sb.Length;

		public LStringBuilder Append(object value) { _sb.Append(value); return this; }
		public LStringBuilder AppendLine(string stValue) { _sb.AppendLine(stValue); return this; }
		public LStringBuilder Insert(int nIndex, string stValue) { _sb.Insert(nIndex, stValue); return this; }

		public override string ToString() { return _sb.ToString(); }
	}

	public delegate void ClearedEventHandler(CollectionWithEvents sender, object[] values);
	public delegate void InsertedEventHandler(CollectionWithEvents sender, int nIndex, object value);
	public delegate void RemovedEventHandler(CollectionWithEvents sender, int nIndex, object value);
	public delegate void SetEventHandler(CollectionWithEvents sender, int nIndex, object oldValue, object newValue);

	/// <summary>A CollectionBase that reports every change through events, after the change.</summary>
	public class CollectionWithEvents : CollectionBase
	{
		object[] _clearedValues;

		public event ClearedEventHandler Cleared;
		public event InsertedEventHandler Inserted;
		public event RemovedEventHandler Removed;
		public event SetEventHandler Set;

		protected override void OnClear()
		{
			_clearedValues = new object[InnerList.Count];
			InnerList.CopyTo(_clearedValues, 0);
		}

		protected override void OnClearComplete()
		{
			object[] values = _clearedValues ?? new object[0];
			_clearedValues = null;
			Cleared?.Invoke(this, values);
		}

		protected override void OnInsertComplete(int index, object value) { Inserted?.Invoke(this, index, value); }
		protected override void OnRemoveComplete(int index, object value) { Removed?.Invoke(this, index, value); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { Set?.Invoke(this, index, oldValue, newValue); }
	}

	/// <summary>
	/// Immutable list of event handlers that holds its targets weakly, so that a subscriber does not stay alive
	/// only because it listens. Null stands for the empty list.
	/// </summary>
	public sealed class WeakMulticastDelegate
	{
		sealed class Entry
		{
			public readonly WeakReference Target;
			public readonly System.Reflection.MethodInfo Method;
			public readonly Type DelegateType;

			public Entry(Delegate d)
			{
				Target = d.Target == null ? null : new WeakReference(d.Target);
				Method = d.Method;
				DelegateType = d.GetType();
			}

			public bool IsAlive => Target == null || Target.IsAlive;

			public bool Matches(Delegate d)
			{
				return Method == d.Method && (Target == null ? d.Target == null : ReferenceEquals(Target.Target, d.Target));
			}

			public Delegate CreateDelegate()
			{
				if (Target == null)
					return Delegate.CreateDelegate(DelegateType, Method);
				object target = Target.Target;
				return target == null ? null : Delegate.CreateDelegate(DelegateType, target, Method);
			}
		}

		readonly Entry[] _entries;

		WeakMulticastDelegate(Entry[] entries) { _entries = entries; }

		/// <summary>Adds each handler of <paramref name="value"/> that is not yet in the list.</summary>
		public static WeakMulticastDelegate CombineUnique(WeakMulticastDelegate wmd, Delegate value)
		{
			List<Entry> entries = Live(wmd);
			if (value != null)
			{
				foreach (Delegate d in value.GetInvocationList())
				{
					if (!entries.Any(e => e.Matches(d)))
						entries.Add(new Entry(d));
				}
			}
			return entries.Count == 0 ? null : new WeakMulticastDelegate(entries.ToArray());
		}

		/// <summary>Removes each handler of <paramref name="value"/>; returns null when none remains.</summary>
		public static WeakMulticastDelegate Remove(WeakMulticastDelegate wmd, Delegate value)
		{
			List<Entry> entries = Live(wmd);
			if (value != null)
			{
				foreach (Delegate d in value.GetInvocationList())
					entries.RemoveAll(e => e.Matches(d));
			}
			return entries.Count == 0 ? null : new WeakMulticastDelegate(entries.ToArray());
		}

		/// <summary>Calls every handler whose target is still alive, in the order they were added.</summary>
		public void Invoke(params object[] args)
		{
			foreach (Entry entry in _entries)
			{
				Delegate d = entry.CreateDelegate();
				if (d == null)
					continue;
				try
				{
					d.DynamicInvoke(args);
				}
				catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
				}
			}
		}

		static List<Entry> Live(WeakMulticastDelegate wmd)
		{
			return wmd == null ? new List<Entry>() : wmd._entries.Where(e => e.IsAlive).ToList();
		}
	}

	public class ChunkedMemoryStream : MemoryStream
	{
		public ChunkedMemoryStream() { }
		public ChunkedMemoryStream(byte[] buffer) : base(buffer) { }
	}

	public class AuthFileStream : FileStream
	{
		public AuthFileStream(string stPath, FileMode mode) : base(stPath, mode) { }
		public AuthFileStream(string stPath, FileMode mode, FileAccess access, FileShare share) : base(stPath, mode, access, share) { }
	}

	/// <summary>File access as the host grants it; here plain System.IO on real files.</summary>
	public static class AuthFile
	{
		public static bool Exists(string stPath) { return File.Exists(stPath); }
		public static AuthFileStream OpenRead(string stPath) { return new AuthFileStream(stPath, FileMode.Open, FileAccess.Read, FileShare.Read); }
		public static AuthFileStream OpenWrite(string stPath) { return new AuthFileStream(stPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None); }
		public static AuthFileStream Create(string stPath) { return new AuthFileStream(stPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None); }
		public static void WriteAllBytes(string stPath, byte[] bytes) { File.WriteAllBytes(stPath, bytes); }
		public static void Delete(string stPath) { File.Delete(stPath); }
	}

	/// <summary>Flags of the Win32 GetGuiResources call.</summary>
	public enum GetGuiResources_Flags { GR_GDIOBJECTS = 0, GR_USEROBJECTS = 1 }

	public static class ImageConverterHelper
	{
		public static string ImageToBase64Sting(Image image)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}
	}
}

namespace PELTELOR.ElreVia.PInvoke
{
	public static class User32
	{
		/// <summary>High bit set while the key is down (virtual-key codes of Shift, Ctrl, Alt and the mouse buttons).</summary>
		public static ushort GetKeyState(int nVirtKey)
		{
			bool down;
			switch ((Keys)nVirtKey)
			{
				case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey: down = (Control.ModifierKeys & Keys.Shift) != 0; break;
				case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey: down = (Control.ModifierKeys & Keys.Control) != 0; break;
				case Keys.Menu: case Keys.LMenu: case Keys.RMenu: down = (Control.ModifierKeys & Keys.Alt) != 0; break;
				case Keys.LButton: down = (Control.MouseButtons & MouseButtons.Left) != 0; break;
				case Keys.RButton: down = (Control.MouseButtons & MouseButtons.Right) != 0; break;
				case Keys.MButton: down = (Control.MouseButtons & MouseButtons.Middle) != 0; break;
				default: down = false; break;
			}
			return down ? (ushort)0x8000 : (ushort)0;
		}

		/// <summary>Handle of the focused control of this process, or IntPtr.Zero.</summary>
		public static IntPtr GetFocus()
		{
			foreach (Form form in Application.OpenForms)
			{
				Control control = form.ActiveControl ?? (form.Focused ? form : null);
				while (control is ContainerControl container && container.ActiveControl != null)
					control = container.ActiveControl;
				if (control != null && control.Focused && control.IsHandleCreated)
					return control.Handle;
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Hands the message to the window procedure of the window's control, as Windows does. Windows edit controls
		/// answer WM_CUT, WM_COPY, WM_PASTE and WM_UNDO themselves and Mono's text boxes do not, so for a text box
		/// these run its Cut, Copy, Paste and Undo.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int nMsg, uint wParam, uint lParam)
		{
			Control control = hWnd == IntPtr.Zero ? null : Control.FromChildHandle(hWnd);
			if (control == null)
				return IntPtr.Zero;
			if (control is TextBoxBase textBox)
			{
				switch (nMsg)
				{
					case 0x0300: textBox.Cut(); return IntPtr.Zero;
					case 0x0301: textBox.Copy(); return IntPtr.Zero;
					case 0x0302: textBox.Paste(); return IntPtr.Zero;
					case 0x0304: textBox.Undo(); return IntPtr.Zero;
				}
			}
			object[] args = { Message.Create(hWnd, nMsg, (IntPtr)wParam, (IntPtr)lParam) };
			typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
			return ((Message)args[0]).Result;
		}
	}

	public static class Shell32
	{
		/// <summary>Opens the file or URL with the desktop opener (xdg-open on the PATH) if there is one; otherwise does nothing.</summary>
		public static IntPtr ShellExecute(IntPtr hwnd, string stOperation, string stFile, string stParameters, string stDirectory, int nShowCmd)
		{
			string opener = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator)
				.Where(stFolder => stFolder.Length > 0).Select(stFolder => Path.Combine(stFolder, "xdg-open")).FirstOrDefault(File.Exists);
			if (opener == null || string.IsNullOrEmpty(stFile))
				return IntPtr.Zero;
			try
			{
				Process.Start(new ProcessStartInfo(opener, "\"" + stFile + "\"") { UseShellExecute = false })?.Dispose();
			}
			catch (Exception)
			{
			}
			return IntPtr.Zero;
		}
	}
}
