/*
 * Builds the closing page of a wizard: on each load it copies the errors the wizard context
 * collected into a bindable list and records the page mode. The title is derived, never stored:
 * Message looks it up in the static mode table each time it is read, so every change to Type or
 * ActionFailed must be followed by a change notification for Message. Close hands
 * WizardStepEventArgs.Close to the callback given to Init.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.ErrorHandling;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// Last page of a wizard: tells whether the operation completed or failed and lists the
    /// errors and warnings the wizard collected; Close ends the wizard.
    /// </summary>
    public sealed class FinishViewModel : IViewModel<FinishViewModelType>
    {
        /// <summary>
        /// Page title on success and on failure, per mode.
        /// </summary>
        private static readonly Dictionary<FinishViewModelType, Tuple<string, string>> _titles = new Dictionary<FinishViewModelType, Tuple<string, string>>
        {
            { FinishViewModelType.kInstall, Tuple.Create(UIStrings.Installation_Complete, UIStrings.FailInstall) },
            { FinishViewModelType.kUninstall, Tuple.Create(UIStrings.Uninstall_Components, UIStrings.Uninstallation_Failed) },
            { FinishViewModelType.kRepair, Tuple.Create(UIStrings.Repair_Complete, UIStrings.RepairFailed) },
            { FinishViewModelType.kInstallUpdates, Tuple.Create(UIStrings.Installation_Complete, UIStrings.FailInstall) },
            { FinishViewModelType.kModify, Tuple.Create(UIStrings.Configuration_Complete, UIStrings.Configuration_Failed) },
            { FinishViewModelType.kCreatePackage, Tuple.Create(UIStrings.Complete, UIStrings.Package_Build_Failed) },
            { FinishViewModelType.kCriticalUpdate, Tuple.Create(UIStrings.Installation_Complete, UIStrings.FailInstall) },
            { FinishViewModelType.kCreateInstallList, Tuple.Create(UIStrings.Complete, UIStrings.Failed) },
            { FinishViewModelType.kConfigure, Tuple.Create(UIStrings.Configuration_Complete, UIStrings.Configuration_Failed) },
            { FinishViewModelType.kHotfixes, Tuple.Create(UIStrings.Installation_Complete, UIStrings.FailInstall) },
            { FinishViewModelType.kBackup, Tuple.Create(UIStrings.Backup_Complete, UIStrings.Failed) },
            { FinishViewModelType.kRestore, Tuple.Create(UIStrings.Restore_Complete, UIStrings.Failed) },
        };

        private Action<WizardStepEventArgs> _navigateWizard;
        /// <summary>
        /// Backs ActionFailed; Loaded never touches it, so it keeps whatever value it was last set
        /// to across loads.
        /// </summary>
        private bool _actionFailed;

        public FinishViewModel()
        {
            CloseCommand = new SIMCommand(Close);
        }

        public FinishViewModelType Type { get; private set; }

        public SIMCommand CloseCommand { get; private set; }

        /// <summary>
        /// Errors and warnings collected while the wizard ran.
        /// </summary>
        public ObservableCollection<ErrorItem> Errors { get; } = new ObservableCollection<ErrorItem>();

        public bool ActionFailed
        {
            get { return _actionFailed; }
            set
            {
                // Message is computed from this flag, so its binding is refreshed here as well as
                // the flag's own.
                _actionFailed = value;
                OnPropertyChanged();
                OnPropertyChanged("Message");
            }
        }

        public string Message
        {
            get
            {
                string title, help;
                GetPageTitleAndHelp(out title, out help, Type, ActionFailed);
                return title;
            }
        }

        /// <summary>
        /// Picks Item1 of the mode's pair on success and Item2 on failure; a mode missing from the
        /// table uses the kInstall pair. For example kBackup with failed true gives
        /// UIStrings.Failed, and kRepair with failed false gives UIStrings.Repair_Complete. The
        /// help text is always the same string as the title.
        /// </summary>
        public static void GetPageTitleAndHelp(out string title, out string helpText, FinishViewModelType mode, bool failed)
        {
            Tuple<string, string> titles;
            if (!_titles.TryGetValue(mode, out titles))
            {
                titles = _titles[FinishViewModelType.kInstall];
            }
            title = failed ? titles.Item2 : titles.Item1;
            helpText = title;
        }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(FinishViewModelType type)
        {
            // Type is set before Message is raised, since Message reads it.
            Type = type;
            // The list is rebuilt on every load, so showing the page again doesn't repeat entries.
            Errors.Clear();
            foreach (ProcessError error in SimWizardContext.Current.WizardDetectedErrors)
            {
                Errors.Add(new ErrorItem(error));
            }
            OnPropertyChanged("Message");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public async Task Close()
        {
            // The callback runs on a thread-pool thread, not the UI thread.
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Close));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
