using PELTELOR.ElreVia.Core.Components;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Menus;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.PInvoke;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Base for help-menu commands that open a fixed URL in the default handler. Subclasses supply
	/// only Name and URL.
	/// </summary>
	public abstract class WebCommand : IStandardCommand
	{
		#region IStandardCommand Members

		/// <summary>
		/// Not Supported
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}

		/// <summary>
		/// Returns the name of the command.
		/// </summary>
		public string ToolTipText
		{
			get { return this.Name; }
		}

		/// <summary>
		/// Shows the command in menus only
		/// </summary>
		public virtual bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu;
		}

		/// <summary>
		/// Returns the large web browser icon, if any.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				// The icons are cached in static fields shared by all web commands; since
				// GetWebBrowserIcon returns null, the lookup is repeated on every access.
				if (s_largeIcon == null)
					s_largeIcon = GetWebBrowserIcon(true);
				return s_largeIcon;
			}
		}

		/// <summary>
		/// Returns the url as description.
		/// </summary>
		public string Description
		{
			get { return URL; }
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		public bool Enabled
		{
			get { return true; }
		}

		/// <summary>
		/// Opens the url of this command.
		/// </summary>
		public void ExecuteBatch(string[] arguments)
		{
			if (null == arguments)
				throw new ArgumentNullException("arguments");
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length);

			// The URL is opened through the shell, so the registered default handler (normally the
			// browser) opens it.
			Shell32.ShellExecute(IntPtr.Zero, null, URL, null, null, 0);
		}

		/// <summary>
		/// Not Supported.
		/// </summary>
		public void AddedToUI()
		{
		}

		/// <summary>
		/// Returns the small web browser icon, if any.
		/// </summary>
		public Icon SmallIcon
		{
			get
			{
				if (s_smallIcon == null)
					s_smallIcon = GetWebBrowserIcon(false);
				return s_smallIcon;
			}
		}

		/// <summary>
		/// Not Supported.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Retrieves the guid of the command category of this command.
		/// </summary>
		public Guid Category
		{
			get { return HelpCommandCategory.Guid; }
		}


		/// <summary>
		/// No batch command defined yet.
		/// </summary>
		public string[] BatchCommand
		{
			// No batch path exists, so these commands cannot be invoked by batch name.
			get { return null; }
		}

		/// <summary>
		/// No web browser icon is provided.
		/// </summary>
		static Icon GetWebBrowserIcon(bool bLarge)
		{
			return null;
		}

		#endregion

		abstract public string Name { get; }

		abstract protected string URL { get; }

		static Icon s_smallIcon = null;
		static Icon s_largeIcon = null;
	}
}
