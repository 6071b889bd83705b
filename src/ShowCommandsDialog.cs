/*
 * Builds the switches and options table models right after the designer layout exists; the OK
 * button only closes the dialog.
 */
using System;
using System.Windows.Forms;


namespace PELTELOR.ElreVia.Frame
{
	public partial class ShowCommandsDialog : Form
	{
		/// <summary>
		/// Initializes a new instance of the ShowCommandsDialog class.
		/// </summary>
		public ShowCommandsDialog()
		{
			InitializeComponent();
            // Must follow InitializeComponent, which creates the views it fills.
            Initialize();
		}

        public void Initialize()
        {
            _allSwitchesTreeTableView.Model = new SwitchesTreeTableModel();
            _allOptionsTreeTableView.Model  = new OptionsTreeTableModel();
        }

		private void _okButton_Click(object sender, System.EventArgs e)
		{
            Close();
		}
	}
}
