/*
 * Modal dialog that lets the user pick commands from a panel limited by a caller-supplied filter.
 * Initialize hands the filter to the panel, and the OK button is enabled only while the panel
 * reports a selection. After the dialog closes, the caller reads the chosen Guids straight from
 * the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.Frame
{
    [AssociatedOnlineHelpTopic("ELREVIA.chm::/_cds_dlg_customize_menu.htm")]
    public class AddCommandDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private CommandPanel2 _commandPanel;

        public AddCommandDialog()
        {
            InitializeComponent();
        }

        internal void Initialize(CommandFilterHandler filter)
        {
            _commandPanel.Initialize(filter, true);
        }

        internal IEnumerable<Guid> SelectedCommandGuids
        {
            get { return _commandPanel.SelectedCommandGuids; }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            bool enabled = false;

            // Only checks whether the enumeration yields anything: the first Guid sets enabled and
            // breaks, so an empty selection leaves OK disabled.
            foreach (Guid guid in _commandPanel.SelectedCommandGuids)
            {
                enabled = true;
                break;
            }

            _okButton.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddCommandDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._commandPanel = new CommandPanel2();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _commandPanel
            // 
            resources.ApplyResources(this._commandPanel, "_commandPanel");
            this._commandPanel.Name = "_commandPanel";
            this._commandPanel.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // AddCommandDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(label1);
            this.Controls.Add(this._commandPanel);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddCommandDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
