/*
 * Backs the dialog shown once a package has been created. Its OK command can open Explorer on the
 * package path, then always closes with an OK result. Its display properties are plain
 * auto-properties that raise no change events of their own, so Loaded raises those events once so
 * the view reads the values set after construction.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog {
    internal class CreatedPackageViewModel : DialogViewModelBase {
        public override event PropertyChangedEventHandler PropertyChanged;
        public SIMCommand OKCommand { get; private set; }

        public string OpenLocationLabel { get; set; }
        public string Package { get; set; }
        public string InfoText { get; set; }
        public bool OpenLocation { get; set; }

        public CreatedPackageViewModel() {
            // The result is OK from the start, so it reads OK even before the OK command runs.
            DialogResult = DialogResult.OK;
            // Opening the package location is on unless the caller or view turns it off.
            OpenLocation = true;
            OKCommand = new SIMCommand(OKButtonPressed);
        }

        public async Task OKButtonPressed() {
            DialogResult = DialogResult.OK;
            // The package path is passed to Explorer as its argument. An empty or null path skips
            // this step, but the dialog still closes.
            if (OpenLocation && !string.IsNullOrEmpty(Package)) {
                Process.Start("explorer.exe", Package);
            }
            Close();
            await TaskExtensions.Completed();
        }

        public override async Task Init() {
            await TaskExtensions.Completed();
        }

        public override async Task Loaded() {
            // Setting these properties raises no event, so whatever values the caller set before
            // display reach the bindings only through these calls.
            OnPropertyChanged("OpenLocation");
            OnPropertyChanged("InfoText");
            OnPropertyChanged("OpenLocationLabel");
            await TaskExtensions.Completed();
        }

        public override async Task Unloaded() {
            await TaskExtensions.Completed();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
