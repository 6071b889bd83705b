/*
 * Tests the main frame's start and shutdown through FrameHost. It covers menus and toolbars built
 * from the user's customization files and the fallbacks when those files are broken. It also
 * covers saved bounds and layout, the caption, the read-only indicator, the status bar and the
 * prompts on close. Several tests call host.Start more than once on one host, so each start reads
 * what the earlier one wrote to the settings folder or OptionsHelper. The helpers read menus and
 * toolbars as the user would see them: Idle waits past the update throttle and raises
 * Application.Idle, MenuItems opens a popup so its items update, and ModalAnswer answers modal
 * dialogs from a timer so a test does not block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>The start, through the frame as FrameHost starts it.</summary>
	public class StartTests
	{
		/// <summary>
		/// Command guid of the Full Screen button, matched against ToolbarButton.CommandGuid in
		/// Button.
		/// </summary>
		static readonly Guid FULLSCREEN = new Guid("{d156c692-3203-40a4-958b-fe14bd80edad}");

		[Fact]
		public void FirstStartOpensTheWindowAndReportsTheUIReady()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Assert.True(frame.Visible);
				Assert.Equal(new[] { "View", "Window", "Tools", "Help" }, Popups(frame));
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Modal);
				Assert.True(host.Engine.IsUIReady);
				// The message service records each message in Log; an empty log means the start
				// reported nothing.
				Assert.Empty(host.Engine.MessageService.Log);
			}
		}

		// Bounds stored off every screen are moved onto one.
		[Fact]
		public void OffScreenBoundsAreMovedOntoAScreen()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				frame.WindowState = FormWindowState.Normal;
				// Bounds far outside every screen are stored on close and read back by the next
				// Start.
				frame.Bounds = new Rectangle(9000, 9000, 700, 500);
				frame = host.Start();
				// The window is moved onto a screen, but its size of 700 by 500 is kept.
				Assert.Contains(Screen.AllScreens, s => s.Bounds.IntersectsWith(frame.Bounds));
				Assert.Equal(new Size(700, 500), frame.Size);
			}
		}

		[Fact]
		public void FirstStartWritesTheUsersCustomizationWhichTheNextStartLoadsUnlessReset()
		{
			using (var host = new FrameHost())
			{
				host.Start();
				// Path of the user's menu file in the Settings location, with the arguments as the
				// tests pass them.
				string stMenu = Common.GetElreViaOptMenuPath(null, null, false, OptionFileLocation.Settings);
				Assert.True(File.Exists(stMenu));
				Assert.True(File.Exists(Common.GetElreViaOptKeybPath(null, null, false, OptionFileLocation.Settings)));
				Assert.True(File.Exists(Common.GetElreViaOptTbarPath(null, null, false, OptionFileLocation.Settings)));
				Assert.NotNull(OptionsHelper.NewMenuStructure);

				// The user's menu without its Help popup.
				Customization customization = new Customization();
				using (Stream stream = File.OpenRead(stMenu))
					customization.LoadMenuStructure(stream);
				// Drops the Help popup from the user's file; the next Start must load this edited
				// file.
				customization.MenuStructure.Items.Remove(customization.MenuStructure.Items.OfType<PopupMenuItem>().Single(p => p.Text == "Help"));
				using (Stream stream = File.Create(stMenu))
					customization.SaveMenuStructure(stream);
				MainForm frame = host.Start();
				Assert.Equal(new[] { "View", "Window", "Tools" }, Popups(frame));

				// An empty ResetCustomization file in the settings folder makes the next start use
				// the defaults and delete the marker.
				string stReset = Path.Combine(host.SettingsFolder, "ResetCustomization");
				File.WriteAllText(stReset, "");
				frame = host.Start();
				Assert.False(File.Exists(stReset));
				Assert.Equal(new[] { "View", "Window", "Tools", "Help" }, Popups(frame));
				// Help still shows on the start after the reset, so the user's file no longer
				// lacks it.
				frame = host.Start();
				Assert.Equal(new[] { "View", "Window", "Tools", "Help" }, Popups(frame));
				Assert.Empty(host.Engine.MessageService.Log);
			}
		}

		// A broken or missing user file falls back to the stored copy, then to the shipped defaults; a
		// command-line file that cannot be read is an error, and the Customize dialog opens.
		[Fact]
		public void BrokenOrMissingCustomizationFallsBackToTheDefaults()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				// Counts the first row's buttons, to compare after the toolbar file is deleted.
				int nButtons = ToolBar(frame, 0).Items.Count;
				File.WriteAllText(Common.GetElreViaOptMenuPath(null, null, false, OptionFileLocation.Settings), "broken");
				File.Delete(Common.GetElreViaOptTbarPath(null, null, false, OptionFileLocation.Settings));
				frame = host.Start();
				Assert.Equal(new[] { "View", "Window", "Tools", "Help" }, Popups(frame));
				Assert.Equal(nButtons, ToolBar(frame, 0).Items.Count);

				// Also corrupts the stored copy; the start still falls back to the shipped menu
				// and logs nothing.
				OptionsHelper.NewMenuStructure = new byte[] { 1, 2, 3 };
				frame = host.Start();
				Assert.Equal(new[] { "View", "Window", "Tools", "Help" }, Popups(frame));
				Assert.Empty(host.Engine.MessageService.Log);
			}
			// A file name that does not exist, passed on the command line.
			string stMissing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".opt.menu");
			using (var host = new FrameHost("/menuStructure=" + stMissing))
			using (var answer = new ModalAnswer(DialogResult.Cancel))
			{
				// Unlike a broken user file, an unreadable command-line file logs an error and
				// opens CustomizationDialog2, which ModalAnswer cancels.
				host.Start();
				Assert.Equal(new[] { "Error: Cannot load menu from " + stMissing }, host.Engine.MessageService.Log);
				Assert.Equal(new[] { "CustomizationDialog2" }, answer.Seen);
			}
		}

		[Fact]
		public void MenuItemsRunTheirCommands()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				// Item reopens the View popup each time, so Checked is read after the popup has
				// updated.
				Item(frame, "View", "Full Screen").PerformClick();
				Assert.True(host.Engine.Frame.FullScreen);
				Assert.True(Item(frame, "View", "Full Screen").Checked);
				Item(frame, "View", "Full Screen").PerformClick();
				Assert.False(host.Engine.Frame.FullScreen);
				Assert.False(Item(frame, "View", "Full Screen").Checked);

				using (var answer = new ModalAnswer(DialogResult.Cancel))
				{
					// Info opens AboutDialog modally; ModalAnswer records and cancels it.
					Item(frame, "Help", "Info...").PerformClick();
					Assert.Equal(new[] { "AboutDialog" }, answer.Seen);
				}
			}
		}

		// The menu structure round-trips through the archive; an entry for an unknown command is left out.
		[Fact]
		public void MenuStructureRoundTripsAndUnknownCommandsAreLeftOut()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string stMenu = Common.GetElreViaOptMenuPath(null, null, false, OptionFileLocation.Settings);
				MemoryStream saved = new MemoryStream();
				// Saves to memory and loads into a fresh Customization; Describe compares the two
				// trees as strings.
				frame.Customization.SaveMenuStructure(saved);
				Customization customization = new Customization();
				customization.LoadMenuStructure(new MemoryStream(saved.ToArray()));
				Assert.Equal(Describe(frame.Customization.MenuStructure.Items), Describe(customization.MenuStructure.Items));

				int nHelpItems = MenuItems(frame, "Help").Length;
				PopupMenuItem help = customization.MenuStructure.Items.OfType<PopupMenuItem>().Single(p => p.Text == "Help");
				// A command guid no command is known by; after the restart the Help popup shows
				// the same number of items and nothing is logged.
				help.Items.Add(new CommandMenuItem(Guid.NewGuid()));
				using (Stream stream = File.Create(stMenu))
					customization.SaveMenuStructure(stream);
				frame = host.Start();
				Assert.Equal(nHelpItems, MenuItems(frame, "Help").Length);
				Assert.Empty(host.Engine.MessageService.Log);
			}
		}

		// Application.Idle keeps the buttons' states current.
		[Fact]
		public void ToolbarButtonsRunTheirCommandsAndNameTheirShortcuts()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Assert.Contains(ToolBar(frame, 0).Items.Cast<ToolStripItem>(), i => i.Tag is ToolbarButton b && b.CommandGuid == FULLSCREEN);
				Assert.Contains(ToolBar(frame, 1).Items.Cast<ToolStripItem>(), i => i.Tag is ToolbarButton);
				ToolStripButton button = (ToolStripButton)Button(frame, FULLSCREEN);
				// The tooltip ends with the command's shortcut in parentheses.
				Assert.EndsWith(" (F11)", button.ToolTipText);
				button.PerformClick();
				Assert.True(host.Engine.Frame.FullScreen);
				// Clicking alone does not update Checked; the idle refresh does.
				Idle();
				Assert.True(button.Checked);
				host.Engine.Frame.FullScreen = false;
				Idle();
				Assert.False(button.Checked);
			}
		}

		[Fact]
		public void CaptionShowsTheProgramAndTheProject()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				// Trim, because the caption can carry surrounding spaces.
				Assert.Equal("ElreVia", frame.Text.Trim());
				Project project = host.Engine.Projects.OpenProject(ReadOnlyFile(host));
				host.Engine.Projects.PrimaryProject = project;
				// A read-only file adds [Read-only], MakeWriteable removes it, and Dirty adds an
				// asterisk after the name.
				Assert.Equal("a.project [Read-only] - ElreVia", frame.Text.Trim());
				project.MakeWriteable(ProjectWriteProtectionMode.ReadOnlyAttributeActive);
				Assert.Equal("a.project - ElreVia", frame.Text.Trim());
				project.Dirty = true;
				Assert.Equal("a.project* - ElreVia", frame.Text.Trim());
				project.Dirty = false;
				// With no primary project, the OEM caption replaces the default text.
				host.Engine.OEMCustomization.SetValue("Frame", "Caption", "Plant");
				host.Engine.Projects.PrimaryProject = null;
				Assert.Equal("Plant", frame.Text);
			}
		}

		[Fact]
		public void ReadOnlyIndicatorOffersTheFixesThatApply()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				ToolStripMenuItem indicator = frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == Strings.ProjectCannotBeSaved);
				Idle();
				Assert.False(indicator.Visible);

				Project project = host.Engine.Projects.OpenProject(ReadOnlyFile(host));
				host.Engine.Projects.PrimaryProject = project;
				Idle();
				Assert.True(indicator.Visible);
				// No localization manager: the localization indicator stays hidden.
				Assert.False(frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.DropDownItems.Cast<ToolStripItem>().Any(d => d.Text == Strings.PrjojectReadOnly_SwitchToOriginal)).Visible);
				// Opening the drop-down and pumping messages lets the items set Available before
				// they are read.
				indicator.ShowDropDown();
				Application.DoEvents();
				string[] fixes = indicator.DropDownItems.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Text).ToArray();
				indicator.HideDropDown();
				Assert.Equal(new[] { Strings.ProjectReadOnly_SaveAsDifferentFile, Strings.ProjectReadOnly_RemoveReadOnlyAttribute }, fixes);

				ToolStripItem remove = indicator.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == Strings.ProjectReadOnly_RemoveReadOnlyAttribute);
				remove.PerformClick();
				Idle();
				Assert.False(indicator.Visible);
				Assert.False(new FileInfo(project.Path).IsReadOnly);
				Assert.Empty(host.Engine.MessageService.Log);

				// A project file that is gone cannot be made writeable: the failure is reported.
				File.SetAttributes(project.Path, FileAttributes.ReadOnly);
				Idle();
				Assert.True(indicator.Visible);
				File.Delete(project.Path);
				remove.PerformClick();
				Assert.StartsWith("Error: ", Assert.Single(host.Engine.MessageService.Log));
				host.Engine.Projects.PrimaryProject = null;
			}
		}

		[Fact]
		public void StatusBarShowsTheStandardPanelAndALengthyOperation()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				StatusBar statusBar = frame.Controls.OfType<StatusBar>().Single();
				StatusStrip progress = frame.Controls.OfType<StatusStrip>().Single();
				Assert.True(statusBar.Visible);
				Assert.IsType<TextStatusBarPanel>(statusBar.Panels[0]);
				// The status bar sits on the client area's bottom edge, and the progress strip
				// stays hidden until an operation starts.
				Assert.Equal(frame.ClientRectangle.Bottom, statusBar.Bottom);
				Assert.False(progress.Visible);

				IProgressCallback outer = host.Engine.Frame.StartLengthyOperation();
				outer.NextTask("Loading", 4, "files");
				outer.TaskProgress("a.txt");
				Assert.True(progress.Visible);
				Assert.Equal("Loading: a.txt (1 / 4 files)", progress.Items[0].Text);
				IProgressCallback inner = host.Engine.Frame.StartLengthyOperation();
				Assert.IsType<DummyProgressCallback>(inner);

				// Menu clicks and the toolbar refresh wait until the operation ends.
				Item(frame, "View", "Full Screen").PerformClick();
				Assert.False(host.Engine.Frame.FullScreen);
				// Set directly; the idle refresh does not reach the toolbar while the operation is
				// active.
				host.Engine.Frame.FullScreen = true;
				Idle();
				Assert.False(((ToolStripButton)Button(frame, FULLSCREEN)).Checked);
				outer.Finish();
				Assert.True(host.Engine.Frame.LengthyOperationIsActive);
				inner.Finish();
				Assert.False(host.Engine.Frame.LengthyOperationIsActive);
				Assert.False(progress.Visible);
				Idle();
				// After the operation ends, the next idle refresh catches the button up.
				Assert.True(((ToolStripButton)Button(frame, FULLSCREEN)).Checked);
			}
		}

		// Closing saves bounds and layout, the next start restores them; a broken stored view table is dropped.
		[Fact]
		public void ClosingSavesTheLayoutAndTheNextStartRestoresIt()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				frame.WindowState = FormWindowState.Normal;
				frame.Bounds = new Rectangle(40, 30, 700, 500);
				// Closing stores bounds, the docking layout and the view table in OptionsHelper.
				host.Close();
				Assert.Equal(new Rectangle(40, 30, 700, 500), OptionsHelper.Bounds);
				Assert.NotNull(OptionsHelper.DockingManager3);
				Assert.Contains("<ViewInfoTable", OptionsHelper.ViewInfoTable);

				// A stored table naming an unknown factory; the start must drop it without a
				// message.
				OptionsHelper.ViewInfoTable = "<ViewInfoTable><View><ViewFactoryGuid>{" + Guid.NewGuid() + "}</ViewFactoryGuid></View></ViewInfoTable>";
				frame = host.Start();
				Assert.Equal(new Rectangle(40, 30, 700, 500), frame.Bounds);
				Assert.Empty(host.Engine.MessageService.Log);
			}
		}

		[Fact]
		public void ClosingAsksAboutADirtyProject()
		{
			using (var answer = new ModalAnswer(DialogResult.Cancel))
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "a.project"));
				host.Engine.Projects.PrimaryProject = project;
				project.Dirty = true;

				// With Interactive on, the prompt shows as a dialog; Cancel aborts the close and
				// keeps the project.
				host.Engine.MessageService.Interactive = true;
				frame.Close();
				Application.DoEvents();
				Assert.Single(answer.Seen);
				Assert.True(frame.Visible);
				Assert.Same(project, host.Engine.Projects.PrimaryProject);
				Assert.Equal(new[] { "Prompt: " + host.Engine.ResourceManager.GetString(typeof(Strings), "ProjectUnsavedChanges") }, host.Engine.MessageService.Log);

				// The timer reads Result at each tick, so No answers the next close: it closes
				// without saving and closes the project.
				answer.Result = DialogResult.No;
				frame.Close();
				Application.DoEvents();
				Assert.False(frame.Visible);
				Assert.Null(host.Engine.Projects.PrimaryProject);

				// With the check turned off, the window closes without asking and leaves the project open.
				frame = host.Start();
				project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "a.project"));
				host.Engine.Projects.PrimaryProject = project;
				project.Dirty = true;
				// With the OEM check off, closing asks nothing and leaves the project open.
				host.Engine.OEMCustomization.SetValue("Frame", "CheckUnsavedChangesOnClose", false);
				frame.Close();
				Application.DoEvents();
				Assert.False(frame.Visible);
				Assert.Empty(host.Engine.MessageService.Log);
				Assert.Same(project, host.Engine.Projects.PrimaryProject);
			}
		}

		[Fact]
		public void AnExternallyChangedFileIsReloadedOnlyWhenTheUserAgrees()
		{
			using (var host = new FrameHost())
			{
				host.Start();
				FileReference file = new FileReference(Path.Combine(host.Root, "linked.txt"));
				// Not interactive: the prompt is only logged, and PromptUpdate returns true.
				Assert.True(host.Engine.FileReferenceManager.PromptUpdate(file));
				Assert.Equal(new[] { "Prompt: " + Strings.ExternalFileChanged }, host.Engine.MessageService.Log);

				host.Engine.MessageService.Interactive = true;
				using (var answer = new ModalAnswer(DialogResult.No))
					Assert.False(host.Engine.FileReferenceManager.PromptUpdate(file));
			}
		}

		static string[] Popups(MainForm frame)
		{
			Idle();
			// Only visible top-level items with text, with ampersands removed; Idle runs first so
			// visibility is current.
			return frame.MainMenuStrip.Items.Cast<ToolStripItem>().Where(i => i.Visible && !string.IsNullOrEmpty(i.Text)).Select(i => i.Text.Replace("&", "")).ToArray();
		}

		// The popup's items as opening it shows them.
		static ToolStripItem[] MenuItems(MainForm frame, string stPopup)
		{
			ToolStripMenuItem popup = frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == stPopup);
			popup.ShowDropDown();
			Application.DoEvents();
			// Available is read while the popup is open, after its items have updated.
			ToolStripItem[] items = popup.DropDownItems.Cast<ToolStripItem>().Where(i => i.Available).ToArray();
			popup.HideDropDown();
			return items;
		}

		static ToolStripMenuItem Item(MainForm frame, string stPopup, string stItem)
		{
			return MenuItems(frame, stPopup).OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == stItem);
		}

		static ToolStrip ToolBar(MainForm frame, int nRow)
		{
			// Row 0 is _FirstToolBar; any other number gives _SecondToolBar.
			return frame.Controls.OfType<CustomToolStrip>().Single(t => t.Name == (nRow == 0 ? "_FirstToolBar" : "_SecondToolBar"));
		}

		static ToolStripItem Button(MainForm frame, Guid commandGuid)
		{
			// Searches both rows; Single throws when no button, or more than one, has the command.
			return ToolBar(frame, 0).Items.Cast<ToolStripItem>().Concat(ToolBar(frame, 1).Items.Cast<ToolStripItem>())
				.Single(i => i.Tag is ToolbarButton b && b.CommandGuid == commandGuid);
		}

		// The popups with their commands and other items, as one string.
		static string Describe(MenuItemCollection items)
		{
			// A Help popup with one command gives "Help(" + the command guid + ")"; items that are
			// neither popups nor commands give their type name.
			return string.Join("|", items.Cast<MenuItem>().Select(i =>
				i is PopupMenuItem p ? p.Text + "(" + Describe(p.Items) + ")" : i is CommandMenuItem c ? c.CommandGuid.ToString() : i.GetType().Name));
		}

		/// <summary>An empty project file a.project in the test's folder, with the read-only attribute.</summary>
		static string ReadOnlyFile(FrameHost host)
		{
			string stPath = Path.Combine(host.Root, "a.project");
			File.WriteAllText(stPath, string.Empty);
			// SetAttributes replaces all attributes with ReadOnly alone.
			File.SetAttributes(stPath, FileAttributes.ReadOnly);
			return stPath;
		}

		/// <summary>Waits past the 250 ms throttle of the menu and toolbar updates and lets Application.Idle run.</summary>
		static void Idle()
		{
			Thread.Sleep(300);
			Application.DoEvents();
			// RaiseIdle runs the Application.Idle handlers at once, after DoEvents has handled
			// pending messages.
			Application.RaiseIdle(EventArgs.Empty);
		}

		/// <summary>
		/// Answers each modal dialog that opens while it lives with the given result, from a timer tick inside the
		/// dialog's modal loop, and records the dialogs' types.
		/// </summary>
		sealed class ModalAnswer : IDisposable
		{
			/// <summary>
			/// A Windows Forms timer ticks on the UI thread, so it fires inside a dialog's modal
			/// loop.
			/// </summary>
			readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
			/// <summary>
			/// Each form is answered once: HashSet.Add returns false for a form already seen.
			/// </summary>
			readonly HashSet<Form> _answered = new HashSet<Form>();

			public ModalAnswer(DialogResult result)
			{
				Result = result;
				_timer.Tick += delegate
				{
					// ToArray copies the matches first, because setting DialogResult closes a form
					// and changes OpenForms.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && _answered.Add(f)).ToArray())
					{
						Seen.Add(form.GetType().Name);
						form.DialogResult = Result;
					}
				};
				_timer.Start();
			}

			public DialogResult Result { get; set; }
			public List<string> Seen { get; } = new List<string>();

			/// <summary>
			/// After Dispose the timer stops, and later dialogs go unanswered.
			/// </summary>
			public void Dispose() { _timer.Dispose(); }
		}
	}
}
