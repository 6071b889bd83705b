/*
 * Exercises three frame services through FrameHost: the perspective manager, the view-startup
 * configuration and the movable-splitter storage. Tests open text views by TextViewFactory, with
 * the instance data as their names, and read back which ones are visible through Shown and
 * AssertShown. AssertShown keeps the message loop running because the frame's timers refresh view
 * visibility. Calling host.Start again closes the frame and recreates it on the same folders,
 * which checks what each service stored. Small local classes implement the initializer,
 * view-startup and splitter-view interfaces so that the tests can drive those paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>Perspectives, the view-startup configuration and the splitter storage.</summary>
	public class LayoutConfigTests
	{
		/// <summary>
		/// Only TextView instances count, so other views the frame has open, such as a navigator,
		/// don't affect the comparisons.
		/// </summary>
		static IView[] TextViews(IFrame18 frame) { return frame.GetViews().Where(v => v is TextView).ToArray(); }

		/// <summary>The instance data of the text views shown (a closed tool window may stay known to the docking manager, hidden).</summary>
		static string[] Shown(IFrame18 frame)
		{
			// Views whose visibility is None are left out, and the names are sorted so that the
			// frame's own view order doesn't matter.
			return TextViews(frame).Where(v => frame.GetVisibility(v) != ViewVisibility.None).Select(v => frame.GetViewInfo(v).InstanceData).OrderBy(s => s).ToArray();
		}

		/// <summary>Runs the frame's timers (they refresh the visibility of the views) until the shown text views are these.</summary>
		static void AssertShown(IFrame18 frame, params string[] expected)
		{
			// Polls for up to 10 seconds in 20 ms steps; if the set never matches, the final
			// Assert.Equal reports the difference.
			DateTime deadline = DateTime.Now.AddSeconds(10);
			while (!Shown(frame).SequenceEqual(expected) && DateTime.Now < deadline)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.Equal(expected, Shown(frame));
		}

		#region Perspectives

		[Fact]
		public void APerspectiveRestoresItsLayoutAfterASwitchAndARestart()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IPerspective debug = frame.PerspectiveMgr.CreatePerspective("Debug");
				debug.Activate(false);
				frame.OpenView(TextViewFactory.FactoryGuid, "watch");
				frame.ActiveView = frame.OpenView(TextViewFactory.FactoryGuid, "trace");
				// Float acts on the active view, which is why trace is made active first; the
				// check further down expects trace to be floating.
				frame.Float();
				// Update captures the views opened since activation into the Debug layout; the
				// later switch back relies on it.
				debug.Update();

				// Switching to a new, empty perspective hides every text view.
				frame.PerspectiveMgr.CreatePerspective("Edit").Activate(false);
				AssertShown(frame);

				debug.Activate(false);
				AssertShown(frame, "trace", "watch");
				// Reactivation restores the floating dock situation of trace as well as which
				// views are shown.
				Assert.Equal(DockSituation.Floating, ((IViewInfo2)frame.GetViewInfo(TextViews(frame).Single(v => frame.GetViewInfo(v).InstanceData == "trace"))).DockSituation);

				// Both perspectives and the Debug layout must come back after the frame is
				// recreated.
				frame = host.Start();
				Assert.Equal(new[] { "Debug", "Edit" }, frame.PerspectiveMgr.Perspectives.Select(p => p.Name).OrderBy(s => s));
				frame.PerspectiveMgr.GetPerspective("Edit").Activate(false);
				AssertShown(frame);
				frame.PerspectiveMgr.GetPerspective("Debug").Activate(false);
				AssertShown(frame, "trace", "watch");
			}
		}

		/// <summary>
		/// ShouldRemainOpen keeps only Keep, and OpenViews adds the single view made by Open; a
		/// null Open returns null instead of an empty list.
		/// </summary>
		class KeepInitializer : IPerspectiveInitializer
		{
			public IView Keep;
			public Func<IView> Open;
			public bool ShouldRemainOpen(IPerspective perspective, IView view) { return view == Keep; }
			public IEnumerable<IView> OpenViews(IPerspective perspective) { return Open != null ? new[] { Open() } : null; }
		}

		[Fact]
		public void TheFirstActivationRunsTheInitializersAlsoAfterARestart()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				// Created in one session and first activated only after a restart, so the
				// first-activation state must survive the restart.
				frame.PerspectiveMgr.CreatePerspective("Fresh");
				frame = host.Start();
				IView keep = frame.OpenView(TextViewFactory.FactoryGuid, "keep");
				frame.OpenView(TextViewFactory.FactoryGuid, "drop");
				var initializer = new KeepInitializer { Keep = keep, Open = () => frame.OpenView(TextViewFactory.FactoryGuid, "new") };
				IPerspective activated = null;
				// The ?. skips an activation whose Initializers list is null.
				frame.PerspectiveMgr.PerspectiveActivating += (s, e) => e.Initializers?.Add(initializer);
				frame.PerspectiveMgr.PerspectiveActivated += (s, e) => activated = e.Perspective;

				IPerspective fresh = frame.PerspectiveMgr.GetPerspective("Fresh");
				fresh.Activate(false);
				Assert.Same(fresh, activated);
				// keep stays through ShouldRemainOpen, drop is closed, and new comes from
				// OpenViews.
				AssertShown(frame, "keep", "new");

				// The view infos list the captured views and, after them, the open views of other factories.
				frame.OpenView(NavigatorViewFactory.FactoryGuid, null);
				// GetViewInfos lists the captured text views, followed by the navigator opened
				// after activation.
				IViewInfo2[] infos = fresh.GetViewInfos().Cast<IViewInfo2>().ToArray();
				Assert.Equal(DockSituation.Standard, infos.Single(i => i.InstanceData == "keep").DockSituation);
				Assert.Equal(DockSituation.Standard, infos.Single(i => i.FactoryGuid == NavigatorViewFactory.FactoryGuid).DockSituation);
			}
		}

		[Fact]
		public void PerspectiveNamesImportsCancelAndOmittedStorage()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IPerspectiveManager mgr = frame.PerspectiveMgr;
				IPerspective debug = mgr.CreatePerspective("Debug");
				mgr.CreatePerspective("Edit");
				// Names are unique: a duplicate throws ArgumentException and null throws
				// ArgumentNullException.
				Assert.Throws<ArgumentException>(() => mgr.CreatePerspective("Debug"));
				Assert.Throws<ArgumentNullException>(() => mgr.CreatePerspective(null));

				// Renaming to a taken name is reverted; a free one is taken.
				debug.Name = "Edit";
				Assert.Equal("Debug", debug.Name);
				debug.Name = "Test";
				Assert.Same(debug, mgr.GetPerspective("Test"));
				Assert.Null(mgr.GetPerspective("Debug"));

				// Export and import; an import under a taken name needs overwriteExisting.
				byte[] exported;
				using (var stream = new MemoryStream())
				{
					debug.Export(stream);
					exported = stream.ToArray();
				}
				// Debug was renamed to Test, so the exported data names Test, which is already
				// taken.
				Assert.Throws<ArgumentException>(() => mgr.ImportPerspective(new MemoryStream(exported), false));
				Assert.Equal("Test", mgr.ImportPerspective(new MemoryStream(exported), true).Name);
				Assert.Equal("Test", mgr.LoadPerspective(new MemoryStream(exported)).Name);
				// Data that fails schema validation is refused even with overwriteExisting set.
				Assert.Throws<XmlSchemaException>(() => mgr.ImportPerspective(new MemoryStream(Encoding.UTF8.GetBytes("<Perspective><ViewInfoTable/><DockingManager/></Perspective>")), true));

				// A cancelled activation leaves the views as they are.
				frame.OpenView(TextViewFactory.FactoryGuid, "x");
				// Kept in a variable so that the same handler can be unsubscribed afterwards.
				EventHandler<PerspectiveActivatingEventArgs> cancel = (s, e) => e.Cancel = true;
				mgr.PerspectiveActivating += cancel;
				mgr.GetPerspective("Edit").Activate(false);
				AssertShown(frame, "x");
				mgr.PerspectiveActivating -= cancel;

				// After Remove, the restart brings back only Test.
				mgr.GetPerspective("Edit").Remove();
				frame = host.Start();
				Assert.Equal(new[] { "Test" }, frame.PerspectiveMgr.Perspectives.Select(p => p.Name));

				// With the OEM value set, perspectives live in memory only.
				host.Engine.OEMCustomization.SetValue("Frame", "OmitPerspectivesInOptions", true);
				frame.PerspectiveMgr.CreatePerspective("Temporary");
				frame = host.Start();
				Assert.Equal(new[] { "Test" }, frame.PerspectiveMgr.Perspectives.Select(p => p.Name));
			}
		}

		#endregion

		#region View-startup configuration

		[Fact]
		public void AViewRecordedForTheNextSessionOpensOnceAtTheNextStart()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				// A null profile name is the default profile, kept apart from the named profile
				// Other used in the next test.
				IViewStartupConfiguration cfg = frame.Configuration.LoadViewStartupConfiguration(null);
				cfg.OpenViewInNextSession(TextViewFactory.FactoryGuid, "test");
				frame.Configuration.SaveViewStartupConfiguration(null, cfg);
				// Recording a request opens nothing in the current session.
				Assert.Empty(TextViews(frame));
				Assert.True(frame.Configuration.LoadViewStartupConfiguration(null).WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "test"));

				// The start uses up the request: exactly one view opens and the flag is cleared.
				frame = host.Start();
				Assert.Single(TextViews(frame));
				Assert.False(frame.Configuration.LoadViewStartupConfiguration(null).WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "test"));
			}
		}

		/// <summary>
		/// Not made by the frame's Configuration, so SaveViewStartupConfiguration refuses it with
		/// ArgumentException.
		/// </summary>
		class ForeignConfiguration : IViewStartupConfiguration
		{
			public void OpenViewInNextSession(Guid viewFactoryGuid, string stOriginator) { }
			public void RevertOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator) { }
			public bool WillOpenViewInNextSession(Guid viewFactoryGuid, string stOriginator) { return false; }
		}

		[Fact]
		public void ViewStartupConfigurationRules()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				Assert.Throws<ArgumentNullException>(() => frame.Configuration.SaveViewStartupConfiguration(null, null));
				Assert.Throws<ArgumentException>(() => frame.Configuration.SaveViewStartupConfiguration(null, new ForeignConfiguration()));

				// A duplicate is one entry: one revert removes it. Requests are per originator and per profile.
				IViewStartupConfiguration cfg = frame.Configuration.LoadViewStartupConfiguration(null);
				cfg.OpenViewInNextSession(TextViewFactory.FactoryGuid, "a");
				// The second identical request doesn't add an entry, so the single revert below
				// clears a.
				cfg.OpenViewInNextSession(TextViewFactory.FactoryGuid, "a");
				cfg.OpenViewInNextSession(TextViewFactory.FactoryGuid, "b");
				cfg.RevertOpenViewInNextSession(TextViewFactory.FactoryGuid, "a");
				Assert.False(cfg.WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "a"));
				Assert.True(cfg.WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "b"));
				// Saved under Other only, so the default profile stays without b.
				frame.Configuration.SaveViewStartupConfiguration("Other", cfg);
				Assert.True(frame.Configuration.LoadViewStartupConfiguration("Other").WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "b"));
				Assert.False(frame.Configuration.LoadViewStartupConfiguration(null).WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "b"));

				// Data that cannot be read gives an empty configuration.
				OptionsHelper.SaveViewStartupConfiguration("Other", Encoding.UTF8.GetBytes("<broken"));
				Assert.False(frame.Configuration.LoadViewStartupConfiguration("Other").WillOpenViewInNextSession(TextViewFactory.FactoryGuid, "b"));
			}
		}

		#endregion

		#region Splitter storage

		/// <summary>
		/// Implements only the position interface, to show that storage works for a view without a
		/// ratio.
		/// </summary>
		class SplitView : IViewHasMovableSplitter
		{
			public MovableSplitterPosition MovableSplitterPosition { get; set; }
		}

		class RatioSplitView : SplitView, IViewHasMovableSplitter2
		{
			public double RestoredSplitterRatio { get; set; }
		}

		[Fact]
		public void SplitterPositionAndRatioAreStoredAndRestored()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				// Values are stored under this key and a persistence GUID, so a new GUID finds
				// nothing stored.
				IOptionKey key = APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey("SplitterTest");
				Guid persistence = Guid.NewGuid();
				frame.MovableSplitterStorage.StoreSplitterParameters(new RatioSplitView { MovableSplitterPosition = MovableSplitterPosition.Panel2Minimized, RestoredSplitterRatio = 0.3 }, key, persistence);

				var restored = new RatioSplitView();
				// The defaults passed here differ from the stored values, so the asserts show that
				// the stored values win.
				frame.MovableSplitterStorage.RestoreSplitterParameters(restored, key, persistence, MovableSplitterPosition.NotMinimized, 0.5f);
				Assert.Equal(MovableSplitterPosition.Panel2Minimized, restored.MovableSplitterPosition);
				Assert.Equal(0.3, restored.RestoredSplitterRatio);
			}
		}

		[Fact]
		public void SplitterStorageFallsBackToTheDefaults()
		{
			using (var host = new FrameHost())
			{
				IFrame18 frame = host.Start();
				IMovableSplitterStorage storage = frame.MovableSplitterStorage;
				IOptionKey key = APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).CreateSubKey("SplitterTest");
				Assert.Throws<ArgumentNullException>(() => storage.StoreSplitterParameters(null, key, Guid.Empty));
				Assert.Throws<ArgumentNullException>(() => storage.RestoreSplitterParameters(new SplitView(), null, Guid.Empty, MovableSplitterPosition.NotMinimized, 0.5f));

				// Nothing stored for this GUID.
				var view = new RatioSplitView();
				// Nothing is stored for a new GUID, so the defaults apply; 0.25f is exactly
				// representable and compares equal to 0.25.
				storage.RestoreSplitterParameters(view, key, Guid.NewGuid(), MovableSplitterPosition.Panel1Minimized, 0.25f);
				Assert.Equal(MovableSplitterPosition.Panel1Minimized, view.MovableSplitterPosition);
				Assert.Equal(0.25, view.RestoredSplitterRatio);

				// A view without a ratio stores no ratio, yet its stored position is restored.
				Guid persistence = Guid.NewGuid();
				// SplitView has no RestoredSplitterRatio, so only its position is stored.
				storage.StoreSplitterParameters(new SplitView { MovableSplitterPosition = MovableSplitterPosition.Panel1Minimized }, key, persistence);
				var plain = new SplitView();
				storage.RestoreSplitterParameters(plain, key, persistence, MovableSplitterPosition.NotMinimized, 0.5f);
				Assert.Equal(MovableSplitterPosition.Panel1Minimized, plain.MovableSplitterPosition);
			}
		}

		#endregion
	}
}
