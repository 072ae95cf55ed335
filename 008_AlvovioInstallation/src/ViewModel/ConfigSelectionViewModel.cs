/*
 * Holds one reconfiguration mode and exposes it as three booleans, each true only for its own
 * mode, so a view can bind one option to each. Init must run before Next or Cancel, since both
 * invoke the navigation callback it stores. Loaded copies the mode from the shared install manager
 * parameters and raises change notices, Next writes it back before moving on, and Unloaded does
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// Reconfiguration page: the user picks what to reconfigure (database, NS settings, or a
    /// settings repair); Next stores it in the install manager's NSReconfigurationParameters.
    /// </summary>
    public sealed class ConfigSelectionViewModel : IViewModel<ConfigSelectionViewModelType>
    {
        private Action<WizardStepEventArgs> _navigateWizard;

        public ConfigSelectionViewModel()
        {
            NextCommand = new SIMCommand(Next);
            CancelCommand = new SIMCommand(Cancel);
        }

        public SIMCommand NextCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        /// <summary>
        /// Setting this directly raises no change notice; only Loaded tells bindings that the three
        /// boolean views changed.
        /// </summary>
        public NSSettingsConfigurationMode SelectedMode { get; set; }

        public bool DatabaseConfig
        {
            get { return SelectedMode == NSSettingsConfigurationMode.kDatabaseConfig; }
            // A false value is ignored, so clearing one option never leaves the mode unset; the
            // mode changes only when another option is set true. The same holds for the two
            // properties below.
            set { if (value) SelectedMode = NSSettingsConfigurationMode.kDatabaseConfig; }
        }

        public bool SettingsConfig
        {
            get { return SelectedMode == NSSettingsConfigurationMode.kSettingsConfig; }
            set { if (value) SelectedMode = NSSettingsConfigurationMode.kSettingsConfig; }
        }

        public bool SettingsRepair
        {
            get { return SelectedMode == NSSettingsConfigurationMode.kSettingsRepair; }
            set { if (value) SelectedMode = NSSettingsConfigurationMode.kSettingsRepair; }
        }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(ConfigSelectionViewModelType type)
        {
            // Reading the shared parameters shows any earlier choice when the page is revisited;
            // names are passed as literals because CallerMemberName would supply "Loaded".
            SelectedMode = SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode;
            OnPropertyChanged("DatabaseConfig");
            OnPropertyChanged("SettingsConfig");
            OnPropertyChanged("SettingsRepair");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public async Task Next()
        {
            // Stored before navigating so the following step reads the chosen mode.
            SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode = SelectedMode;
            // The callback runs on a thread-pool thread through Task.Run rather than on the
            // caller's thread.
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
        }

        public async Task Cancel()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
