/*
 * Drives the Tools menu's import/export options dialog inside a FrameHost and checks the results
 * on disk and in the option values. Each test opens the dialog through ImportExport, whose
 * callback sets the radio buttons, file boxes and ticks and then presses OK. The first test
 * exports a value from one host and imports it into a second host with new folders, then restarts
 * to show that the import is kept. The second test reads the refused import and the declined
 * overwrite back from the engine's message log.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using Xunit;
using static PELTELOR.ElreVia.Frame.Tests.CustomizationTests;

namespace PELTELOR.ElreVia.Frame.Tests
{
	/// <summary>Tools › Export options over the stand-in's option storage.</summary>
	public class ImportExportOptionsTests
	{
		/// <summary>
		/// Matched against OptionNode.Option.Name in Tick, so it must equal the option's name
		/// exactly; it is the same text as the GUID FrameHost creates the frame by.
		/// </summary>
		const string FRAME_OPTIONS = "{F9E83065-701C-4cb4-90D4-DDC4C1FB8EB6}";

		[Fact]
		public void ExportedOptionsImportIntoAnotherSettingsFolder()
		{
			// The export file sits outside both hosts' Root folders because each FrameHost deletes
			// its Root on Dispose, and the file must outlive the first host.
			string stFolder = Path.Combine(Path.GetTempPath(), "elrevia-export-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(stFolder);
			string stFile = Path.Combine(stFolder, "mine.options.xml");
			try
			{
				using (var host = new FrameHost())
				{
					MainForm frame = host.Start();
					// Set before the export so that the file carries a value the second host can
					// be checked against.
					OptionsHelper.ProxyUri = "http://proxy.example:3128";
					ImportExport(frame, dialog =>
					{
						Find<RadioButton>(dialog, "_rbExport").Checked = true;
						Find<TextBox>(dialog, "_tbExportFile").Text = stFile;
						// With the file name entered but nothing ticked, OK is still disabled.
						Assert.False(Find<Button>(dialog, "_bOK").Enabled);
						Tick(dialog, FRAME_OPTIONS);
						Click(dialog, "_bOK");
					});
					Assert.True(File.Exists(stFile));
				}
				using (var host = new FrameHost())
				{
					MainForm frame = host.Start();
					// The second host has its own new folders, so the value set in the first host
					// is absent until the import.
					Assert.Null(OptionsHelper.ProxyUri);
					ImportExport(frame, dialog =>
					{
						Find<RadioButton>(dialog, "_rbImport").Checked = true;
						Find<TextBox>(dialog, "_tbImportFile").Text = stFile;
						Click(dialog, "_bOK");
					});
					Assert.Equal("http://proxy.example:3128", OptionsHelper.ProxyUri);
					// Restarting on the same folders checks that the imported value survives a new
					// start.
					host.Start();
					Assert.Equal("http://proxy.example:3128", OptionsHelper.ProxyUri);
				}
			}
			finally
			{
				Directory.Delete(stFolder, true);
			}
		}

		[Fact]
		public void ImportNeedsAnExistingFileAndExportAsksBeforeReplacingOne()
		{
			using (var host = new FrameHost())
			{
				MainForm frame = host.Start();
				string stMissing = Path.Combine(host.Root, "missing.options.xml");
				ImportExport(frame, dialog =>
				{
					Find<RadioButton>(dialog, "_rbImport").Checked = true;
					// In import mode, OK starts disabled before any file name is entered.
					Assert.False(Find<Button>(dialog, "_bOK").Enabled);
					Find<TextBox>(dialog, "_tbImportFile").Text = stMissing;
					Click(dialog, "_bOK");
				});
				// The message service records each message in its Log with a kind prefix, so the
				// error is checked there without a visible box.
				Assert.Contains("Error: " + string.Format(Strings.TheFile0ForImportingTheOptionsDoesNotExist, stMissing), host.Engine.MessageService.Log);

				// The prompt answers with its default, No: the file stays as it was.
				string stExisting = Path.Combine(host.Root, "existing.options.xml");
				File.WriteAllText(stExisting, "old");
				ImportExport(frame, dialog =>
				{
					Find<RadioButton>(dialog, "_rbExport").Checked = true;
					Find<TextBox>(dialog, "_tbExportFile").Text = stExisting;
					Tick(dialog, FRAME_OPTIONS);
					Click(dialog, "_bOK");
				});
				Assert.Contains("Prompt: " + string.Format(Strings.TheFile0ForExportingTheOptionsAlreadyExistsDoYouWantToOverrideIt, stExisting), host.Engine.MessageService.Log);
				Assert.Equal("old", File.ReadAllText(stExisting));
			}
		}

		/// <summary>Tools › Export options, then the steps on the dialog.</summary>
		static void ImportExport(MainForm frame, Action<ImportExportOptionsDialog> drive)
		{
			ToolStripMenuItem item = FindMenuItem(frame, Strings.ImportExportOptionsCommandName);
			// The click runs inside WhileShown so that drive can work on the dialog while it is
			// open.
			DialogDriver.WhileShown(() => item.PerformClick(), drive);
		}

		/// <summary>Ticks the option's check box, as a click on it does.</summary>
		static void Tick(ImportExportOptionsDialog dialog, string stOption)
		{
			TreeTableView options = Find<TreeTableView>(dialog, "_ttvOptions");
			// Walks every node below the model's sentinel; First throws if no option has this
			// name.
			ITreeTableNode node = AllNodes(options.Model.Sentinel).First(n => ((OptionNode)n).Option.Name == stOption);
			// Beginning an edit of column 0 toggles the node's check box.
			options.GetViewNode(node).BeginEdit(0);
		}
	}
}
