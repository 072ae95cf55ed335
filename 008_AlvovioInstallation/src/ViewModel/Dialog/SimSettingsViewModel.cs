/*
 * Loads seven boolean options from the registry into bindable properties when the page appears,
 * lets the view edit them, and writes all of them back only when OK is pressed; Cancel leaves the
 * registry as it was. Init must run before either button, because both report to the wizard
 * through the callback it stores. Every setting passes through Read, so a missing or unparsable
 * value shows as an unchecked box.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    /// <summary>
    /// The installer's settings dialog (main window, Settings): logging options and the prompts
    /// the user can turn off, read from and saved to the registry (SimRegistry) on OK.
    /// </summary>
    public class SimSettingsViewModel : IViewModel<DefaultViewModelType>
    {
        /// <summary>
        /// Wizard navigation callback set by Init; the OK and Cancel handlers call it with no null
        /// check, so Init has to come first.
        /// </summary>
        private Action<WizardStepEventArgs> _navigateWizard;

        public SimSettingsViewModel()
        {
            OKCommand = new SIMCommand(OKButtonPressed);
            CancelCommand = new SIMCommand(CancelButtonPressed);
        }

        public SIMCommand OKCommand { get; private set; }
        public SIMCommand CancelCommand { get; private set; }

        public bool MsiVerboseLogging { get; set; }
        public bool EnablePerformanceLogging { get; set; }
        public bool PlTimerUpdateNotification { get; set; }
        public bool DisconnectedModeNotification { get; set; }
        public bool LicensingRestartServiceNotification { get; set; }
        public bool DependencyCheckedNotification { get; set; }
        public bool DependencyUncheckedNotification { get; set; }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(DefaultViewModelType type)
        {
            MsiVerboseLogging = Read(SimConfigurationSetting.MsiVerboseLogging);
            EnablePerformanceLogging = Read(SimConfigurationSetting.EnablePerformanceLogging);
            PlTimerUpdateNotification = Read(SimConfigurationSetting.PlTimerUpdateNotification);
            DisconnectedModeNotification = Read(SimConfigurationSetting.DisconnectedModeNotification);
            LicensingRestartServiceNotification = Read(SimConfigurationSetting.LicensingRestartServiceNotification);
            DependencyCheckedNotification = Read(SimConfigurationSetting.DependencyCheckedNotification);
            DependencyUncheckedNotification = Read(SimConfigurationSetting.DependencyUncheckedNotification);
            // The properties are plain auto-properties that raise nothing on set, so one
            // notification with a null name is raised, which tells WPF bindings that every
            // property on the object changed.
            OnPropertyChanged(null);
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public async Task OKButtonPressed()
        {
            SimRegistry.SetSimSetting(SimConfigurationSetting.MsiVerboseLogging, MsiVerboseLogging);
            SimRegistry.SetSimSetting(SimConfigurationSetting.EnablePerformanceLogging, EnablePerformanceLogging);
            SimRegistry.SetSimSetting(SimConfigurationSetting.PlTimerUpdateNotification, PlTimerUpdateNotification);
            SimRegistry.SetSimSetting(SimConfigurationSetting.DisconnectedModeNotification, DisconnectedModeNotification);
            SimRegistry.SetSimSetting(SimConfigurationSetting.LicensingRestartServiceNotification, LicensingRestartServiceNotification);
            SimRegistry.SetSimSetting(SimConfigurationSetting.DependencyCheckedNotification, DependencyCheckedNotification);
            SimRegistry.SetSimSetting(SimConfigurationSetting.DependencyUncheckedNotification, DependencyUncheckedNotification);
            // Navigation comes after all seven writes, so the next step already sees the saved
            // values.
            _navigateWizard(WizardStepEventArgs.Next);
            await TaskExtensions.Completed();
        }

        public async Task CancelButtonPressed()
        {
            // Nothing is written, so edits made in the dialog are dropped.
            _navigateWizard(WizardStepEventArgs.Cancel);
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Converts the stored value to text and parses it as a bool; any value that doesn't parse,
        /// including a missing one, yields false. For example "True" or "false" parse, while "1"
        /// fails TryParse and reads as false.
        /// </summary>
        private static bool Read(SimConfigurationSetting setting)
        {
            bool value;
            return bool.TryParse(Convert.ToString(SimRegistry.GetSimSetting(setting)), out value) && value;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
