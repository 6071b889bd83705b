/*
 * Lets the user export a chosen set of options to a file, or import options from a file, through a
 * modal dialog owned by the frame window. The command depends on
 * APEnvironment.OptionStorage4OrNull: Enabled reports false while it is null, and ExecuteBatch
 * throws before opening any dialog in that case. After the dialog returns OK, its Path, IsExport
 * and CheckedOptions decide what happens. File existence is checked through AuthFile and the data
 * flows through AuthFileStream. Cancelling the dialog, declining to overwrite, or naming a missing
 * import file each end the command without touching the option storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Interfaces;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.Options;
using System.Windows.Forms;
using System.Drawing;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Frame
{
	[TypeGuid("{73C3E5EE-5D7E-425F-880D-04934C7CB323}")]
	[AssociatedOnlineHelpTopic("ELREVIA.chm::/_cds_cmd_import_export_options.htm")]
	public class ImportExportOptionsCommand : IStandardCommand
    {
        /// <summary>
        /// The batch path frame/options/import_export is also passed to the exception raised when
        /// option storage is missing.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "frame", "options", "import_export" };

		#region IStandardCommand members
		public string[] BatchCommand
        {
			get
			{
				return BATCH_COMMAND;
			}
        }
		#endregion

		#region ICommand members
        public Guid Category
        {
			get
			{
                return PreferencesCommandCategory.Guid;
			}
        }

        public string Name
        {
			get
			{
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsCommandName");
			}
        }

        public string Description
        {
			get
			{
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsCommandDescription");
			}
        }
		#endregion

		#region IStandardCommand members
        public Icon LargeIcon
        {
            get
            {
                // LargeIcon reuses SmallIcon, so both are null.
                return this.SmallIcon;
            }
        }

        public Icon SmallIcon
        {
            get
            {
                return null;
            }
        }

        public string ToolTipText
        {
            get
            {
                return this.Name;
            }
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }

        public bool IsVisible(bool bContextMenu)
        {
            return !bContextMenu;
        }

        public bool Enabled
        {
            get
            {
                // The check runs on every read, so the command turns enabled once the option
                // storage becomes available.
                return APEnvironment.OptionStorage4OrNull != null;
            }
        }

        public string[] CreateBatchArguments()
        {
            // No batch arguments are produced, and ExecuteBatch does not read its arguments
            // either.
            return new string[0];
        }

        public void ExecuteBatch(string[] arguments)
        {
            // This is the same null check as Enabled, raised here as a BatchExecutionException so
            // that a call without option storage fails before any dialog is shown.
            if (APEnvironment.OptionStorage4OrNull == null)
                throw new BatchExecutionException(BATCH_COMMAND, Strings.ThisCommandRequiresTheIOptionStorage4WhichIsNotAvailable);

            // The using block disposes the dialog once its values have been read, including on the
            // early returns below.
            using (ImportExportOptionsDialog dlg = new ImportExportOptionsDialog())
            {
                if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
                {
                    string fileName = dlg.Path;
                    if (dlg.IsExport)
                    {
                        // The selection is read before the overwrite prompt, but nothing is
                        // written if the user then declines.
                        IEnumerable<IExportableOption> checkedOptions = dlg.CheckedOptions;

                        if (AuthFile.Exists(fileName))
                        {
                            // The prompt defaults to No; only a No result stops the export, and
                            // any other answer goes on to write the file.
                            if (APEnvironment.MessageService.Prompt(String.Format(Strings.TheFile0ForExportingTheOptionsAlreadyExistsDoYouWantToOverrideIt, fileName), PromptChoice.YesNo, PromptResult.No, "ImportExportOptions_FileOverride") == PromptResult.No)
                                return;
                        }

                        // FileMode.Create truncates an existing file, so the prompt above is the
                        // only point where its old content can be kept.
                        using (AuthFileStream fs = new AuthFileStream(fileName, FileMode.Create))
                        {
                            APEnvironment.OptionStorage4OrNull.Export(checkedOptions, fs);
                        }
                    }
                    else
                    {
                        // A missing import file is reported as an error message and the method
                        // returns without opening a stream.
                        if (AuthFile.Exists(fileName) == false)
                        {
                            APEnvironment.MessageService.Error(String.Format(Strings.TheFile0ForImportingTheOptionsDoesNotExist, fileName), "ImportExportOptions_FileNotFound");
                            return;
                        }
                        using (AuthFileStream fs = new AuthFileStream(fileName, FileMode.Open))
                        {
                            // No selection from the dialog is passed on import, so the storage
                            // decides which options the file applies.
                            APEnvironment.OptionStorage4OrNull.Import(fs);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
