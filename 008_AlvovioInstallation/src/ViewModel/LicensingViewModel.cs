/*
 * Drives a wizard step that lists the product licenses applicable to the current mode, such as
 * Install, Upgrade, Package or DisasterRecovery. Loaded subscribes to the shared LicenseManager,
 * loads any pending disaster-recovery licenses, and then either refreshes or rebuilds the list
 * from cached data. Unloaded removes that subscription. LicensesChanged keeps the bound collection
 * in step with the manager's applicable licenses. Next runs mode-specific checks before moving the
 * wizard through the callback stored by Init, so Init must be called before Next, Back or Cancel.
 * Install lets the user pick license files, installs them and forces a refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Brareza.NS.Licensing;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;
using LicenseManager = Alvovio.Installation.Model.LicenseManager;

namespace Alvovio.Installation.ViewModel {
    public class LicensingViewModel : IViewModel<LicensingViewModelType>, INotifyPropertyChanged {

        /// <summary>
        /// Stored by Init and invoked by Next, Back and Cancel to move the wizard.
        /// </summary>
        private Action<WizardStepEventArgs> _navigateWizard;

        public LicensingViewModel() {
            InstallCommand = new SIMCommand(Install);
            RefreshCommand = new SIMCommand(Refresh);
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
        }

        #region Public Properties

        /// <summary>
        /// Bound list of the displayed licenses. It is updated in place so existing rows keep their
        /// positions.
        /// </summary>
        private readonly ObservableCollection<ProductLicense> _licenses = new ObservableCollection<ProductLicense>();
        public ObservableCollection<ProductLicense> Licenses {
            get { return _licenses; }
        }

        /// <summary>
        /// The trial part depends on the Trials count. With 0 trials it is empty, with 1 it uses
        /// the singular text, and with 2 or more it uses the plural text; the non-empty forms start
        /// with a comma. Package mode uses the added/applicable wording and every other mode uses
        /// the installed/applied wording.
        /// </summary>
        public string LicensingDescription {
            get {
                var trialsText = string.Empty;
                if (Trials == 1) {
                    trialsText = string.Format(", {0}", string.Format(UIStrings.Licensing_Desc_Trial, Trials));
                } else if (Trials > 1) {
                    trialsText = string.Format(", {0}", string.Format(UIStrings.Licensing_Desc_Trials, Trials));
                }
                return string.Format(UIStrings.Licensing_Desc, Type == LicensingViewModelType.Package ? string.Format(" ({0})", string.Format(UIStrings.Licensing_Desc_AddedApplicable, Total, trialsText, Applicable)) : string.Format(" ({0})", string.Format(UIStrings.Licensing_Desc_InstalledApplied, Total, trialsText, Applicable)));
            }
        }

        /// <summary>
        /// Counts every license the manager holds, while Applicable counts only the licenses shown
        /// in this step.
        /// </summary>
        public int Total {
            get { return LicenseManager.Instance.Licenses.Count; }
        }

        public int Trials {
            // Licenses of type DepPackage are counted as trials together with Trial licenses.
            get { return _licenses.Count(l => l.LicenseType == LicenseType.Trial || l.LicenseType == LicenseType.DepPackage); }
        }

        public int Applicable {
            get { return _licenses.Count; }
        }

        public bool RefreshEnabled {
            get { return _type != LicensingViewModelType.DisasterRecovery; }
        }

        public string InstallButtonText {
            get { return _type == LicensingViewModelType.DisasterRecovery ? UIStrings.Licensing_Load_Licenses : UIStrings.Licensing_Apply_Licenses; }
        }

        private LicensingViewModelType _type;
        public LicensingViewModelType Type {
            get { return _type; }
            // Setting Type raises only its own change event. RefreshEnabled and InstallButtonText
            // depend on the same field, so Loaded raises their events separately.
            private set {
                _type = value;
                OnPropertyChanged();
            }
        }

        public SIMCommand RefreshCommand { get; private set; }

        public SIMCommand InstallCommand { get; private set; }

        public SIMCommand NextCommand { get; private set; }

        public SIMCommand BackCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        public async Task Loaded(LicensingViewModelType type) {
            // Subscribe to License Manager
            LicenseManager.Instance.Subscribe(LicensesChanged);
            // Get Type
            Type = type;

            OnPropertyChanged("RefreshEnabled");
            OnPropertyChanged("InstallButtonText");

            // Load DR Licenses?
            if (LicenseManager.Instance.DisasterRecoveryMode) {
                // The flag is cleared before installing, so a later Loaded does not load the temp
                // folder again.
                LicenseManager.Instance.DisasterRecoveryMode = false;
                var diLicenseTempFolder = new DirectoryInfo(LicenseManager.Instance.LocalLicenseTempPath);
                // Every file in the license temp folder is passed by full path.
                await LicenseManager.Instance.InstallLicenses(diLicenseTempFolder.GetFiles().Select(x => x.FullName).ToList(), true);
            }
            // Package mode always refreshes. Other modes refresh only when the manager is marked
            // dirty, and otherwise rebuild the list from the manager's cached licenses.
            if (LicenseManager.Instance.Dirty || Type == LicensingViewModelType.Package) {
                await Refresh();
            } else {
                // Cached data, so just force an update - For DR
                LicensesChanged();
            }
        }

        public async Task Unloaded() {
            // Unsubscribe from License Manager
            LicenseManager.Instance.Unsubscribe(LicensesChanged);

            // The subscription is removed before the step closes, so later manager changes stop
            // updating this list.
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public async Task Init(Action<WizardStepEventArgs> navigateWizard) {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        private void LicensesChanged() {
            // A license counts as applicable only if its Count is above zero and it is marked
            // applicable.
            var applicableLicenses = LicenseManager.Instance.Licenses.Values.Where(l => l.Count > 0 && l.IsApplicable).ToList();

            // Process all existing Licenses
            for (var i = _licenses.Count - 1; i >= 0; i--) {
                var license = _licenses[i];
                var newLicense = applicableLicenses.FirstOrDefault(nl => nl.LicensingPolicyGuid == license.LicensingPolicyGuid);
                if (newLicense != null) {
                    // Licenses are matched by policy GUID. A changed license is replaced at the
                    // same index, and an equal one is left untouched so no collection change is
                    // raised for it.
                    if (!newLicense.Equals(license)) {
                        _licenses.RemoveAt(i);
                        _licenses.Insert(i, newLicense);
                    }
                } else {
                    _licenses.RemoveAt(i);
                }
            }

            // And copy new
            var newLicenses =
                applicableLicenses.Select(newLicense => new {newLicense, lic = _licenses.FirstOrDefault(l => l.LicensingPolicyGuid == newLicense.LicensingPolicyGuid)}).
                    Where(a => a.lic == null).
                    Select(a => a.newLicense);
            foreach (var license in newLicenses) {
                _licenses.Add(license);
            }
                
            OnPropertyChanged("LicensingDescription");
            }

        public async Task Refresh() {
            // The busy dialog is disposed when the refresh ends, including when it throws.
            using (BusyDialog.Get(UIStrings.LicenseCheck_Status_Running)) {
                await Refresh(true);
            }
        }

        public async Task Refresh(bool force) {
            // The license refresh runs on a worker thread. The list is then rebuilt after the
            // await, back on the calling context.
            await Task.Run(() => LicenseManager.Instance.RefreshLicenses(force, false));
            LicensesChanged();
            }

        public async Task Next() {
            if (Type == LicensingViewModelType.Install) {
                // Must not contain AUP that wont cover products
                var showUpdateCheckbox = false;

                // Two blank lines separate the warning text from the list of uncovered licenses.
                var containsLicensesWithNoAupCoverage = new StringBuilder();
                containsLicensesWithNoAupCoverage.AppendLine();
                containsLicensesWithNoAupCoverage.AppendLine();

                // Generate string of products that don't have active AUP
                foreach (var license in _licenses.Where(productLicense => !productLicense.AllowUpgrade)) {
                    containsLicensesWithNoAupCoverage.AppendLine(license.ToLocalizedString(true));
                    containsLicensesWithNoAupCoverage.AppendLine();
                    showUpdateCheckbox = true;
                }


                // Prompt user if this is the case
                if (showUpdateCheckbox && !SIMServices.ShowMessageBox(string.Format(UIStrings.License_AUP_Wont_Cover_Product, containsLicensesWithNoAupCoverage), SIMServices.MessageBoxType.WarningYesNo)) {
                    return;
                }
            }

            if (Type == LicensingViewModelType.Upgrade) {
                // Need to know if *none* of the products will get a product upgrade so display the "Nuclear Option!"

                // Are there any products with a valid Aup, if not throw up "Nuclear Option!"
                var upgradeCoverage = _licenses.Any(productLicense => productLicense.AllowProductUpgrade);

                if (!upgradeCoverage) {
                    SIMServices.ShowMessageBox(UIStrings.License_AUP_Wont_Cover_Any_Product, SIMServices.MessageBoxType.Warning);
                    return;
                }
            }

            if (Type == LicensingViewModelType.DisasterRecovery) {
                // This check uses all applicable licenses from the manager, not just the displayed
                // ones.
                var applicableLicenses = LicenseManager.Instance.Licenses.Values.Where(l => l.Count > 0 && l.IsApplicable).ToList();

                var confirmProductUpgradeCheck = SimLicenseContext.LicensingAllowsProductInstallationForOffBox(applicableLicenses);
                if (!confirmProductUpgradeCheck) {
                    // Show AUP message, if not turn around
                    var simLicenseContext = new SimLicenseContext(SimWizardContext.Current.InstallManager.ComponentsToInstall.ToList(), Guid.Empty);
                    var platform = ProductListingManager.GetPlatform(SimWizardContext.Current.InstallManager.ComponentsToInstall, true);
                    if (platform != null) {
                        var releaseTime = simLicenseContext.GetReleaseTimeForPlatform(platform.ProductInstallGuid);
                        // A known release time is shown in short date format. DateTime.MinValue
                        // selects the message without a date. When no platform is found, no
                        // message appears, but navigation is still blocked.
                        SIMServices.ShowMessageBox(releaseTime != DateTime.MinValue ? string.Format(UIStrings.License_AUP_Wont_Cover_OffboxUpgrade, releaseTime.ToString("d")) : UIStrings.License_AUP_Wont_Cover_OffboxUpgradeNoTime, SIMServices.MessageBoxType.Warning);
                    }
                    return;
                }
            }

            // The navigation callback is invoked on a thread-pool thread.
            await Task.Run(() => _navigateWizard.Invoke(WizardStepEventArgs.Next));
            }

        public async Task Back() {
            await Task.Run(() => _navigateWizard.Invoke(WizardStepEventArgs.Back));
        }

        public async Task Cancel() {
            await Task.Run(() => _navigateWizard.Invoke(WizardStepEventArgs.Cancel));
        }

        public async Task Install() {
            var licenseInstaller = new LicenseInstaller(Type);

            if (Type == LicensingViewModelType.DisasterRecovery) {
                // In disaster-recovery mode, the off-box installation check is applied to the
                // licenses being installed.
                licenseInstaller.LicensingValidationForInstall = SimLicenseContext.LicensingAllowsProductInstallationForOffBox;
            }

            var licenseFilesToInstall = licenseInstaller.InstallLicenses();
            // Returns without any change when the user picks no files.
            if (licenseFilesToInstall == null || licenseFilesToInstall.Count == 0) {
                return;
            }
            // The second argument is false for Package and DisasterRecovery modes and true for
            // every other mode.
            await LicenseManager.Instance.InstallLicenses(licenseFilesToInstall, Type != LicensingViewModelType.Package && Type != LicensingViewModelType.DisasterRecovery);
            // Forces a refresh without the busy dialog, then rebuilds the displayed list.
            await Refresh(true);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
