using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>
	/// Views, editors and docking through the frame as the start joins it: the IFrame API, the Window commands through
	/// the command manager, the tab strips of the docking library and the frame's dialogs. The views and editors are
	/// the host stand-in's text view and text editor; the primary project holds Device.Application.{A,B,C}.
	/// </summary>
	public class ViewTests
	{
		static readonly Guid FLOAT = new Guid("{7FEC924D-B521-4a4f-9D1A-07D23C774F33}");
		static readonly Guid DOCK = new Guid("{09018B75-686E-4371-BF94-A4C6939FDFF5}");
		static readonly Guid AUTOHIDE = new Guid("{51C48CF0-0E09-4533-AA10-502150EB4D9D}");
		static readonly Guid WINDOW0 = new Guid("{2DA43148-03AB-46bc-A4DF-48DCC4C838F9}");
		static readonly Guid WINDOW2 = new Guid("{42C24446-D49A-4333-90FD-035BBC0E07AE}");
		static readonly Guid WINDOW5 = new Guid("{EC945740-B20B-42c7-BB5A-5FC6850DF60F}");
		static readonly Guid RESETLAYOUT = new Guid("{1CE18F41-C205-4cb3-A28D-0B8FC7A794AD}");
		static readonly Guid CLOSEEDITOR = new Guid("{6C40286F-CFB5-414f-B204-04A8CC91F403}");
		static readonly Guid CLOSEALL = new Guid("{7053192D-1CFA-40ad-B4B2-6E838C362B6A}");
		static readonly Guid CLOSEALLBUTTHIS = new Guid("{E689224F-106C-4145-B788-B2F66AC66A20}");
		static readonly Guid CLOSEINACTIVE = new Guid("{0172E873-4B9E-407E-8707-045498E24C3D}");
		static readonly Guid NEXTEDITOR = new Guid("{488224F9-D71A-47a6-8D7B-AA9116AB3B7A}");
		static readonly Guid PREVIOUSEDITOR = new Guid("{5DF425B5-CAD5-4277-9613-FEC44AE43F52}");
		static readonly Guid NEXTPANE = new Guid("{7B061D57-120E-4897-B840-7E3251EC70A2}");
		static readonly Guid PREVIOUSPANE = new Guid("{1BE534FC-2CBA-43d3-A9A6-F925D9B6FE5C}");
		static readonly Guid NEWHORZGROUP = new Guid("{6123D86D-029C-402e-8A33-FC823E57D02B}");
		static readonly Guid NEWVERTGROUP = new Guid("{53E779A9-4D53-4999-A7B8-E5A88A5A6B34}");
		static readonly Guid WINDOWS = new Guid("{9561D563-8BF4-42f5-BCEA-82DBAB9F85FA}");
		static readonly Guid PROPERTIES = new Guid("{748E63E2-68E6-4364-B7DC-8C09A4891A15}");

		#region The view API, the Window commands, tabs and dialogs

		// OpenView docks the view at its default side, or returns the one open for the same factory and instance data; an unknown factory gives null.
		[Fact]
		public void OpenViewReturnsTheViewAlreadyOpenForTheSameFactoryAndInstanceData()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView view = frame.OpenView(TextViewFactory.FactoryGuid, null);
				Assert.Same(view, frame.OpenView(TextViewFactory.FactoryGuid, null));
				Assert.Equal(DockSituation.Standard, ((IViewInfo2)frame.GetViewInfo(view)).DockSituation);
				Assert.NotSame(view, frame.OpenView(TextViewFactory.FactoryGuid, "second"));
				Assert.Null(frame.OpenView(Guid.NewGuid(), null));
				Assert.Equal(2, frame.GetViews(TextViewFactory.FactoryGuid).Length);
			}
		}

		// OpenEditorView opens a document tab per object, announced once; the second call brings the open editor to the front.
		[Fact]
		public void OpenEditorViewOpensOneTabPerObject()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub a = Object(project, "A");
				int nOpened = 0;
				frame.ViewOpened += (s, e) => nOpened++;
				IEditorView editor = frame.OpenEditorView(a, TextEditorViewFactory.FactoryGuid, null);
				Assert.Same(editor, frame.OpenEditorView(a, TextEditorViewFactory.FactoryGuid, null));
				Assert.Equal(1, nOpened);
				Assert.Equal(new[] { editor }, frame.GetEditorViews(a));
				Assert.Equal(DockSituation.Tabbed, ((IViewInfo2)frame.GetViewInfo(editor)).DockSituation);
				Assert.Same(editor, frame.ActiveView);
				Assert.Contains(editor.Editor, host.Engine.EditorManager.Editors);
				Assert.Throws<ArgumentNullException>(() => frame.OpenEditorView(null, TextEditorViewFactory.FactoryGuid, null));

				// An object that was read only in part gets a warning above its editor.
				MetaObjectStub b = Object(project, "B");
				b.DeserializedIncompletely = true;
				IEditorView incomplete = frame.OpenEditorView(b, TextEditorViewFactory.FactoryGuid, null);
				Assert.Equal(Strings.WarningIncomplete, incomplete.Control.Parent.Controls.OfType<Label>().Single().Text);
			}
		}

		// CloseView is deferred: the view is gone from the queries at once, closed on the next tick, and its editor saved and closed.
		[Fact]
		public void CloseViewTakesTheViewOutAtOnceAndClosesItOnTheNextTickSavingTheEditor()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub a = Object(project, "A");
				IEditorView editor = frame.OpenEditorView(a, TextEditorViewFactory.FactoryGuid, null);
				editor.Panes[1].Text = "changed";
				IView closed = null;
				frame.ViewClosed += (s, e) => closed = e.View;
				frame.CloseView(editor);
				Assert.Empty(frame.GetViews());
				Assert.Equal(ViewVisibility.None, frame.GetVisibility(editor));
				Assert.True(Pump(() => closed != null));
				Assert.Same(editor, closed);
				Assert.Equal("changed", ((TextObject)host.Engine.Projects.ObjectManager.GetObjectToRead(a.ProjectHandle, a.ObjectGuid).Object).Implementation);
				Assert.DoesNotContain(editor.Editor, host.Engine.EditorManager.Editors);
				Assert.Empty(frame.GetEditorViews());
				project.Dirty = false;
			}
		}

		// ActiveView, EditorViewInFront, visibility of the tabs of a group, GetViews and GetViewInfo.
		[Fact]
		public void ActivatingAToolViewKeepsTheEditorInFront()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				IEditorView a = frame.OpenEditorView(Object(project, "A"), TextEditorViewFactory.FactoryGuid, null);
				IEditorView b = frame.OpenEditorView(Object(project, "B"), TextEditorViewFactory.FactoryGuid, null);
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = a;
				Assert.Same(a, frame.ActiveView);
				Assert.True(frame.IsVisible(a));
				Assert.False(frame.IsVisible(b));
				Assert.Equal(ViewVisibility.NotFocused, frame.GetVisibility(b));
				frame.ActiveView = text;
				Assert.Same(text, frame.ActiveView);
				Assert.Same(a, frame.EditorViewInFront);
				Assert.Equal(new IView[] { a, b, text }.OrderBy(v => v.Caption), frame.GetViews().OrderBy(v => v.Caption));
				Assert.Throws<ArgumentNullException>(() => frame.GetViewInfo(null));
			}
		}

		// Window › Float floats the active docked tool window.
		[Fact]
		public void FloatCommandFloatsTheActiveToolWindow()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = text;
				Assert.True(host.Engine.CommandManager.GetCommandEnabled(FLOAT));
				host.Engine.CommandManager.ExecuteStandardCommand(FLOAT, false);
				Assert.Equal(DockSituation.Floating, ((IViewInfo2)frame.GetViewInfo(text)).DockSituation);
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(FLOAT));
			}
		}

		// Window › Dock docks a floating tool window at the side it came from.
		[Fact]
		public void DockCommandDocksAFloatingToolWindowBackAtItsSide()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = text;
				frame.Float();
				Assert.True(host.Engine.CommandManager.GetCommandEnabled(DOCK));
				host.Engine.CommandManager.ExecuteStandardCommand(DOCK, false);
				Assert.Equal(DockSituation.Standard, ((IViewInfo2)frame.GetViewInfo(text)).DockSituation);
				Assert.Equal(DockStyle.Bottom, text.Control.Parent.Parent.Dock);
			}
		}

		// Window › Auto-Hide collapses the active tool window to the side bar and back.
		[Fact]
		public void AutoHideCommandCollapsesAndExpandsTheActiveToolWindow()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = text;
				host.Engine.CommandManager.ExecuteToggleCommand(AUTOHIDE, false);
				Assert.True(frame.IsAutoHidden);
				Assert.True(host.Engine.CommandManager.GetToggleCommandChecked(AUTOHIDE));
				Assert.False(text.Control.Visible);
				host.Engine.CommandManager.ExecuteToggleCommand(AUTOHIDE, false);
				Assert.False(frame.IsAutoHidden);
				Assert.True(text.Control.Visible);
			}
		}

		// Window › N activates the Nth editor; an entry beyond the open editors is hidden and does nothing.
		[Fact]
		public void WindowCommandNActivatesTheNthEditor()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B", "C");
				frame.ActiveView = editors[0];
				Assert.True(host.Engine.CommandManager.IsCommandVisible(WINDOW2, false));
				Assert.StartsWith("3   ", host.Engine.CommandManager.GetCommand(WINDOW2).Name);
				host.Engine.CommandManager.ExecuteStandardCommand(WINDOW2, false);
				Assert.Same(frame.GetViews()[2], frame.ActiveView);
				Assert.False(host.Engine.CommandManager.IsCommandVisible(WINDOW5, false));
				host.Engine.CommandManager.ExecuteStandardCommand(WINDOW5, false);
				Assert.Same(frame.GetViews()[2], frame.ActiveView);
			}
		}

		// Window › Reset Window Layout asks, then docks the tool windows at their default sides.
		[Fact]
		public void ResetWindowLayoutDocksToolWindowsAtTheirDefaultSide()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = text;
				frame.Float();
				host.Engine.CommandManager.ExecuteStandardCommand(RESETLAYOUT, false);
				Assert.Contains(host.Engine.MessageService.Log, m => m.StartsWith("Prompt:"));
				Assert.Equal(DockSituation.Standard, ((IViewInfo2)frame.GetViewInfo(text)).DockSituation);
				Assert.Equal(DockStyle.Bottom, text.Control.Parent.Parent.Dock);
			}
		}

		// Close (offered in an editor's tab menu only) closes the front editor.
		[Fact]
		public void CloseEditorCommandClosesTheFrontEditorFromItsTabMenu()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B");
				Assert.False(host.Engine.CommandManager.IsCommandVisible(CLOSEEDITOR, false));
				host.Frame.InShowControlContextMenu = true;
				Assert.True(host.Engine.CommandManager.IsCommandVisible(CLOSEEDITOR, true));
				host.Frame.InShowControlContextMenu = false;
				host.Engine.CommandManager.ExecuteStandardCommand(CLOSEEDITOR, true);
				Assert.Equal(new IView[] { editors[0] }, frame.GetViews());
			}
		}

		// Window › Close All closes every editor and leaves the tool views.
		[Fact]
		public void CloseAllEditorsClosesEveryEditorButNotToolViews()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				OpenEditors(host, frame, "A", "B", "C");
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				host.Engine.CommandManager.ExecuteStandardCommand(CLOSEALL, false);
				Assert.Equal(new[] { text }, frame.GetViews());
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(CLOSEALL));
				Assert.True(Pump(() => frame.GetEditorViews().Length == 0 && host.Engine.EditorManager.Editors.Count == 0));
			}
		}

		// Close All But This keeps the front editor; with one editor left it is disabled.
		[Fact]
		public void CloseAllButThisKeepsTheFrontEditor()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B", "C");
				frame.ActiveView = editors[1];
				Assert.True(host.Engine.CommandManager.GetCommandEnabled(CLOSEALLBUTTHIS));
				host.Engine.CommandManager.ExecuteStandardCommand(CLOSEALLBUTTHIS, true);
				Assert.Equal(new IView[] { editors[1] }, frame.GetViews());
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(CLOSEALLBUTTHIS));
			}
		}

		// Close All Inactive Document Windows closes the editors below other applications than the project's active one.
		[Fact]
		public void CloseEditorsOfInactiveApplicationsKeepsThoseOfTheActiveOne()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub device = Object(project, "Device");
				MetaObjectStub app2 = project.AddObject("App2", new AppObject(), device.ObjectGuid);
				MetaObjectStub d = project.AddObject("D", new TextObject(), app2.ObjectGuid);
				project.ActiveApplication = Object(project, "Application").ObjectGuid;
				IEditorView a = frame.OpenEditorView(Object(project, "A"), TextEditorViewFactory.FactoryGuid, null);
				IEditorView deviceEditor = frame.OpenEditorView(device, TextEditorViewFactory.FactoryGuid, null);
				frame.OpenEditorView(d, TextEditorViewFactory.FactoryGuid, null);
				Assert.True(host.Engine.CommandManager.GetCommandEnabled(CLOSEINACTIVE));
				host.Engine.CommandManager.ExecuteStandardCommand(CLOSEINACTIVE, false);
				Assert.Equal(new IView[] { a, deviceEditor }, frame.GetViews());
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(CLOSEINACTIVE));
			}
		}

		// Next and Previous Document Window cycle through the editors, wrapping around.
		[Fact]
		public void NextAndPreviousEditorCycleThroughTheEditors()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B", "C");
				Assert.Same(editors[2], frame.ActiveView);
				host.Engine.CommandManager.ExecuteStandardCommand(NEXTEDITOR, false);
				Assert.Same(editors[0], frame.ActiveView);
				host.Engine.CommandManager.ExecuteStandardCommand(PREVIOUSEDITOR, false);
				host.Engine.CommandManager.ExecuteStandardCommand(PREVIOUSEDITOR, false);
				Assert.Same(editors[1], frame.ActiveView);
			}
		}

		// Next and Previous Pane move the focus through the panes of the active editor.
		[Fact]
		public void NextAndPreviousPaneMoveTheFocusInTheActiveEditor()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView editor = OpenEditors(host, frame, "A")[0];
				Assert.True(editor.Panes[0].ContainsFocus);
				host.Engine.CommandManager.ExecuteStandardCommand(NEXTPANE, false);
				Assert.True(editor.Panes[1].ContainsFocus);
				host.Engine.CommandManager.ExecuteStandardCommand(NEXTPANE, false);
				Assert.True(editor.Panes[0].ContainsFocus);
				host.Engine.CommandManager.ExecuteStandardCommand(PREVIOUSPANE, false);
				Assert.True(editor.Panes[1].ContainsFocus);
			}
		}

		// New Horizontal Tab Group moves the front document into a group beside it; it needs two tabs in the group.
		[Fact]
		public void NewTabGroupSplitsTheDocumentsWhenTheGroupHasTwoTabs()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView a = OpenEditors(host, frame, "A")[0];
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(NEWHORZGROUP));
				IEditorView b = OpenEditors(host, frame, "B")[0];
				Assert.True(host.Engine.CommandManager.GetCommandEnabled(NEWHORZGROUP));
				host.Engine.CommandManager.ExecuteStandardCommand(NEWHORZGROUP, false);
				Assert.True(a.Control.Visible && b.Control.Visible);
				Assert.True(b.Control.Parent.Left > a.Control.Parent.Right);
				Assert.False(host.Engine.CommandManager.GetCommandEnabled(NEWVERTGROUP));
			}
		}

		// Window › Windows... lists the editors and closes the selected ones.
		[Fact]
		public void WindowsDialogClosesTheSelectedEditors()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B", "C");
				DialogDriver.WhileShown<WindowsDialog>(() => host.Engine.CommandManager.ExecuteStandardCommand(WINDOWS, false), dialog =>
				{
					ListView list = Find<ListView>(dialog);
					Assert.Equal(3, list.Items.Count);
					list.Items[0].Selected = true;
					list.Items[2].Selected = true;
					Find<Button>(dialog, "_closeWindowsButton").PerformClick();
					Find<Button>(dialog, "_closeButton").PerformClick();
				});
				Assert.Equal(new IView[] { editors[1] }, frame.GetViews());
			}
		}

		// The default editor factory of an object type is stored and survives a restart; an unreadable entry is left out.
		[Fact]
		public void TheDefaultEditorFactoryOfAnObjectTypeSurvivesARestart()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Assert.Equal(Guid.Empty, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TextObject), null));
				Project project = OpenProject(host);
				frame.OpenEditorView(Object(project, "A"), Guid.Empty, null);
				Assert.Equal(TextEditorViewFactory.FactoryGuid, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TextObject), null));
				frame = host.Start();
				Assert.Equal(TextEditorViewFactory.FactoryGuid, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TextObject), null));
				Assert.Null(frame.ViewFactoryManager.GetViewFactory(Guid.NewGuid()));

				// A stored entry that cannot be read is left out; the others still count.
				System.Xml.XmlDocument stored = OptionsHelper.DefaultEditorViewFactories;
				System.Xml.XmlElement broken = (System.Xml.XmlElement)stored.DocumentElement.AppendChild(stored.CreateElement("DefaultEditorViewFactory"));
				broken.SetAttribute("ObjectType", typeof(TwiceEditableObject).FullName);
				broken.SetAttribute("Factory", "not a guid");
				OptionsHelper.DefaultEditorViewFactories = stored;
				frame = host.Start();
				Assert.Equal(TextEditorViewFactory.FactoryGuid, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TextObject), null));
				Assert.Equal(Guid.Empty, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TwiceEditableObject), null));
			}
		}

		// Opening an object that two editors accept asks with the Edit-with dialog, whose choice can become the default.
		[Fact]
		public void EditWithDialogListsTheEditorsOfTheObjectType()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub twice = project.AddObject("Twice", new TwiceEditableObject());
				// Another plug-in's editor, known to this frame's factory registry only (the component manager is shared by all tests).
				FieldInfo editorFactories = typeof(ViewFactoryManager).GetField("_editorViewFactoryByGuid", BindingFlags.Instance | BindingFlags.NonPublic);
				((Lazy<Dictionary<Guid, IEditorViewFactory>>)editorFactories.GetValue(frame.ViewFactoryManager)).Value.Add(SecondTextEditorFactory.FactoryGuid, new SecondTextEditorFactory());
				IEditorView editor = null;
				DialogDriver.WhileShown<EditWithDialog>(() => editor = frame.OpenEditorView(twice, Guid.Empty, null), dialog =>
				{
					ListView list = Find<ListView>(dialog);
					Assert.Equal(new[] { "Text editor", "Second text editor" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderByDescending(s => s.Length == 11));
					list.Items.Cast<ListViewItem>().First(i => i.Text == "Second text editor").Selected = true;
					Find<CheckBox>(dialog).Checked = true;
					Find<Button>(dialog, "_okButton").PerformClick();
				});
				Assert.IsType<SecondTextEditorView>(editor);
				Assert.Equal(SecondTextEditorFactory.FactoryGuid, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(TwiceEditableObject), null));
			}
		}

		// The Ctrl+Tab switcher lists the views in the order of use; Tab steps to the previous editor, Right to the views.
		[Fact]
		public void ActiveViewSwitcherSelectsThePreviousViewOnTab()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B");
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = editors[1];
				using (ActiveViewSwitcherForm switcher = new ActiveViewSwitcherForm())
				{
					switcher.Initialize(ViewHistory(host.Frame));
					switcher.Show(frame.Form);
					// Without a window manager, X gives the keyboard to the window under the pointer.
					Cursor.Position = switcher.PointToScreen(new Point(10, 10));
					Assert.True(Pump(() => switcher.ContainsFocus));
					Assert.Same(editors[1], switcher.Result);
					switcher.HandleTabKey();
					Assert.Same(editors[0], switcher.Result);
					switcher.HandleRightKey();
					Assert.Same(text, switcher.Result);
				}
			}
		}

		// DisplayContextMenu shows the context menu at the control for another plug-in.
		[Fact]
		public void DisplayContextMenuShowsTheMenuAtTheControl()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.DisplayContextMenu(Guid.Empty, null, null, text.Control, new Point(10, 10));
				Assert.True(Pump(() => frame.IsContextMenuOpen));
				ContextMenuStrip menu = ShownContextMenu();
				Assert.Contains(menu.Items.Cast<ToolStripItem>(), i => i.Visible);
				menu.Close();
				Assert.True(Pump(() => !frame.IsContextMenuOpen));
			}
		}

		// A right click on a document tab shows the Window commands; a chosen one runs.
		[Fact]
		public void RightClickOnATabShowsTheWindowCommands()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B");
				ClickTab(editors[0], MouseButtons.Right);
				Assert.True(Pump(() => frame.IsContextMenuOpen));
				ContextMenuStrip menu = ShownContextMenu();
				string[] items = menu.Items.Cast<ToolStripItem>().Where(i => i.Visible && !(i is ToolStripSeparator)).Select(i => i.Text.Replace("&", "")).ToArray();
				Assert.Contains("Close All But This", items);
				Assert.False(menu.Items.Cast<ToolStripItem>().First(i => i.Text.Replace("&", "") == "Float").Enabled);
				menu.Items.Cast<ToolStripItem>().First(i => i.Text.Replace("&", "") == "Close All But This").PerformClick();
				Assert.Equal(new IView[] { editors[0] }, frame.GetViews());
			}
		}

		// The document strip's list button lists the editors by name, the front one checked; a chosen one is activated.
		[Fact]
		public void ActiveFilesListListsTheEditorsByNameAndActivatesTheChosenOne()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "C", "A", "B");
				ClickOverflowButton(editors[0]);
				Assert.True(Pump(() => frame.IsContextMenuOpen));
				ContextMenuStrip menu = ShownContextMenu();
				Assert.Equal(new[] { "Device.Application.A", "Device.Application.B", "Device.Application.C" }, menu.Items.Cast<ToolStripMenuItem>().Select(i => i.Text));
				Assert.True(((ToolStripMenuItem)menu.Items[1]).Checked);
				menu.Items[2].PerformClick();
				Assert.Same(editors[0], frame.ActiveView);
			}
		}

		// A press and release on the X of a document tab closes that document.
		[Fact]
		public void ClickOnTheXOfADocumentTabClosesIt()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IEditorView[] editors = OpenEditors(host, frame, "A", "B");
				Control strip = DockContainer(editors[0]);
				Rectangle tab = TabBounds(editors[0]);
				Point x = new Point(tab.Right - 8, tab.Top + tab.Height / 2);
				Message down = MouseMessage(0x0201, strip, x), up = MouseMessage(0x0202, strip, x);
				Assert.True(host.Frame.PreFilterMessage(ref down));
				Assert.True(host.Frame.PreFilterMessage(ref up));
				Assert.True(Pump(() => !editors[0].Control.Visible));
				Assert.Equal(new IView[] { editors[1] }, frame.GetViews());
			}
		}

		// The rectangle of a floating view, inner (the view's control) and outer (its window); a docked view has none.
		[Fact]
		public void FloatingRectangleOfAFloatingView()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				Assert.Equal(Rectangle.Empty, frame.GetFloatingRectangle(text, false));
				frame.ActiveView = text;
				frame.Float();
				Application.DoEvents();
				frame.SetFloatingRectangle(text, new Rectangle(100, 100, 400, 300), true);
				Application.DoEvents();
				Rectangle outer = frame.GetFloatingRectangle(text, false);
				Rectangle inner = frame.GetFloatingRectangle(text, true);
				Assert.Equal(new Rectangle(100, 100, 400, 300), inner);
				Assert.True(outer.Contains(inner));
				Assert.Equal(outer, text.Control.FindForm().Bounds);
			}
		}

		// FlashView marks the view's tab on and off for a while.
		[Fact]
		public void FlashViewMarksTheTabForAWhile()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				Control dockControl = text.Control.Parent;
				frame.FlashView(text);
				Assert.True(Pump(() => TabText(dockControl) != "Text"));
				Assert.True(Pump(() => TabText(dockControl) == "Text"));
				Assert.Throws<ArgumentNullException>(() => frame.FlashView(null));
			}
		}

		// The icon of an object is its editor's; an object without an editor or object factory has none.
		[Fact]
		public void ObjectIconsComeFromTheEditorFactoryOrTheObjectFactory()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				Assert.NotNull(frame.GetIconForObject(Object(project, "A"), false));
				Assert.NotNull(frame.GetComplexIconForObject(Object(project, "A"), false));
				Assert.Null(frame.GetIconForObject(Object(project, "Application"), false));
				Assert.Throws<ArgumentNullException>(() => frame.GetIconForObject(null, false));
				Assert.NotNull(frame.GetCommonIcon("nope"));
			}
		}

		// Activating another view stores the front editor's changes in its object.
		[Fact]
		public void SaveEditorWhenAnotherViewIsActivated()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub a = Object(project, "A");
				IEditorView editor = frame.OpenEditorView(a, TextEditorViewFactory.FactoryGuid, null);
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ActiveView = editor;
				editor.Panes[0].Text = "VAR x END_VAR";
				Assert.False(project.Dirty);
				frame.ActiveView = text;
				Assert.True(project.Dirty);
				Assert.Equal("VAR x END_VAR", ((TextObject)host.Engine.Projects.ObjectManager.GetObjectToRead(a.ProjectHandle, a.ObjectGuid).Object).Declaration);
				project.Dirty = false;
			}
		}

		// View › Properties renames the object; the editor's tab follows.
		[Fact]
		public void PropertiesRenameTheObjectAndTheEditorCaptionFollows()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub a = Object(project, "A");
				IEditorView editor = frame.OpenEditorView(a, TextEditorViewFactory.FactoryGuid, null);
				DialogDriver.WhileShown<PropertiesDialog>(() => host.Engine.CommandManager.ExecuteCommand(PROPERTIES, new[] { project.Handle.ToString(), a.ObjectGuid.ToString() }), dialog =>
				{
					Assert.Equal("Device.Application.A", Find<TextBox>(dialog, "_fullNameTextBox").Text);
					Find<TextBox>(dialog, "_nameTextBox").Text = "Renamed";
					Find<Button>(dialog, "_okButton").PerformClick();
				});
				Assert.Equal("Renamed", a.Name);
				Assert.Equal("Device.Application.Renamed", host.Engine.Projects.ObjectManager.GetFullName(project.Handle, a.ObjectGuid));
				Assert.Equal("Renamed", TabText(editor.Control.Parent));
				project.Dirty = false;
			}
		}

		// The open-view reason a caller sets tags the views opened next; ConsiderOccasionalViews stays off.
		[Fact]
		public void TheOpenViewReasonSetByACallerTagsTheNextOpenedViews()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				List<OpenViewReason> reasons = new List<OpenViewReason>();
				frame.ViewOpened += (s, e) => reasons.Add(((OpenViewEventArgs)e).Reason);
				frame.SetOpenViewReason(OpenViewReason.SessionRestore);
				frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ResetOpenViewReason();
				frame.OpenView(TextViewFactory.FactoryGuid, "second");
				Assert.Equal(new[] { OpenViewReason.SessionRestore, OpenViewReason.UserTriggered }, reasons.ToArray());
				frame.ConsiderOccasionalViews = true;
				Assert.False(frame.ConsiderOccasionalViews);
				Assert.Same(frame, frame.Form);
			}
		}

		#endregion

		#region Rules and error paths

		// A ViewOpening handler that cancels gets null; a ViewClosing handler that vetoes keeps the view; CloseView(null) is ignored.
		[Fact]
		public void AViewOpeningHandlerCanCancelAndAViewClosingHandlerCanVeto()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				ViewCancelEventHandler cancel = (s, e) => e.Cancel = true;
				frame.ViewOpening += cancel;
				Assert.Null(frame.OpenView(TextViewFactory.FactoryGuid, null));
				Assert.Null(frame.OpenEditorView(Object(project, "A"), TextEditorViewFactory.FactoryGuid, null));
				frame.ViewOpening -= cancel;
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				frame.ViewClosing += cancel;
				frame.CloseView(text);
				frame.CloseView(null);
				Assert.Equal(new[] { text }, frame.GetViews());
				Application.DoEvents();
				Assert.True(text.Control.Visible);
			}
		}

		// The OEM limit of open editors refuses one more editor, but not bringing an open one to the front.
		[Fact]
		public void TheOemLimitOfOpenEditorsIsEnforced()
		{
			using (var host = new FrameHost())
			{
				host.Engine.OEMCustomization.SetValue("Frame", "MaxNumberOfOpenedEditorViews", 2);
				IFrame18 frame = host.Start();
				host.Engine.OEMCustomization.SetValue("Frame", "MaxNumberOfOpenedEditorViews", 2);
				IEditorView[] editors = OpenEditors(host, frame, "A", "B");
				Project project = (Project)host.Engine.Projects.PrimaryProject;
				Assert.Same(editors[0], frame.OpenEditorView(Object(project, "A"), TextEditorViewFactory.FactoryGuid, null));
				Assert.Throws<ApplicationException>(() => frame.OpenEditorView(Object(project, "C"), TextEditorViewFactory.FactoryGuid, null));
				Assert.Equal(2, frame.GetEditorViews().Length);
			}
		}

		// An object no editor accepts, or an unknown editor factory, opens nothing.
		[Fact]
		public void AnObjectWithoutAnyEditorOpensNothing()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub plain = project.AddObject("Plain", new AppObject());
				Assert.Null(frame.OpenEditorView(plain, Guid.Empty, null));
				Assert.Null(frame.OpenEditorView(Object(project, "A"), Guid.NewGuid(), null));
				Assert.Empty(frame.GetViews());
				Assert.Equal(Guid.Empty, frame.ViewFactoryManager.GetDefaultEditorViewFactory(typeof(AppObject), null));
			}
		}

		// A name the object manager refuses is reported and the Properties dialog stays open; bad batch arguments are refused.
		[Fact]
		public void PropertiesRefuseANameTheObjectManagerRejects()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenProject(host);
				MetaObjectStub a = Object(project, "A");
				bool bStayedOpen = false;
				DialogDriver.WhileShown<PropertiesDialog>(() => host.Engine.CommandManager.ExecuteCommand(PROPERTIES, new[] { project.Handle.ToString(), a.ObjectGuid.ToString() }), dialog =>
				{
					bool bClosed = false;
					dialog.FormClosed += (sender, e) => bClosed = true;
					Find<TextBox>(dialog, "_nameTextBox").Text = "B";
					Find<Button>(dialog, "_okButton").PerformClick();
					bStayedOpen = !bClosed && dialog.Visible && dialog.DialogResult == DialogResult.None;
					dialog.DialogResult = DialogResult.Cancel;
				});
				Assert.True(bStayedOpen);
				Assert.Equal("A", a.Name);
				Assert.Contains(host.Engine.MessageService.Log, m => m.StartsWith("Error:"));
				Assert.Throws<PELTELOR.ElreVia.Core.Commands.BatchTooManyArgumentsException>(() => host.Engine.CommandManager.ExecuteCommand(PROPERTIES, new[] { "0" }));
				Assert.Throws<PELTELOR.ElreVia.Core.Commands.BatchExecutionException>(() => host.Engine.CommandManager.ExecuteCommand(PROPERTIES, new[] { "0", Guid.NewGuid().ToString() }));
			}
		}

		#endregion

		#region Helpers

		/// <summary>The primary project: Device.Application.{A, B, C}.</summary>
		static Project OpenProject(FrameHost host)
		{
			Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "Demo.project"));
			MetaObjectStub device = project.AddObject("Device", new TextObject());
			MetaObjectStub application = project.AddObject("Application", new AppObject(), device.ObjectGuid);
			foreach (string stName in new[] { "A", "B", "C" })
				project.AddObject(stName, new TextObject("PROGRAM " + stName, "// " + stName), application.ObjectGuid);
			host.Engine.Projects.PrimaryProject = project;
			return project;
		}

		static MetaObjectStub Object(Project project, string stName) { return project.Objects.First(o => o.Name == stName); }

		static IEditorView[] OpenEditors(FrameHost host, IFrame frame, params string[] names)
		{
			Project project = (Project)host.Engine.Projects.PrimaryProject ?? OpenProject(host);
			return names.Select(n => frame.OpenEditorView(Object(project, n), TextEditorViewFactory.FactoryGuid, null)).ToArray();
		}

		/// <summary>Pumps messages until the condition holds (at most 5 s).</summary>
		static bool Pump(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.ElapsedMilliseconds > 5000)
					return false;
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return true;
		}

		static T Find<T>(Control parent, string stName = null) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T match && (stName == null || child.Name == stName))
					return match;
				T found = Find<T>(child, stName);
				if (found != null)
					return found;
			}
			return null;
		}

		static IEnumerable<IView> ViewHistory(MainForm frame)
		{
			object viewMgr = typeof(MainForm).GetField("_viewMgr", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(frame);
			return ((TabbedViewManager)viewMgr).ViewHistory;
		}

		static Control DockContainer(IView view) { return view.Control.Parent.Parent; }

		static string TabText(Control dockControl) { return ((TD.SandDock.DockControl)dockControl).TabText; }

		static Rectangle TabBounds(IView view) { return ((TD.SandDock.DockControl)view.Control.Parent).TabBounds; }

		/// <summary>A mouse press and release on the tab of the view, as the docking library receives them.</summary>
		static void ClickTab(IView view, MouseButtons button)
		{
			Rectangle tab = TabBounds(view);
			Click(DockContainer(view), button, new Point(tab.Left + 5, tab.Top + tab.Height / 2));
		}

		/// <summary>The button at the right end of the document tab strip.</summary>
		static void ClickOverflowButton(IView view)
		{
			Control container = DockContainer(view);
			Rectangle tab = TabBounds(view);
			Click(container, MouseButtons.Left, new Point(container.ClientSize.Width - 10, tab.Top + tab.Height / 2));
		}

		static void Click(Control control, MouseButtons button, Point p)
		{
			MouseEventArgs e = new MouseEventArgs(button, 1, p.X, p.Y, 0);
			typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		static Message MouseMessage(int nMsg, Control control, Point p)
		{
			return Message.Create(control.Handle, nMsg, IntPtr.Zero, (IntPtr)((p.Y << 16) | (p.X & 0xFFFF)));
		}

		/// <summary>The context menu on screen (Mono keeps every tool strip in ToolStripManager.toolstrips).</summary>
		static ContextMenuStrip ShownContextMenu()
		{
			IEnumerable strips = (IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			return strips.Cast<WeakReference>().Select(w => w.Target).OfType<ContextMenuStrip>().Single(m => m.Visible);
		}

		#endregion
	}

	/// <summary>A kind of text object that a second editor (another plug-in's) also edits.</summary>
	public class TwiceEditableObject : TextObject { }

	[TypeGuid("{7A0D35E2-3C5B-4F0E-9A61-2B8C4D6E7F01}")]
	public class SecondTextEditorFactory : IModelessEditorViewFactory
	{
		public static Guid FactoryGuid { get; } = new Guid("{7A0D35E2-3C5B-4F0E-9A61-2B8C4D6E7F01}");

		public string Name => "Second text editor";
		public Icon SmallIcon => SystemIcons.Question;
		public Icon LargeIcon => SystemIcons.Question;
		public bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes) { return objectType == typeof(TwiceEditableObject); }
		public IEditorView Create() { return new SecondTextEditorView(); }
	}

	public class SecondTextEditorView : TextEditorView { }
}
