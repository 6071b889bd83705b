/*
 * A message box that shows a message, a checked list of items and two result buttons, plus All,
 * None and an optional Details button. Initialize sets the caption and message, adds every item
 * checked and maps the PromptChoice to button texts and accept/cancel buttons. Clicking either
 * result button records a PromptResult for the current choice, snapshots every item's checked
 * state into Selection and closes the form. Result and Selection are meant to be read after the
 * form closes. Selection stays null if the form closes without a result button.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Frame
{
	[SuppressMessage("AP.Patterns", "Pat002", Justification="No F1 help required")]
	public class ExtMessageBox : System.Windows.Forms.Form
	{
        /// <summary>
        /// Set by Initialize and read by both result-button handlers to turn a click into a
        /// PromptResult.
        /// </summary>
        PromptChoice _choice;
        PromptResult _result;
        /// <summary>
        /// One entry per list item, in the order the items were passed to Initialize.
        /// </summary>
        bool[] _selection;
        EventHandler _detailsClickHandler;
        EventArgs _detailsClickArgs;

        #region Windows Forms Designer
		private System.Windows.Forms.Label _label;
		private System.Windows.Forms.CheckedListBox _listBox;
		private System.Windows.Forms.Button _button2;
		private System.Windows.Forms.Button _button1;
		private System.Windows.Forms.Button _allButton;
		private System.Windows.Forms.Button _noneButton;
        private System.Windows.Forms.Button _detailsButton;
        private System.Windows.Forms.ToolTip _toolTip1;
        private System.ComponentModel.IContainer components;
#endregion

		public ExtMessageBox()
		{
			#region Windows Forms Designer
			InitializeComponent();
			#endregion
		}

        #region Public Interface

        /// <summary>
        /// Items must be non-null. Caption, message and items are applied before the choice is
        /// checked, so an unsupported choice throws on a partly filled form.
        /// </summary>
        public void Initialize(string stCaption, string stMessage, object[] items, PromptChoice choice, PromptResult defaultResult, EventHandler detailsClickHandler, EventArgs detailsClickArgs)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            Text = stCaption;
            _label.Text = stMessage;
            // Must run after the label text is set, because the required height is measured from
            // that text.
            ResizeLabelIfNecesary();
            foreach (object item in items)
            {
                _listBox.Items.Add(item, true);
            }
            _choice = choice;
            switch (_choice)
            {
                case PromptChoice.AbortRetryIgnore:
                    throw new System.InvalidOperationException("AbortRetryIgnore not supported for extended message boxes.");
                // With a plain Ok choice only _button2 is shown, and OnButton2Click maps it to Ok.
                case PromptChoice.Ok:
                    _button1.Visible = false;
                    _button2.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "OK");
                    AcceptButton = _button2;
                    break;
                case PromptChoice.OkCancel:
                    _button1.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "OK");
                    _button2.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Cancel");
                    // defaultResult decides which key hits which button. With Ok, Enter triggers
                    // OK and Escape triggers Cancel. With any other value the two are swapped, so
                    // Enter triggers Cancel.
                    AcceptButton = (defaultResult == PromptResult.Ok) ? (IButtonControl)_button1 : _button2;
                    CancelButton = (defaultResult == PromptResult.Ok) ? (IButtonControl)_button2 : _button1;
                    break;
                case PromptChoice.RetryCancel:
                    _button1.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Retry");
                    _button2.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Cancel");
                    AcceptButton = (defaultResult == PromptResult.Retry) ? (IButtonControl)_button1 : _button2;
                    CancelButton = (defaultResult == PromptResult.Retry) ? (IButtonControl)_button2 : _button1;
                    break;
                case PromptChoice.YesNo:
                    _button1.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "Yes");
                    _button2.Text = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "No");
                    AcceptButton = (defaultResult == PromptResult.Yes) ? (IButtonControl)_button1 : _button2;
                    CancelButton = (defaultResult == PromptResult.Yes) ? (IButtonControl)_button2 : _button1;
                    break;
                case PromptChoice.YesNoCancel:
                    throw new System.InvalidOperationException("YesNoCancel not supported for extended message boxes.");
                default:
                    throw new System.InvalidOperationException("Unknown prompt choice.");
            }
            _detailsClickHandler = detailsClickHandler;
            _detailsClickArgs = detailsClickArgs;
            // The button is shown only when a handler exists, which keeps _detailsButton_Click
            // from invoking a null delegate.
            _detailsButton.Visible = (_detailsClickHandler != null);
        }

        /// <summary>
        /// The height of the label is set to a predefined value in the resource editor, but this value
        /// doesn't always fit the given text.
        /// This method checks if the label has to be resized and applies the necessary size change.
        /// </summary>
        private void ResizeLabelIfNecesary()
        {
            // Only grows the label, never shrinks it. For a label height of 26 and a needed height
            // of 40, the offset is 14: the label becomes 40, the list moves down 14 and loses 14
            // in height, so its bottom edge stays put.
            int necessaryHeight = GetLabelNecessaryHeight();
            if (necessaryHeight > _label.Height)
            {
                int offset = necessaryHeight - _label.Height;
                _label.Height += offset;
                _listBox.Top += offset;
                _listBox.Height -= offset;
            }
        }

        /// <summary>
        /// Calculates the actual height necessary to display all label's text.
        /// </summary>
        private int GetLabelNecessaryHeight()
        {
            using (Graphics graphics = CreateGraphics())
            {
                // Passing the label width makes the text wrap at that width, so the height covers
                // all wrapped lines. Rounding up turns 39.2 into 40, so the last line is not
                // clipped.
                SizeF textSize = graphics.MeasureString(_label.Text, _label.Font, _label.Width);
                return (int)Math.Ceiling(textSize.Height);
            }
        }

        public PromptResult Result
        {
            get
            {
                return _result;
            }
        }

        public bool[] Selection
        {
            get
            {
                return _selection;
            }
        }

        #endregion

        #region Overrides

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Private Methods

		private void UpdateSelection()
		{
			// A new array is built on each call, sized to the current item count. An empty list
			// gives an empty array.
			_selection = new bool[_listBox.Items.Count];
			for (int i = 0; i < _listBox.Items.Count; i++)
			{
				_selection[i] = _listBox.GetItemChecked(i);
			}
        }

        #endregion

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtMessageBox));
            this._label = new System.Windows.Forms.Label();
            this._listBox = new System.Windows.Forms.CheckedListBox();
            this._button2 = new System.Windows.Forms.Button();
            this._button1 = new System.Windows.Forms.Button();
            this._allButton = new System.Windows.Forms.Button();
            this._noneButton = new System.Windows.Forms.Button();
            this._detailsButton = new System.Windows.Forms.Button();
            this._toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // _label
            // 
            resources.ApplyResources(this._label, "_label");
            this._label.Name = "_label";
            // 
            // _listBox
            // 
            resources.ApplyResources(this._listBox, "_listBox");
            this._listBox.CheckOnClick = true;
            this._listBox.Name = "_listBox";
            this._listBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this._listBox_MouseMove);
            // 
            // _button2
            // 
            resources.ApplyResources(this._button2, "_button2");
            this._button2.Name = "_button2";
            this._button2.Click += new System.EventHandler(this.OnButton2Click);
            // 
            // _button1
            // 
            resources.ApplyResources(this._button1, "_button1");
            this._button1.Name = "_button1";
            this._button1.Click += new System.EventHandler(this.OnButton1Click);
            // 
            // _allButton
            // 
            resources.ApplyResources(this._allButton, "_allButton");
            this._allButton.Name = "_allButton";
            this._allButton.Click += new System.EventHandler(this.OnAllButtonClick);
            // 
            // _noneButton
            // 
            resources.ApplyResources(this._noneButton, "_noneButton");
            this._noneButton.Name = "_noneButton";
            this._noneButton.Click += new System.EventHandler(this.OnNoneButtonClick);
            // 
            // _detailsButton
            // 
            resources.ApplyResources(this._detailsButton, "_detailsButton");
            this._detailsButton.Name = "_detailsButton";
            this._detailsButton.UseVisualStyleBackColor = true;
            this._detailsButton.Click += new System.EventHandler(this._detailsButton_Click);
            // 
            // ExtMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this._detailsButton);
            this.Controls.Add(this._noneButton);
            this.Controls.Add(this._allButton);
            this.Controls.Add(this._button1);
            this.Controls.Add(this._button2);
            this.Controls.Add(this._listBox);
            this.Controls.Add(this._label);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExtMessageBox";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.ResumeLayout(false);
        }
		#endregion

        #region Event handler

        private void OnAllButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                // Suspends repainting while every item is changed, and the finally block makes
                // sure drawing resumes even if a call throws.
                _listBox.BeginUpdate();
                int iCount = _listBox.Items.Count;
                for (int i = 0; i < iCount; i++)
                {
                    _listBox.SetItemChecked(i, true);
                }
            }
            finally
            {
                _listBox.EndUpdate();
            }
        }

        private void OnNoneButtonClick(object sender, System.EventArgs e)
        {
            try
            {
                _listBox.BeginUpdate();
                int iCount = _listBox.Items.Count;
                for (int i = 0; i < iCount; i++)
                {
                    _listBox.SetItemChecked(i, false);
                }
            }
            finally
            {
                _listBox.EndUpdate();
            }
        }

        private void OnButton1Click(object sender, System.EventArgs e)
        {
            // Under the Ok choice _button1 is hidden. Any choice not listed hits Debug.Fail and
            // leaves _result at its earlier value.
            switch (_choice)
            {
                case PromptChoice.OkCancel:
                    _result = PromptResult.Ok;
                    break;
                case PromptChoice.RetryCancel:
                    _result = PromptResult.Retry;
                    break;
                case PromptChoice.YesNo:
                    _result = PromptResult.Yes;
                    break;
                default:
                    Debug.Fail(String.Empty);
                    break;
            }
            // Takes the snapshot before Close, so Selection reflects the check states at the
            // moment of the click.
            UpdateSelection();
            Close();
        }

        private void OnButton2Click(object sender, System.EventArgs e)
        {
            switch (_choice)
            {
                case PromptChoice.Ok:
                    _result = PromptResult.Ok;
                    break;
                case PromptChoice.OkCancel:
                    _result = PromptResult.Cancel;
                    break;
                case PromptChoice.RetryCancel:
                    _result = PromptResult.Cancel;
                    break;
                case PromptChoice.YesNo:
                    _result = PromptResult.No;
                    break;
                default:
                    Debug.Fail(String.Empty);
                    break;
            }
            UpdateSelection();
            Close();
        }

        private void _detailsButton_Click(object sender, EventArgs e)
        {
            // Passes this form as the sender with the arguments stored by Initialize.
            _detailsClickHandler(this, _detailsClickArgs);
        }

        private void _listBox_MouseMove(object sender, MouseEventArgs e)
        {
            // get item underneath mouse cursor
            string stItemText = null;
            // IndexFromPoint gives a negative index when the cursor is not over an item. In that
            // case the tooltip is cleared through the empty string below.
            int index = _listBox.IndexFromPoint(e.Location);
            if (index >= 0 && index < _listBox.Items.Count)
            {
                object item = _listBox.Items[index];
                if (item != null)
                {
                    stItemText = item.ToString();
                }
            }
            string stOldTip = _toolTip1.GetToolTip(_listBox);
            // Setting the tooltip only when the text changes avoids resetting it on every mouse
            // move over the same item.
            if (stItemText != stOldTip)
            {
                _toolTip1.SetToolTip(_listBox, stItemText ?? "");
            }
        }

        #endregion

    }
}
