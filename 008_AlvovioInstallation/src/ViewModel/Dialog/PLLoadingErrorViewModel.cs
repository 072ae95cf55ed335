/*
 * Backs a dialog shown when loading a PL fails, offering to try again, choose a different one, or
 * use a local cached copy. The caller sets the display properties. Init resets the result and
 * preselects retry, and Loaded announces every property to the view. OK turns the checked option
 * into a DialogResult and closes; Cancel closes with the result left by Init. The advanced button
 * raises an event for the caller to handle.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Threading;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Dialog;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    class PLLoadingErrorViewModel : DialogViewModelBase
    {
        #region Events
        /// <summary>
        /// Raised with a null sender and null arguments, so handlers must not rely on either.
        /// </summary>
        public event EventHandler<EventArgs> AdvancedButtonClick;
        #endregion

        #region Fields and Properties

        public bool ShowLocalOption { get; set; }

        public bool ShowAdvancedButton { get; set; }

        public string AdvancedButtonText { get; set; }

        public string LocalPlFileInfo { get; set; }

        /// <summary>
        /// Joins the resource label and LocalPlFileInfo with a CRLF, so the file info appears on
        /// its own line under the label.
        /// </summary>
        public string UseLocalPLText
        {
            get
            {
                return PLLoadingErrorDlgResources.labelUseLocal + "\r\n" + LocalPlFileInfo;
            }
        }

        public string InfoMessage { get; set; }

        public bool TryAgainChecked { get; set; }

        public bool ChooseDifferentChecked { get; set; }

        public bool ChooseCachedChecked { get; set; }

        public SIMCommand AdvancedButtonCommand { get; private set; }

        public SIMCommand OKCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        #endregion

        #region Constructor

        public PLLoadingErrorViewModel()
        {
            OKCommand = new SIMCommand(OKButtonPressed);
            CancelCommand = new SIMCommand(CancelButtonPressed);
            AdvancedButtonCommand = new SIMCommand(AdvancedButtonPressed);
        }

        #endregion

        #region Command

        public async System.Threading.Tasks.Task AdvancedButtonPressed()
        {
            if (AdvancedButtonClick != null)
                AdvancedButtonClick(null, null);
            await TaskExtensions.Completed();
        }

        public async System.Threading.Tasks.Task OKButtonPressed()
        {
            // The checks run in order and are not exclusive, so if several flags are true the last
            // one wins: cached over different over retry; with none true the result stays Cancel
            // from Init.
            if (TryAgainChecked)
            {
                DialogResult = DialogResult.Retry;
            }

            if (ChooseDifferentChecked)
            {
                DialogResult = DialogResult.No;
            }

            if (ChooseCachedChecked)
            {
                DialogResult = DialogResult.Yes;
            }

            Close();
            await TaskExtensions.Completed();
        }

        public async System.Threading.Tasks.Task CancelButtonPressed()
        {
            Close();
            await TaskExtensions.Completed();
        }

        #endregion

        #region Override

        public override async System.Threading.Tasks.Task Init()
        {
            // Cancel is the default, so Cancel and OK without any checked option both report it;
            // retry is preselected.
            DialogResult = DialogResult.Cancel;
            TryAgainChecked = true;
            ChooseDifferentChecked = false;
            ChooseCachedChecked = false;

            await TaskExtensions.Completed();
        }

        public override async System.Threading.Tasks.Task Loaded()
        {
            // All these are plain auto-properties, so values set by the caller before Loaded reach
            // the view only through these calls.
            OnPropertyChanged(nameof(ShowLocalOption));
            OnPropertyChanged(nameof(ShowAdvancedButton));
            OnPropertyChanged(nameof(UseLocalPLText));
            OnPropertyChanged(nameof(InfoMessage));
            OnPropertyChanged(nameof(TryAgainChecked));
            OnPropertyChanged(nameof(ChooseDifferentChecked));
            OnPropertyChanged(nameof(ChooseCachedChecked));
            OnPropertyChanged(nameof(AdvancedButtonText));

            await TaskExtensions.Completed();
        }

        public override async System.Threading.Tasks.Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        #endregion

        #region Private Methods

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override event PropertyChangedEventHandler PropertyChanged;


        #endregion
    }
}
