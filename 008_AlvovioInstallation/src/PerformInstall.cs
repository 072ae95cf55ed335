/*
 * Installs, repairs, backs up and restores for the wizard, reporting only through events. Run
 * builds a work list of packages from the product collection and handles each in order.
 * ProcessPackage stops the NS services and IIS and runs Windows Installer. RegisterConfiguration
 * announces the package's configuration files through ModifyConfigurationEvent. Installed packages
 * are stacked so a failure or cancel can hand them to InstallRollbackEvent. The progress fields
 * are shared by install runs and recovery runs, and each run resets them at its start.
 */
namespace Alvovio.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Alvovio.Installation.Context;
    using Alvovio.Installation.Context.WizardProcess;
    using Alvovio.Installation.InstallClasses;
    using Alvovio.Installation.InstallClasses.ErrorHandling;
    using Alvovio.Installation.InstallClasses.Utils;
    using Alvovio.Installation.Logging;
    using Alvovio.Installation.Managers;
    using Alvovio.Installation.Model;
    using Alvovio.Installation.NSConfiguration;
    using Alvovio.Installation.Xml;

    /// <summary>
    /// The install engine: installs or repairs the packages of the selected products through
    /// Windows Installer, in the order of the product collection, and registers the products'
    /// configuration files for the configure step that follows. Progress, completion and failures
    /// reach the wizard only through the events below; a failed package rolls back the packages
    /// this run installed.
    /// </summary>
    public class PerformInstall
    {
        /// <summary>
        /// One install-session manager serves the instance: Run reinitializes its session before
        /// processing, and ProcessPackage registers each product with it.
        /// </summary>
        private readonly ProductInstallManager _packageInstallManager = new ProductInstallManager();
        /// <summary>
        /// Holds the packages this instance installed, last one on top, and Rollback drains it. A
        /// package is pushed only after its install succeeds, so a package whose install threw is
        /// not in it.
        /// </summary>
        private readonly Stack<Package> _installedThisRun = new Stack<Package>();
        /// <summary>
        /// Holds the packages that found another product of their upgrade code installed before
        /// they ran, and RegisterConfiguration uses it to type their configuration as an upgrade.
        /// Run clears neither this list nor the stack.
        /// </summary>
        private readonly List<Package> _upgradedPackages = new List<Package>();
        private readonly string _repositoryPath;
        /// <summary>
        /// Position is 1-based and is read together with the total by OnProgress. Install runs
        /// count packages and recovery runs count selections.
        /// </summary>
        private int _currentPackageIndex;
        private int _totalPackages;
        /// <summary>
        /// The headline of every progress event, set at the start of each run.
        /// </summary>
        private string _currentMessage = string.Empty;

        /// <summary>
        /// The values combine as bits: kPauseNSActivities | kStopIIS is 3 and asks for both.
        /// </summary>
        [Flags]
        public enum ServicesOperationFlags
        {
            kNone = 0,
            kStopIIS = 1,
            kPauseNSActivities = 2
        }

        #region Events
        /// <summary>
        /// Each event is raised synchronously on the calling thread and only when it has a
        /// subscriber. With no subscriber, a failure shows only in the log.
        /// </summary>
        public event EventHandler<InstallProgressEventArgs> InstallProgressEvent;
        public event EventHandler<InstallProgressEventArgs> InstallCompleteEvent;
        public event EventHandler<InstallErrorEventArgs> InstallErrorEvent;
        public event EventHandler<InstallErrorEventArgs> InstallCancelEvent;
        public event EventHandler<InstallRollbackEventArgs> InstallRollbackEvent;
        public event EventHandler<InstallConfigurationEventArgs> ModifyConfigurationEvent;
        public event EventHandler<ShutdownEventArgs> ShutdownRequestEvent;
        #endregion

        public PerformInstall()
        {
            // A null repository path becomes empty, so Path.Combine is never given null.
            _repositoryPath = SimApplicationContext.Current.ProductListingManager.PackageRepositoryPath ?? string.Empty;
            PostInstallUrl = string.Empty;
        }

        #region Properties
        /// <summary>
        /// Passed to every package as the BRAREZA property.
        /// </summary>
        public string InstallDir { get; set; }
        /// <summary>
        /// Passed as the WEBSITE property, and only when it is not empty.
        /// </summary>
        public string NSWebSite { get; set; }
        public string NSRootUrl { get; set; }
        /// <summary>
        /// Only selects the progress headline of an install.
        /// </summary>
        public bool IsCriticalUpdate { get; set; }

        /// <summary>
        /// Whether the download of the packages completed; nothing is installed without it.
        /// </summary>
        public bool InstallFilesReady { get; set; }

        /// <summary>
        /// Products that are not installed are passed over instead of installed (reconfiguration).
        /// </summary>
        public bool IgnoreNotInstalledProducts { get; set; }

        /// <summary>
        /// Products whose packages are installed already still get their configuration registered.
        /// </summary>
        public bool RegisterProcessedProductsForReconfiguration { get; set; }

        /// <summary>
        /// Install GUIDs of products to configure again once this session's products are in place.
        /// </summary>
        public List<Guid> ReconfigureProducts { get; set; }

        /// <summary>
        /// Read between packages and between selections, so the package or selection already
        /// running always finishes first.
        /// </summary>
        public bool ProcessingCancelled { get; set; }

        /// <summary>
        /// Set when the platform was installed, repaired or registered for configuration, so the
        /// configure step configures it.
        /// </summary>
        public bool ConfigureNSRequired { get; private set; }

        public string PostInstallUrl { get; private set; }

        /// <summary>
        /// Name and version of the platform of the current product listing.
        /// </summary>
        public static string PlatformNameAndVersion
        {
            get
            {
                var manager = SimApplicationContext.Current.ProductListingManager;
                // With no listing or no platform product, the result is an empty string, not null.
                Product platform = manager.ProductListing == null ? null : ProductListingManager.GetPlatform(manager.ProductListing.Products.Values);
                return platform == null ? string.Empty : platform.NameAndVersion;
            }
        }
        #endregion

        #region Install and repair
        public void InstallProducts(ProductsCollection components, List<Package> installedPackages, NsConfigureParameters configParams)
        {
            Run(components, installedPackages, configParams, false);
        }

        /// <summary>
        /// Repairs the installed packages of the products; without configParams nothing is
        /// registered for configuration.
        /// </summary>
        public void RepairProducts(ProductsCollection components, NsConfigureParameters configParams)
        {
            // A null installed-package list means the repaired packages are not reported back.
            Run(components, null, configParams, true);
        }

        private void Run(ProductsCollection components, List<Package> installedPackages, NsConfigureParameters configParams, bool repair)
        {
            // A repair always shows the repairing headline, whatever IsCriticalUpdate says.
            _currentMessage = repair ? UIStrings.Repairing_Software : IsCriticalUpdate ? UIStrings.Installing_Updates : UIStrings.Installing_Software;
            // Checked before anything else, so when the files are missing the error event is
            // raised and no services are touched.
            if (!InstallFilesReady)
            {
                LogActivity.ReportError("The package files are not ready; nothing is installed.");
                OnError(UIStrings.FailInstall);
                return;
            }

            var manager = SimApplicationContext.Current.ProductListingManager;
            var work = new List<KeyValuePair<Product, Package>>();
            foreach (Product product in components)
            {
                if (IgnoreNotInstalledProducts && !product.Installed)
                {
                    continue;
                }
                foreach (ProductComponentPackage component in product.ProductComponents.OfType<ProductComponentPackage>())
                {
                    Package package = component.GetEntity();
                    // A package enters the work list only if it exists, is marked to execute,
                    // shares at least one bit with the architecture filter, and is not the
                    // installer's own package, which UpgradeSIM handles. For example, filter 1 and
                    // architecture 2 share no bit, so the package is left out.
                    if (package != null && !package.DoNotExecute && (manager.PlatformFilter & package.PLArchitecture) != 0
                        && package.UpgradeCode != SimApplicationContext.SIMUpgradeCode)
                    {
                        work.Add(new KeyValuePair<Product, Package>(product, package));
                    }
                }
            }
            // The total counts the filtered list, and skipped packages still advance the position.
            // For example, the second of three packages reports 2 of 3 even when the first was
            // skipped.
            _totalPackages = work.Count;
            _currentPackageIndex = 0;
            _packageInstallManager.InitializeSession();

            MetricTransaction summary = SimApplicationContext.Current.MetricsLog.BeginTransaction(repair ? "repair products" : "install products", MetricCategory.Summary);
            using (SIMInstallOperationContext.GetContext())
            {
                foreach (var item in work)
                {
                    // A cancel rolls back what this run installed and then raises the cancel
                    // event. No completion event or history follows.
                    if (ProcessingCancelled)
                    {
                        Rollback();
                        if (InstallCancelEvent != null)
                        {
                            InstallCancelEvent(this, new InstallErrorEventArgs(UIStrings.FailInstall));
                        }
                        return;
                    }
                    _currentPackageIndex++;
                    Product product = item.Key;
                    Package package = item.Value;
                    bool installed = manager.PackageInstalled(package) == InstallState.kInstalled;
                    // Install mode processes packages that are not yet installed, and repair mode
                    // processes installed ones; comparing installed with repair selects both
                    // cases. For example, in install mode an installed package gives true against
                    // false, so the else branch decides its fate.
                    if (installed == repair)
                    {
                        try
                        {
                            ProcessPackage(product, package, repair);
                        }
                        catch (MsiErrorException e)
                        {
                            // The failure is logged and added to the wizard's fatal errors with
                            // the Windows Installer code, and it ends the run. An install rolls
                            // back this run's packages, a repair rolls back nothing, and no
                            // completion event is raised.
                            LogActivity.ReportError(string.Format("{0} failure of {1}: Windows Installer return code {2}; {3}",
                                repair ? "Repair" : "Install", package.FileName, e.ErrorCode, e.Error));
                            SimWizardContext.Current.WizardDetectedErrors.Add(new ProcessError
                            {
                                ErrorContent = e.ToString(),
                                ErrorDescription = repair
                                    ? string.Format(CultureInfo.CurrentCulture, UIStrings.Repair_Failed, package.NameAndVersion, e.ErrorCode)
                                    : string.Format(CultureInfo.CurrentCulture, "{0}: {1} ({2})", UIStrings.FailInstall, package.NameAndVersion, e.ErrorCode),
                                ErrorType = ProcessError.ProcessErrorType.kFatalError
                            });
                            if (!repair)
                            {
                                Rollback();
                            }
                            OnError(repair ? UIStrings.RepairFailed : UIStrings.FailInstall);
                            return;
                        }
                        // Only packages that were actually installed or repaired are added, not
                        // those merely registered for configuration.
                        if (installedPackages != null)
                        {
                            installedPackages.Add(package);
                        }
                    }
                    else if (!installed || !RegisterProcessedProductsForReconfiguration)
                    {
                        // In install mode, an installed package goes on to register its
                        // configuration only when RegisterProcessedProductsForReconfiguration is
                        // set. In repair mode, a package that is not installed is always skipped.
                        continue;
                    }

                    // Without configure parameters nothing is registered; their contents are not
                    // read here.
                    if (configParams != null)
                    {
                        RegisterConfiguration(product, package);
                    }
                }

                // A null ReconfigureProducts counts as empty, and unknown GUIDs are skipped. For
                // each listed product, only its installed packages are registered, whatever
                // configParams is.
                foreach (Guid productGuid in ReconfigureProducts ?? new List<Guid>())
                {
                    Product product = manager.GetProduct(productGuid);
                    if (product == null)
                    {
                        continue;
                    }
                    foreach (Package package in product.ProductComponents.OfType<ProductComponentPackage>().Select(c => c.GetEntity())
                        .Where(p => manager.PackageInstalled(p) == InstallState.kInstalled))
                    {
                        RegisterConfiguration(product, package);
                    }
                }
            }

            // History is saved for each product that had a package in the work list, whether that
            // package was processed or skipped.
            foreach (Product product in components.Where(p => work.Any(w => w.Key == p)))
            {
                HistoryData history = new HistoryData();
                history.WriteProduct(product, HistoryData.ActionType.install);
                history.Save();
            }
            SimApplicationContext.Current.MetricsLog.EndTransaction(summary);
            if (InstallCompleteEvent != null)
            {
                // Completion reports the total as both position and count, at 100 percent.
                InstallCompleteEvent(this, new InstallProgressEventArgs(UIStrings.Done, _totalPackages, _totalPackages, 100, string.Empty));
            }
        }

        /// <summary>
        /// Installs or repairs one package with services stopped.
        /// </summary>
        private void ProcessPackage(Product product, Package package, bool repair)
        {
            // Progress restarts at 0 for each package. Windows Installer progress fills in the
            // values in between, and 100 is sent only after success.
            OnProgress(0, package.NameAndVersion);
            _packageInstallManager.RegisterProduct(product, package.FileName);
            // The pre-install step runs only if the session manager knows the product once it has
            // been registered.
            ProductRemover installer = _packageInstallManager.LookupProduct(product.ProductGuid, package.FileName);
            if (installer != null)
            {
                installer.PerformPackagePreInstall();
            }

            MetricTransaction detail = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                string.Format("{0} of {1} ({2})", repair ? "repair" : "install", package.NameAndVersion, package.FileName),
                repair ? MetricCategory.Repair : MetricCategory.SIM, package.PackageCode, package.ProductGuid);
            // The "B" format gives the braced GUID. For example, InstallDir D:\Apps with site
            // Default gives RUNBYAIM=1 REBOOT=ReallySuppress BRAREZA="D:\Apps" WEBSITE="Default".
            // REBOOT=ReallySuppress keeps Windows Installer from restarting the machine.
            var msi = new Msi
            {
                Package = PackageFilePath(package),
                ProductCode = package.ProductCode.ToString("B"),
                Arguments = string.Format("RUNBYAIM=1 REBOOT=ReallySuppress BRAREZA=\"{0}\"{1}", InstallDir,
                    string.IsNullOrEmpty(NSWebSite) ? string.Empty : " WEBSITE=\"" + NSWebSite + "\"")
            };
            // A log is written only with verbose logging on and a log folder set. The subfolder is
            // created when missing, and the log is named after the package, for example
            // pkg.msi_install.log.
            if (SimApplicationContext.Current.EnableVerboseLogging && !string.IsNullOrEmpty(SimApplicationContext.LogFilesLocation))
            {
                DirectoryInfo logs = Directory.CreateDirectory(Path.Combine(SimApplicationContext.LogFilesLocation, repair ? "RepairLogs" : "InstallLogs"));
                msi.MsiLogFilePath = Path.Combine(logs.FullName, package.FileName + (repair ? "_repair.log" : "_install.log"));
            }
            msi.MsiProgressEvent += (sender, e) => OnProgress(e.PercentComplete, package.NameAndVersion);

            // NS activities are paused and the services and IIS stopped before every package, so
            // each package runs with them down.
            StopITMSServices("stop NS services", ServicesOperationFlags.kPauseNSActivities | ServicesOperationFlags.kStopIIS);
            LogActivity.ReportInfo(string.Format("Starting {0}: {1} {2}", repair ? "repair" : "install", msi.Package, msi.Arguments));
            try
            {
                if (repair)
                {
                    msi.RepairProduct(true, msi.Arguments);
                }
                else
                {
                    // Checked before InstallPackage, so it sees the products that were installed
                    // before this package ran.
                    if (OlderVersionInstalled(package))
                    {
                        _upgradedPackages.Add(package);
                    }
                    msi.InstallPackage();
                    // Pushed only after InstallPackage returns. A throw skips the push, the
                    // success log and the final progress.
                    _installedThisRun.Push(package);
                }
            }
            finally
            {
                // The metric is closed even when Windows Installer fails.
                SimApplicationContext.Current.MetricsLog.EndTransaction(detail);
            }
            LogActivity.ReportInfo(string.Format("{0} of {1} successful.", repair ? "Repair" : "Install", package.FileName));

            // The flag accumulates across packages: once set, it stays set for the instance.
            ConfigureNSRequired |= IsPlatformPackage(product, package);
            OnProgress(100, package.NameAndVersion);
        }

        /// <summary>
        /// Registers the configuration files the package names for the configure step: those of
        /// its Configuration table, resolved against the platform folder, or its own.
        /// </summary>
        private void RegisterConfiguration(Product product, Package package)
        {
            try
            {
                string msiPath = PackageFilePath(package);
                string prodConfig = MsiProps.ReadProperty(package.ProductCode, "ProductConfigFile");
                string prodUpgradeConfig = MsiProps.ReadProperty(package.ProductCode, "ProductConfigUpdateFile");
                string configDir;
                var files = new List<string>();
                // The property value "ConfigurationTable" means the file names come from the
                // package's Configuration table. The column is chosen by whether the product is an
                // update, and the names are resolved against the platform install folder.
                if (prodConfig == "ConfigurationTable")
                {
                    configDir = (string)SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir);
                    files = MsiProps.ReadConfigurationTable(msiPath, product.IsUpdate ? "ConfigUpgradeFile" : "ConfigFile");
                }
                else
                {
                    configDir = MsiProps.ReadConfigDir(package.ProductCode);
                    // For example, with product config a.xml and update config b.xml, an update
                    // product uses b.xml. With no update config set, it uses a.xml.
                    files.Add(!string.IsNullOrEmpty(prodUpgradeConfig) && product.IsUpdate ? prodUpgradeConfig : prodConfig);
                }
                // An update product is typed Update even if this run upgraded its package;
                // otherwise an upgraded package is typed Upgrade and any other Install.
                ConfigurationType type = product.IsUpdate ? ConfigurationType.Update
                    : _upgradedPackages.Contains(package) ? ConfigurationType.Upgrade : ConfigurationType.Install;
                // Empty or null names are dropped, and a null folder leaves the names relative.
                var info = files.Where(f => !string.IsNullOrEmpty(f))
                    .Select(f => new ConfigurationInfo(Path.Combine(configDir ?? string.Empty, f), type)).ToList();
                ConfigureNSRequired |= IsPlatformPackage(product, package);
                // When no file remains, no event is raised, but the platform flag above is still
                // set.
                if (info.Count > 0 && ModifyConfigurationEvent != null)
                {
                    ModifyConfigurationEvent(this, new InstallConfigurationEventArgs(InstallConfigurationEventArgs.InstallConfigurationAction.Add, package.ProductGuid, info));
                }
            }
            catch (MsiErrorException e)
            {
                // Only Windows Installer errors become a warning; any other exception reaches the
                // caller.
                LogActivity.ReportWarning(string.Format("No configuration read from {0}: {1}", package.FileName, e.Message));
            }
        }

        /// <summary>
        /// Hands the packages this run installed to the uninstall, last installed first.
        /// </summary>
        private void Rollback()
        {
            // With no subscriber the stack is left untouched.
            if (_installedThisRun.Count > 0 && InstallRollbackEvent != null)
            {
                // A stack enumerates top first, so reversing it and rebuilding keeps the last
                // installed package on top. For example, installs A, B and C give a stack that
                // pops C, B, A. Clearing the original means a second Rollback hands over nothing.
                var packages = new Stack<Package>(_installedThisRun.Reverse());
                _installedThisRun.Clear();
                InstallRollbackEvent(this, new InstallRollbackEventArgs(packages));
            }
        }

        /// <summary>
        /// Whether another product of the package's upgrade code is installed, which this package
        /// then upgrades.
        /// </summary>
        private static bool OlderVersionInstalled(Package package)
        {
            string related;
            // Walks the related products of the upgrade code by index until the call returns
            // non-zero. Any product code other than the package's own counts as another installed
            // version.
            for (uint index = 0; MsiProps.EnumRelatedProducts(package.UpgradeCode, index, out related) == 0; index++)
            {
                if (new Guid(related) != package.ProductCode)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsPlatformPackage(Product product, Package package)
        {
            // True when either the product is marked as the platform or the package carries the NS
            // upgrade code.
            return product.IsPlatform || package.UpgradeCode == SimApplicationContext.NSUpgradeCode;
        }

        private string PackageFilePath(Package package)
        {
            // For example, with no PackageLocation and repository R, pkg.msi resolves to
            // R\pkg.msi.
            return Path.Combine(string.IsNullOrEmpty(package.PackageLocation) ? _repositoryPath : package.PackageLocation, package.FileName);
        }

        private void OnProgress(double percent, string message)
        {
            if (InstallProgressEvent != null)
            {
                InstallProgressEvent(this, new InstallProgressEventArgs(_currentMessage, _currentPackageIndex, _totalPackages, percent, message));
            }
        }

        private void OnError(string message)
        {
            if (InstallErrorEvent != null)
            {
                InstallErrorEvent(this, new InstallErrorEventArgs(message));
            }
        }
        #endregion

        #region Backup and restore
        internal void BackupSettings(RecoveryContentCollection content)
        {
            RunRecovery(content, true);
        }

        internal void RestoreSettings(RecoveryContentCollection content)
        {
            RunRecovery(content, false);
        }

        /// <summary>
        /// Backs the selected settings up while the services run on; false when a selection could
        /// not be saved.
        /// </summary>
        internal bool BackupSettingsLight(RecoveryContentCollection content)
        {
            // All stops at the first false, and ProcessSelection returns false, so only the first
            // selection is tried. An empty collection gives true.
            return content.All(selection => ProcessSelection(selection, true));
        }

        /// <summary>
        /// Backs up or restores each selection with the services stopped, then starts the core
        /// services again; a cancel between selections ends the run.
        /// </summary>
        private void RunRecovery(RecoveryContentCollection content, bool backup)
        {
            _currentMessage = backup ? UIStrings.Backuping : UIStrings.RestoreKMS;
            _totalPackages = content.Count;
            _currentPackageIndex = 0;
            // The services are stopped once for the whole run, not once per selection.
            StopITMSServices(backup ? "back settings up" : "restore settings", ServicesOperationFlags.kPauseNSActivities | ServicesOperationFlags.kStopIIS);
            try
            {
                foreach (RecoveryContentSelection selection in content)
                {
                    // A cancel or a failed selection returns early, but the finally block below
                    // still runs.
                    if (ProcessingCancelled)
                    {
                        if (InstallCancelEvent != null)
                        {
                            InstallCancelEvent(this, new InstallErrorEventArgs(UIStrings.CancelBackupRestore));
                        }
                        return;
                    }
                    _currentPackageIndex++;
                    OnProgress(0, selection.ProviderName);
                    if (!ProcessSelection(selection, backup))
                    {
                        OnError(backup ? UIStrings.NS_BackupError : UIStrings.RestoreWarning);
                        return;
                    }
                    OnProgress(100, selection.ProviderName);
                }
            }
            finally
            {
                // Runs on completion, cancel, failure and exception alike, so the core services
                // and NS activities are resumed in every case.
                StartCoreServices(backup ? "resume after the backup" : "resume after the restore");
                ConfigureNS.SetPauseActivities(false);
            }
            // Reached only when every selection succeeded.
            if (InstallCompleteEvent != null)
            {
                InstallCompleteEvent(this, new InstallProgressEventArgs(backup ? UIStrings.Backup_Complete : UIStrings.Restore_Complete, _totalPackages, _totalPackages, 100, string.Empty));
            }
        }

        /// <summary>
        /// The settings are saved and put back by the NS platform's backup providers, which this
        /// machine does not have: every selection fails and says so.
        /// </summary>
        private static bool ProcessSelection(RecoveryContentSelection selection, bool backup)
        {
            LogActivity.ReportError(string.Format("{0} of '{1}' ({2}) failed: no backup provider of the NS platform is available.",
                backup ? "Backup" : "Restore", selection.ProviderName, selection.Repository));
            return false;
        }
        #endregion

        #region The installer's own upgrade
        /// <summary>
        /// Starts the installer's own package with msiexec and asks the application to end, so the
        /// upgrade can replace it; the console relaunches it (exit code 3).
        /// </summary>
        public void UpgradeSIM(ProductsCollection components)
        {
            // The first package carrying the installer's upgrade code, across all the products, is
            // chosen.
            Package package = components.SelectMany(p => p.ProductComponents.OfType<ProductComponentPackage>())
                .Select(c => c.GetEntity()).FirstOrDefault(p => p != null && p.UpgradeCode == SimApplicationContext.SIMUpgradeCode);
            if (package == null || !InstallFilesReady)
            {
                LogActivity.ReportError("No package of the installer to upgrade to.");
                OnError(UIStrings.FailInstall);
                return;
            }
            string arguments = string.Format("/i \"{0}\" /qn RUNBYAIM=1 REBOOT=ReallySuppress", PackageFilePath(package));
            LogActivity.ReportInfo("Starting the installer upgrade: msiexec.exe " + arguments);
            // msiexec is started without waiting for it, and the shutdown request follows at once.
            Process.Start(new ProcessStartInfo("msiexec.exe", arguments) { UseShellExecute = false, CreateNoWindow = true });
            if (ShutdownRequestEvent != null)
            {
                ShutdownRequestEvent(this, new ShutdownEventArgs(ApplicationReturnReason.SIMUpgrade));
            }
        }
        #endregion

        #region Services
        public static void StopITMSServices(string reason, ServicesOperationFlags flags)
        {
            LogActivity.ReportInfo("Stopping services to " + reason);
            // Activities are paused before the services stop, and IIS is stopped only when flagged
            // and installed.
            if ((flags & ServicesOperationFlags.kPauseNSActivities) != 0)
            {
                ConfigureNS.SetPauseActivities(true);
            }
            ServicesManager.StopITMSServices();
            if ((flags & ServicesOperationFlags.kStopIIS) != 0 && ConfigureNS.VerifyIISInstalled())
            {
                ConfigureNS.StopIIS();
            }
        }

        public static void StartCoreServices(string reason)
        {
            LogActivity.ReportInfo("Starting services to " + reason);
            ServicesManager.StartCoreServices();
        }

        public static void StartCoreServerServices(string reason)
        {
            LogActivity.ReportInfo("Starting services to " + reason);
            ServicesManager.StartCoreNSServices();
        }

        /// <summary>
        /// The patch package of a package: another package of the listing with the same product
        /// code and a later version.
        /// </summary>
        public static Package GetPatchPackage(Package package)
        {
            var listing = SimApplicationContext.Current.ProductListingManager.ProductListing;
            // Returns a different package with the same product code and a higher version, the
            // highest one winning. For example, for package 1.0 with 1.1 and 1.2 in the listing,
            // it returns 1.2. A version string that Version cannot parse throws.
            return listing.Products.Values.SelectMany(p => p.ProductComponents.OfType<ProductComponentPackage>()).Select(c => c.GetEntity())
                .Where(p => p != null && p != package && p.ProductCode == package.ProductCode && new Version(p.Version) > new Version(package.Version))
                .OrderByDescending(p => new Version(p.Version)).FirstOrDefault();
        }
        #endregion
    }
}
