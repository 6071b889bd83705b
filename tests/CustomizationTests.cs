/*
 * Drives the frame's customization dialog through its Tools menu entry and checks what accepted or
 * cancelled changes do to the running frame, to a restarted frame and to the user's files. Each
 * test starts a FrameHost, then Customize opens the dialog with DialogDriver.WhileShown and runs
 * the given steps while it is modal. Those steps find controls by name, select tree rows straight
 * in the model and click buttons that must be enabled. Nested dialogs, such as the popup name, the
 * command picker and the file dialog, are answered by a nested WhileShown. The last tests work on
 * IFrameConfiguration directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Views;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>Customize with its four pages, loading the customization at start and IFrameConfiguration.</summary>
	public class CustomizationTests
	{
		/// <summary>
		/// ChooseCommand looks up each of these commands' category through the engine's command
		/// manager, so each must be registered once the host has started; the tests also compare
		/// them with CommandGuid values of menu and toolbar items.
		/// </summary>
		static readonly Guid FULL_SCREEN = new Guid("{D156C692-3203-40a4-958B-FE14BD80EDAD}");
		static readonly Guid CLOSE_ALL = new Guid("{7053192D-1CFA-40ad-B4B2-6E838C362B6A}");
		static readonly Guid OPTIONS = new Guid("{3E80809E-1BBE-4f49-8667-74991E16FE82}");
		static readonly Guid PROPERTIES = new Guid("{748E63E2-68E6-4364-B7DC-8C09A4891A15}");
		/// <summary>
		/// Windows key-down message id; the key code travels in WParam, both for the frame's
		/// PreProcessMessage and for the dialog's HandleWmKeyDown.
		/// </summary>
		const int WM_KEYDOWN = 0x100;

		[Fact]
		public void CustomizeFromTheToolsMenuWritesTheUsersFiles()
		{
			// Each test owns one host for its whole run; Start may be called again inside the
			// block to rebuild the frame from the stored files.
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				// The paths are read before deleting, so the assertions below prove that accepting
				// the dialog writes the same three files anew.
				string[] files = UserFiles(frame);
				foreach (string file in files)
					File.Delete(file);

				// Accepting without any change is enough to write all three files.
				Customize(frame, dialog => dialog.AcceptButton.PerformClick());

				Assert.All(files, file => Assert.True(File.Exists(file), file));
				// Index 0 is the menu file because UserFiles lists menu, keyboard and toolbar in
				// that order.
				Assert.Equal(File.ReadAllBytes(files[0]), OptionsHelper.NewMenuStructure);
			}
		}

		[Fact]
		public void CustomizeRefusesArgumentsAndTheOptionProtectionMode()
		{
			using (var host = new FrameHost())
			{
				host.Start();
				// One argument is too many, so the batch run throws after the host has started and
				// before any dialog is involved.
				Assert.Throws<BatchTooManyArgumentsException>(() => new CustomizeCommand().ExecuteBatch(new[] { "x" }));

				host.Engine.IsInOptionProtectionMode = true;
				bool bShown = false;
				// Closes any customization dialog that comes up, so a dialog wrongly shown in
				// protection mode ends its modal loop instead of hanging the test, and bShown
				// records it.
				EventHandler idle = delegate
				{
					foreach (CustomizationDialog2 dialog in Application.OpenForms.OfType<CustomizationDialog2>().ToArray())
					{
						bShown = true;
						dialog.Close();
					}
				};
				Application.Idle += idle;
				// Application.Idle is a static event, so the handler is removed in finally and
				// cannot fire in later tests.
				try { new CustomizeCommand().ExecuteBatch(new string[0]); }
				finally { Application.Idle -= idle; }
				Assert.False(bShown);
				// The refusal is reported through the message service's log rather than thrown.
				Assert.Contains("Error: " + Strings.OptionProtectionMode, host.Engine.MessageService.Log);
			}
		}

		[Fact]
		public void MenuPageAddsAPopupWithACommandAndASeparatorThatTheNextStartKeeps()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					TreeTableView tree = Find<TreeTableView>(dialog, "_menuTreeTableView");
					// Selecting the Help popup decides where the new popup goes; the assertions at
					// the end only need it to exist under the name Ours.
					Select(tree, node => node is PopupMenuTreeTableNode popup && popup.Item.Text == "Help");
					DialogDriver.WhileShown<PopupMenuDialog>(() => Click(dialog, "_menuAddPopupMenuButton"), popupDialog =>
					{
						popupDialog.Controls.OfType<TextBox>().First().Text = "Mine";
						popupDialog.AcceptButton.PerformClick();
					});
					// After the popup dialog is accepted the new popup is the single selected row,
					// which is why SelectedNodes.Single succeeds here.
					PopupMenuTreeTableNode mine = (PopupMenuTreeTableNode)tree.GetModelNode(tree.SelectedNodes.Single());
					// A new popup has only its append row, so child 0 is where the command is
					// added.
					Select(tree, node => node == mine.GetChild(0));
					DialogDriver.WhileShown<AddCommandDialog>(() => Click(dialog, "_menuAddCommandButton"), addDialog =>
					{
						ChooseCommand(Find<CommandPanel2>(addDialog, "_commandPanel"), FULL_SCREEN);
						addDialog.AcceptButton.PerformClick();
					});
					// The separator and the move below leave the popup's items as command then
					// separator, which the Items[0] and Items[1] checks expect.
					Click(dialog, "_menuAddSeparatorButton");
					Click(dialog, "_menuMoveDownButton");
					Select(tree, node => node == mine);
					// Edit reopens the popup dialog filled with the current name, checked below
					// before it is replaced.
					DialogDriver.WhileShown<PopupMenuDialog>(() => Click(dialog, "_menuEditPopupMenuButton"), popupDialog =>
					{
						Assert.Equal("Mine", popupDialog.Controls.OfType<TextBox>().First().Text);
						popupDialog.Controls.OfType<TextBox>().First().Text = "Ours";
						popupDialog.AcceptButton.PerformClick();
					});
					dialog.AcceptButton.PerformClick();
				});

				// Single fails if the rename had added a second popup instead of renaming the
				// first one.
				PopupMenuItem ours = frame.Customization.MenuStructure.Items.OfType<PopupMenuItem>().Single(p => p.Text == "Ours");
				Assert.IsType<CommandMenuItem>(ours.Items[0]);
				Assert.IsType<SeparatorMenuItem>(ours.Items[1]);
				// Clean strips mnemonic ampersands and ellipses on both sides, so "&Full Screen"
				// and "Full Screen" match.
				Assert.Contains(FindMenuItem(frame, "Ours").DropDownItems.Cast<ToolStripItem>(), item => Clean(item.Text) == Clean(Strings.FullScreenCommandName));

				// A second Start rebuilds the frame from the files written on accept, so finding
				// the item again shows the change was stored.
				frame = host.Start();
				Assert.Contains(FindMenuItem(frame, "Ours").DropDownItems.Cast<ToolStripItem>(), item => Clean(item.Text) == Clean(Strings.FullScreenCommandName));
			}
		}

		[Fact]
		public void MenuPageAllowsOnlyWhatTheSelectionPermits()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					TreeTableView tree = Find<TreeTableView>(dialog, "_menuTreeTableView");
					// A top-level popup takes no commands or separators; the first one cannot move up.
					Select(tree, node => node is PopupMenuTreeTableNode popup && popup == tree.Model.Sentinel.GetChild(0));
					Assert.False(Find<Button>(dialog, "_menuAddCommandButton").Enabled);
					Assert.False(Find<Button>(dialog, "_menuAddSeparatorButton").Enabled);
					Assert.False(Find<Button>(dialog, "_menuMoveUpButton").Enabled);
					Assert.True(Find<Button>(dialog, "_menuMoveDownButton").Enabled);

					// A popup needs a name.
					DialogDriver.WhileShown<PopupMenuDialog>(() => Click(dialog, "_menuAddPopupMenuButton"), popupDialog =>
					{
						TextBox text = popupDialog.Controls.OfType<TextBox>().First();
						Assert.False(((Button)popupDialog.AcceptButton).Enabled);
						text.Text = "  ";
						Assert.False(((Button)popupDialog.AcceptButton).Enabled);
						text.Text = "x";
						Assert.True(((Button)popupDialog.AcceptButton).Enabled);
						popupDialog.CancelButton.PerformClick();
					});

					// Deleting the first command of Tools, behind a slot, removes that command and nothing else; the append row cannot be deleted.
					PopupMenuTreeTableNode tools = (PopupMenuTreeTableNode)AllNodes(tree.Model.Sentinel).First(node => node is PopupMenuTreeTableNode popup && popup.Item.Text == "Tools");
					// The slot is put straight into the model and has no row, so row 0 now maps to
					// model index 1; the delete must go by the row's item, not by its position.
					tools.Item.Items.Insert(0, new SlotMenuItem(Guid.Empty));
					// The expected list after the delete is every item but the Options command,
					// the inserted slot included, compared by reference.
					List<MenuItem> others = tools.Item.Items.Cast<MenuItem>().Where(item => !(item is CommandMenuItem c && c.CommandGuid == OPTIONS)).ToList();
					Select(tree, node => node == tools.GetChild(0));
					Click(dialog, "_menuDeleteButton");
					Assert.Equal(others, tools.Item.Items.Cast<MenuItem>());
					// A command added there goes in after the item of the row above.
					Select(tree, node => node == tools.GetChild(1));
					DialogDriver.WhileShown<AddCommandDialog>(() => Click(dialog, "_menuAddCommandButton"), addDialog =>
					{
						ChooseCommand(Find<CommandPanel2>(addDialog, "_commandPanel"), FULL_SCREEN);
						addDialog.AcceptButton.PerformClick();
					});
					Assert.Equal(FULL_SCREEN, ((CommandMenuItem)tools.Item.Items[2]).CommandGuid);
					// The last child is the append row, which takes no delete.
					Select(tree, node => node == tools.GetChild(tools.ChildCount - 1));
					Assert.False(Find<Button>(dialog, "_menuDeleteButton").Enabled);

					// Cancel puts the deleted command back.
					dialog.CancelButton.PerformClick();
				});
				// Options is found in the menu again, so Cancel undid the delete made in the
				// dialog.
				Assert.NotNull(FindMenuItem(frame, Strings.OptionsCommandName));
			}
		}

		[Fact]
		public void ToolbarPageAddsAToolbarWhoseCommandShowsInTheSecondRow()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_toolbarsTabPage");
					TreeTableView tree = Find<TreeTableView>(dialog, "_toolbarTreeTableView");
					// Only the top-level append row has no parent, so this picks the place for a
					// new toolbar.
					Select(tree, node => node is EmptyForAppendTreeTableNode && node.Parent == null);
					Click(dialog, "_toolbarAddToolbarButton");
					// The new toolbar's name is edited in place; leaving the box commits it.
					TextBox edit = tree.Controls.OfType<TextBox>().Single();
					edit.Text = "Mine";
					// Moving focus to the tree and pumping messages makes the editor lose focus,
					// which commits the name.
					tree.Select();
					Application.DoEvents();
					ToolbarTreeTableNode mine = (ToolbarTreeTableNode)tree.GetModelNode(tree.SelectedNodes.Single());
					Assert.Equal("Mine", mine.Toolbar.Name);

					// Child 0 of a fresh toolbar is its append row.
					Select(tree, node => node == mine.GetChild(0));
					DialogDriver.WhileShown<AddCommandDialog>(() => Click(dialog, "_toolbarAddCommandButton"), addDialog =>
					{
						ChooseCommand(Find<CommandPanel2>(addDialog, "_commandPanel"), CLOSE_ALL);
						addDialog.AcceptButton.PerformClick();
					});

					// Behind a slot, which has no row, a command goes in where its row shows it and Delete takes it out again.
					mine.Toolbar.Items.Insert(0, new ToolbarSlot(Guid.Empty));
					// Items are [slot, CLOSE_ALL] and the slot has no row, so row 1 follows
					// CLOSE_ALL and the new command becomes Items[2].
					Select(tree, node => node == mine.GetChild(1));
					DialogDriver.WhileShown<AddCommandDialog>(() => Click(dialog, "_toolbarAddCommandButton"), addDialog =>
					{
						ChooseCommand(Find<CommandPanel2>(addDialog, "_commandPanel"), FULL_SCREEN);
						addDialog.AcceptButton.PerformClick();
					});
					Assert.Equal(FULL_SCREEN, ((ToolbarButton)mine.Toolbar.Items[2]).CommandGuid);
					// The command just added is the selected row, so Delete removes it and leaves
					// CLOSE_ALL alone.
					Click(dialog, "_toolbarDeleteButton");
					Assert.Equal(new[] { CLOSE_ALL }, mine.Toolbar.Items.OfType<ToolbarButton>().Select(button => button.CommandGuid));
					dialog.AcceptButton.PerformClick();
				});

				// Searches all descendants of the frame; Single requires exactly one strip with
				// that name.
				ToolStrip second = frame.Controls.Find("_SecondToolBar", true).OfType<ToolStrip>().Single();
				Assert.Contains(second.Items.Cast<ToolStripItem>(), item => Clean(item.ToolTipText).StartsWith(Clean(Strings.CloseAllEditorsCommandName)));
			}
		}

		[Fact]
		public void ToolbarNamesAreRequiredAndHiddenToolbarsAreMarked()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_toolbarsTabPage");
					TreeTableView tree = Find<TreeTableView>(dialog, "_toolbarTreeTableView");
					ToolbarTreeTableNode first = (ToolbarTreeTableNode)tree.Model.Sentinel.GetChild(0);
					string stName = first.Toolbar.Name;
					// An empty label is refused with ApplicationException, and the next line shows
					// the name was left as it was.
					Assert.Throws<ApplicationException>(() => first.SetValue(0, new IconLabelTreeTableViewCellData(null, "")));
					Assert.Equal(stName, first.Toolbar.Name);

					Select(tree, node => node == first);
					Button toggle = Find<Button>(dialog, "_toolbarToggleButton");
					Assert.Equal(Strings.Hide, toggle.Text);
					toggle.PerformClick();
					Assert.Equal(Strings.Show, toggle.Text);
					// A hidden toolbar keeps its row but its label ends with the hidden marker.
					Assert.EndsWith("[" + Strings.Hidden + "]", (string)((IconLabelTreeTableViewCellData)first.GetValue(0)).Label);
					// A hidden toolbar takes no new commands.
					Assert.False(Find<Button>(dialog, "_toolbarAddCommandButton").Enabled);
					dialog.CancelButton.PerformClick();
				});
			}
		}

		[Fact]
		public void KeyboardPageAssignsAShortcutThatTheMenuShowsAndThatRunsTheCommand()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_keyboardTabPage");
					ChooseCommand(Find<CommandPanel2>(dialog, "_keyboardCommandPanel"), FULL_SCREEN);
					ComboBox shortcuts = Find<ComboBox>(dialog, "_keyboardShortcutsForCommandComboBox");
					// F11 is the command's only shortcut before the change.
					Assert.Equal(new object[] { Shortcut.F11 }, shortcuts.Items.Cast<object>());

					PressInShortcutBox(dialog, Keys.F9);
					Assert.Equal("F9", Find<TextBox>(dialog, "_keyboardShortcutTextBox").Text);
					Click(dialog, "_keyboardAssignButton");
					// An assigned shortcut is appended after the ones the command already has.
					Assert.Equal(new object[] { Shortcut.F11, Shortcut.F9 }, shortcuts.Items.Cast<object>());

					// Remove takes the shortcut selected in the list, so F11 goes and F9 stays.
					shortcuts.SelectedItem = Shortcut.F11;
					Click(dialog, "_keyboardRemoveButton");
					Assert.Equal(new object[] { Shortcut.F9 }, shortcuts.Items.Cast<object>());
					dialog.AcceptButton.PerformClick();
				});

				ToolStripMenuItem fullScreen = FindMenuItem(frame, Strings.FullScreenCommandName);
				// The menu item shows the new key after accepting.
				Assert.Equal(Keys.F9, fullScreen.ShortcutKeys);
				// F9 pressed in the frame. Without a window manager Mono knows no active form, so the frame's message
				// filter leaves the key alone and it reaches the menu item's shortcut.
				Application.DoEvents();
				// Reading frame.Handle makes sure the window handle exists before the message is
				// built.
				Message m = Message.Create(frame.Handle, WM_KEYDOWN, (IntPtr)Keys.F9, IntPtr.Zero);
				// PreProcessMessage answers true when the key was consumed, here by running the
				// command.
				Assert.True(frame.PreProcessMessage(ref m));
				Assert.True(host.Engine.Frame.FullScreen);
			}
		}

		[Fact]
		public void KeyboardPageTakesOnlyDefinedShortcutsAndShowsWhoUsesAKeyAlready()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_keyboardTabPage");
					ChooseCommand(Find<CommandPanel2>(dialog, "_keyboardCommandPanel"), PROPERTIES);
					Button assign = Find<Button>(dialog, "_keyboardAssignButton");

					// A modifier alone is no shortcut.
					PressInShortcutBox(dialog, Keys.ControlKey);
					// A modifier key alone leaves the box empty and the assign button disabled.
					Assert.Equal("", Find<TextBox>(dialog, "_keyboardShortcutTextBox").Text);
					Assert.False(assign.Enabled);

					// F11 belongs to Full screen: the box says so, and assigning it anyway gives the key to both.
					PressInShortcutBox(dialog, Keys.F11);
					ComboBox usedBy = Find<ComboBox>(dialog, "_keyboardShortcutCurrentlyUsedByComboBox");
					// A new CommandComboBoxItem is compared with the listed one, so this relies on
					// its Equals matching items for the same command.
					Assert.Equal(new object[] { new CommandComboBoxItem(FULL_SCREEN) }, usedBy.Items.Cast<object>());
					Click(dialog, "_keyboardAssignButton");
					// Both commands now hold F11, the earlier owner first.
					Assert.Equal(new[] { FULL_SCREEN, PROPERTIES }, frame.Customization.Keyboard.GetCommands(Shortcut.F11));
					dialog.CancelButton.PerformClick();
				});
				// Cancel drops the extra assignment made in the dialog.
				Assert.Equal(new[] { FULL_SCREEN }, frame.Customization.Keyboard.GetCommands(Shortcut.F11));
			}
		}

		[Fact]
		public void CommandIconsPageAssignsAnIconFileThatTheMenuShows()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string stIcon = Path.Combine(host.Root, "red.ico");
				string stIcons = Path.Combine(host.Root, "red.opt.cicon");
				// A 16×16 red icon is written so the red pixel can be found later in the toolbar
				// and menu images.
				WriteIcon(stIcon, Color.Red);
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_cmdIconsTabPage");
					// The icon page has its own command panel, chosen by name.
					ChooseCommand(Find<CommandPanel2>(dialog, "_cmdIconCommandPanel2"), OPTIONS);
					Assert.False(Find<Button>(dialog, "_cmdIconSmallIconRemoveButton").Enabled);
					FileDialogs.Open(() => Click(dialog, "_cmdIconSmallIconAssignButton"), stIcon);
					Assert.True(Find<Button>(dialog, "_cmdIconSmallIconRemoveButton").Enabled);
					Assert.NotNull(Find<Label>(dialog, "_cmdIconSmallIconLabel").Image);
					// Save, Reset and Load of this page keep to the icons and leave the menu as it is.
					MenuStructure menu = frame.Customization.MenuStructure;
					FileDialogs.Open(() => Click(dialog, "_cmdIconSaveButton"), stIcons);
					// Reset clears the assigned icon, and Load below brings it back from the saved
					// file.
					Click(dialog, "_cmdIconResetButton");
					Assert.False(Find<Button>(dialog, "_cmdIconSmallIconRemoveButton").Enabled);
					FileDialogs.Open(() => Click(dialog, "_cmdIconLoadButton"), stIcons);
					Assert.True(Find<Button>(dialog, "_cmdIconSmallIconRemoveButton").Enabled);
					Assert.Same(menu, frame.Customization.MenuStructure);
					// The menu's Reset drops the icon too, and one assigned after it is kept.
					ShowPage(dialog, "_menuTabPage");
					// The menu page's Reset also clears icons, so the icon assigned after it is
					// the one that has to reach the frame.
					Click(dialog, "_menuResetButton");
					ShowPage(dialog, "_cmdIconsTabPage");
					Assert.False(Find<Button>(dialog, "_cmdIconSmallIconRemoveButton").Enabled);
					FileDialogs.Open(() => Click(dialog, "_cmdIconSmallIconAssignButton"), stIcon);
					dialog.AcceptButton.PerformClick();
				});

				// The toolbar shows it with one image, which later refreshes keep.
				ToolStripItem button = frame.Controls.Find("_FirstToolBar", true).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(item => (item.Tag as ToolbarButton)?.CommandGuid == OPTIONS);
				// Pumps until the toolbar image's centre pixel, at (8, 8) of 16×16, is red.
				NotificationTests.PumpUntil(frame, () => button.Image is Bitmap bitmap && bitmap.GetPixel(8, 8).ToArgb() == Color.Red.ToArgb());
				Image image = button.Image;
				// After a pause and an idle pass the button must still hold the same Image
				// instance, not a rebuilt one.
				System.Threading.Thread.Sleep(300);
				frame.RaiseApplicationIdle();
				Assert.Same(image, button.Image);

				// The items of a popup are brought up to date when it opens.
				ToolStripMenuItem options = FindMenuItem(frame, Strings.OptionsCommandName);
				((ToolStripMenuItem)options.OwnerItem).ShowDropDown();
				// Pumping lets the opened popup bring its items up to date before the pixel is
				// read.
				Application.DoEvents();
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)options.Image).GetPixel(8, 8).ToArgb());
				((ToolStripMenuItem)options.OwnerItem).HideDropDown();
			}
		}

		[Fact]
		public void AFileThatIsNoCustomizationIsReportedNotThrown()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string stBroken = Path.Combine(host.Root, "broken.opt.menu");
				// A truncated XML start, which a customization loader cannot read.
				File.WriteAllText(stBroken, "<Archive");
				Customize(frame, dialog =>
				{
					ShowPage(dialog, "_menuTabPage");
					MenuStructure before = frame.Customization.MenuStructure;
					FileDialogs.Open(() => Click(dialog, "_menuLoadButton"), stBroken);
					// The failed load leaves the current menu structure in place.
					Assert.Same(before, frame.Customization.MenuStructure);
					dialog.CancelButton.PerformClick();
				});
				// Exactly one error line is logged for the broken file.
				Assert.Single(host.Engine.MessageService.Log, line => line.StartsWith("Error: "));
			}
		}

		[Fact]
		public void CommandLineFilesReplaceTheCustomization()
		{
			// A unique folder outside host.Root, so the file outlives the first host and is
			// removed in finally.
			string stFolder = Path.Combine(Path.GetTempPath(), "elrevia-cmdline-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(stFolder);
			try
			{
				string stMenu = Path.Combine(stFolder, "my.opt.menu");
				using (var host = new FrameHost())
				{
					MainForm frame = host.Start();
					((PopupMenuItem)frame.Customization.MenuStructure.NewPopup(null)).Text = "Extra";
					using (FileStream stream = File.Create(stMenu))
						frame.Customization.SaveMenuStructure(stream);
				}
				// The second host gets the saved menu file as a command-line argument, which
				// replaces the user's menu customization.
				using (var host = new FrameHost("/menuStructure=" + stMenu))
				{
					MainForm frame = host.Start();
					// Reads the first popup, so the check relies on NewPopup having put Extra in
					// front.
					Assert.Equal("Extra", frame.Customization.MenuStructure.Items.OfType<PopupMenuItem>().First().Text);
				}
			}
			finally
			{
				Directory.Delete(stFolder, true);
			}
		}

		[Fact]
		public void FrameConfigurationSavesAProfilesFilesAndReloadsTheCurrentOne()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				IFrameConfiguration configuration = ((IFrame7)host.Engine.Frame).Configuration;
				string stUser = Environment.UserName;

				// Null selects the current profile; the loaded structure is detached from the
				// frame, as the next line shows.
				MenuStructure menu = (MenuStructure)configuration.LoadMenuConfiguration(null, stUser);
				Assert.DoesNotContain(frame.Customization.MenuStructure.Items.OfType<PopupMenuItem>(), p => p.Text == "Extra");
				((PopupMenuItem)menu.NewPopup(null)).Text = "Extra";
				// Saving the current profile writes its file and also updates the frame's menu, as
				// the assertions below show.
				configuration.SaveMenuConfiguration(null, stUser, menu);
				Assert.Contains("Extra", File.ReadAllText(configuration.GetMenuConfigurationFilePath(null, stUser)));
				Assert.Equal("Extra", frame.Customization.MenuStructure.Items.OfType<PopupMenuItem>().First().Text);

				Keyboard keyboard = (Keyboard)configuration.LoadShortcutConfiguration(null, stUser);
				keyboard.AssignShortcut(OPTIONS, Shortcut.F8);
				configuration.SaveShortcutConfiguration(null, stUser, keyboard);
				// Saving the shortcuts of the current profile likewise updates the frame's
				// keyboard.
				Assert.Equal(new[] { OPTIONS }, frame.Customization.Keyboard.GetCommands(Shortcut.F8));

				// Another profile's file is written beside the current one and leaves the frame's toolbars alone.
				ToolbarStructure toolbars = (ToolbarStructure)configuration.LoadToolbarConfiguration("Other", stUser);
				toolbars.Toolbars.Clear();
				configuration.SaveToolbarConfiguration("Other", stUser, toolbars);
				string stOther = configuration.GetToolbarConfigurationFilePath("Other", stUser);
				// Another profile's name goes in parentheses in the file name.
				Assert.Equal("ElreVia (Other).opt.tbar", Path.GetFileName(stOther));
				Assert.True(File.Exists(stOther));
				Assert.NotEmpty(frame.Customization.ToolbarStructure.Toolbars);

				// A load and save round trip of the view startup configuration, run with no
				// assertion of its own.
				IViewStartupConfiguration views = configuration.LoadViewStartupConfiguration(null);
				configuration.SaveViewStartupConfiguration(null, views);

				// Auto-placing goes before the first slot of the command's category (View) only and answers true.
				IMenuConfiguration placed = configuration.LoadMenuConfiguration(null, stUser);
				PopupMenuItem help = placed.Items.OfType<PopupMenuItem>().Single(p => p.Text == "Help");
				// Adds a slot of Full Screen's category at the end of Help, so the check below
				// shows that auto-placing skips it.
				help.Items.Add(new SlotMenuItem(host.Engine.CommandManager.GetCommand(FULL_SCREEN).Category));
				Assert.True(placed.AutoPlaceCommand(FULL_SCREEN));
				Assert.DoesNotContain(help.Items.Cast<MenuItem>(), item => item is CommandMenuItem command && command.CommandGuid == FULL_SCREEN);
				IMenuItemBase[] view = placed.Items.OfType<PopupMenuItem>().Single(p => p.Text == "View").Items.Cast<IMenuItemBase>().ToArray();
				// The command goes in front of the View slot, so it is second to last and the slot
				// stays last.
				Assert.Equal(FULL_SCREEN, ((CommandMenuItem)view[view.Length - 2]).CommandGuid);
				Assert.IsType<SlotMenuItem>(view.Last());
				// An unknown command cannot be placed and answers false.
				Assert.False(placed.AutoPlaceCommand(Guid.NewGuid()));
				IToolbarConfiguration placedToolbars = configuration.LoadToolbarConfiguration(null, stUser);
				Assert.Null(placedToolbars.FindCommandToolbarItem(CLOSE_ALL));
				// With no placeholder for the command, placing still succeeds and the command can
				// then be found.
				Assert.True(placedToolbars.AutoPlaceCommand(CLOSE_ALL));
				Assert.NotNull(placedToolbars.FindCommandToolbarItem(CLOSE_ALL));
				// A placeholder of the command's category gets the command in front of it.
				Toolbar first = ((ToolbarStructure)placedToolbars).Toolbars[0];
				first.Items.Add(new ToolbarSlot(host.Engine.CommandManager.GetCommand(FULL_SCREEN).Category));
				Assert.True(placedToolbars.AutoPlaceCommand(FULL_SCREEN));
				// Count − 2 is the position right in front of the slot added at the end.
				Assert.Equal(FULL_SCREEN, ((ToolbarButton)first.Items[first.Items.Count - 2]).CommandGuid);
				Assert.Throws<ArgumentNullException>(() => configuration.SaveMenuConfiguration(null, stUser, null));
				// A shortcut configuration the frame did not load itself is refused with
				// ArgumentException.
				Assert.Throws<ArgumentException>(() => configuration.SaveShortcutConfiguration(null, stUser, new ForeignShortcuts()));
			}
		}

		#region Helpers

		/// <summary>
		/// Implements the interface with nothing of its own, giving SaveShortcutConfiguration an
		/// object that is not a Keyboard.
		/// </summary>
		class ForeignShortcuts : IShortcutConfiguration
		{
		}

		static string[] UserFiles(IFrameConfiguration configuration)
		{
			string stUser = Environment.UserName;
			// Order matters: callers rely on the menu file being first.
			return new[] { configuration.GetMenuConfigurationFilePath(null, stUser), configuration.GetKeyboardConfigurationFilePath(null, stUser), configuration.GetToolbarConfigurationFilePath(null, stUser) };
		}

		/// <summary>Tools › Customize…, then the steps on the dialog.</summary>
		static void Customize(MainForm frame, Action<CustomizationDialog2> drive)
		{
			ToolStripMenuItem customize = FindMenuItem(frame, Strings.CustomizeCommandName);
			// The dialog is modal; drive runs while it is shown and must close it, for example
			// through OK or Cancel.
			DialogDriver.WhileShown(() => customize.PerformClick(), drive);
		}

		internal static ToolStripMenuItem FindMenuItem(MainForm frame, string stText)
		{
			// Depth-first over every menu level; returns null when nothing matches after Clean on
			// both sides.
			return frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(Flatten).FirstOrDefault(item => Clean(item.Text) == Clean(stText));
		}

		static IEnumerable<ToolStripMenuItem> Flatten(ToolStripMenuItem item)
		{
			// Pre-order: each item comes before the items of its drop-down.
			return new[] { item }.Concat(item.DropDownItems.OfType<ToolStripMenuItem>().SelectMany(Flatten));
		}

		static string Clean(string st)
		{
			// Null becomes empty; for example "E&xit..." becomes "Exit".
			return (st ?? "").Replace("&", "").Replace("...", "").Trim();
		}

		internal static T Find<T>(Control parent, string stName) where T : Control
		{
			// Single fails on no match or on more than one match of the type.
			return parent.Controls.Find(stName, true).OfType<T>().Single();
		}

		internal static void Click(Control parent, string stName)
		{
			Button button = Find<Button>(parent, stName);
			// PerformClick does nothing on a disabled button, so the assertion turns that case
			// into a failure naming the button.
			Assert.True(button.Enabled, stName + " is disabled");
			button.PerformClick();
		}

		static void ShowPage(CustomizationDialog2 dialog, string stPage)
		{
			Find<TabControl>(dialog, "_tabControl").SelectedTab = Find<TabPage>(dialog, stPage);
			// Lets the messages from the tab switch run before controls on the page are used.
			Application.DoEvents();
		}

		internal static IEnumerable<ITreeTableNode> AllNodes(ITreeTableNode parent)
		{
			// Pre-order, so First in Select finds a parent before its children.
			for (int i = 0; i < parent.ChildCount; i++)
			{
				ITreeTableNode child = parent.GetChild(i);
				yield return child;
				foreach (ITreeTableNode node in AllNodes(child))
					yield return node;
			}
		}

		/// <summary>Selects the first node of the view's model that matches, as a click does.</summary>
		static void Select(TreeTableView view, Func<ITreeTableNode, bool> match)
		{
			// First throws when no node matches, failing the test at this step.
			ITreeTableNode node = AllNodes(view.Model.Sentinel).First(match);
			// Clearing first leaves the matched node as the only selected one, which later
			// SelectedNodes.Single calls need.
			view.DeselectAll();
			view.GetViewNode(node).Selected = true;
		}

		/// <summary>Picks the command's category, then the command, in a CommandPanel2.</summary>
		static void ChooseCommand(CommandPanel2 panel, Guid commandGuid)
		{
			// Uses the global engine, so a host must have started.
			Guid category = APEnvironment.Engine.CommandManager.GetCommand(commandGuid).Category;
			// Every row of the category view is cast, so a row of another type would throw here.
			Select(Find<TreeTableView>(panel, "_categoriesTreeTableView"), node => ((CommandPanelCommandCategoryTreeTableNode)node).CommandCategoryGuid == category);
			Select(Find<TreeTableView>(panel, "_commandsTreeTableView"), node => node is CommandPanelCommandTreeTableNode command && command.CommandGuid == commandGuid);
		}

		/// <summary>A key pressed in the shortcut box, as the frame's message filter hands it to the dialog.</summary>
		static void PressInShortcutBox(CustomizationDialog2 dialog, Keys key)
		{
			Find<TextBox>(dialog, "_keyboardShortcutTextBox").Focus();
			// The zero handle is fine because the dialog reads the key from WParam; true means it
			// handled the key.
			Assert.True(dialog.HandleWmKeyDown(Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)key, IntPtr.Zero)));
		}

		/// <summary>A 16x16 icon of one colour, 32 bits per pixel.</summary>
		static void WriteIcon(string stPath, Color color)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(stPath)))
			{
				// Icon file header: reserved 0, type 1 for icon, one image.
				writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
				// Directory entry: 16×16, 0 for no palette, reserved 0.
				writer.Write((byte)16); writer.Write((byte)16); writer.Write((byte)0); writer.Write((byte)0);
				// One plane, 32 bits; data size 40 + 1024 + 64 = 1128 bytes, starting at 22, after
				// the 6-byte header and 16-byte entry.
				writer.Write((short)1); writer.Write((short)32); writer.Write(40 + 16 * 16 * 4 + 16 * 4); writer.Write(22);
				// Bitmap header of 40 bytes; height 32 is twice 16 because it counts the colour
				// rows and the mask rows.
				writer.Write(40); writer.Write(16); writer.Write(32); writer.Write((short)1); writer.Write((short)32);
				// No compression and 1024 bytes of pixels; the remaining fields are zero.
				writer.Write(0); writer.Write(16 * 16 * 4); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
				for (int i = 0; i < 16 * 16; i++)
					writer.Write(color.ToArgb());
				// The mask has 16 rows of 4 bytes; all zero, so every pixel is drawn.
				writer.Write(new byte[16 * 4]);
			}
		}

		#endregion

		/// <summary>Answers the file dialog (Mono's own form) that an action opens with a file name.</summary>
		static class FileDialogs
		{
			public static void Open(Action start, string stPath)
			{
				// The predicate picks the file dialog by its form type name and skips other forms.
				DialogDriver.WhileShown<Form>(start, form =>
				{
					// The file-name box is taken to be the only drop-down style combo box in the
					// dialog.
					ComboBox fileName = Descendants(form).OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown);
					fileName.Text = stPath;
					form.AcceptButton.PerformClick();
				}, form => form.GetType().Name == "DialogForm");
			}

			static IEnumerable<Control> Descendants(Control parent)
			{
				// Pre-order over all nested controls, since the combo box sits below the dialog's
				// top level.
				foreach (Control child in parent.Controls)
				{
					yield return child;
					foreach (Control control in Descendants(child))
						yield return control;
				}
			}
		}
	}
}
