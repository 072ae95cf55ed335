/*
 * Backs a dialog that shows an error message with optional details, copies that text to the
 * clipboard, and can start a log viewer from the install directory. The caller sets ErrorMessage
 * and DetailsMessage as plain properties, and Loaded raises change notifications so the view picks
 * them up. The constructor presets the result to OK. Each command returns a completed task without
 * waiting on the work it starts.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    class ExtendedErrorViewModel : DialogViewModelBase
    {
        #region Fields and Properties

        /// <summary>
        /// The path is built once from the install directory read from the registry settings;
        /// LogViewerButtonEnabled reports whether that file exists.
        /// </summary>
        private readonly FileInfo _logViewerExecutable = new FileInfo(Path.Combine(
                (String) SimRegistry.GetSimSetting(SimSetting.InstallDir),
                "LogViewer2.exe"));

        public string ErrorMessage { get; set; }

        public bool ShowDetailsEnabled
        {
            get
            {
                // Details are offered only when there is detail text; Loaded re-announces this
                // because neither property notifies on its own.
                return !string.IsNullOrEmpty(DetailsMessage);
            }
        }

        public string DetailsMessage { get; set; }

        public bool LogViewerButtonEnabled
        {
            get
            {
                return _logViewerExecutable.Exists;
            }
        }

        public SIMCommand OKCommand { get; private set; }

        public SIMCommand CopyCommand { get; private set; }

        public SIMCommand ShowLogCommand { get; private set; }

        #endregion

        #region Constructor

        public ExtendedErrorViewModel()
        {
            // Preset result; OKButtonPressed only closes, leaving this value in place.
            DialogResult = DialogResult.OK;

            OKCommand = new SIMCommand(OKButtonPressed);
            CopyCommand = new SIMCommand(CopyToClipboardButtonPressed);
            ShowLogCommand = new SIMCommand(ShowLogButtonPressed);
        }

        #endregion

        #region Command

        public async Task OKButtonPressed()
        {
            Close();
            await TaskExtensions.Completed();
        }

        public async Task ShowLogButtonPressed()
        {
            // FileInfo caches the file's state, so Refresh updates it before the path is started.
            _logViewerExecutable.Refresh();
            Process.Start(_logViewerExecutable.FullName);
            await TaskExtensions.Completed();
        }

        public async Task CopyToClipboardButtonPressed()
        {
            // The clipboard needs a single-threaded apartment thread, so the copy runs on a new
            // STA thread; the command does not wait for it, and clipboard errors are swallowed so
            // a failed copy has no visible effect.
            Thread thread = new Thread(() =>
            {
                try
                {
                    // Copies the details when present, otherwise the plain error message.
                    System.Windows.Clipboard.SetText(string.IsNullOrEmpty(DetailsMessage) ? ErrorMessage : DetailsMessage, System.Windows.TextDataFormat.UnicodeText);
                }
                catch (ArgumentException)
                {
                }
                catch (System.Runtime.InteropServices.ExternalException)
                {
                }
            });

            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            await TaskExtensions.Completed();
        }

        #endregion

        #region Override

        public override async Task Init()
        {
            await TaskExtensions.Completed();
        }

        public override async Task Loaded()
        {
            OnPropertyChanged(nameof(LogViewerButtonEnabled));

            OnPropertyChanged(nameof(DetailsMessage));
            OnPropertyChanged(nameof(ShowDetailsEnabled));
            OnPropertyChanged(nameof(ErrorMessage));
            OnPropertyChanged("DetailsButtonText");

            await TaskExtensions.Completed();
        }

        public override async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        #endregion

        #region Private Methods

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override event PropertyChangedEventHandler PropertyChanged;


        #endregion
    }
}
