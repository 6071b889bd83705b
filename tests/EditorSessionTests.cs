/*
 * Each test starts a FrameHost, opens the same small project through OpenDemo and drives the frame
 * through its IFrame18 interface, then checks what the user would see. The fixed GUIDs give the
 * project's objects the same identities every time it is opened, so the reopen tests can close the
 * project, start the frame again and find the recorded editors. Much of the checked state is
 * private, so helpers read non-public fields and invoke protected handlers by reflection.
 * Selection tracking, crumbs, activation and closing are asynchronous, so tests poll with
 * NotificationTests.PumpUntil instead of asserting at once. Host.Start comes before OpenDemo in
 * every test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>
	/// A project's editors reopened, the breadcrumb bar, info panels, the frame's events and an
	/// auto-hidden window kept open while a tree-table cell is edited.
	/// </summary>
	public class EditorSessionTests
	{
		/// <summary>
		/// Fixed object GUIDs: editors recorded in one session name these, and OpenDemo adds the
		/// objects again under the same GUIDs in the next.
		/// </summary>
		static readonly Guid APP = new Guid("{0D6F1E2A-1111-4C5B-8A0E-5B3B1C0A0001}");
		static readonly Guid POUS = new Guid("{0D6F1E2A-1111-4C5B-8A0E-5B3B1C0A0002}");
		static readonly Guid MAIN = new Guid("{0D6F1E2A-1111-4C5B-8A0E-5B3B1C0A0003}");
		static readonly Guid LIB = new Guid("{0D6F1E2A-1111-4C5B-8A0E-5B3B1C0A0004}");

		/// <summary>Opens Demo.project as the primary project: App/POUs/{Main, Lib}; the same objects each time it is opened.</summary>
		static Project OpenDemo(FrameHost host, bool bWithLib = true)
		{
			// Objects are added parent first, since each AddObject names its parent's GUID;
			// Guid.Empty makes App a root object.
			Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "Demo.project"));
			project.AddObject("App", new TextObject(), Guid.Empty, APP);
			project.AddObject("POUs", new TextObject(), APP, POUS);
			// Main's text places the second line at offset 9: "a := 1;" is 7 characters plus
			// "\r\n", so offset 9 is the "b" of "b := 2;".
			project.AddObject("Main", new TextObject("PROGRAM Main", "a := 1;\r\nb := 2;\r\nc := 3;"), POUS, MAIN);
			if (bWithLib)
				project.AddObject("Lib", new TextObject("FUNCTION Lib", "Lib := 0;"), POUS, LIB);
			// Set only after every object exists; in the reopen tests the recorded editors are
			// open once OpenDemo returns, and they can only open objects already added.
			host.Engine.Projects.PrimaryProject = project;
			return project;
		}

		/// <summary>
		/// Single throws unless exactly one object has the GUID, so a missing object fails the test
		/// here.
		/// </summary>
		static MetaObjectStub Object(Project project, Guid objectGuid) { return project.Objects.Single(o => o.ObjectGuid == objectGuid); }

		static IEditorView Open(IFrame frame, Project project, Guid objectGuid)
		{
			return frame.OpenEditorView(Object(project, objectGuid), TextEditorViewFactory.FactoryGuid, null);
		}

		/// <summary>
		/// Reads a non-public instance field by name from the target's runtime type; private fields
		/// declared on a base class are not found this way, and a wrong name ends in a
		/// NullReferenceException.
		/// </summary>
		static T Private<T>(object target, string stField)
		{
			return (T)target.GetType().GetField(stField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		#region editors of a project reopened

		/// <summary>Runs the frame's 200 ms timer until it has recorded the selection of the front editor.</summary>
		static void PumpUntilSelectionTracked(MainForm frame, IEditorView editor, long nPosition)
		{
			// The selection store is two private fields deep: the frame's view manager, then its
			// persistent selection info.
			PersistentSelectionInfo info = Private<PersistentSelectionInfo>(Private<TabbedViewManager>(frame, "_viewMgr"), "_persistentSelectionInfo");
			// Only the tracked position is compared; the length is read but not checked.
			NotificationTests.PumpUntil(frame, () => info.GetSelection(editor.Editor.ProjectHandle, editor.Editor.ObjectGuid, out long nTracked, out int nLength) && nTracked == nPosition);
		}

		[Fact]
		public void AProjectsEditorsSelectionsAndFloatingPositionsComeBackWhenItIsOpenedAgain()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				IEditorView main = Open(frame, project, MAIN);
				IEditorView lib = Open(frame, project, LIB);
				// Lib is floated with a known rectangle so the same rectangle can be checked after
				// the reopen.
				frame.ActiveView = lib;
				frame.Float();
				frame.SetFloatingRectangle(lib, new Rectangle(120, 110, 400, 300), false);
				// Main is made active last so that it must come back as the editor in front.
				frame.ActiveView = main;
				// Offset 9 with length 6 covers "b := 2" on the second line of Main's text.
				main.Select(9, 6);
				// The selection is recorded by the frame's timer, not by Select, so closing the
				// project at once could store an older selection.
				PumpUntilSelectionTracked(host.Frame, main, 9);
				project.Close();

				// A second Start on the same host gives a fresh frame, with no editors until the
				// project is opened again.
				frame = host.Start();
				Assert.Empty(frame.GetEditorViews());
				OpenDemo(host);
				IEditorView[] editors = frame.GetEditorViews();
				// Both lists are sorted by GUID because the order in which editors come back is
				// not asserted.
				Assert.Equal(new[] { MAIN, LIB }.OrderBy(g => g), editors.Select(e => e.Editor.ObjectGuid).OrderBy(g => g));
				main = editors.Single(e => e.Editor.ObjectGuid == MAIN);
				lib = editors.Single(e => e.Editor.ObjectGuid == LIB);
				Assert.Same(main, frame.EditorViewInFront);
				main.GetSelection(out long nPosition, out int nLength);
				Assert.Equal(9, nPosition);
				Assert.Equal(6, nLength);
				Assert.Equal(DockSituation.Floating, ((IViewInfo2)frame.GetViewInfo(lib)).DockSituation);
				Assert.Equal(new Rectangle(120, 110, 400, 300), frame.GetFloatingRectangle(lib, false));
			}
		}

		[Fact]
		public void ReopeningSkipsDeletedObjectsAndKeepsToTheOemLimit()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				Open(frame, project, MAIN);
				Open(frame, project, LIB);
				project.Close();

				// Lib is gone: Main alone comes back.
				frame = host.Start();
				// Without Lib the stored Lib editor has no object to open and is skipped.
				project = OpenDemo(host, false);
				Assert.Equal(new[] { MAIN }, frame.GetEditorViews().Select(e => e.Editor.ObjectGuid));
				// Lib is added again and opened so the next session has two editors recorded,
				// which the limit of one must then cut.
				project.AddObject("Lib", new TextObject(), POUS, LIB);
				Open(frame, project, LIB);
				project.Close();

				// With the OEM limit at one, one editor comes back.
				frame = host.Start();
				// The limit is set after Start but before the project opens, and it still applies
				// to the editors reopened with it.
				host.Engine.OEMCustomization.SetValue("Frame", "MaxNumberOfOpenedEditorViews", 1);
				OpenDemo(host);
				Assert.Single(frame.GetEditorViews());

				// A project without a path stores nothing.
				Project unnamed = host.Engine.Projects.OpenProject(null);
				unnamed.AddObject("X", new TextObject(), Guid.Empty, MAIN);
				host.Engine.Projects.PrimaryProject = unnamed;
				Assert.Null(ProjectOptionsHelper.TabbedEditorViewConfiguration);
				ProjectOptionsHelper.PersistentSelectionInfo = "<x/>";
				Assert.Null(ProjectOptionsHelper.PersistentSelectionInfo);
			}
		}

		#endregion

		#region breadcrumb bar

		static string[] Crumbs(BreadcrumbControl bar)
		{
			IEnumerable crumbs = Private<IEnumerable>(bar, "_crumbs");
			// Returns null when the bar holds no crumb list at all, which differs from an empty
			// list; each crumb's Text is read by reflection.
			return crumbs == null ? null : crumbs.Cast<object>().Select(c => (string)c.GetType().GetProperty("Text").GetValue(c)).ToArray();
		}

		static object Crumb(BreadcrumbControl bar, string stCrumb)
		{
			// Single: exactly one crumb must carry this text.
			return Private<IEnumerable>(bar, "_crumbs").Cast<object>().Single(c => (string)c.GetType().GetProperty("Text").GetValue(c) == stCrumb);
		}

		static T Property<T>(object crumb, string stName) { return (T)crumb.GetType().GetProperty(stName).GetValue(crumb); }

		/// <summary>Presses the mouse on the crumb's text or arrow; returns the list then shown (among Mono's tool strips) or null.</summary>
		static ToolStripDropDown Click(BreadcrumbControl bar, object crumb, bool bArrow)
		{
			Rectangle bounds = Property<Rectangle>(crumb, bArrow ? "ArrowBounds" : "TextBounds");
			// The press lands in the middle of the chosen area: bounds (40, 2, 30, 20) give the
			// point (55, 12).
			Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
			// OnMouseDown is invoked directly, so no X event or message loop is involved in the
			// press.
			typeof(BreadcrumbControl).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0) });
			// ToolStripManager keeps its strips as weak references; collected ones give null
			// targets, which OfType drops, and SingleOrDefault fails if two dropdowns are visible.
			IEnumerable strips = (IEnumerable)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			return strips.Cast<WeakReference>().Select(w => w.Target).OfType<ToolStripDropDown>().SingleOrDefault(d => d.Visible);
		}

		/// <summary>Runs the frame's idle work and the bar's repaints until it shows these crumbs after the last visible menu.</summary>
		static void PumpUntilCrumbs(MainForm frame, BreadcrumbControl bar, params string[] crumbs)
		{
			NotificationTests.PumpUntil(frame, () =>
			{
				// Refresh makes the bar lay out and paint again on each poll, so its position and
				// crumbs reflect the latest front editor.
				bar.Refresh();
				// The right edge of the last visible left-aligned menu item; with the last item
				// ending at 200 the bar must start at 216.
				int nMenuRight = frame.MainMenuStrip.Items.Cast<ToolStripItem>().Where(i => i.Visible && i.Alignment == ToolStripItemAlignment.Left).Max(i => i.Bounds.Right);
				// A null crumb list never matches, so waiting for no crumbs needs an empty list,
				// not a missing one.
				return bar.Left == nMenuRight + 16 && Crumbs(bar)?.SequenceEqual(crumbs) == true;
			});
		}

		[Fact]
		public void TheBreadcrumbBarShowsThePathOfTheFrontEditorAndOpensACrumbsOrAListedObject()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				BreadcrumbControl bar = Private<BreadcrumbControl>(frame, "_breadcrumbControl");
				// Breadcrumbs are off until turned on.
				Assert.False(frame.ShowBreadcrumbs);
				frame.ShowBreadcrumbs = true;
				Assert.True(bar.Visible);

				Open(frame, project, MAIN);
				// The first crumb has empty text and stands before App, the root object.
				PumpUntilCrumbs(host.Frame, bar, "", "App", "POUs", "Main");

				// The arrow after a crumb lists its children, the crumb highlighted while the list is open; an entry opens
				// its object.
				object pous = Crumb(bar, "POUs");
				ToolStripDropDown list = Click(bar, pous, true);
				// Children are listed sorted by name, Lib before Main, although Main was added
				// first.
				Assert.Equal(new[] { "Lib", "Main" }, list.Items.Cast<ToolStripItem>().Select(i => i.Text));
				Assert.True(Property<bool>(pous, "ContextMenuOpen"));
				list.Items[0].PerformClick();
				Application.DoEvents();
				Assert.False(list.Visible);
				Assert.False(Property<bool>(pous, "ContextMenuOpen"));
				Assert.Equal(LIB, frame.EditorViewInFront.Editor.ObjectGuid);
				PumpUntilCrumbs(host.Frame, bar, "", "App", "POUs", "Lib");

				// Narrowed, the bar folds the first crumbs into a chevron that lists the folded crumb and its ancestors.
				int nWidth = bar.Width;
				// At 80 pixels the first crumbs no longer fit and fold into the chevron.
				bar.Width = 80;
				bar.Refresh();
				list = Click(bar, Crumb(bar, "POUs"), true);
				// The chevron list starts with the nearest folded crumb and goes outward to its
				// ancestors.
				Assert.Equal(new[] { "POUs", "App" }, list.Items.Cast<ToolStripItem>().Select(i => i.Text));
				list.Close();
				bar.Width = nWidth;
				bar.Refresh();

				// A click on a crumb's text, not its arrow, opens that crumb's own object.
				Click(bar, Crumb(bar, "App"), false);
				Assert.Equal(APP, frame.EditorViewInFront.Editor.ObjectGuid);
				PumpUntilCrumbs(host.Frame, bar, "", "App");

				// A new front editor clears the crumbs also when the bar moves at the same time.
				Open(frame, project, MAIN);
				// The bar is moved by one pixel in the same step; the crumbs must already be
				// cleared without any pumping.
				bar.Update(new Rectangle(bar.Left + 1, bar.Top, bar.Width, bar.Height));
				Assert.Null(Crumbs(bar));
			}
		}

		[Fact]
		public void TheBreadcrumbBarIsEmptyWithoutAnEditor()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				BreadcrumbControl bar = Private<BreadcrumbControl>(frame, "_breadcrumbControl");
				frame.ShowBreadcrumbs = true;
				// With no editor open the bar ends up with an empty crumb list.
				PumpUntilCrumbs(host.Frame, bar);

				IEditorView main = Open(frame, project, MAIN);
				PumpUntilCrumbs(host.Frame, bar, "", "App", "POUs", "Main");
				frame.CloseView(main);
				PumpUntilCrumbs(host.Frame, bar);
			}
			using (var host = new FrameHost())
			{
				// The bar ends before the notification flag.
				host.Engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", NotificationTests.FeedUri);
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				BreadcrumbControl bar = Private<BreadcrumbControl>(frame, "_breadcrumbControl");
				ToolStripItem flag = Private<ToolStripItem>(frame, "_notificationIndicator");
				frame.ShowBreadcrumbs = true;
				Open(frame, project, MAIN);
				// The bar's right edge is checked only once the indicator shows its count, since
				// the count text changes its width.
				NotificationTests.PumpUntil(host.Frame, () => flag.Text == "3");
				PumpUntilCrumbs(host.Frame, bar, "", "App", "POUs", "Main");
				// The bar ends 16 pixels before the indicator, the same gap it keeps after the
				// menu.
				Assert.Equal(flag.Bounds.X - 16, bar.Right);
			}
			using (var host = new FrameHost())
			{
				// HideBreadcrumbControl keeps the crumbs empty even when ShowBreadcrumbs is set
				// and an editor is open.
				host.Engine.OEMCustomization.SetValue("Frame", "HideBreadcrumbControl", true);
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				BreadcrumbControl bar = Private<BreadcrumbControl>(frame, "_breadcrumbControl");
				frame.ShowBreadcrumbs = true;
				Open(frame, project, MAIN);
				PumpUntilCrumbs(host.Frame, bar);
			}
		}

		#endregion

		#region info panels

		[Fact]
		public void AnInfoPanelShowsAboveTheEditorInTheColourOfItsSeverity()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				IEditorView main = Open(frame, project, MAIN);
				int nClicks = 0;
				object tag = new object();
				frame.EditorViewDecorationHandler.AddInfoPanel(main, "Check the declaration", Severity.Warning, (s, e) => nClicks++, tag);

				// The panel is a Label placed beside the editor's control in that control's
				// parent.
				Label panel = main.Control.Parent.Controls.OfType<Label>().Single();
				Assert.Equal("Check the declaration", panel.Text);
				// Colours are compared by ToArgb because Color equality also compares names, and a
				// named colour differs from the same ARGB value.
				Assert.Equal(Color.FromArgb(0xfe, 0xef, 0xb3).ToArgb(), panel.BackColor.ToArgb());
				Assert.Equal(DockStyle.Top, panel.Dock);
				// OnClick is invoked by reflection so the panel's Click handler runs as for a real
				// click.
				typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { EventArgs.Empty });
				Assert.Equal(1, nClicks);
				Assert.True(frame.EditorViewDecorationHandler.ExistsInfoPanel(main, tag));
				frame.EditorViewDecorationHandler.RemoveInfoPanel(main, tag);
				Assert.False(frame.EditorViewDecorationHandler.ExistsInfoPanel(main, tag));
			}
		}

		[Fact]
		public void InfoPanelColoursTagsAndEditorsWithoutADockControl()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				IEditorViewDecorationHandler handler = frame.EditorViewDecorationHandler;
				IEditorView main = Open(frame, project, MAIN);
				handler.AddInfoPanel(main, "error", Severity.Error, null, "e");
				handler.AddInfoPanel(main, "fatal", Severity.Fatal, null, "f");
				handler.AddInfoPanel(main, "info", Severity.Info, null, "i");
				Label[] panels = main.Control.Parent.Controls.OfType<Label>().ToArray();
				// Error and Fatal share one colour; Info has its own.
				Assert.Equal(Color.FromArgb(0xff, 0xba, 0xba).ToArgb(), panels.Single(p => p.Text == "error").BackColor.ToArgb());
				Assert.Equal(Color.FromArgb(0xff, 0xba, 0xba).ToArgb(), panels.Single(p => p.Text == "fatal").BackColor.ToArgb());
				Assert.Equal(Color.FromArgb(0xbd, 0xe5, 0xf8).ToArgb(), panels.Single(p => p.Text == "info").BackColor.ToArgb());
				// Removing with a tag no panel has changes nothing; all three panels stay.
				handler.RemoveInfoPanel(main, "unknown");
				Assert.Equal(3, main.Control.Parent.Controls.OfType<Label>().Count());
				Assert.True(handler.ExistsInfoPanel(main, "i"));

				// An editor that is not open has no dock control: nothing is added.
				IEditorView closed = new TextEditorView();
				handler.AddInfoPanel(closed, "x", Severity.Info, null, "x");
				Assert.False(handler.ExistsInfoPanel(closed, "x"));

				// An object read incompletely gets a warning panel when its editor opens.
				Object(project, LIB).DeserializedIncompletely = true;
				IEditorView lib = Open(frame, project, LIB);
				Assert.Equal(Strings.WarningIncomplete, lib.Control.Parent.Controls.OfType<Label>().Single().Text);
			}
		}

		#endregion

		#region events

		[Fact]
		public void SubscribersHearOfViewsOpenedClosedActivatedTheLayoutResetAndTheWindowClosing()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				int nOpened = 0, nClosed = 0, nActivated = 0, nReset = 0, nClosing = 0;
				IView last = null;
				ViewEventHandler opened = (s, e) => { nOpened++; last = e.View; };
				// The same handler is added twice, yet one opening counts once, so a repeated
				// subscription does not double the event.
				frame.ViewOpened += opened;
				frame.ViewOpened += opened;
				frame.ViewClosed += (s, e) => { nClosed++; last = e.View; };
				frame.ActiveViewChanged += (s, e) => nActivated++;
				frame.WindowLayoutResetting += (s, e) => nReset++;
				frame.MainFormClosing += (s, e) => nClosing++;

				IEditorView main = Open(frame, project, MAIN);
				Assert.Equal(1, nOpened);
				Assert.Same(main, last);
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				Assert.Equal(2, nOpened);
				Assert.Same(text, last);

				int nBefore = nActivated;
				frame.ActiveView = main;
				// Activation is reported asynchronously, so the count is polled instead of
				// asserted.
				NotificationTests.PumpUntil(host.Frame, () => nActivated > nBefore);

				frame.CloseView(main);
				NotificationTests.PumpUntil(host.Frame, () => nClosed == 1);
				Assert.Same(main, last);

				// One removal is enough: opening Lib afterwards leaves the count at 2.
				frame.ViewOpened -= opened;
				Open(frame, project, LIB);
				Assert.Equal(2, nOpened);

				frame.ResetWindowLayout();
				Assert.Equal(1, nReset);
				// Closing the host closes the main window, which raises MainFormClosing once.
				host.Close();
				Assert.Equal(1, nClosing);
			}
		}

		#endregion

		#region auto-hidden window kept open while a cell is edited

		/// <summary>
		/// A childless root node with a single editable value, its name, which SetValue replaces
		/// with the edited text.
		/// </summary>
		class NameNode : ITreeTableNode
		{
			public string Name = "Item";
			public ITreeTableNode Parent => null;
			public int ChildCount => 0;
			public bool HasChildren => false;
			public ITreeTableNode GetChild(int nIndex) { throw new ArgumentOutOfRangeException(); }
			public int GetIndex(ITreeTableNode node) { return -1; }
			public object GetValue(int nColumnIndex) { return Name; }
			public void SetValue(int nColumnIndex, object value) { Name = (string)value; }
			public bool IsEditable(int nColumnIndex) { return true; }
			public void SwapChildren(int nIndex1, int nIndex2) { }
		}

		class NameModel : AbstractTreeTableModel
		{
			public NameModel()
			{
				// One column whose cells are edited in a text box.
				UnderlyingModel.AddColumn("Name", HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, true);
				UnderlyingModel.AddRootNode(new NameNode());
			}
		}

		/// <summary>Enter in the cell's edit box ends the edit.</summary>
		static void PressEnter(TreeTableView tree)
		{
			// The edit box exists only while a cell is edited and must be the tree's one TextBox;
			// OnKeyDown is invoked on it directly.
			TextBox editBox = tree.Controls.OfType<TextBox>().Single();
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editBox, new object[] { new KeyEventArgs(Keys.Enter) });
			Application.DoEvents();
		}

		[Fact]
		public void EditingACellKeepsAnAutoHiddenWindowOpenUntilTheFocusLeavesIt()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Project project = OpenDemo(host);
				IEditorView main = Open(frame, project, MAIN);
				IView text = frame.OpenView(TextViewFactory.FactoryGuid, null);
				// The text view's control sits in a SandDock DockControl, whose Collapsed state
				// shows whether the auto-hidden window is popped up.
				TD.SandDock.DockControl window = (TD.SandDock.DockControl)text.Control.Parent;
				TreeTableView tree = new TreeTableView { Model = new NameModel(), Dock = DockStyle.Top, Height = 60 };
				window.Controls.Add(tree);

				// Not auto-hidden: editing changes nothing.
				frame.ActiveView = text;
				// While the window is docked normally, starting and ending an edit leaves it open
				// both times.
				tree.Nodes[0].BeginEdit(0);
				Assert.False(window.Collapsed);
				PressEnter(tree);
				Assert.False(window.Collapsed);

				// Auto-hidden and popped up: pinned while editing, collapsed again once a click into the editor ends
				// the edit and takes the focus from the tree.
				frame.AutoHide();
				Assert.True(window.Collapsed);
				frame.ActiveView = text;
				// The frame's 200 ms tick first gives a newly active view's control the focus.
				System.Threading.Thread.Sleep(250);
				Application.DoEvents();
				// While the cell is edited the popped-up window stays open.
				tree.Nodes[0].BeginEdit(0);
				Assert.False(window.Collapsed);
				tree.Controls.OfType<TextBox>().Single().Text = "Renamed";
				// The click goes through the X server, so a real focus change moves the focus to
				// the editor pane and ends the edit.
				DialogDriver.Click(main.Panes[0]);
				NotificationTests.PumpUntil(host.Frame, () => window.Collapsed);
				Assert.Same(main, frame.ActiveView);
				// The text typed before the click is kept: leaving the cell commits the edit into
				// the node.
				Assert.Equal("Renamed", tree.Nodes[0].CellValues[0]);
			}
		}

		#endregion
	}
}
