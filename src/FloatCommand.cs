/*
 * Implements the window-related commands of the main frame and the command categories they are
 * grouped under. Float, dock and auto-hide forward to the MainForm when the frame is one, and the
 * numbered window commands activate the view at a fixed position among the editor-like views. The
 * reset-layout command asks the user before resetting an IFrame7 frame. The abstract navigator
 * command maps the active editor's object to a target object and selects its node in a navigator
 * view. Every ExecuteBatch checks its arguments in the same order: a null array, then a non-empty
 * array, then the absence of a usable frame, each raising its own exception before any action.
 */
using System;

using System.Collections.Generic;

using System.Text;

using System.Windows.Forms;



using PELTELOR.ElreVia.Core;

using PELTELOR.ElreVia.Core.Commands;

using PELTELOR.ElreVia.Core.Components;

using PELTELOR.ElreVia.Core.Objects;

using PELTELOR.ElreVia.Core.OnlineHelp;

using PELTELOR.ElreVia.Core.Views;



namespace PELTELOR.ElreVia.Frame

{

	#region FloatCommand



	/// <summary>
	/// The float command is enabled only while the frame is a MainForm reporting CanFloat, and
	/// executing it calls MainForm.Float.
	/// </summary>
	[TypeGuid("{7FEC924D-B521-4a4f-9D1A-07D23C774F33}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_float.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Float.htm")]

	public class FloatCommand : IStandardCommand

	{

		#region ICommand



		/// <summary>
		/// This always yields an empty array, which is the only argument list ExecuteBatch accepts.
		/// </summary>
		public string[] CreateBatchArguments()

		{

			return new string[0];

		}



		public string ToolTipText

		{

			get { return Name; }

		}



		/// <summary>
		/// In a context menu the command appears only while the main form is building a control
		/// context menu. If the frame is not a MainForm, it is hidden there. Outside context menus
		/// it is always shown.
		/// </summary>
		public bool IsVisible(bool bContextMenu)

		{

			if (bContextMenu)

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.InShowControlContextMenu;

			}



			return true;

		}



		/// <summary>
		/// The large icon reuses SmallIcon, which is null, so neither size carries an icon of its
		/// own.
		/// </summary>
		public System.Drawing.Icon LargeIcon

		{

			get { return SmallIcon; }

		}



		#endregion



		#region IStandardCommand



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FloatCommandDescription");

			}

		}



		public string Name

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "FloatCommandName");

			}

		}


		/// <summary>
		/// This is false whenever the frame is not a MainForm, which includes a null frame, because
		/// the `as` cast yields null.
		/// </summary>
		public bool Enabled

		{

			get

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.CanFloat;

			}

		}



		/// <summary>
		/// The argument checks come before the frame check, so a malformed call is reported even
		/// when no UI is running. For example, passing one argument raises
		/// BatchTooManyArgumentsException with the actual count 1 and the expected count 0.
		/// </summary>
		public void ExecuteBatch(string[] arguments)

		{

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			// Any frame that is not a MainForm, including no frame at all, is treated as a
			// non-interactive session.
			MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

			if (mainForm == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}

			mainForm.Float();

		}



		public void AddedToUI()

		{

		}



		public System.Drawing.Icon SmallIcon

		{

			get

			{

				return null;	// Don't define an own icon! use the icon from the mainframe

			}

		}



		public void RemovedFromUI()

		{

		}



		public Guid Category

		{

			get { return WindowCommandCategory.Guid; }

		}



		public string[] BatchCommand

		{

			get { return BATCH_COMMAND; }

		}

		#endregion



		/// <summary>
		/// These are the batch tokens "frame float". BatchCommand returns this same static array
		/// rather than a copy.
		/// </summary>
		private static readonly string[] BATCH_COMMAND = {"frame", "float"};

	}



	#endregion



	#region DockCommand



	/// <summary>
	/// This has the same structure as FloatCommand, except that it is gated by MainForm.CanDock and
	/// executes MainForm.Dock.
	/// </summary>
	[TypeGuid("{09018B75-686E-4371-BF94-A4C6939FDFF5}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_dock.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Dock.htm")]

	public class DockCommand : IStandardCommand

	{

		#region ICommand



		public string[] CreateBatchArguments()

		{

			return new string[0];

		}



		public string ToolTipText

		{

			get { return Name; }

		}



		public bool IsVisible(bool bContextMenu)

		{

			if (bContextMenu)

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.InShowControlContextMenu;

			}



			return true;

		}



		public System.Drawing.Icon LargeIcon

		{

			get { return SmallIcon; }

		}



		#endregion



		#region IStandardCommand



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DockCommandDescription");

			}

		}



		public string Name

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DockCommandName");

			}

		}


		public bool Enabled

		{

			get

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.CanDock;

			}

		}



		public void ExecuteBatch(string[] arguments)

		{

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

			if (mainForm == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}

			// This is reached only after the argument and MainForm checks pass. It does not
			// consult Enabled, so CanDock is not rechecked here.
			mainForm.Dock();

		}



		public void AddedToUI()

		{

		}



		public System.Drawing.Icon SmallIcon

		{

			get

			{

				return null;	// Don't define an own icon! use the icon from the mainframe

			}

		}



		public void RemovedFromUI()

		{

		}



		public Guid Category

		{

			get { return WindowCommandCategory.Guid; }

		}



		public string[] BatchCommand

		{

			get { return BATCH_COMMAND; }

		}

		#endregion



		/// <summary>
		/// These are the batch tokens "frame dock". The array is shared by every call to
		/// BatchCommand.
		/// </summary>
		private static readonly string[] BATCH_COMMAND = {"frame", "dock"};

	}



	#endregion



	#region AutoHideCommand



	/// <summary>
	/// This is a toggle command gated by MainForm.CanAutoHide. Its checked state mirrors
	/// MainForm.IsAutoHidden, and executing it calls MainForm.AutoHide.
	/// </summary>
	[TypeGuid("{51C48CF0-0E09-4533-AA10-502150EB4D9D}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_autohide.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Auto_hide.htm")]

	public class AutoHideCommand : IToggleCommand

	{

		#region ICommand



		public string[] CreateBatchArguments()

		{

			return new string[0];

		}



		public string ToolTipText

		{

			get { return Name; }

		}



		public bool IsVisible(bool bContextMenu)

		{

			if (bContextMenu)

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.InShowControlContextMenu;

			}



			return true;

		}



		public System.Drawing.Icon LargeIcon

		{

			get { return SmallIcon; }

		}



		#endregion



		#region IStandardCommand



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AutoHideCommandDescription");

			}

		}



		public string Name

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AutoHideCommandName");

			}

		}



		public bool Enabled

		{

			get

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.CanAutoHide;

			}

		}



		public void ExecuteBatch(string[] arguments)

		{

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

			if (mainForm == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}

			// AutoHide is called without reading Checked, so any switching between states is left
			// to MainForm.
			mainForm.AutoHide();

		}



		public void AddedToUI()

		{

		}



		public System.Drawing.Icon SmallIcon

		{

			get

			{

				return null;	// Don't define an own icon! use the icon from the mainframe

			}

		}



		public void RemovedFromUI()

		{

		}



		public Guid Category

		{

			get { return WindowCommandCategory.Guid; }

		}



		public string[] BatchCommand

		{

			get { return BATCH_COMMAND; }

		}



		/// <summary>
		/// When the frame is not a MainForm, the toggle reports unchecked instead of failing.
		/// </summary>
		public bool Checked

		{

			get

			{

				MainForm mainForm = APEnvironment.Engine.Frame as MainForm;

				return mainForm != null && mainForm.IsAutoHidden;

			}

		}



		public bool RadioCheck

		{

			get { return false; }

		}



		#endregion



		/// <summary>
		/// These are the batch tokens "frame autohide".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = {"frame", "autohide"};

	}

	#endregion



	#region WindowDirectAccessCommand



	/// <summary>
	/// This is the base for commands bound to one fixed zero-based position in the list from
	/// Common.GetEditorLikeViews. Each property fetches the list again, so name, icons and
	/// visibility track the views open at the moment of the query. A position past the end falls
	/// back to placeholder text or a null icon.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public abstract class AbstractWindowDirectAccessCommand : IStandardCommand

	{

		/// <summary>
		/// The zero-based position is set once by the constructor. The ten concrete subclasses
		/// below pass 0 through 9.
		/// </summary>
		private readonly int _nIndex;



		protected AbstractWindowDirectAccessCommand(int nIndex)

		{

			this._nIndex = nIndex;
		}



		#region ICommand



		public string[] CreateBatchArguments()

		{

			return new string[0];

		}



		public string ToolTipText

		{

			get { return Name; }

		}



		/// <summary>
		/// The command never appears in context menus. Elsewhere it is visible only while at least
		/// _nIndex + 1 editor-like views exist; for example, index 3 needs a count of 4.
		/// </summary>
		public bool IsVisible(bool bContextMenu)

		{

			if (bContextMenu)

			{

				return false;

			}



			return _nIndex < Common.CountEditorLikeViews();

		}



		/// <summary>
		/// This returns null when fewer views exist than the index requires.
		/// </summary>
		public System.Drawing.Icon LargeIcon

		{

			get

			{

				IList<IView> views = Common.GetEditorLikeViews();

				if (_nIndex < views.Count)

				{

					return Common.GetViewLargeIcon(views[_nIndex]);

				}

				return null;

			}

		}



		#endregion



		#region IStandardCommand



		/// <summary>
		/// When the view exists, the resource format string receives the view's description.
		/// Otherwise it receives the raw zero-based index; for example, 4 for the fifth slot.
		/// </summary>
		public string Description

		{

			get

			{ 

				string sFormat = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "WindowDirectAccessCommand_Description");

				IList<IView> views = Common.GetEditorLikeViews();

				if (_nIndex < views.Count)

				{

					return string.Format(sFormat, Common.GetViewDescription(views[_nIndex], true));

				}

				return string.Format(sFormat, _nIndex);

			}

		}



		/// <summary>
		/// The label number is one-based. Editor views show their description and other views show
		/// their caption; for index 0 over an editor this gives "1   " followed by the description.
		/// Out of range, both {0} placeholders take _nIndex + 1, so index 2 gives "3   (Window 3)".
		/// </summary>
		public string Name

		{

			get

			{

				IList<IView> views = Common.GetEditorLikeViews();

				if (_nIndex < views.Count)

				{

					return string.Format("{0}   {1}", _nIndex+1, (views[_nIndex] is IEditorView ? Common.GetViewDescription(views[_nIndex], true) : Common.GetViewCaption(views[_nIndex])));

				}

				return string.Format("{0}   (Window {0})", _nIndex+1);

			}

		}



		/// <summary>
		/// This is always enabled, because ExecuteBatch itself ignores an index that is out of
		/// range.
		/// </summary>
		public bool Enabled

		{

			get { return true; }

		}



		/// <summary>
		/// Unlike the float, dock and auto-hide commands, this needs only a non-null frame, not a
		/// MainForm.
		/// </summary>
		public void ExecuteBatch(string[] arguments)

		{

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			if (APEnvironment.Engine.Frame == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}



			// The list is read again at execution time. If views were closed after the menu was
			// built and the index no longer fits, the command does nothing and raises no error.
			IList<IView> views = Common.GetEditorLikeViews();

			if (_nIndex < views.Count)

			{

				APEnvironment.Engine.Frame.ActiveView = views[_nIndex];

			}

		}



		public void AddedToUI()

		{

		}



		public System.Drawing.Icon SmallIcon

		{

			get

			{

				IList<IView> views = Common.GetEditorLikeViews();

				if (_nIndex < views.Count)

				{

					return Common.GetViewSmallIcon(views[_nIndex]);

				}

				return null;

			}

		}



		public void RemovedFromUI()

		{

		}



		public Guid Category

		{

			get { return WindowCommandCategory.Guid; }

		}



		/// <summary>
		/// This builds a new array on each call, with the zero-based index in the token. Index 0
		/// gives "frame window0" while its Name shows "1".
		/// </summary>
		public string[] BatchCommand

		{

			get { return new string[] {"frame", "window" + _nIndex}; }

		}



		#endregion

	}



	/// <summary>
	/// Each numbered subclass only fixes the position; this one binds to the first editor-like
	/// view. Each has its own TypeGuid.
	/// </summary>
	[TypeGuid("{2DA43148-03AB-46bc-A4DF-48DCC4C838F9}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand0 : AbstractWindowDirectAccessCommand

	{

		/// <summary>
		/// Index 0 selects views[0].
		/// </summary>
		public WindowDirectAccessCommand0() : base(0) {}

	}



	[TypeGuid("{5888F929-8A48-465a-89AC-C30E3D3AA095}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand1 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand1() : base(1) {}

	}



	[TypeGuid("{42C24446-D49A-4333-90FD-035BBC0E07AE}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand2 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand2() : base(2) {}

	}



	[TypeGuid("{82C8AF46-39B0-454d-A717-CA5225442809}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand3 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand3() : base(3) {}

	}



	[TypeGuid("{FC7D0415-BFD8-4a33-8D27-B1B132836F09}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand4 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand4() : base(4) {}

	}



	[TypeGuid("{EC945740-B20B-42c7-BB5A-5FC6850DF60F}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand5 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand5() : base(5) {}

	}



	[TypeGuid("{8581325C-3240-4c5e-9368-AE0B18DC6A4F}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand6 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand6() : base(6) {}

	}



	[TypeGuid("{E2067782-932D-4db2-8C06-C2283EDFD1EE}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand7 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand7() : base(7) {}

	}



	[TypeGuid("{CFD7252F-7A73-4980-A75D-1CF80D9889F4}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand8 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand8() : base(8) {}

	}



	[TypeGuid("{B3B523D5-CC57-45a4-AC2D-D1D2D640F1D9}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_window_n.htm")]

	[AssociatedOnlineHelpTopic("core.Frame.Window.chm::/Window_n.htm")]

	public class WindowDirectAccessCommand9 : AbstractWindowDirectAccessCommand

	{

		public WindowDirectAccessCommand9() : base(9) {}

	}

	#endregion	



	#region Command categories



	#region PreferencesCommandCategory



	/// <summary>
	/// Each category with a static Guid reads the GUID from its own TypeGuidAttribute, so the value
	/// is declared only once, on the attribute.
	/// </summary>
	[TypeGuid("{1AD19A5C-CC4A-400a-BA50-29328B8EEFB8}")]

	public class PreferencesCommandCategory : ICommandCategory

	{

		public static Guid Guid

		{

			get

			{

				// With inherit set to false, only an attribute declared on this class counts. The
				// reflection runs on every access and is not cached.
				object[] attributes = typeof(PreferencesCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false);

				// This requires the attribute to be present. Without it, attributes is empty and
				// indexing element 0 throws IndexOutOfRangeException.
				TypeGuidAttribute typeGuidAttribute = (TypeGuidAttribute)attributes[0];

				return typeGuidAttribute.Guid;

			}

		}

		#region ICommandCategory Members

		

		public string Description

		{

			get

            { 

                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PreferencesCategoryDescription");

            }

		}



        public string Text

		{

            get 

            { 

                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "PreferencesCategoryText");

            }

		}



		#endregion

	}

	#endregion



	#region InstallationCommandCategory



	[TypeGuid("{5D307819-752A-4ea4-BCAC-D96D23491133}")]

	public class InstallationCommandCategory : ICommandCategory

	{

		public static Guid Guid

		{

			get

			{

				// This uses the same reflection lookup as PreferencesCommandCategory, applied to
				// this type's attribute.
				object[] attributes = typeof(InstallationCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false);

				TypeGuidAttribute typeGuidAttribute = (TypeGuidAttribute)attributes[0];

				return typeGuidAttribute.Guid;

			}

		}

		#region ICommandCategory Members



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InstallationCategoryDescription");

			}

		}



        public string Text

		{

			get 

			{

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InstallationCategoryText");

            }

		}



		#endregion

	}

	#endregion



	#region HelpCommandCategory



	[TypeGuid("{AB91AD5B-A221-457b-B0A7-04DEC62342CB}")]

    public class HelpCommandCategory : ICommandCategory

    {

		public static Guid Guid

		{

			get

			{

				// This uses the same reflection lookup, applied to HelpCommandCategory.
				object[] attributes = typeof(HelpCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false);

				TypeGuidAttribute typeGuidAttribute = (TypeGuidAttribute)attributes[0];

				return typeGuidAttribute.Guid;

			}

		}

 		#region ICommandCategory Members

		

		public string Description

		{

			get 

            { 

                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "HelpCategoryDescription");

            }

		}



		public string Text

		{

			get 

            { 

                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "HelpCategoryText");

            }

		}



		#endregion

	}

	#endregion



	#region WindowCommandCategory



	[TypeGuid("{F5E1F8E5-8EB7-481a-AA37-562F7BC9C464}")]

	public class WindowCommandCategory : ICommandCategory

	{

		public static Guid Guid

		{

			get

			{

				// Every command in this file points its Category at this GUID, and each access
				// repeats the reflection lookup.
				object[] attributes = typeof(WindowCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false);

				TypeGuidAttribute typeGuidAttribute = (TypeGuidAttribute)attributes[0];

				return typeGuidAttribute.Guid;

			}

		}

		#region ICommandCategory Members



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "WindowCategoryDescription");

			}

		}



        public string Text

		{

			get 

			{

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "WindowCategoryText");

            }

		}



		#endregion

	}

	#endregion



	#region ViewCommandCategory



	[TypeGuid("{7550CC92-8A35-4635-A6A8-7B1882215928}")]

	public class ViewCommandCategory : ICommandCategory

	{

		public static Guid Guid

		{

			get

			{

				// This uses the same reflection lookup, applied to ViewCommandCategory.
				object[] attributes = typeof(ViewCommandCategory).GetCustomAttributes(typeof(TypeGuidAttribute), false);

				TypeGuidAttribute typeGuidAttribute = (TypeGuidAttribute)attributes[0];

				return typeGuidAttribute.Guid;

			}

		}

		#region ICommandCategory Members



		public string Description

		{

			get

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ViewCategoryDescription");

			}

		}



        public string Text 

		{

			get 

			{ 

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ViewCategoryText");

            }

		}



		#endregion

	}

	#endregion



	#region SmartCodingCommands



	/// <summary>
	/// Unlike the other categories here, this one has no static Guid property, and its resource
	/// keys end in _Description and _Name.
	/// </summary>
	[TypeGuid("{EF2C3A50-5BA7-4f7d-A0E1-E702DF97C610}")]

	public class SmartCodingCommandCategory : ICommandCategory

	{

		#region ICommandCategory Members



		public string Description

		{

			get

			{

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SmartCodingCommandCategory_Description");

			}

		}



		public string Text

		{

			get

			{

				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SmartCodingCommandCategory_Name");

			}

		}



		#endregion

	}

	#endregion

	#endregion



	#region ResetWindowLayoutCommand

	/// <summary>

	/// Command to reset the pane layout to default.

	/// </summary>

	[TypeGuid("{1CE18F41-C205-4cb3-A28D-0B8FC7A794AD}")]

	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_reset_window_layout.htm")]

	[AssociatedOnlineHelpTopic("core.frame.window.chm::/reset_window_layout.htm")]

	public class ResetWindowLayoutCommand : IStandardCommand

	{

		#region IStandardCommand interface

		#region ICommand interface

		/// <summary>

		/// is called when the command is added to auto-created command toolbars, menus and context menus

		/// </summary>

		public void AddedToUI()

		{

		}



		/// <summary>

		/// Creates the batch command arguments for the current situation.

		/// </summary>

		public string[] CreateBatchArguments()

		{

			// This is empty to match ExecuteBatch, which rejects any arguments.
			return new string[0];

		}



		/// <summary>

		/// is called when the command is removed from auto-created command toolbars, menus and context menus

		/// </summary>

		public void RemovedFromUI()

		{

		}

		#endregion



		#region IMultiCommand interface

		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Category"/>

		/// </summary>

		/// <value></value>

		public Guid Category

		{

			// The command is grouped with the window commands, even though its batch tokens start
			// with "window" rather than "frame".
			get { return WindowCommandCategory.Guid; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Name"/>

		/// </summary>

		public string Name

		{

			// Name and Description use the typed Strings properties rather than the
			// ResourceManager.GetString lookup used by the other commands.
			get { return Strings.ResetWindowLayoutCommandName; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Description"/>

		/// </summary>

		public string Description

		{

			get { return Strings.ResetWindowLayoutCommandDescription; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.ToolTipText"/>

		/// </summary>

		public string ToolTipText

		{

			get { return Name; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.SmallIcon"/>

		/// </summary>

		public System.Drawing.Icon SmallIcon

		{

			// No icon is supplied, and LargeIcon repeats this null.
			get { return null; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.LargeIcon"/>

		/// </summary>

		public System.Drawing.Icon LargeIcon

		{

			get { return SmallIcon; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Enabled"/>

		/// </summary>

		public bool Enabled

		{

			// This is always enabled; frame suitability is checked only when the command runs.
			get { return true; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.IsVisible"/>

		/// </summary>

		public bool IsVisible(bool bContextMenu)

		{

			// The command appears in menus and toolbars but never in context menus.
			return !bContextMenu;

		}

		#endregion	// #region IMultiCommand interface



		#region ICommand interface

		public string[] BatchCommand

		{

			get { return BATCH_COMMAND; }

		}



		public void ExecuteBatch(string[] arguments)

		{

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			// No frame means a non-interactive session, and that is rejected before the IFrame7
			// check.
			if (APEnvironment.Engine.Frame == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}

			// A frame that exists but lacks IFrame7 produces a BatchExecutionException instead of
			// the interactive error.
			IFrame7 frame7 = APEnvironment.Engine.Frame as IFrame7;

			if (frame7 == null)

			{

				throw new BatchExecutionException(BatchCommand, "This command requires at least IFrame7.");

			}



			// The user is asked a Yes/No question with Yes as the default. Only a Yes answer
			// resets the layout; any other result leaves it unchanged.
			if (APEnvironment.MessageService.Prompt(Strings.ResetWindowLayoutPrompt, PromptChoice.YesNo, PromptResult.Yes, "ResetWindowLayoutPrompt") == PromptResult.Yes)

			{

				frame7.ResetWindowLayout();

			}

		}

		#endregion	// #region ICommand interface

		#endregion	// #region IStandardCommand interface



		/// <summary>
		/// These are the batch tokens "window resetwindowlayout".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = {"window", "resetwindowlayout"};

	}

	#endregion



	#region AbstractSelectObjectInNavigatorCommand

	// This is an abstract base: subclasses map the active editor's object to another object GUID.
	// The command then selects that object's node in the first navigator view that contains it and
	// activates that view. It is offered only inside a control context menu when a target GUID
	// exists.
	public

	#region ctuc

	abstract // clone this class and remove the "abstract" word to create your own command.

	#endregion // ctuc

	class AbstractSelectObjectInNavigatorCommand : IStandardCommand

	{

		#region IStandardCommand members

		#region ICommand interface

		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.ICommand.AddedToUI"/>

		/// </summary>

		public void AddedToUI()

		{

		}



		/// <summary>

		/// Creates the batch command arguments for the current situation.

		/// </summary>

		public string[] CreateBatchArguments()

		{

			return new string[0];

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.ICommand.RemovedFromUI"/>

		/// </summary>

		public void RemovedFromUI()

		{

		}

		#endregion ICommand interface



		#region IMultiCommand interface

		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Category"/>

		/// </summary>

		public Guid Category

		{

			// All subclasses share the window category; only Name, Description and BatchCommand
			// vary.
			get { return WindowCommandCategory.Guid; }

		}



		/// <summary>

		/// Subclasses have to deliver their own command name.

		/// </summary>

		/// <value>Command name</value>

		public abstract string Name { get; }



		/// <summary>

		/// Subclasses have to deliver their own description.

		/// </summary>

		/// <value>Command description</value>

		public abstract string Description { get; }



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.ToolTipText"/>

		/// </summary>

		public string ToolTipText

		{

			get { return Name; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.SmallIcon"/>

		/// </summary>

		public System.Drawing.Icon SmallIcon

		{

			get

			{

				return null;

			}

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.LargeIcon"/>

		/// </summary>

		public System.Drawing.Icon LargeIcon

		{

			get { return SmallIcon; }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.Enabled"/>

		/// </summary>

		public bool Enabled

		{

			// Enabled evaluates the full IsVisible(true) path, so each query recomputes the active
			// object and calls the subclass mapping.
			get { return IsVisible(true); }

		}



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.IMultiCommand.IsVisible"/>

		/// </summary>

		public bool IsVisible(bool bContextMenu)

		{

			if (!bContextMenu)

			{ // not supported in other case than context menu

				return false;

			}



			// A frame that is not a MainForm, including a null one, cannot report context-menu
			// state and hides the command. This check also guarantees a non-null frame before
			// GetActiveObject reads it.
			MainForm frame = APEnvironment.Engine.Frame as MainForm;

			if (frame == null)

			{ // cannot determine context menu

				return false;

			}

			if (!frame.InShowControlContextMenu)

			{ // not supported in other case than context menu

				return false;

			}



			int nActiveProjectHandle;

			Guid activeObjectGuid;

			// When no matching editor is active, the subclass still receives -1 and Guid.Empty and
			// decides on its own whether a target exists.
			GetActiveObject(out nActiveProjectHandle, out activeObjectGuid);

			Guid selectedObjectGuid = GetObjectGuidToSelect(nActiveProjectHandle, activeObjectGuid);

			// Only a non-empty target is required here. Whether that object exists in the project
			// is checked later, in ExecuteBatch.
			return selectedObjectGuid != Guid.Empty;

		}

		#endregion	// #region IMultiCommand interface



		#region ICommand interface

		/// <summary>

		/// Subclasses have to deliver their own batch command string array.

		/// </summary>

		/// <value>Command batch command</value>

		public abstract string[] BatchCommand { get; }



		/// <summary>

		/// <see cref="PELTELOR.ElreVia.Core.Commands.ICommand.ExecuteBatch"/>

		/// </summary>

		public void ExecuteBatch(string[] arguments)

		{

			#region Arguments handling

			if (arguments == null)

			{

				throw new ArgumentNullException("arguments");

			}

			if (arguments.Length != 0)

			{

				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			}

			// Only a non-null frame is required here, which GetActiveObject needs; a MainForm is
			// not required.
			if (APEnvironment.Engine.Frame == null)

			{

				throw new BatchInteractiveException(BatchCommand);

			}

			#endregion Arguments handling



			int nActiveProjectHandle;

			Guid activeObjectGuid;

			GetActiveObject(out nActiveProjectHandle, out activeObjectGuid);

			Guid selectedObjectGuid = GetObjectGuidToSelect(nActiveProjectHandle, activeObjectGuid);

			// All three conditions must hold: a non-negative handle, a non-empty target, and an
			// object that exists in that project. Otherwise the command returns without any action
			// or error.
			if (nActiveProjectHandle >= 0 && selectedObjectGuid != Guid.Empty && APEnvironment.ObjectMgr.ExistsObject(nActiveProjectHandle, selectedObjectGuid))

			{

				// Views are scanned in the order GetViews returns them. The first navigator
				// holding a node with both the same project handle and the same GUID wins.
				foreach (IView view in APEnvironment.Engine.Frame.GetViews())

				{

					NavigatorControl.INavigatorControl navigatorControl = view as NavigatorControl.INavigatorControl;

					if (navigatorControl != null)

					{

						foreach (ISVNode node in navigatorControl.AllSVNodes)

						{

							if (node.ProjectHandle == nActiveProjectHandle && node.ObjectGuid == selectedObjectGuid)

							{

								// The previous selection is replaced by this single node, and then
								// the navigator becomes the active view.
								navigatorControl.SelectedSVNodes = new ISVNode[] { node };

								APEnvironment.Engine.Frame.ActiveView = navigatorControl;

								// Returning here stops the search, so at most one navigator is
								// changed. If no node matches, the method ends without changing
								// anything.
								return;

							}

						}

					}

				}

			}

		}

		#endregion	// #region ICommand interface

		#endregion IStandardCommand members



		#region Subclassing

		/// <summary>

		/// Subclasses must implement GetObjectGuidToSelect. Inner working is described there.

		/// </summary>

		/// <param name="projectHandle"></param>

		/// <param name="objectGuid"></param>

		/// <returns></returns>

		protected abstract Guid GetObjectGuidToSelect(int projectHandle, Guid objectGuid);

		#endregion Subclassing



		#region Helper methods

		/// <summary>

		/// Gets the active object. If an editor is in focus, the respective object's handle and guid

		/// is returned. In the other case the handle and guid of the project is returned; if no project

		/// is loaded guid is <see cref="Guid.Empty"/> and handle is -1.

		/// </summary>

		/// <param name="activeProjectHandle">Out parameter: Active project handle.</param>

		/// <param name="activeObjectGuid">Out parameter: Active object guid.</param>

		protected void GetActiveObject(out int activeProjectHandle, out Guid activeObjectGuid)

		{

			// Every condition must hold for an editor's object to count. There must be a primary
			// project, and the front editor view must also be the active view, so focus in another
			// view such as a navigator does not count. The view must carry an editor, and that
			// editor must belong to the primary project.
			IProject primaryProject = APEnvironment.Engine.Projects.PrimaryProject;

			// Frame is dereferenced without a null check. IsVisible ensures a MainForm first, and
			// ExecuteBatch ensures a non-null frame first.
			IEditorView editor = APEnvironment.Engine.Frame.EditorViewInFront;

			if (primaryProject != null && editor != null && editor == APEnvironment.Engine.Frame.ActiveView && editor.Editor != null && editor.Editor.ProjectHandle == primaryProject.Handle)

				{

					activeProjectHandle = editor.Editor.ProjectHandle;

					activeObjectGuid = editor.Editor.ObjectGuid;

			}

				else

				{

					// Every failed condition, including a loaded project whose editor is not
					// focused, yields -1 and Guid.Empty rather than the project's own handle and
					// GUID.
					activeProjectHandle = -1;

					activeObjectGuid = Guid.Empty;

				}

			}

		#endregion Helper methods

	}

	#endregion AbstractSelectObjectInNavigatorCommand

}
