/*
 * Dialog in which the user chooses between exporting and importing options and picks a file; in
 * export mode the user also ticks which exportable options to include. After it closes, the caller
 * reads IsExport, Path and CheckedOptions. The radio buttons, the file text boxes and the options
 * model's CheckedChanged all lead to UpdateOkButton, and the radio buttons and the model also lead
 * to UpdateImportExport. Together these enable the controls for the current mode and allow OK only
 * when the input for that mode is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
	[AssociatedOnlineHelpTopic("ELREVIA.chm::/_cds_cmd_import_export_options.htm")]
	public partial class ImportExportOptionsDialog : Form
	{
		private bool _bAllowOverride;


		public ImportExportOptionsDialog()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The options tree is filled only when the option storage supports IOptionStorage4,
			// with entries sorted by name. Subscribing to the model's CheckedChanged re-evaluates
			// OK whenever an option is ticked or unticked.
			IOptionStorage4 os = APEnvironment.OptionStorage as IOptionStorage4;
			if (os != null)
			{
				OptionsModel model = new OptionsModel(os.AllExportableOptions.OrderBy(o => o.Name));
				_ttvOptions.Model = model;
				model.CheckedChanged += OnImportExport_CheckedChanged;
			}
		}

		#region properties
		
		public bool IsExport
		{
			get { return _rbExport.Checked; }
		}

		public IEnumerable<IExportableOption> CheckedOptions
		{
			get { return this.Model.CheckedOptions; }
		}

		public string Path
		{
			// Reads the text box for the current mode, so a path typed in the other mode is
			// ignored.
			get { return _rbExport.Checked ? _tbExportFile.Text : _tbImportFile.Text; }
		}

		public bool AllowFileOverride
		{
			get { return _bAllowOverride; }
		}
		
		#endregion
		

		#region private helpers

		private void UpdateImportExport()
		{
			if (_rbExport.Checked)
			{
				_ttvOptions.Enabled = true;
				_tbExportFile.Enabled = true;
				_bExportFile.Enabled = true;
				_tbImportFile.Enabled = false;
				_bImportFile.Enabled = false;
			}
			else
			{
				_ttvOptions.Enabled = false;
				_tbExportFile.Enabled = false;
				_bExportFile.Enabled = false;
				_tbImportFile.Enabled = true;
				_bImportFile.Enabled = true;
			}
		}

		private void UpdateOkButton()
		{
			if (_rbExport.Checked)
			{
				// Example: export with a path set but no option ticked leaves OK disabled, while
				// import needs only a non-empty path.
				_bOK.Enabled = !string.IsNullOrEmpty(_tbExportFile.Text) && this.Model.HasCheckedOptions;
			}
			else
			{
				_bOK.Enabled = !string.IsNullOrEmpty(_tbImportFile.Text);
			}
		}

		#endregion
		

		#region event handlers
		/// <summary>
		/// Changing the mode fires this for both radio buttons, once for the one being unchecked
		/// and once for the one being checked. Both updates only read the current state, so running
		/// twice gives the same result.
		/// </summary>
		private void OnImportExport_CheckedChanged(object sender, EventArgs e)
		{
			UpdateImportExport();
			UpdateOkButton();
		}

		private void OnImportExport_TextChanged(object sender, EventArgs e)
		{
			UpdateOkButton();
		}

		private void OnOptionsItemChecked(object sender, ItemCheckedEventArgs e)
		{
			UpdateOkButton();
		}

		private void _bExportFile_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = Strings.Title_SelectExportFile;
				dlg.DefaultExt = "options.xml";
				dlg.Filter = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsFileFilter");
				dlg.FilterIndex = 0;
				// The save dialog does not ask for confirmation when an existing file is chosen.
				dlg.OverwritePrompt = false;

				if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
				{
					_tbExportFile.Text = dlg.FileName;
				}
			}
		}

		private void _bImportFile_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Title = Strings.Title_SelectImportFile;
				dlg.DefaultExt = "options.xml";
				dlg.Filter = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ImportExportOptionsFileFilter");
				dlg.FilterIndex = 0;

				if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
				{
					_tbImportFile.Text = dlg.FileName;
				}
			}
		}
		#endregion event handlers
		

		#region Private Helpers

		/// <summary>
		/// Typed view of the tree's model; it stays null if OnLoad found no IOptionStorage4.
		/// </summary>
		private OptionsModel Model
		{
			get { return (OptionsModel)_ttvOptions.Model; }
		}
		#endregion Private Helpers
		
	}
}
