/*
 * Runs a caller-supplied long operation on the calling thread while a small progress window
 * reports on it. StartProgressAndShowDialog disables the owner form, sizes the window and hands
 * the operation a ProgressWrapper. The window stays hidden until the operation first reports a
 * task or progress through that wrapper, which then shows it over the owner. When the operation
 * returns, the window is closed and disposed, and the owner gets back its former Enabled state and
 * the focus. If the user asked to abort, the result passes through the abort handler before it is
 * returned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Frame
{
    [TypeGuid("33333333-29b5-46f5-b449-7c8fe6c0cfbc")]
    public class LengthyOperationWindow : Form, ILengthyOperationWindow
    {
        /// <summary>
        /// Used when no configuration is given or its DesiredWidth is zero, so a DesiredWidth of
        /// 600 gives 600 and 0 gives 514. DEFAULT_HEIGHT follows the same rule for DesiredHeight.
        /// </summary>
        private const int DEFAULT_WIDTH = 514;
        private const int DEFAULT_HEIGHT = 128;

        private Label _hintLabel;
        private ProgressControl localProgressControl;

        public LengthyOperationWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs lengthyAction synchronously and returns its result, or onAbort applied to that
        /// result when the progress control reports an abort. The using block disposes the window
        /// on every exit, so each instance serves a single call. owner must not be null, because
        /// its Enabled property is read and set unconditionally.
        /// </summary>
        public T StartProgressAndShowDialog<T>(Form owner,
                                               LengthyAction<IProgressCallback, T> lengthyAction, 
                                               AbortAction<T, T> onAbort,
                                               LengthyOperationWindowConfiguration optionalConfiguration = null)
        {
            using (this)
            {
                if (optionalConfiguration != null &&
                    optionalConfiguration.LocalizedHint != null)
                {
                    this._hintLabel.Text = optionalConfiguration.LocalizedHint;
                }

                ProgressWrapper callback = new ProgressWrapper(localProgressControl, 
                                                               this, 
                                                               owner);

                // The previous Enabled state is saved so that the finally block restores it rather
                // than forcing it on. Disabling the owner blocks its input while the operation
                // runs, even before the progress window appears.
                bool isOwnerOfLengthyOperationWindowEnabled = owner.Enabled;
                owner.Enabled = false;
                try
                {
                    // Size is set before the action runs because the window is shown from inside
                    // the action, on its first report.
                    Size = new Size(this.GetWidthToUse(optionalConfiguration), 
                                    this.GetHeightToUse(optionalConfiguration));

                    // If the action throws, Close is skipped, but the finally block still restores
                    // the owner and the using block disposes the window.
                    T lengthyOperationOutput = lengthyAction(callback);
                    Close();
                    // Aborting reflects the abort flag kept by the progress control, which
                    // InitializeComponent set to Abortable.
                    if (callback.Aborting)
                    {
                        return onAbort(lengthyOperationOutput);
                    }
                    return lengthyOperationOutput;
                }
                finally
                {
                    owner.Enabled = isOwnerOfLengthyOperationWindowEnabled;
                    owner.Focus();
                }
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LengthyOperationWindow));
            this.localProgressControl = new ProgressControl();
            this._hintLabel = new Label();
            this.SuspendLayout();
            // 
            // localProgressControl
            // 
            this.localProgressControl.Abortable = true;
            resources.ApplyResources(this.localProgressControl, "localProgressControl");
            this.localProgressControl.Name = "localProgressControl";
            this.localProgressControl.Style = ProgressBarStyle.Continuous;
            // 
            // _hintLabel
            // 
            resources.ApplyResources(this._hintLabel, "_hintLabel");
            this._hintLabel.Name = "_hintLabel";
            // 
            // LengthyOperationWindow
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this._hintLabel);
            this.Controls.Add(this.localProgressControl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LengthyOperationWindow";
            this.ShowIcon = false;
            this.ResumeLayout(false);
        }

        private sealed class ProgressWrapper : IProgressCallback
        {
            private readonly ProgressControl Control;
            private readonly Form _owningLengthyOperationWindow;
            private readonly Form _ownerOfLengthyOperationWindow;
            /// <summary>
            /// Remembers the last style that was not Marquee so it can be restored. Example: with
            /// the bar in Continuous, NextTask("a", 0, u) saves Continuous and switches to Marquee.
            /// A second call with a zero total leaves the saved value alone, and NextTask("b", 10,
            /// u) sets Continuous again.
            /// </summary>
            ProgressBarStyle _originalStyle = ProgressBarStyle.Continuous;

            public ProgressWrapper(ProgressControl control, 
                                   Form owningLengthyOperationWindow, 
                                   Form ownerOfLengthyOperationWindow)
            {
                // Only control is null-checked; the two forms are used later, when a report first
                // shows the window.
                Control = control ?? throw new ArgumentNullException("control");
                _owningLengthyOperationWindow = owningLengthyOperationWindow;
                _ownerOfLengthyOperationWindow = ownerOfLengthyOperationWindow;
            }

            /// <summary>
            /// Shows the progress window modelessly, owned by the owner form, on the first report;
            /// later reports find it visible and do nothing here.
            /// </summary>
            void ShowDialogIfNecessary()
            {
                if (!_owningLengthyOperationWindow.Visible)
                {
                    _owningLengthyOperationWindow.Show(_ownerOfLengthyOperationWindow);
                }
            }

            #region IProgressCallback Members

            public bool Abortable
            {
                get
                {
                    return Control.Abortable;
                }
                set
                {
                    Control.Abortable = value;
                }
            }

            public bool Aborting
            {
                get 
                { 
                    return Control.Aborting;
                }
            }

            /// <summary>
            /// Passed straight to the control; unlike the report methods, it does not show the
            /// window.
            /// </summary>
            public void Finish()
            {
                Control.Finish();
            }

            public void NextTask(string stTask, int nItemsTotal, string stItemsUnit)
            {
                this.ShowDialogIfNecessary();
                // A total of zero means progress cannot be counted, so the bar switches to Marquee
                // after saving the style in use, unless it is already Marquee. A nonzero total puts
                // the saved style back.
                if (nItemsTotal == 0)
                {
                    if (Control.Style != ProgressBarStyle.Marquee)
                    {
                        _originalStyle = Control.Style;
                    }
                    Control.Style = ProgressBarStyle.Marquee;
                }
                else
                {
                    Control.Style = _originalStyle;
                }   
                Control.NextTask(stTask, nItemsTotal, stItemsUnit);
            }

            public void TaskProgress(string stItem)
            {
                this.ShowDialogIfNecessary();
                Control.TaskProgress(stItem);
            }

            public void TaskProgress(string stItem, int nItemsCompletedIncrement)
            {
                this.ShowDialogIfNecessary();
                Control.TaskProgress(stItem, nItemsCompletedIncrement);
            }

            #endregion
        }

        private int GetWidthToUse(LengthyOperationWindowConfiguration optionalConfiguration)
        {
            if(optionalConfiguration == null)
            {
                return DEFAULT_WIDTH;
            }
            if(optionalConfiguration.DesiredWidth == 0)
            {
                return DEFAULT_WIDTH;
            }
            return optionalConfiguration.DesiredWidth;
        }

        private int GetHeightToUse(LengthyOperationWindowConfiguration optionalConfiguration)
        {
            if (optionalConfiguration == null)
            {
                return DEFAULT_HEIGHT;
            }
            if (optionalConfiguration.DesiredHeight == 0)
            {
                return DEFAULT_HEIGHT;
            }
            return optionalConfiguration.DesiredHeight;
        }
    }
}
