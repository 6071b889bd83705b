/*
 * A fixed-size dialog that shows a caption, a message and two to six radio-button choices, with
 * OK, a Cancel button that can be disabled, and an optional Details button. Callers construct it,
 * then call Initialize before showing it. Initialize fills the six designer-made radio buttons in
 * order, and removes and disposes those that have no option. OnLoad caps the message panel's size
 * and centres the form. After the dialog closes, FinalSelection reads back the zero-based index of
 * the checked button.
 */
#define CODE_ANALYSIS
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ElreVia.Frame
{
    [SuppressMessage("AP.Patterns", "Pat002", Justification = "No F1 help required")]
    public partial class MultipleChoiceMessageBox : Form
    {
        public MultipleChoiceMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws on a null caption, message or options array, or on an option count outside two to
        /// six. A selection outside 0 to 5 silently becomes 0. A selection that is in range but
        /// past the last option leaves no button checked: with three options and 4, none starts
        /// checked.
        /// </summary>
        internal void Initialize(string stCaption, string stMessage, string[] options, int nInitialSelection, bool bCancellable, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            if (stCaption == null)
            {
                throw new ArgumentNullException("stCaption");
            }
            if (stMessage == null)
            {
                throw new ArgumentNullException("stMessage");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (options.Length < 2 || options.Length > 6)
            {
                throw new ArgumentException("There must be at least two and at most six options.");
            }
            if (nInitialSelection < 0 || nInitialSelection > 5)
            {
                nInitialSelection = 0;  // select first option by default
            }
            this.Text = stCaption;
            _messageTextLabel.Text = stMessage;
            // Slot i gets options[i] when it exists and null otherwise, and null makes
            // InitializeRadioButton drop that button. The Length checks keep shorter arrays from
            // throwing.
            InitializeRadioButton(_option1RadioButton, (0 < options.Length) ? options[0] : null, nInitialSelection == 0);
            InitializeRadioButton(_option2RadioButton, (1 < options.Length) ? options[1] : null, nInitialSelection == 1);
            InitializeRadioButton(_option3RadioButton, (2 < options.Length) ? options[2] : null, nInitialSelection == 2);
            InitializeRadioButton(_option4RadioButton, (3 < options.Length) ? options[3] : null, nInitialSelection == 3);
            InitializeRadioButton(_option5RadioButton, (4 < options.Length) ? options[4] : null, nInitialSelection == 4);
            InitializeRadioButton(_option6RadioButton, (5 < options.Length) ? options[5] : null, nInitialSelection == 5);
            _cancelButton.Enabled = bCancellable;
            _detailsClickHandler = detailsClickHandler;
            _detailsClickArgs = detailsClickArgs;
            // The Details button is shown only when a handler was supplied, so the click handler
            // below can invoke it without a null check.
            _detailsButton.Visible = (_detailsClickHandler != null);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Limits the message panel to three quarters of the working area of the screen that
            // holds the form. For example, a 1920x1040 area gives a maximum of 1440x780.
            Rectangle rcWindow = Screen.FromControl(this).WorkingArea;
            Size sizeMaximum = new Size(rcWindow.Width * 3 / 4, rcWindow.Height * 3 / 4);
            _mainPanel.MaximumSize = sizeMaximum;
            // Layout runs again so the scroll bar reflects the new cap before it is checked below.
            PerformLayout();
            // When the content overflows, the panel is scrolled to its end so the last option
            // buttons are in view.
            if (_mainPanel.VerticalScroll.Visible && _mainPanel.VerticalScroll.Enabled)
            {
                _mainPanel.VerticalScroll.Value = _mainPanel.VerticalScroll.Maximum;
            }
            CenterToScreen();
        }

        /// <summary>
        /// Checks the buttons in order and returns the index of the first checked one, or -1 when
        /// none is checked.
        /// </summary>
        internal int FinalSelection
        {
            get
            {
                if (_option1RadioButton.Checked)
                {
                    return 0;
                }
                if (_option2RadioButton.Checked)
                {
                    return 1;
                }
                if (_option3RadioButton.Checked)
                {
                    return 2;
                }
                if (_option4RadioButton.Checked)
                {
                    return 3;
                }
                if (_option5RadioButton.Checked)
                {
                    return 4;
                }
                if (_option6RadioButton.Checked)
                {
                    return 5;
                }
                return -1;
            }
        }

        /// <summary>
        /// Non-null text shows the button with the given checked state. Null clears, hides and
        /// unchecks it, so FinalSelection treats it as unchecked. The button is then taken out of
        /// the flow panel, so the remaining buttons close up, and disposed.
        /// </summary>
        private void InitializeRadioButton(RadioButton radioButton, string stText, bool bCheck)
        {
            if (stText != null)
            {
                radioButton.Text = stText;
                radioButton.Visible = true;
                radioButton.Checked = bCheck;
            }
            else
            {
                radioButton.Text = String.Empty;
                radioButton.Visible = false;
                radioButton.Checked = false;
                _mainPanel.Controls.Remove(radioButton);
                radioButton.Dispose();
            }
        }

        private void _detailsButton_Click(object sender, EventArgs e)
        {
            // Forwards the click to the caller's handler, with this form as sender and the
            // arguments given to Initialize.
            _detailsClickHandler.Invoke(this, _detailsClickArgs);
        }
    }
}
