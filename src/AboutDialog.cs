using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Frame
{
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_development_system.htm")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/About.htm")]
    [AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/About....htm")]
    public class AboutDialog : Form
    {
        private System.Windows.Forms.Label _profileLabel;
        private System.Windows.Forms.Label _copyrightLabel;
        private System.Windows.Forms.Button _dummyButton;
        private System.Windows.Forms.Panel _panel;
        private System.Windows.Forms.PictureBox _pictureBox;
        private System.ComponentModel.Container components;

        public AboutDialog()
        {
            InitializeComponent();

            // Bitness comes from pointer size: 8 bytes gives 64 and 4 gives 32. With extensions
            // the text reads like "Name + (64-bit)"; without them the marker slot stays empty
            // between the two spaces.
            _profileLabel.Text = String.Format("{0} {1} ({2}-bit)",
                                               APEnvironment.ProfileName,
                                               APEnvironment.Profile.HasExtensions() ? "+" : "",
                                               IntPtr.Size * 8);

            // The cast assumes the engine type's owning component is a plug-in component, and any
            // other type throws InvalidCastException from this constructor.
            string copyright = ((OwningPlugInComponent)APEnvironment.EngineTypeInfo.OwningComponent).PlugInInfo.Copyright;
            String[] copyrights = copyright.Split(new char[] { ',', '.' });
            StringBuilder text = new StringBuilder();
            // Empty pieces are dropped and each later non-empty piece starts a new line, with no
            // trimming: "A, B." splits into "A", " B" and "", and shows "A", then " B".
            for (int i = 0; i < copyrights.Length; i++)
            {
                if (i > 0 && !string.IsNullOrEmpty(copyrights[i]))
                    text.Append(Environment.NewLine);
                if (!string.IsNullOrEmpty(copyrights[i]))
                    text.Append(copyrights[i]);
            }

            _copyrightLabel.Text = text.ToString();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The OR keeps every style the base class already set.
                cp.ClassStyle |= 0x20000; // CS_DROPSHADOW
                return cp;
            }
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
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
            this._profileLabel = new System.Windows.Forms.Label();
            this._copyrightLabel = new System.Windows.Forms.Label();
            this._dummyButton = new System.Windows.Forms.Button();
            this._panel = new System.Windows.Forms.Panel();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Button buttonVersionInfo = new System.Windows.Forms.Button();
            System.Windows.Forms.Button buttonBuildInfo = new System.Windows.Forms.Button();
            this._panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonVersionInfo
            // 
            resources.ApplyResources(buttonVersionInfo, "button2");
            buttonVersionInfo.Name = "button2";
            buttonVersionInfo.UseVisualStyleBackColor = true;
            buttonVersionInfo.Click += new System.EventHandler(this.OnVersionInfoButtonClick);
            // 
            // buttonBuildInfo
            // 
            resources.ApplyResources(buttonBuildInfo, "button1");
            buttonBuildInfo.Name = "button1";
            buttonBuildInfo.UseVisualStyleBackColor = true;
            buttonBuildInfo.Click += new System.EventHandler(this.OnLicenseInfoButtonClick);
            // 
            // _profileLabel
            // 
            this._profileLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._profileLabel, "_profileLabel");
            this._profileLabel.Name = "_profileLabel";
            // 
            // _copyrightLabel
            // 
            this._copyrightLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._copyrightLabel, "_copyrightLabel");
            this._copyrightLabel.Name = "_copyrightLabel";
            // 
            // _dummyButton
            // 
            this._dummyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._dummyButton, "_dummyButton");
            this._dummyButton.Name = "_dummyButton";
            // 
            // _panel
            // 
            this._panel.BackColor = System.Drawing.Color.White;
            this._panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._panel.Controls.Add(buttonBuildInfo);
            this._panel.Controls.Add(buttonVersionInfo);
            this._panel.Controls.Add(this._profileLabel);
            this._panel.Controls.Add(this._copyrightLabel);
            this._panel.Controls.Add(this._pictureBox);
            resources.ApplyResources(this._panel, "_panel");
            this._panel.Name = "_panel";
            this._panel.Click += new System.EventHandler(this.OnClick);
            // 
            // _pictureBox
            // 
            resources.ApplyResources(this._pictureBox, "_pictureBox");
            this._pictureBox.Name = "_pictureBox";
            this._pictureBox.TabStop = false;
            this._pictureBox.Click += new System.EventHandler(this.OnClick);
            // 
            // AboutDialog
            // 
            this.AcceptButton = this._dummyButton;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.Black;
            this.CancelButton = this._dummyButton;
            this.Controls.Add(this._panel);
            this.Controls.Add(this._dummyButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowInTaskbar = false;
            this._panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Wired to both the panel and the picture box, so a click on either closes the dialog.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnVersionInfoButtonClick(object sender, EventArgs e)
        {
            DetailedAboutDialog dialog = new DetailedAboutDialog();
            Guid id = new Guid("{55068D38-C130-42B8-8C44-B2FDE855FB37}");
            // Restoring before the modal call and storing after it returns carries the dialog's
            // state over between openings under this Guid.
            DialogHelper.RestoreStateWithPosition(dialog, id);
            dialog.ShowDialog(this);
            DialogHelper.StoreState(dialog, id);
        }

        private void OnLicenseInfoButtonClick(object sender, EventArgs e)
        {
            LicenseInfoDialog dialog = new LicenseInfoDialog();
            Guid id = new Guid("{58848DD3-92BE-4340-91BE-1B55A3396B88}");
            DialogHelper.RestoreStateWithPosition(dialog, id);
            dialog.ShowDialog(this);
            DialogHelper.StoreState(dialog, id);
        }
    }
}
