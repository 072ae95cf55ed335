/*
 * Shows a modal warning, error or question prompt with three buttons whose captions and returned
 * DialogResult values the caller can change before showing it. Each caption setter re-measures the
 * text and sets the button width to the text width plus 40 pixels, as the constructor does for the
 * designer captions. Each click handler assigns one of three stored results to DialogResult, which
 * ends the modal loop and becomes the value ShowDialog returns. HideContinueButton turns the
 * dialog into two buttons: it hides Retry and moves the Retry caption onto the Continue button,
 * whose handler then returns the retry result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.UI
{
    public partial class RetryContinueCancelDialogBox : SkinnedFormBase, IPromptDialog
    {
        #region Constructors
        public RetryContinueCancelDialogBox()
        {
            InitializeComponent();
            //auto resize of buttons
            Size buttonsize = TextRenderer.MeasureText(winButtonRetry.Text, winButtonRetry.Font);
            // Example: a caption measuring 52 pixels wide gives a 92-pixel button, so longer or
            // localized captions are not clipped.
            winButtonRetry.Width = buttonsize.Width + 40;

            Size buttonsize2 = TextRenderer.MeasureText(winButtonContinue.Text, winButtonContinue.Font);
            winButtonContinue.Width = buttonsize2.Width + 40;

            Size buttonsize3 = TextRenderer.MeasureText(winButtonCancel.Text, winButtonCancel.Font);
            winButtonCancel.Width = buttonsize3.Width + 40;

            this.Text = SimSkin.Current.AppName;
            // Keeps the designer caption so HideContinueButton can put it back after borrowing the
            // Retry caption.
            _continuetext = winButtonContinue.Text;
        }
        #endregion

        #region Properties
        public string Message
        {
            get { return labelInfo.Text; }
        }

        public string CancelButtonText
        {
            get { return winButtonCancel.Text; }
            set
            {
                winButtonCancel.Text = value;
                Size buttonsize = TextRenderer.MeasureText(winButtonCancel.Text, winButtonCancel.Font);
                winButtonCancel.Width = buttonsize.Width + 40;
            }
        }
        /// <summary>
        /// The defaults match each button's meaning: Retry for Retry, OK for Continue and Cancel
        /// for Cancel. Callers can remap any of them before showing the dialog.
        /// </summary>
        System.Windows.Forms.DialogResult _retryResult = System.Windows.Forms.DialogResult.Retry;

        public System.Windows.Forms.DialogResult RetryButtonResult
        {
            get { return _retryResult; }
            set { _retryResult = value; }
        }

        System.Windows.Forms.DialogResult _continueResult = System.Windows.Forms.DialogResult.OK;

        public System.Windows.Forms.DialogResult ContinueButtonResult
        {
            get { return _continueResult; }
            set { _continueResult = value; }
        }

        System.Windows.Forms.DialogResult _cancelResult = System.Windows.Forms.DialogResult.Cancel;

        public System.Windows.Forms.DialogResult CancelButtonResult
        {
            get { return _cancelResult; }
            set { _cancelResult = value; }
        }

        public string RetryButtonText
        {
            get { return winButtonRetry.Text; }
            set
            {
                winButtonRetry.Text = value;
                Size buttonsize = TextRenderer.MeasureText(winButtonRetry.Text, winButtonRetry.Font);
                winButtonRetry.Width = buttonsize.Width + 40;
            }
        }

        public string ContinueButtonText
        {
            get { return winButtonContinue.Text; }
            set
            {
                winButtonContinue.Text = value;
                Size buttonsize = TextRenderer.MeasureText(winButtonContinue.Text, winButtonContinue.Font);
                winButtonContinue.Width = buttonsize.Width + 40;
            }
        }

        /// <summary>
        /// Setting true relabels Continue with the Retry caption and hides Retry. Setting false
        /// restores the construction-time caption, not any later ContinueButtonText value, and
        /// shows Retry again.
        /// </summary>
        public bool HideContinueButton
        {
            get { return winButtonRetry.Visible; }
            set
            {
                if (value)
                {
                    ContinueButtonText = winButtonRetry.Text;
                    winButtonRetry.Visible = false;
                }
                else
                {
                    ContinueButtonText = _continuetext;
                    winButtonRetry.Visible = true;
                }
            }
        }

        public bool ShowOptionCheckbox
        {
            get { return checkBox1.Visible; }
            set
            {
                checkBox1.Visible = value;
            }
        }

        public string OptionCheckboxText
        {
            get { return checkBox1.Text; }
            set
            {
                checkBox1.Text = value;
            }
        }

        /// <summary>
        /// Read this after ShowDialog returns, and the box's checked state is kept whatever its
        /// visibility.
        /// </summary>
        public bool OptionChecked
        {
            get { return checkBox1.Checked; }
        }

        public enum DialogBoxIcon { Warning, Error, Question };
        private DialogBoxIcon _icon = DialogBoxIcon.Warning;

        public DialogBoxIcon Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                // The default Warning already matches the designer's warning32 image, so this
                // setter matters only on a change. Question draws the system question icon as a
                // bitmap instead of a resource image.
                switch (_icon)
                {
                    case DialogBoxIcon.Warning:
                        pictureBox1.Image = Properties.Resources.warning32;
                        break;
                    case DialogBoxIcon.Error:
                        pictureBox1.Image = Properties.Resources.critical32;
                        break;
                    case DialogBoxIcon.Question:
                        pictureBox1.Image = SystemIcons.Question.ToBitmap();
                        break;
                }
            }
        }

        public string InformationText
        {
            get { return labelInfo.Text; }
            set
            {
                labelInfo.Text = value;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// When Retry is hidden, this button stands in for it and returns the retry result.
        /// Otherwise it returns the continue result.
        /// </summary>
        private void winButtonContinue_Click(object sender, EventArgs e)
        {
            if (winButtonRetry.Visible == false)
            {
                this.DialogResult = _retryResult;
            }
            else
            {
                this.DialogResult = _continueResult;
            }
        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, but this assignment runs after
            // that, so CancelButtonResult decides the returned value.
            this.DialogResult = _cancelResult;
        }

        private void winButtonRetry_Click(object sender, EventArgs e)
        {
            this.DialogResult = _retryResult;
        }
        #endregion

        #region IPromptdialog Members

        /// <summary>
        /// These explicit interface members forward to the form's own DialogResult and modal
        /// ShowDialog, so callers can handle this and other prompts alike through IPromptDialog.
        /// </summary>
        DialogResult IPromptDialog.DialogResult
        {
            get { return DialogResult; }
        }

        DialogResult IPromptDialog.ShowDialog(IWin32Window win32Parent)
        {
            return ShowDialog(win32Parent);
        }
        #endregion

        private string _continuetext;

    }
}
