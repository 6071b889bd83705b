using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Frame
{
    /// <summary>
    /// Das Control stellt die Optionen für die Verwendung von Proxy Einstellungen dar.
    /// </summary>
    public class ProxyOptionControl : UserControl
    {
        /// <summary>
        /// Variable für das Passwort.
        /// </summary>
        private string _stPassword = String.Empty;

        /// <summary>
        /// Variable für die Change-Procedure, wenn die Proxy Einstellunegn geändert werden, werden sie nur bei <see cref="Save"/> geschrieben.
        /// </summary>
        private bool _bChanged;

        private System.ComponentModel.IContainer components;
        private Button btnEnterProxyCredentials;
        private CheckBox cbUseProxySettings;
        private Label lbProxyServer;
        private TextBox tbProxyServer;
        private TextBox tbProxyUser;
        private Label lbProxyUser;
        private Button btnGetProxyFromSystem;

        /// <summary>
        /// Initialisierung
        /// </summary>
        public ProxyOptionControl()
        {
            // The check box is still unchecked at this point, so every proxy control starts
            // disabled until OnLoad applies the stored values.
            InitializeComponent();
            SetControlsStatus();
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">
        /// The <see cref="T:System.EventArgs"/> instance containing the event data.
        /// </param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Setting Checked to true raises CheckedChanged, which sets _bChanged, so a page
            // loaded with the proxy on counts as changed before the user touches it.
            cbUseProxySettings.Checked = OptionsHelper.UseProxySettings;
            tbProxyServer.Text = OptionsHelper.ProxyUri;
            tbProxyUser.Text = OptionsHelper.ProxyUsername;
            _stPassword = OptionsHelper.ProxyPassword;
            // This runs again because the server text set above also decides whether the
            // credentials button is enabled.
            SetControlsStatus();
        }

        /// <summary>
        /// Saves the changes made on this option control.
        /// </summary>
        /// <param name="stMessage">
        /// A string variable to assign a potential error message to.
        /// </param>
        /// <param name="failedControl">
        /// A <see cref="Control"/>, used for failed input. The corresponding control should be referenced to by this parameter.
        /// </param>
        /// <returns>True, wenn die Einstellungen gespeichert sind.</returns>
        internal bool Save(ref string stMessage, ref Control failedControl)
        {
            // Only a toggle of the check box or a successful credentials dialog sets _bChanged.
            // Typing in the server box alone does not, so nothing is written then.
            if (_bChanged)
            {
                OptionsHelper.ProxyUri = tbProxyServer.Text;
                OptionsHelper.ProxyUsername = tbProxyUser.Text;
                // This is the stored password unless the credentials dialog succeeded while this
                // control existed.
                OptionsHelper.ProxyPassword = _stPassword;
                OptionsHelper.UseProxySettings = cbUseProxySettings.Checked;

                // The default proxy is replaced when the proxy is on and a server is given.
                // Otherwise the system's proxy takes its place again.
                if (OptionsHelper.UseProxySettings && !string.IsNullOrEmpty(OptionsHelper.ProxyUri))
                {
                    WebRequest.DefaultWebProxy = new WebProxy(OptionsHelper.ProxyUri);
                    // This must follow the assignment above, because DefaultWebProxy now returns
                    // the new instance that receives the credentials.
                    WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(OptionsHelper.ProxyUsername, OptionsHelper.ProxyPassword);
                }
                else
                    WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }
            // Always true. stMessage and failedControl are never assigned, so callers get back
            // what they passed in.
            return true;
        }

        /// <summary>
        /// Diese Methode wird aufgerufen um die <see cref="Authentication.PromptForPassword"/> Methode aufzurufen.
        /// </summary>
        /// <param name="sender">Impliziter System-Parameter, verwendet in <see cref="btnEnterProxyCredentials"/>.</param>
        /// <param name="e">Impliziter System-Parameter, verwendet in <see cref="btnEnterProxyCredentials"/>.</param>
        private void OnButtonEnterProxyCredentialsClick(object sender, EventArgs e)
        {
            string stServer = tbProxyServer.Text;
            string stUserName;
            string stPassword;

            if (!string.IsNullOrEmpty(stServer))
            {
                // The server text is the target name, so any stored Windows credential is keyed by
                // it. showAlways opens the dialog even when a credential exists, and saveAlways
                // stores it without a check box.
                if (Authentication.PromptForPassword(Handle, stServer, string.Format(Strings.ConnectTo, stServer), string.Format(Strings.ConnectToProxyServer, stServer), true, true, out stUserName, out stPassword))
                {
                    tbProxyServer.Text = stServer;
                    tbProxyUser.Text = stUserName;
                    _stPassword = stPassword;
                    _bChanged = true;

                    tbProxyServer.Text = stServer;
                    tbProxyUser.Text = stUserName;
                }
            }
            else
            {
                // An empty server box disables the button. Only a later text change or
                // SetControlsStatus enables it again.
                btnEnterProxyCredentials.Enabled = false;
            }
            
        }

        /// <summary>
        /// Diese Methode setzt den Status der Controls.
        /// </summary>
        private void SetControlsStatus()
        {
            tbProxyServer.Enabled = cbUseProxySettings.Checked;
            // A system proxy alone also enables the button, even while the server box is empty.
            btnEnterProxyCredentials.Enabled = cbUseProxySettings.Checked 
                && (!String.IsNullOrEmpty(ProxyInformation.GetDefaultWebProxy()) || !String.IsNullOrEmpty(tbProxyServer.Text));
            btnGetProxyFromSystem.Enabled = cbUseProxySettings.Checked;
        }

        /// <summary>
        /// Diese Methode wird aufgerufen um den Status zu setzen und um dann die Procedure zu starten.
        /// </summary>
        /// <param name="sender">Impliziter System-Parameter, verwendet in <see cref="cbUseProxySettings"/>.</param>
        /// <param name="e">Impliziter System-Parameter, verwendet in <see cref="cbUseProxySettings"/>.</param>
        private void OnUseProxySettingsCheckedChanged(object sender, EventArgs e)
        {
            SetControlsStatus();
            // This also fires when OnLoad sets the check box, not only on user input.
            _bChanged = true;
        }

        /// <summary>
        /// Diese Methode wird aufgerufen um den Status zu setzen.
        /// </summary>
        /// <param name="sender">Impliziter System-Parameter, verwendet in <see cref="tbProxyServer"/>.</param>
        /// <param name="e">Impliziter System-Parameter, verwendet in <see cref="tbProxyServer"/>.</param>
        private void OnProxyServerTextChanged(object sender, EventArgs e)
        {
            // This is the same rule as in SetControlsStatus, so both must be changed together.
            // Text changes do not set _bChanged.
            btnEnterProxyCredentials.Enabled = cbUseProxySettings.Checked 
                                               && (!String.IsNullOrEmpty(ProxyInformation.GetDefaultWebProxy()) || !String.IsNullOrEmpty(tbProxyServer.Text));
        }

        /// <summary>
        /// Diese Methode wird aufgerufen um die <see cref="ProxyInformation.GetDefaultWebProxy"/> Methode aufzurufen.
        /// </summary>
        /// <param name="sender">Impliziter System-Parameter, verwendet in <see cref="btnGetProxyFromSystem"/>.</param>
        /// <param name="e">Impliziter System-Parameter, verwendet in <see cref="btnGetProxyFromSystem"/>.</param>
        private void OnButtonGetProxyFromSystemClick(object sender, EventArgs e)
        {
            // GetDefaultWebProxy returns null when no proxy applies; the null is mapped to empty
            // here.
            string stProxy = ProxyInformation.GetDefaultWebProxy() ?? string.Empty;

            if (!string.IsNullOrEmpty(stProxy))
            {
                // An empty result leaves the current server text unchanged.
                tbProxyServer.Text = stProxy;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxyOptionControl));
            this.btnEnterProxyCredentials = new System.Windows.Forms.Button();
            this.cbUseProxySettings = new System.Windows.Forms.CheckBox();
            this.lbProxyServer = new System.Windows.Forms.Label();
            this.tbProxyServer = new System.Windows.Forms.TextBox();
            this.tbProxyUser = new System.Windows.Forms.TextBox();
            this.lbProxyUser = new System.Windows.Forms.Label();
            this.btnGetProxyFromSystem = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnEnterProxyCredentials
            // 
            resources.ApplyResources(this.btnEnterProxyCredentials, "btnEnterProxyCredentials");
            this.btnEnterProxyCredentials.Name = "btnEnterProxyCredentials";
            this.btnEnterProxyCredentials.UseVisualStyleBackColor = true;
            this.btnEnterProxyCredentials.Click += new System.EventHandler(this.OnButtonEnterProxyCredentialsClick);
            // 
            // cbUseProxySettings
            // 
            resources.ApplyResources(this.cbUseProxySettings, "cbUseProxySettings");
            this.cbUseProxySettings.Name = "cbUseProxySettings";
            this.cbUseProxySettings.UseVisualStyleBackColor = true;
            this.cbUseProxySettings.CheckedChanged += new System.EventHandler(this.OnUseProxySettingsCheckedChanged);
            // 
            // lbProxyServer
            // 
            resources.ApplyResources(this.lbProxyServer, "lbProxyServer");
            this.lbProxyServer.Name = "lbProxyServer";
            // 
            // tbProxyServer
            // 
            resources.ApplyResources(this.tbProxyServer, "tbProxyServer");
            this.tbProxyServer.BackColor = System.Drawing.SystemColors.Window;
            this.tbProxyServer.Name = "tbProxyServer";
            this.tbProxyServer.TextChanged += new System.EventHandler(this.OnProxyServerTextChanged);
            // 
            // tbProxyUser
            // 
            resources.ApplyResources(this.tbProxyUser, "tbProxyUser");
            this.tbProxyUser.BackColor = System.Drawing.SystemColors.Control;
            this.tbProxyUser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbProxyUser.Name = "tbProxyUser";
            this.tbProxyUser.TabStop = false;
            // 
            // lbProxyUser
            // 
            resources.ApplyResources(this.lbProxyUser, "lbProxyUser");
            this.lbProxyUser.Name = "lbProxyUser";
            // 
            // btnGetProxyFromSystem
            // 
            resources.ApplyResources(this.btnGetProxyFromSystem, "btnGetProxyFromSystem");
            this.btnGetProxyFromSystem.Name = "btnGetProxyFromSystem";
            this.btnGetProxyFromSystem.UseVisualStyleBackColor = true;
            this.btnGetProxyFromSystem.Click += new System.EventHandler(this.OnButtonGetProxyFromSystemClick);
            // 
            // ProxyOptionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnGetProxyFromSystem);
            this.Controls.Add(this.tbProxyUser);
            this.Controls.Add(this.lbProxyUser);
            this.Controls.Add(this.tbProxyServer);
            this.Controls.Add(this.lbProxyServer);
            this.Controls.Add(this.cbUseProxySettings);
            this.Controls.Add(this.btnEnterProxyCredentials);
            this.Name = "ProxyOptionControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
