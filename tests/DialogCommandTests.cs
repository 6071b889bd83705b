using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Host;
using Xunit;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>About, Options and the other dialogs and commands, started from the program's menus.</summary>
	public class DialogCommandTests
	{
		static readonly Guid I18N_EDITOR = new Guid("{58E328A4-6247-485e-919A-E2716F6ED181}");
		static readonly Guid PROXY_EDITOR = new Guid("{B2F7C867-EBD6-4D2F-BECC-6D90D71FF99D}");
		static readonly Guid OPTIONS_COMMAND = new Guid("{3E80809E-1BBE-4f49-8667-74991E16FE82}");

		// Help › Info… shows the About box with the profile, the bitness and the engine's copyright; the OEM value
		// AboutDialog replaces it.
		[Fact]
		public void AboutShowsTheProfileOrTheOemDialog()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string profile = null, copyright = null;
				DialogDriver.WhileShown<AboutDialog>(() => DialogDriver.ClickMenu(frame, "Help", "Info..."), about =>
				{
					profile = DialogDriver.Find<Label>(about, "_profileLabel").Text;
					copyright = DialogDriver.Find<Label>(about, "_copyrightLabel").Text;
				});
				Assert.Equal("ElreVia  (" + IntPtr.Size * 8 + "-bit)", profile);
				Assert.Equal("Copyright © PELTELOR" + Environment.NewLine + " ElreVia stand-in host", copyright);

				using (var oemAbout = new Form { Text = "OEM about" })
				{
					host.Engine.OEMCustomization.SetValue(null, "AboutDialog", oemAbout);
					DialogDriver.WhileShown<Form>(() => DialogDriver.ClickMenu(frame, "Help", "Info..."), form => Assert.Same(oemAbout, form), f => f.Text == "OEM about");
				}
			}
		}

		// The About box's version button lists the loaded plug-ins and exports them to a file; Cancel writes nothing.
		[Fact]
		public void VersionInformationListsThePlugInsAndExportsThem()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string file = Path.Combine(host.Root, "versions.txt");
				string[] components = null;
				bool bSignatureEnabled = true;
				DialogDriver.WhileShown<AboutDialog>(() => DialogDriver.ClickMenu(frame, "Help", "Info..."), about =>
					DialogDriver.WhileShown<DetailedAboutDialog>(() => DialogDriver.Find<Button>(about, "button2").PerformClick(), details =>
					{
						ListView list = DialogDriver.Find<ListView>(details, "_listView");
						components = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
						list.Items[0].Selected = true;
						bSignatureEnabled = DialogDriver.Find<GroupBox>(details, "_signatureGroupBox").Enabled;

						Button export = DialogDriver.Find<Button>(details, "_exportButton");
						DialogDriver.WhileShown<Form>(() => export.PerformClick(), save => FileDialogButton(save, "Cancel").PerformClick(), IsFileDialog);
						Assert.False(File.Exists(file));
						DialogDriver.WhileShown<Form>(() => export.PerformClick(), save =>
						{
							save.Controls.OfType<ComboBox>().Single(c => c.Text == "VersionInfo").Text = file;
							FileDialogButton(save, "Save").PerformClick();
						}, IsFileDialog);
					}));
				Assert.Contains("PELTELOR.ElreVia.Frame", components);
				Assert.Contains("PELTELOR.ElreVia.Host", components);
				// No package is installed, so no row has a signature.
				Assert.False(bSignatureEnabled);
				string[] lines = File.ReadAllLines(file);
				Assert.Equal(" DETAILED VERSION INFORMATION ", lines[1]);
				Assert.Matches(@"^Startup profile: \.+ ElreVia$", lines[5]);
				Assert.Contains(lines, l => l.StartsWith("PELTELOR.ElreVia.Frame ....", StringComparison.Ordinal));
			}
		}

		// The About box's licence button lists the licence texts the plug-ins name; a missing resource shows the error instead.
		[Fact]
		public void LicenseInformationShowsTheTextsThePlugInsName()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				PlugInInformation frameInfo = ((OwningPlugInComponent)ComponentManager.Singleton.GetTypeInformation(typeof(MainForm)).OwningComponent).PlugInInfo;
				frameInfo.LicenseAgreementResourceName = "PELTELOR.ElreVia.Frame.Missing.txt";
				try
				{
					var texts = new Dictionary<string, string>();
					DialogDriver.WhileShown<AboutDialog>(() => DialogDriver.ClickMenu(frame, "Help", "Info..."), about =>
						DialogDriver.WhileShown<LicenseInfoDialog>(() => DialogDriver.Find<Button>(about, "button1").PerformClick(), licences =>
						{
							ComboBox combo = DialogDriver.Find<ComboBox>(licences, "_plugInComboBox");
							Assert.Equal(0, combo.SelectedIndex);
							for (int i = 0; i < combo.Items.Count; i++)
							{
								combo.SelectedIndex = i;
								texts[combo.Text] = DialogDriver.Find<TextBox>(licences, "_licenseTextBox").Text;
							}
						}));
					Assert.StartsWith("ElreVia stand-in host", texts.Single(t => t.Key.StartsWith("PELTELOR.ElreVia.Host, ", StringComparison.Ordinal)).Value);
					Assert.Contains("stream", texts.Single(t => t.Key.StartsWith("PELTELOR.ElreVia.Frame, ", StringComparison.Ordinal)).Value);
				}
				finally
				{
					frameInfo.LicenseAgreementResourceName = null;
				}
			}
		}

		// Tools › Settings… lists the discovered option editors; a GUID argument preselects a page, an unknown one the
		// first; a page that refuses to save keeps the dialog open on it; Cancel restores the options of the opening.
		[Fact]
		public void OptionsListsThePagesAndKeepsARefusingPageOpen()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				host.Engine.OEMCustomization.SetValue("Frame", "I18NOptionControlUICultures", new Dictionary<CultureInfo, string> { { new CultureInfo("de-DE"), null } });
				string[] pages = null;
				DialogDriver.WhileShown<OptionsDialog>(() => DialogDriver.ClickMenu(frame, "Tools", "Settings..."), dialog =>
				{
					TreeTableView list = DialogDriver.Find<TreeTableView>(dialog, "_categoryList");
					pages = list.Nodes.Select(n => ((CategoryListItem)list.GetModelNode(n)).OptionEditor.Name).ToArray();
					Assert.Equal(Strings.I18NOptionEditorName, PageName(dialog));

					// The proxy page is opened and the language page refuses: a specific language without a choice.
					list.Nodes[1].Selected = true;
					Assert.IsType<ProxyOptionControl>(Page(dialog));
					list.Nodes[0].Selected = true;
					DialogDriver.Find<RadioButton>(dialog, "_uiSpecificCultureRadioButton").Checked = true;
					list.Nodes[1].Selected = true;
					OptionsHelper.UseProxySettings = true;
					bool bClosed = false;
					dialog.FormClosed += (sender, e) => bClosed = true;
					DialogDriver.PressEnter(dialog);
					Assert.False(bClosed);
					Assert.Equal(DialogResult.None, dialog.DialogResult);
					Assert.IsType<I18NOptionControl>(Page(dialog));
					Assert.Equal("Error: " + Strings.NoCultureSelected, host.Engine.MessageService.Log.Last());
					dialog.CancelButton.PerformClick();
				});
				Assert.Equal(new[] { Strings.I18NOptionEditorName, Strings.ProxyOptionEditorName }, pages);
				Assert.False(OptionsHelper.UseProxySettings);
				Assert.True(ComponentManager.Singleton.SameStartupCultureAsOS);

				DialogDriver.WhileShown<OptionsDialog>(() => host.Engine.CommandManager.ExecuteCommand(OPTIONS_COMMAND, new[] { PROXY_EDITOR.ToString("B") }),
					dialog => Assert.Equal(Strings.ProxyOptionEditorName, PageName(dialog)));
				DialogDriver.WhileShown<OptionsDialog>(() => host.Engine.CommandManager.ExecuteCommand(OPTIONS_COMMAND, new[] { Guid.NewGuid().ToString() }),
					dialog => Assert.Equal(Strings.I18NOptionEditorName, PageName(dialog)));
			}
		}

		// The language page stores the startup culture with the component manager and the help culture with the
		// help service; after a restart the page shows both.
		[Fact]
		public void LanguagePageStoresTheUiAndHelpCultures()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				host.Engine.OEMCustomization.SetValue("Frame", "I18NOptionControlUICultures", new Dictionary<CultureInfo, string> { { new CultureInfo("de-DE"), null }, { new CultureInfo("fr-FR"), null } });
				host.Engine.OEMCustomization.SetValue("Frame", "I18NOptionControlOnlineHelpCultures", new Dictionary<CultureInfo, string> { { new CultureInfo("en-US"), null } });
				DialogDriver.WhileShown<OptionsDialog>(() => DialogDriver.ClickMenu(frame, "Tools", "Settings..."), dialog =>
				{
					Assert.True(DialogDriver.Find<RadioButton>(dialog, "_uiOSRadioButton").Checked);
					Assert.True(DialogDriver.Find<RadioButton>(dialog, "_onlineHelpUIRadioButton").Checked);
					DialogDriver.Find<RadioButton>(dialog, "_uiSpecificCultureRadioButton").Checked = true;
					SelectCulture(DialogDriver.Find<ComboBox>(dialog, "_uiComboBox"), "fr-FR");
					DialogDriver.Find<RadioButton>(dialog, "_onlineHelpSpecificCultureRadioButton").Checked = true;
					SelectCulture(DialogDriver.Find<ComboBox>(dialog, "_onlineHelpComboBox"), "en-US");
					DialogDriver.PressEnter(dialog);
					Assert.Equal(DialogResult.OK, dialog.DialogResult);
				});
				Assert.False(ComponentManager.Singleton.SameStartupCultureAsOS);
				Assert.Equal("fr-FR", ComponentManager.Singleton.SpecificStartupCulture.Name);
				Assert.Equal("en-US", host.Engine.OnlineHelpCulture.Name);

				// Restarted without the OEM lists, the page offers and selects the stored cultures.
				frame = host.Start();
				DialogDriver.WhileShown<OptionsDialog>(() => DialogDriver.ClickMenu(frame, "Tools", "Settings..."), dialog =>
				{
					Assert.True(DialogDriver.Find<RadioButton>(dialog, "_uiSpecificCultureRadioButton").Checked);
					Assert.Equal("fr-FR", ((CultureComboBoxItem)DialogDriver.Find<ComboBox>(dialog, "_uiComboBox").SelectedItem).Culture.Name);
					Assert.True(DialogDriver.Find<RadioButton>(dialog, "_onlineHelpSpecificCultureRadioButton").Checked);
					Assert.Equal("en-US", ((CultureComboBoxItem)DialogDriver.Find<ComboBox>(dialog, "_onlineHelpComboBox").SelectedItem).Culture.Name);
					// Back to the operating system's language and help as the UI.
					DialogDriver.Find<RadioButton>(dialog, "_uiOSRadioButton").Checked = true;
					DialogDriver.Find<RadioButton>(dialog, "_onlineHelpUIRadioButton").Checked = true;
					DialogDriver.PressEnter(dialog);
				});
				Assert.True(ComponentManager.Singleton.SameStartupCultureAsOS);
				Assert.Equal("fr-FR", ComponentManager.Singleton.SpecificStartupCulture.Name);
				Assert.Null(host.Engine.OnlineHelpCulture);
			}
		}

		// The proxy page stores the proxy and makes it the default web proxy; the credentials prompt (credui)
		// is cancelled here and changes nothing; with an empty address the button disables itself, and switched off
		// the proxy is no longer used.
		[Fact]
		public void ProxyPageStoresTheProxyAndSetsTheDefaultWebProxy()
		{
			IWebProxy previous = WebRequest.DefaultWebProxy;
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				try
				{
					DialogDriver.WhileShown<OptionsDialog>(() => host.Engine.CommandManager.ExecuteCommand(OPTIONS_COMMAND, new[] { PROXY_EDITOR.ToString("B") }), dialog =>
					{
						DialogDriver.Find<CheckBox>(dialog, "cbUseProxySettings").Checked = true;
						DialogDriver.Find<TextBox>(dialog, "tbProxyServer").Text = "http://proxy.example:8080";
						Button credentials = DialogDriver.Find<Button>(dialog, "btnEnterProxyCredentials");
						Assert.True(credentials.Enabled);
						credentials.PerformClick();
						Assert.Equal("", DialogDriver.Find<TextBox>(dialog, "tbProxyUser").Text);
						DialogDriver.PressEnter(dialog);
					});
					Assert.True(OptionsHelper.UseProxySettings);
					Assert.Equal("http://proxy.example:8080", OptionsHelper.ProxyUri);
					Assert.Equal(new Uri("http://proxy.example:8080/"), ((WebProxy)WebRequest.DefaultWebProxy).Address);

					OptionsHelper.ProxyPassword = "secret";
					DialogDriver.WhileShown<OptionsDialog>(() => host.Engine.CommandManager.ExecuteCommand(OPTIONS_COMMAND, new[] { PROXY_EDITOR.ToString("B") }), dialog =>
					{
						Assert.True(DialogDriver.Find<CheckBox>(dialog, "cbUseProxySettings").Checked);
						DialogDriver.Find<CheckBox>(dialog, "cbUseProxySettings").Checked = false;
						DialogDriver.Find<TextBox>(dialog, "tbProxyServer").Text = "";
						Button credentials = DialogDriver.Find<Button>(dialog, "btnEnterProxyCredentials");
						credentials.Enabled = true;
						credentials.PerformClick();
						Assert.False(credentials.Enabled);
						DialogDriver.PressEnter(dialog);
					});
					Assert.Equal("", OptionsHelper.ProxyUri);
					Assert.Equal("secret", OptionsHelper.ProxyPassword);
					// Switched off, requests no longer go through the proxy.
					Assert.Null(ProxyInformation.GetDefaultWebProxy());
				}
				finally
				{
					WebRequest.DefaultWebProxy = previous;
				}
			}
		}

		// At start the proxy options become the default web proxy, with credentials when both are stored; with an
		// empty address nothing changes.
		[Fact]
		public void StartAppliesTheProxyOptions()
		{
			IWebProxy previous = WebRequest.DefaultWebProxy;
			using (var host = new FrameHost())
			{
				host.Start();
				try
				{
					OptionsHelper.UseProxySettings = true;
					OptionsHelper.ProxyUri = "http://p.example:3128";
					OptionsHelper.ProxyUsername = "user";
					OptionsHelper.ProxyPassword = "secret";
					host.Start();
					WebProxy proxy = Assert.IsType<WebProxy>(WebRequest.DefaultWebProxy);
					Assert.Equal(new Uri("http://p.example:3128/"), proxy.Address);
					Assert.Equal("secret", ((NetworkCredential)proxy.Credentials).Password);

					WebRequest.DefaultWebProxy = previous;
					OptionsHelper.ProxyUri = "";
					host.Start();
					Assert.Same(previous, WebRequest.DefaultWebProxy);
				}
				finally
				{
					WebRequest.DefaultWebProxy = previous;
				}
			}
		}

		// Tools › Directories shows the dialog with both lists empty; OK closes it.
		[Fact]
		public void DirectoriesShowsItsEmptyLists()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				DialogDriver.WhileShown<DirectoriesDialog>(() => DialogDriver.ClickMenu(frame, "Tools", "Directories"), dialog =>
				{
					Assert.Empty(DialogDriver.Find<TreeTableView>(dialog, "_categoryList").Nodes);
					Assert.Empty(DialogDriver.Find<TreeTableView>(dialog, "_folderList").Nodes);
					DialogDriver.PressEnter(dialog);
					Assert.Equal(DialogResult.OK, dialog.DialogResult);
				});
			}
		}

		// Help › Show all commands lists the command line's switches and options of the engine.
		[Fact]
		public void CommandLineOverviewListsTheEnginesSwitchesAndOptions()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string[] options = null;
				int nSwitches = -1;
				DialogDriver.WhileShown<ShowCommandsDialog>(() => DialogDriver.ClickMenu(frame, "Help", "Show all commands"), dialog =>
				{
					TreeTableView optionList = DialogDriver.Find<TreeTableView>(dialog, "_allOptionsTreeTableView");
					options = optionList.Nodes.Select(n => (string)optionList.GetModelNode(n).GetValue(0)).ToArray();
					nSwitches = DialogDriver.Find<TreeTableView>(dialog, "_allSwitchesTreeTableView").Nodes.Count;
				});
				Assert.Equal(host.Engine.CommandLineManager.Options.Select(o => o.CmdName), options);
				Assert.Equal(host.Engine.CommandLineManager.Switches.Count(), nSwitches);
			}
		}

		// View › Full Screen covers the primary screen and checks the entry; again restores the window.
		[Fact]
		public void FullScreenTogglesFromTheViewMenu()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				frame.WindowState = FormWindowState.Normal;
				frame.Bounds = new Rectangle(50, 40, 640, 480);
				DialogDriver.ClickMenu(frame, "View", "Full Screen");
				Assert.True(host.Engine.Frame.FullScreen);
				Assert.Equal(FormBorderStyle.None, frame.FormBorderStyle);
				Assert.Equal(Screen.PrimaryScreen.Bounds, frame.Bounds);
				Assert.True(host.Engine.CommandManager.GetToggleCommandChecked(TypeGuidAttribute.FromObject(new FullScreenCommand()).Guid));

				DialogDriver.ClickMenu(frame, "View", "Full Screen");
				Assert.False(host.Engine.Frame.FullScreen);
				Assert.Equal(FormBorderStyle.Sizable, frame.FormBorderStyle);
				Assert.Equal(new Rectangle(50, 40, 640, 480), frame.Bounds);
			}
		}

		// With an editor in front, "Select in the browser" selects its object in the navigator and activates it,
		// "Select parent" the object's parent; with the navigator in front both are hidden and do nothing.
		[Fact]
		public void SelectInNavigatorSelectsTheEditorsObjectOrItsParent()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "p.project"));
				MetaObjectStub folder = project.AddObject("Folder", new TextObject());
				MetaObjectStub pou = project.AddObject("POU", new TextObject("decl", "impl"), folder.ObjectGuid);
				host.Engine.Projects.PrimaryProject = project;
				var navigator = (NavigatorView)host.Engine.Frame.OpenView(NavigatorViewFactory.FactoryGuid, null);
				IEditorView editor = host.Engine.Frame.OpenEditorView(pou, TextEditorViewFactory.FactoryGuid, null);
				Guid selectObject = TypeGuidAttribute.FromObject(new SelectObjectInNavigatorCommand()).Guid;
				Guid selectParent = TypeGuidAttribute.FromObject(new SelectParentObjectInNavigatorCommand()).Guid;

				// Both are offered in a tab's context menu only: the frame is showing one while its entries run.
				frame.InShowControlContextMenu = true;
				host.Engine.Frame.ActiveView = editor;
				Assert.True(host.Engine.CommandManager.IsCommandVisible(selectObject, true));
				host.Engine.CommandManager.ExecuteStandardCommand(selectObject, true);
				Assert.Equal(new[] { pou }, navigator.SelectedSVNodes);
				Assert.Same(navigator, host.Engine.Frame.ActiveView);

				Assert.False(host.Engine.CommandManager.IsCommandVisible(selectParent, true));
				host.Engine.CommandManager.ExecuteStandardCommand(selectParent, true);
				Assert.Equal(new[] { pou }, navigator.SelectedSVNodes);

				host.Engine.Frame.ActiveView = editor;
				host.Engine.CommandManager.ExecuteStandardCommand(selectParent, true);
				Assert.Equal(new[] { folder }, navigator.SelectedSVNodes);
			}
		}

		// With the split editor active, Window › Tool Window 1 hides its first pane and shows it again, Tool Window 2
		// its second; with a view without a splitter active both entries are hidden and running them does nothing.
		[Fact]
		public void TogglePaneHidesAndShowsThePanesOfTheActiveEditor()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "p.project"));
				MetaObjectStub pou = project.AddObject("POU", new TextObject("decl", "impl"));
				host.Engine.Projects.PrimaryProject = project;
				var editor = (IViewHasMovableSplitter)host.Engine.Frame.OpenEditorView(pou, TextEditorViewFactory.FactoryGuid, null);
				host.Engine.Frame.ActiveView = (IView)editor;
				DialogDriver.ClickMenu(frame, "Window", "Tool Window 1");
				Assert.Equal(MovableSplitterPosition.Left, editor.MovableSplitterPosition);
				DialogDriver.ClickMenu(frame, "Window", "Tool Window 1");
				Assert.Equal(MovableSplitterPosition.Center, editor.MovableSplitterPosition);
				DialogDriver.ClickMenu(frame, "Window", "Tool Window 2");
				Assert.Equal(MovableSplitterPosition.Right, editor.MovableSplitterPosition);
				DialogDriver.ClickMenu(frame, "Window", "Tool Window 2");
				Assert.Equal(MovableSplitterPosition.Center, editor.MovableSplitterPosition);

				host.Engine.Frame.ActiveView = host.Engine.Frame.OpenView(TextViewFactory.FactoryGuid, null);
				ToolStripMenuItem entry = DialogDriver.OpenMenu(frame, "Window", "Tool Window 1");
				Assert.False(entry.Available);
				((ToolStripMenuItem)entry.OwnerItem).HideDropDown();
				host.Engine.CommandManager.ExecuteStandardCommand(TypeGuidAttribute.FromObject(new ToggleFirstPaneCommand()).Guid, false);
				Assert.Equal(MovableSplitterPosition.Center, editor.MovableSplitterPosition);
			}
		}

		// Help › www.ELREVIA.com hands the address to the desktop's opener; with an argument nothing is opened.
		[Fact]
		public void WebCommandHandsTheAddressToTheDesktopOpener()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string bin = Path.Combine(host.Root, "bin");
				string opened = Path.Combine(host.Root, "opened.txt");
				Directory.CreateDirectory(bin);
				File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + opened + ".tmp' && mv '" + opened + ".tmp' '" + opened + "'\n");
				Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
				string path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
				try
				{
					Assert.Throws<BatchTooManyArgumentsException>(() => new www3sSoftwareComCommand().ExecuteBatch(new[] { "x" }));
					Assert.False(File.Exists(opened + ".tmp") || File.Exists(opened));

					DialogDriver.ClickMenu(frame, "Help", "www.ELREVIA.com");
					for (int i = 0; i < 200 && !File.Exists(opened); i++)
						Thread.Sleep(50);
					Assert.Equal("https://www.elrevia.com", File.ReadAllText(opened).Trim());
				}
				finally
				{
					Environment.SetEnvironmentVariable("PATH", path);
				}
			}
		}

		// The command manager lists the frame's six categories with their texts; each holds its commands.
		[Fact]
		public void CommandCategoriesAreRegisteredWithTheirCommands()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				var categories = host.Engine.CommandManager.Categories.Where(c => c.GetType().Assembly == typeof(MainForm).Assembly).ToArray();
				Assert.Equal(6, categories.Length);
				Assert.All(categories, c => Assert.False(string.IsNullOrEmpty(c.Text) || string.IsNullOrEmpty(c.Description)));
				Assert.Contains(host.Engine.CommandManager.GetCommands(WindowCommandCategory.Guid), c => c is FloatCommand);
				Assert.DoesNotContain(host.Engine.CommandManager.GetCommands(WindowCommandCategory.Guid), c => c is AboutCommand);
				Assert.Contains(host.Engine.CommandManager.GetCommands(HelpCommandCategory.Guid), c => c is AboutCommand);
			}
		}

		// The DPI adapter scales an option page once by the owner's auto-scale dimensions, and a given size alike.
		[Fact]
		public void DpiAdapterScalesAContainerOnce()
		{
			using (var host = new FrameHost())
			{
				host.Start();
				using (var form = new Form { AutoScaleMode = AutoScaleMode.Font, Font = new Font(FontFamily.GenericSansSerif, 12f) })
				{
					var page = new UserControl { AutoScaleMode = AutoScaleMode.None, Size = new Size(300, 130) };
					form.Controls.Add(page);
					SizeF dimensions = form.CurrentAutoScaleDimensions;
					Size size = new Size(300, 130);
					APEnvironment.DpiAdapter.AdaptControl(page, ref size);
					Size expected = new Size(300 * (int)dimensions.Width / 6, 130 * (int)dimensions.Height / 13);
					Assert.Equal(expected, size);
					Assert.Equal(new Size((int)Math.Round(300 * dimensions.Width / 6), (int)Math.Round(130 * dimensions.Height / 13)), page.Size);
					APEnvironment.DpiAdapter.AdaptControl(page);
					Assert.Equal(new Size((int)Math.Round(300 * dimensions.Width / 6), (int)Math.Round(130 * dimensions.Height / 13)), page.Size);
				}
				Assert.Throws<ArgumentNullException>(() => APEnvironment.DpiAdapter.AdaptControl(null));
			}
		}

		// F11 runs Full Screen through the keyboard customization; a shortcut of two usable commands warns through
		// the frame's message service and runs neither; Del in a focused text box goes to the text box, not to the
		// command it is assigned to; Esc in a tool view returns to the editor in front.
		[Fact]
		public void ShortcutsRunCommandsAndEditingKeysGoToTheFocusedTextBox()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				using (DialogDriver.Activate(frame))
				{
					Assert.True(KeyDown(frame, Keys.F11));
					Assert.True(host.Engine.Frame.FullScreen);
					Assert.True(KeyDown(frame, Keys.F11));
					Assert.False(host.Engine.Frame.FullScreen);

					frame.Customization.Keyboard.AssignShortcut(TypeGuidAttribute.FromObject(new OptionsCommand()).Guid, Shortcut.F11);
					string warning = null;
					DialogDriver.WhileShown<MessageBoxWithDetails>(() => Assert.True(KeyDown(frame, Keys.F11)), box =>
					{
						warning = DialogDriver.Find<TextBox>(box, "_textBox").Text;
						DialogDriver.PressEnter(box);
					});
					Assert.Equal(Strings.ShortcutConflict, warning);
					Assert.False(host.Engine.Frame.FullScreen);

					Project project = host.Engine.Projects.OpenProject(Path.Combine(host.Root, "p.project"));
					MetaObjectStub pou = project.AddObject("POU", new TextObject("decl", "impl"));
					host.Engine.Projects.PrimaryProject = project;
					IEditorView editor = host.Engine.Frame.OpenEditorView(pou, TextEditorViewFactory.FactoryGuid, null);
					IView tool = host.Engine.Frame.OpenView(TextViewFactory.FactoryGuid, null);
					host.Engine.Frame.ActiveView = tool;
					Application.DoEvents();
					TextBox text = (TextBox)tool.Control;
					text.Focus();
					Application.DoEvents();
					frame.Customization.Keyboard.AssignShortcut(TypeGuidAttribute.FromObject(new FullScreenCommand()).Guid, Shortcut.Del);
					Assert.True(KeyDown(frame, Keys.Delete));
					Assert.False(host.Engine.Frame.FullScreen);

					KeyDown(frame, Keys.Escape);
					Assert.Same(editor, host.Engine.Frame.ActiveView);
				}
			}
		}

		// F1 (through the frame's keyboard hook) shows the help of the hovered menu command, else of the active
		// dialog's page or, for a page without help, of the dialog, else the homepage; once a press, not again on its
		// release. The OEM value ContextSensitiveOnlineHelp2 = 2 lets F1 pass.
		[Fact]
		public void F1ShowsTheHelpOfTheHoveredCommandOrTheFocusedPage()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				List<string> shown = host.Engine.ShownHelpTopics;

				ToolStripMenuItem options = DialogDriver.OpenMenu(frame, "Tools", "Settings...");
				options.Select();
				options.Owner.Refresh();
				Application.DoEvents();
				PressF1(frame);
				((ToolStripMenuItem)options.OwnerItem).HideDropDown();
				Assert.Contains(shown.Last(), Topics(typeof(OptionsCommand)));

				DialogDriver.WhileShown<OptionsDialog>(() => DialogDriver.ClickMenu(frame, "Tools", "Settings..."), dialog =>
				{
					using (DialogDriver.Activate(dialog))
					{
						PressF1(dialog);
						Assert.Contains(shown.Last(), Topics(typeof(I18NOptionControl)));
						DialogDriver.Find<TreeTableView>(dialog, "_categoryList").Nodes[1].Selected = true;
						PressF1(dialog);
					}
				});
				Assert.Equal("elrevia.chm::/_cds_f_dlg_options.htm", shown.Last());

				PressF1(frame);
				Assert.Equal("", shown.Last());
				Assert.Equal(4, shown.Count);

				host.Engine.OEMCustomization.SetValue("Frame", "ContextSensitiveOnlineHelp2", 2);
				PressF1(frame);
				Assert.Equal(4, shown.Count);
			}
		}

		static bool IsFileDialog(Form form) { return form.GetType().Name == "DialogForm"; }

		static Button FileDialogButton(Form dialog, string stText) { return dialog.Controls.OfType<Button>().Single(b => b.Text == stText); }

		static Control Page(OptionsDialog dialog) { return DialogDriver.Find<Panel>(dialog, "_panel").Controls.Cast<Control>().Single(); }

		static string PageName(OptionsDialog dialog) { return DialogDriver.Find<Label>(dialog, "_categoryLabel").Text; }

		static void SelectCulture(ComboBox combo, string stName)
		{
			combo.SelectedItem = combo.Items.Cast<CultureComboBoxItem>().Single(i => i.Culture.Name == stName);
		}

		static string[] Topics(Type type)
		{
			return type.GetCustomAttributes(typeof(AssociatedOnlineHelpTopicAttribute), true).Cast<AssociatedOnlineHelpTopicAttribute>().Select(a => a.Topic).ToArray();
		}

		/// <summary>A key press as the message loop hands it to the frame's message filter.</summary>
		static bool KeyDown(MainForm frame, Keys key)
		{
			Message m = Message.Create(frame.Handle, 0x0100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
			return ((IMessageFilter)frame).PreFilterMessage(ref m);
		}

		/// <summary>F1 pressed and released in the form; the message loop hands the key messages to the thread's keyboard hook.</summary>
		static void PressF1(Form form) { DialogDriver.PressKey(form, 0xFFBE /* XK_F1 */); }
	}
}
