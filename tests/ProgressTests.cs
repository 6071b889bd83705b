/*
 * Tests the frame's progress reporting through a FrameHost. One part covers the modal
 * lengthy-operation window, created from the component manager by its type guid. The other covers
 * the status-strip progress that StartLengthyOperation drives on the main form. Each test starts
 * the frame, drives an IProgressCallback through NextTask, TaskProgress and Finish, and checks the
 * shown controls, the owner's Enabled state, menu suspension and nesting. The static helpers
 * create the window and walk control and menu trees depth-first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	public class ProgressTests
	{
		/// <summary>
		/// Type guid the component manager creates the window from; NewWindow casts the instance to
		/// ILengthyOperationWindow.
		/// </summary>
		static readonly Guid LENGTHY_OPERATION_WINDOW = new Guid("33333333-29b5-46f5-b449-7c8fe6c0cfbc");
		/// <summary>
		/// Command guid of the Full Screen entry, matched against the CommandMenuItem kept in a
		/// menu item's Tag.
		/// </summary>
		static readonly Guid FULL_SCREEN_COMMAND = new Guid("{D156C692-3203-40a4-958B-FE14BD80EDAD}");

		static ILengthyOperationWindow NewWindow()
		{
			return (ILengthyOperationWindow)ComponentManager.Singleton.CreateInstance(LENGTHY_OPERATION_WINDOW);
		}

		/// <summary>
		/// Depth-first: each child is tested before its descendants, and the first match in
		/// Controls order wins; parent itself is never tested, and null means no match anywhere.
		/// </summary>
		static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				if (child is T found)
					return found;
				T inner = Find<T>(child);
				if (inner != null)
					return inner;
			}
			return null;
		}

		[Fact]
		public void LengthyOperationWindowShowsProgressWhileTheOwnerIsDisabled()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Form window = null;
				// The action runs inside StartProgressAndShowDialog, so the asserts in it see the
				// window while it is up.
				int nResult = NewWindow().StartProgressAndShowDialog(frame, callback =>
				{
					window = Application.OpenForms.OfType<LengthyOperationWindow>().SingleOrDefault();
					// No window of this type is open before the first NextTask, so SingleOrDefault
					// gives null here.
					Assert.Null(window);	// shown on the first progress only
					callback.NextTask("Compiling", 10, "files");
					window = Application.OpenForms.OfType<LengthyOperationWindow>().Single();
					// NextTask set the maximum to 10; position 3 here, then a TaskProgress without
					// a count steps to 4, the value asserted below.
					callback.TaskProgress("a.st", 3);
					callback.TaskProgress("b.st");
					ProgressBar bar = Find<ProgressBar>(window);
					Assert.True(window.Visible);
					Assert.False(frame.Enabled);
					Assert.Equal(new Size(514, 128), window.Size);
					Assert.Equal("x", window.Controls["_hintLabel"].Text);
					Assert.Equal(10, bar.Maximum);
					Assert.Equal(4, bar.Value);
					// A total of 0 switches the bar to Marquee style.
					callback.NextTask("Linking", 0, null);
					Assert.Equal(ProgressBarStyle.Marquee, bar.Style);
					// The action's return value becomes the call's result; the second lambda is
					// used only after an abort, as the next test shows.
					return 42;
				}, r => -1, new LengthyOperationWindowConfiguration { LocalizedHint = "x" });

				Assert.Equal(42, nResult);
				Assert.True(frame.Enabled);
				Assert.True(window.IsDisposed);
			}
		}

		[Fact]
		public void LengthyOperationWindowAbortThrowAndSizeRules()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();

				// Aborting hands the action's result to onAbort.
				string stResult = NewWindow().StartProgressAndShowDialog(frame, callback =>
				{
					callback.NextTask("Downloading", 5, null);
					Form window = Application.OpenForms.OfType<LengthyOperationWindow>().Single();
					Assert.Equal(new Size(300, 128), window.Size);	// a zero height keeps the default
					// The abort button is the only Button inside the ProgressControl. Clicking it
					// sets Aborting, but the action still runs to its end, and its return value
					// goes to onAbort.
					Find<ProgressControl>(window).Controls.OfType<Button>().Single().PerformClick();
					Assert.True(callback.Aborting);
					return "partial";
				}, r => "aborted: " + r, new LengthyOperationWindowConfiguration { DesiredWidth = 300 });
				Assert.Equal("aborted: partial", stResult);

				// An exception reaches the caller, and the owner is enabled again.
				Assert.Throws<InvalidOperationException>(() => NewWindow().StartProgressAndShowDialog<int>(frame, callback =>
				{
					callback.NextTask("Failing", 1, null);
					throw new InvalidOperationException();
				}, r => r));
				Assert.True(frame.Enabled);
				Assert.Empty(Application.OpenForms.OfType<LengthyOperationWindow>());

				// An owner that was disabled stays disabled.
				frame.Enabled = false;
				// The action returns at once without a NextTask, so no window shows; only the
				// owner's earlier disabled state is checked.
				NewWindow().StartProgressAndShowDialog(frame, callback => 0, r => r);
				Assert.False(frame.Enabled);
				frame.Enabled = true;
			}
		}

		[Fact]
		public void LengthyOperationShowsItsProgressInTheStatusStripAndSuspendsTheMenus()
		{
			using (var host = new FrameHost())
			{
				// Set before Start, so the started frame has a notification feed for the flag item
				// checked below.
				host.Engine.OEMCustomization.SetValue("Frame", "NotificationFeedUri", NotificationTests.FeedUri);
				MainForm frame = host.Start();
				StatusStrip strip = (StatusStrip)frame.Controls["_progressStatusStrip"];
				Assert.False(strip.Visible);

				IProgressCallback callback = host.Engine.Frame.StartLengthyOperation();
				callback.NextTask("Loading", 4, "files");
				callback.TaskProgress("a.txt");
				Assert.True(strip.Visible);
				// Format is task, item, then position / total and unit; one TaskProgress without a
				// count gives position 1 of 4.
				Assert.Equal("Loading: a.txt (1 / 4 files)", strip.Items[0].Text);
				Assert.Equal(1, ((ToolStripProgressBar)strip.Items[1]).Value);
				// The third item is the abort button, hidden because Abortable was not set.
				Assert.False(strip.Items[2].Visible);	// not abortable
				Assert.True(host.Engine.Frame.LengthyOperationIsActive);
				Assert.True(host.Engine.LengthyOperationIsActive);

				// A menu click runs no command meanwhile.
				ToolStripMenuItem fullScreen = MenuItems(frame.MainMenuStrip.Items).Single(i => (i.Tag as CommandMenuItem)?.CommandGuid == FULL_SCREEN_COMMAND);
				fullScreen.PerformClick();
				Assert.False(host.Engine.Frame.FullScreen);

				// The menu is not refreshed meanwhile: the flag does not show the news that have arrived.
				ToolStripMenuItem flag = MenuItems(frame.MainMenuStrip.Items).Single(i => i.Alignment == ToolStripItemAlignment.Right && i.Margin.Right == 8);
				NotificationTests.PumpUntil(frame, () => APEnvironment.NotificationCenter.GetNotifications().Count() == 3);
				// Sleeping and raising idle give the idle-time refresh its chance, so an empty
				// flag shows the refresh was held back, not merely not yet due.
				System.Threading.Thread.Sleep(300);
				frame.RaiseApplicationIdle();
				Assert.True(string.IsNullOrEmpty(flag.Text));

				callback.Finish();
				// After Finish the refresh resumes and the flag shows the count of 3.
				NotificationTests.PumpUntil(frame, () => flag.Text == "3");
				Assert.False(strip.Visible);
				Assert.False(host.Engine.Frame.LengthyOperationIsActive);
				Assert.False(host.Engine.LengthyOperationIsActive);
				fullScreen.PerformClick();
				Assert.True(host.Engine.Frame.FullScreen);
				host.Engine.Frame.FullScreen = false;
			}
		}

		[Fact]
		public void NestedOperationsGetDummyCallbacksThatShowThroughABoxingOne()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				StatusStrip strip = (StatusStrip)frame.Controls["_progressStatusStrip"];

				// Plain: the nested callback shows nothing, and the operation lasts until both finish.
				IProgressCallback outer = host.Engine.Frame.StartLengthyOperation();
				IProgressCallback inner = host.Engine.Frame.StartLengthyOperation();
				// A start while one is active yields a DummyProgressCallback, whose NextTask
				// leaves the strip hidden.
				Assert.IsType<DummyProgressCallback>(inner);
				inner.NextTask("Inner", 2, null);
				Assert.False(strip.Visible);
				outer.Finish();
				Assert.True(host.Engine.Frame.LengthyOperationIsActive);
				inner.Finish();
				// A second Finish on the same callback is accepted; the state between the two
				// calls is not checked.
				inner.Finish();
				Assert.False(host.Engine.Frame.LengthyOperationIsActive);

				// Boxing: the nested tasks show in the strip, and an abort reaches the nested callback.
				IProgressCallback box = ((IFrame18)host.Engine.Frame).StartBoxingLengthyOperation();
				box.Abortable = true;
				inner = host.Engine.Frame.StartLengthyOperation();
				inner.NextTask("Inner", 2, null);
				inner.TaskProgress("x", 2);
				Assert.Equal("Inner: x (2 / 2)", strip.Items[0].Text);
				Assert.True(strip.Items[2].Visible);
				((ToolStripButton)strip.Items[2]).PerformClick();
				Assert.True(box.Aborting);
				Assert.True(inner.Aborting);
				inner.Finish();
				box.Finish();
				Assert.False(strip.Visible);
				Assert.False(host.Engine.Frame.LengthyOperationIsActive);
				IProgressCallback next = host.Engine.Frame.StartLengthyOperation();
				// With everything finished, a new start gets a real StatusBarProgressCallback
				// again, not a dummy.
				Assert.IsType<StatusBarProgressCallback>(next);
				next.Finish();
			}
		}

		/// <summary>
		/// Yields in pre-order, each item before its drop-down items; items of other types, and
		/// everything below them, are skipped.
		/// </summary>
		static System.Collections.Generic.IEnumerable<ToolStripMenuItem> MenuItems(ToolStripItemCollection items)
		{
			foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
			{
				yield return item;
				foreach (ToolStripMenuItem sub in MenuItems(item.DropDownItems))
					yield return sub;
			}
		}
	}
}
