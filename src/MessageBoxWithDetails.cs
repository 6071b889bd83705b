/*
 * A modal dialog that looks like a standard message box but can add a Details button that calls
 * back into the caller. Show creates the form, has Initialize set the caption, message, icon,
 * button labels and results, and the accept and cancel choices, then shows it modally and disposes
 * it when it closes. Initialize only records which buttons act on Enter and Escape, and OnLoad
 * applies them, so Initialize must run before the form is shown. Clicking Details forwards to the
 * caller's handler with the caller's stored arguments and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	/// <summary>
	/// Zusammenfassung für MessageBoxWithDetails.
	/// </summary>
    [SuppressMessage("AP.Patterns", "Pat002", Justification="No F1 help required")]
    public partial class MessageBoxWithDetails : System.Windows.Forms.Form
	{
        /// <summary>
        /// Stored by Initialize and used by _detailsButton_Click; a null handler also hides the
        /// Details button.
        /// </summary>
        private EventHandler _detailsClickHandler;
        private EventArgs _detailsClickArgs;

        /// <summary>
        /// Chosen in Initialize from the button set and default button, and applied as AcceptButton
        /// and CancelButton in OnLoad. Either can stay null, for example when Button3 is the
        /// default in a two-button set.
        /// </summary>
        private Button _acceptButton;
        private Button _cancelButton;
        
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// The designer resources place the three buttons; Initialize gives them text and a
        /// DialogResult for each button set. In the OK layout only _button2 stays visible.
        /// </summary>
        private System.Windows.Forms.Button _button2;
        private System.Windows.Forms.Button _button1;
        private System.Windows.Forms.Button _button3;
        private System.Windows.Forms.Button _detailsButton;
        private System.Windows.Forms.PictureBox _pictureBox;
        private System.Windows.Forms.TextBox _textBox;

		public MessageBoxWithDetails()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
		}

        /// <summary>
        /// The result is the DialogResult of the button that closed the dialog. The using block
        /// disposes the form once ShowDialog returns or throws.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string stMessage, string stCaption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            using (MessageBoxWithDetails mb = new MessageBoxWithDetails())
            {
                mb.Initialize(stMessage, stCaption, buttons, icon, defaultButton, detailsClickHandler, detailsClickArgs);
                return mb.ShowDialog(owner);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The null checks leave the form without an accept or cancel button when Initialize
            // chose none.
            if (_acceptButton != null)
                this.AcceptButton = _acceptButton;
            if (_cancelButton != null)
                this.CancelButton = _cancelButton;

            // The following code is necessary to ensure that the dialog receives 
            // [Enter] and [Esc] keys even when this dialog is displayed from the 
            // Microsoft Word(R) Addin. Once the initial page is loaded you have to 
            // do a selection and focus peeking game to activate the AcceptButton.
            if (_acceptButton != null)
            {
                _acceptButton.Select();
                _acceptButton.Focus();
            }
        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
        }

        private void Initialize(string stMessage, string stCaption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            _detailsClickHandler = detailsClickHandler;
            _detailsClickArgs = detailsClickArgs;

            // Caption and message are used as given; only the Details label comes from the
            // localized strings.
            Text = stCaption;
            _textBox.Text = stMessage;
            _detailsButton.Text = Strings.Details;

            if (_detailsClickHandler == null)
                _detailsButton.Visible = false;

            // MessageBoxIcon.None, and any other value not listed, leaves the picture box as the
            // designer resources set it. Aliases such as Hand, Stop, Asterisk and Exclamation
            // share values with these cases and so map to them.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    _pictureBox.Image = System.Drawing.Bitmap.FromHicon(SystemIcons.Error.Handle);
                    break;
                case MessageBoxIcon.Information:
                    _pictureBox.Image = System.Drawing.Bitmap.FromHicon(SystemIcons.Information.Handle);
                    break;
                case MessageBoxIcon.Question:
                    _pictureBox.Image = System.Drawing.Bitmap.FromHicon(SystemIcons.Question.Handle);
                    break;
                case MessageBoxIcon.Warning:
                    _pictureBox.Image = System.Drawing.Bitmap.FromHicon(SystemIcons.Warning.Handle);
                    break;
            }

            // Set only for the two-button layouts that hide _button3, so that the remaining pair
            // is centred after the switch.
            bool bResize = false;
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    _button1.Text = Strings.Abort; _button1.DialogResult = DialogResult.Abort;
                    _button2.Text = Strings.Retry; _button2.DialogResult = DialogResult.Retry;
                    _button3.Text = Strings.Ignore; _button3.DialogResult = DialogResult.Ignore;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            _acceptButton = _button1;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            _acceptButton = _button2;
                            break;
                        case MessageBoxDefaultButton.Button3:
                            _acceptButton = _button3;
                            break;
                    }
                    // Escape gives Ignore here, whichever button Enter triggers.
                    _cancelButton = _button3;
                    break;
                // Enter and Escape both trigger the single OK button, so both return
                // DialogResult.OK.
                case MessageBoxButtons.OK:
                    _button1.Visible = false; // OK button right
                    _button2.Text = Strings.OK; _button2.DialogResult = DialogResult.OK;
                    _button3.Visible = false;
                    _acceptButton = _button2;
                    _cancelButton = _button2;
                    break;
                case MessageBoxButtons.OKCancel:
                    _button1.Text = Strings.OK; _button1.DialogResult = DialogResult.OK;
                    _button2.Text = Strings.Cancel; _button2.DialogResult = DialogResult.Cancel;
                    _button3.Visible = false;
                    bResize = true;
                    // Button3 has no case here, so choosing it leaves _acceptButton null and Enter
                    // triggers no button.
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            _acceptButton = _button1;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            _acceptButton = _button2;
                            break;
                    }
                    _cancelButton = _button2;
                    break;
                case MessageBoxButtons.RetryCancel:
                    _button1.Text = Strings.Retry; _button1.DialogResult = DialogResult.Retry;
                    _button2.Text = Strings.Cancel; _button2.DialogResult = DialogResult.Cancel;
                    _button3.Visible = false;
                    bResize = true;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            _acceptButton = _button1;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            _acceptButton = _button2;
                            break;
                    }
                    _cancelButton = _button2;
                    break;
                case MessageBoxButtons.YesNo:
                    _button1.Text = Strings.Yes; _button1.DialogResult = DialogResult.Yes;
                    _button2.Text = Strings.No; _button2.DialogResult = DialogResult.No;
                    _button3.Visible = false;
                    bResize = true;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            _acceptButton = _button1;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            _acceptButton = _button2;
                            break;
                    }
                    _cancelButton = _button2;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    _button1.Text = Strings.Yes; _button1.DialogResult = DialogResult.Yes;
                    _button2.Text = Strings.No; _button2.DialogResult = DialogResult.No;
                    _button3.Text = Strings.Cancel; _button3.DialogResult = DialogResult.Cancel;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            _acceptButton = _button1;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            _acceptButton = _button2;
                            break;
                        case MessageBoxDefaultButton.Button3:
                            _acceptButton = _button3;
                            break;
                    }
                    _cancelButton = _button3;
                    break;
            }

            // Keeps the designer gap between the two buttons and centres the pair on the form's
            // outer Width. Example: Width 400, _button1.Right 190, _button2.Left 200, button width
            // 80. The gap is 10, so _button1 moves to x = 200 - 5 - 80 = 115 (right edge 195) and
            // _button2 moves to x = 205. Top positions are unchanged.
            if (bResize)
            {
                int nButtonDistance = _button2.Left - _button1.Right;

                _button1.Location = new Point(Width / 2 - nButtonDistance / 2 - _button1.Width, _button1.Top);
                _button2.Location = new Point(Width / 2 + nButtonDistance / 2, _button2.Top);
            }
        }

        /// <summary>
        /// The sender passed on is the dialog, not the button, and the arguments are the ones given
        /// to Show rather than the click's own.
        /// </summary>
        private void _detailsButton_Click(object sender, EventArgs e)
        {
            if (_detailsClickHandler != null)
                _detailsClickHandler(this, _detailsClickArgs);
        }
    }
}
