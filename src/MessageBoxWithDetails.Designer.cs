using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Frame
{
    public partial class MessageBoxWithDetails
	{
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

        #region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageBoxWithDetails));
			this._button2 = new System.Windows.Forms.Button();
			this._button1 = new System.Windows.Forms.Button();
			this._button3 = new System.Windows.Forms.Button();
			this._detailsButton = new System.Windows.Forms.Button();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._textBox = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _button2
			// 
			resources.ApplyResources(this._button2, "_button2");
			this._button2.Name = "_button2";
			this._button2.UseVisualStyleBackColor = true;
			// 
			// _button1
			// 
			resources.ApplyResources(this._button1, "_button1");
			this._button1.Name = "_button1";
			this._button1.UseVisualStyleBackColor = true;
			// 
			// _button3
			// 
			resources.ApplyResources(this._button3, "_button3");
			this._button3.Name = "_button3";
			this._button3.UseVisualStyleBackColor = true;
			// 
			// _detailsButton
			// 
			resources.ApplyResources(this._detailsButton, "_detailsButton");
			this._detailsButton.Name = "_detailsButton";
			this._detailsButton.UseVisualStyleBackColor = true;
			this._detailsButton.Click += new System.EventHandler(this._detailsButton_Click);
			// 
			// _pictureBox
			// 
			resources.ApplyResources(this._pictureBox, "_pictureBox");
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.TabStop = false;
			// 
			// _textBox
			// 
			this._textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this._textBox, "_textBox");
			this._textBox.Name = "_textBox";
			this._textBox.ReadOnly = true;
			// 
			// MessageBoxWithDetails
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._textBox);
			this.Controls.Add(this._pictureBox);
			this.Controls.Add(this._detailsButton);
			this.Controls.Add(this._button3);
			this.Controls.Add(this._button1);
			this.Controls.Add(this._button2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MessageBoxWithDetails";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
