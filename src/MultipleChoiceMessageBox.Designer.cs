using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Frame
{
    public partial class MultipleChoiceMessageBox : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _messageTextLabel;
        private System.Windows.Forms.RadioButton _option1RadioButton;
        private System.Windows.Forms.RadioButton _option2RadioButton;
        private System.Windows.Forms.RadioButton _option4RadioButton;
        private System.Windows.Forms.RadioButton _option3RadioButton;
        private System.Windows.Forms.RadioButton _option5RadioButton;
        private System.Windows.Forms.RadioButton _option6RadioButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _detailsButton;
        private System.Windows.Forms.Panel _leftPanel;
        private System.Windows.Forms.Panel _bottomPanel;
        private System.Windows.Forms.FlowLayoutPanel _mainPanel;
        private System.EventHandler _detailsClickHandler;
        private System.EventArgs _detailsClickArgs;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleChoiceMessageBox));
            this._messageTextLabel = new System.Windows.Forms.Label();
            this._option1RadioButton = new System.Windows.Forms.RadioButton();
            this._option2RadioButton = new System.Windows.Forms.RadioButton();
            this._option4RadioButton = new System.Windows.Forms.RadioButton();
            this._option3RadioButton = new System.Windows.Forms.RadioButton();
            this._option5RadioButton = new System.Windows.Forms.RadioButton();
            this._option6RadioButton = new System.Windows.Forms.RadioButton();
            this._cancelButton = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this._detailsButton = new System.Windows.Forms.Button();
            this._leftPanel = new System.Windows.Forms.Panel();
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._mainPanel = new System.Windows.Forms.FlowLayoutPanel();
            System.Windows.Forms.PictureBox pictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            this._leftPanel.SuspendLayout();
            this._bottomPanel.SuspendLayout();
            this._mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            pictureBox.Image = PELTELOR.ElreVia.Frame.Strings.Question;
            resources.ApplyResources(pictureBox, "pictureBox1");
            pictureBox.Name = "pictureBox1";
            pictureBox.TabStop = false;
            // 
            // _messageTextLabel
            // 
            resources.ApplyResources(this._messageTextLabel, "_messageTextLabel");
            this._messageTextLabel.Name = "_messageTextLabel";
            // 
            // _option1RadioButton
            // 
            resources.ApplyResources(this._option1RadioButton, "_option1RadioButton");
            this._option1RadioButton.Name = "_option1RadioButton";
            this._option1RadioButton.TabStop = true;
            this._option1RadioButton.UseVisualStyleBackColor = true;
            // 
            // _option2RadioButton
            // 
            resources.ApplyResources(this._option2RadioButton, "_option2RadioButton");
            this._option2RadioButton.Name = "_option2RadioButton";
            this._option2RadioButton.TabStop = true;
            this._option2RadioButton.UseVisualStyleBackColor = true;
            // 
            // _option4RadioButton
            // 
            resources.ApplyResources(this._option4RadioButton, "_option4RadioButton");
            this._option4RadioButton.Name = "_option4RadioButton";
            this._option4RadioButton.TabStop = true;
            this._option4RadioButton.UseVisualStyleBackColor = true;
            // 
            // _option3RadioButton
            // 
            resources.ApplyResources(this._option3RadioButton, "_option3RadioButton");
            this._option3RadioButton.Name = "_option3RadioButton";
            this._option3RadioButton.TabStop = true;
            this._option3RadioButton.UseVisualStyleBackColor = true;
            // 
            // _option5RadioButton
            // 
            resources.ApplyResources(this._option5RadioButton, "_option5RadioButton");
            this._option5RadioButton.Name = "_option5RadioButton";
            this._option5RadioButton.TabStop = true;
            this._option5RadioButton.UseVisualStyleBackColor = true;
            // 
            // _option6RadioButton
            // 
            resources.ApplyResources(this._option6RadioButton, "_option6RadioButton");
            this._option6RadioButton.Name = "_option6RadioButton";
            this._option6RadioButton.TabStop = true;
            this._option6RadioButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            // 
            // _detailsButton
            // 
            resources.ApplyResources(this._detailsButton, "_detailsButton");
            this._detailsButton.Name = "_detailsButton";
            this._detailsButton.UseVisualStyleBackColor = true;
            this._detailsButton.Click += new System.EventHandler(this._detailsButton_Click);
            // 
            // _leftPanel
            // 
            resources.ApplyResources(this._leftPanel, "_leftPanel");
            this._leftPanel.Controls.Add(pictureBox);
            this._leftPanel.Name = "_leftPanel";
            // 
            // _bottomPanel
            // 
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Controls.Add(this._detailsButton);
            this._bottomPanel.Controls.Add(this._okButton);
            this._bottomPanel.Controls.Add(this._cancelButton);
            this._bottomPanel.Name = "_bottomPanel";
            // 
            // _mainPanel
            // 
            resources.ApplyResources(this._mainPanel, "_mainPanel");
            this._mainPanel.Controls.Add(this._messageTextLabel);
            this._mainPanel.Controls.Add(this._option1RadioButton);
            this._mainPanel.Controls.Add(this._option2RadioButton);
            this._mainPanel.Controls.Add(this._option3RadioButton);
            this._mainPanel.Controls.Add(this._option4RadioButton);
            this._mainPanel.Controls.Add(this._option5RadioButton);
            this._mainPanel.Controls.Add(this._option6RadioButton);
            this._mainPanel.Name = "_mainPanel";
            // 
            // MultipleChoiceMessageBox
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._mainPanel);
            this.Controls.Add(this._leftPanel);
            this.Controls.Add(this._bottomPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MultipleChoiceMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            this._leftPanel.ResumeLayout(false);
            this._leftPanel.PerformLayout();
            this._bottomPanel.ResumeLayout(false);
            this._mainPanel.ResumeLayout(false);
            this._mainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
