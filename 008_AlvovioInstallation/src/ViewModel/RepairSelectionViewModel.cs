/*
 * Keeps the chosen repair mode in SelectedMode and exposes it as four booleans for radio buttons,
 * each true only when SelectedMode holds its mode. Loaded copies the current mode from
 * RepairModeSelectionManager and Next writes the choice back before moving on; Cancel writes
 * nothing, so the stored mode stays as it was.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// Repair page: the user picks how to repair (full repair, reconfigure, MSI repair, backup
    /// recovery); Next stores the choice for the steps that follow (RepairModeSelectionManager).
    /// </summary>
    public sealed class RepairSelectionViewModel : IViewModel<RepairSelectionViewModelType>
    {
        private Action<WizardStepEventArgs> _navigateWizard;

        public RepairSelectionViewModel()
        {
            NextCommand = new SIMCommand(Next);
            CancelCommand = new SIMCommand(Cancel);
        }

        public SIMCommand NextCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        /// <summary>
        /// Setting it raises no notification; Loaded raises the four boolean properties itself.
        /// </summary>
        public RepairSelectionMode SelectedMode { get; set; }

        public bool FullRepair
        {
            get { return SelectedMode == RepairSelectionMode.kFullRepair; }
            // A false value is ignored: a radio button is unchecked because another one was
            // checked, and that one's setter already changed SelectedMode. Setting one property
            // true makes the other three read false, since all four compare against the same
            // field.
            set { if (value) SelectedMode = RepairSelectionMode.kFullRepair; }
        }

        public bool Reconfigure
        {
            get { return SelectedMode == RepairSelectionMode.kReconfigure; }
            set { if (value) SelectedMode = RepairSelectionMode.kReconfigure; }
        }

        public bool MSIRepair
        {
            get { return SelectedMode == RepairSelectionMode.kMSIRepair; }
            set { if (value) SelectedMode = RepairSelectionMode.kMSIRepair; }
        }

        public bool BackupRecovery
        {
            get { return SelectedMode == RepairSelectionMode.kBackupRecovery; }
            set { if (value) SelectedMode = RepairSelectionMode.kBackupRecovery; }
        }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(RepairSelectionViewModelType type)
        {
            SelectedMode = RepairModeSelectionManager.GetCurrentMode();
            // The four booleans derive from SelectedMode, so each is announced after it is loaded.
            OnPropertyChanged("FullRepair");
            OnPropertyChanged("Reconfigure");
            OnPropertyChanged("MSIRepair");
            OnPropertyChanged("BackupRecovery");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public async Task Next()
        {
            // Stored before navigation so the next steps see the chosen mode.
            RepairModeSelectionManager.SetCurrentMode(SelectedMode);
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
