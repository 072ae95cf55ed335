/*
 * Removes installed products and their Windows Installer packages, running their unconfiguration
 * first and repairing older versions of removed updates afterwards. UninstallProduct drives the
 * sequence. It gathers the candidate products, records dependents to reconfigure and builds a
 * deduplicated list of unconfigure items. It runs those items with IIS and core services up, then
 * stops the services and walks each product's components through UninstallProductSafe and
 * UninstallPackageSafe. The steps share state held in fields: the product being removed, the
 * progress counters, the unconfigure list and the repair candidates. One instance must therefore
 * run these calls in this order, and progress and failures reach callers through four events.
 */
namespace Alvovio.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.ServiceProcess;
    using Microsoft.Win32;
    using Alvovio.Installation.Context;
    using Alvovio.Installation.Context.WizardProcess;
    using Alvovio.Installation.InstallClasses;
    using Alvovio.Installation.InstallClasses.ErrorHandling;
    using static Alvovio.Installation.InstallClasses.MSIInterop;
    using Alvovio.Installation.InstallClasses.PL;
    using Alvovio.Installation.InstallClasses.Utils;
    using Alvovio.Installation.Logging;
    using Alvovio.Installation.Xml;

    /// <summary>
    /// Holds per-run state. GenerateUnconfigureList and the start of UninstallProduct reset the
    /// list-based state, while _currentPackageIndex is only ever incremented or decremented here
    /// and is never reset.
    /// </summary>
    internal class PerformUninstall
    {
        /// <summary>
        /// Denominator for uninstall progress. UninstallProduct sets it to the unconfigure item
        /// count, and UninstallPackages sets it to the stack size.
        /// </summary>
        private int _totalUninstallPackages;
        /// <summary>
        /// Numerator for uninstall progress. It advances once per executed MSI pass and steps back
        /// on a retry, so both passes of a retried package report the same index.
        /// </summary>
        private int _currentPackageIndex;
        /// <summary>
        /// Set by the UnconfigTask Completed handler and polled by DoUnconfigure; it is cleared
        /// before each task starts.
        /// </summary>
        private bool _completed;
        /// <summary>
        /// Static, so every instance shares it. It holds the Msi currently running so that a
        /// finally block can detach the progress handler from that same object.
        /// </summary>
        private static Msi msi;
        
        /// <summary>
        /// Remover manager to manage all extended removers
        /// </summary>
        private readonly ProductUninstallManager _packageRemoveManager = new ProductUninstallManager();
        /// <summary>
        /// Backs NSRootUrl, which DoUnconfigure passes to every UnconfigTask. It stays empty unless
        /// a caller sets it before UninstallProduct runs.
        /// </summary>
        private string _webSvcUrl = string.Empty;

        #region Events
        /// <summary>
        /// Raised with a stage text, an index, a total, a percent and a package name. The
        /// unconfigure loop and both MSI progress handlers feed it.
        /// </summary>
        public event EventHandler<UninstallProgressEventArgs> UninstallProgressEvent;
        /// <summary>
        /// Raised only at the end of a successful UninstallProduct run, with the index equal to the
        /// total.
        /// </summary>
        public event EventHandler<UninstallProgressEventArgs> UninstallCompleteEvent;
        /// <summary>
        /// Raised when unconfigure cannot reach IIS, when a package throws inside
        /// UninstallProductSafe, and when a rollback package or a repair hits an installer error.
        /// </summary>
        public event EventHandler<UninstallErrorEventArgs> UninstallErrorEvent;
        /// <summary>
        /// Asks subscribers to drop one product's configuration before each rollback package, or to
        /// drop all configurations after a failed repair.
        /// </summary>
        public event EventHandler<InstallConfigurationEventArgs> ModifyConfigurationEvent;
        #endregion
        #region Critical Updates
        public bool IsCriticalUpdate { get; set; }
        #endregion
        #region repairs

        /// <summary>
        /// stack with guids for products to Repair.
        /// </summary>
        private readonly Stack<Guid> _productsToRepair = new Stack<Guid>();
        /// <summary>
        /// Gets the products to repair guids.
        /// </summary>
        /// <value>The products to repair guids.</value>
        public Stack<Guid> ProductsToRepairGuids
        {
            get
            {
                return this._productsToRepair;
            }
        }
        /// <summary>
        /// Stack of products to reconfig guids
        /// </summary>
        private readonly Stack<Guid> productsToReconfig = new Stack<Guid>();
        /// <summary>
        /// Gets the products to reconfig guids.
        /// </summary>
        public Stack<Guid> ProductsToReconfigGuids
        {
            // Filled by DetermineAndAddProductToConfigStack with installed dependents that stay on
            // the machine. Because it is a stack, the last dependent found pops first.
            get
            {
                return this.productsToReconfig;
            }
        }

        #endregion
        /// <summary>
        /// Current package, display tells the user which package has been being uninstalled
        /// </summary>
        private string currentPackageName = string.Empty;
        /// <summary>
        /// Package repository folder. The constructor makes it end in a backslash, so a file name
        /// can be appended to it directly.
        /// </summary>
        private readonly string fileLocation;
        /// <summary>
        /// Repair progress index, kept apart from _currentPackageIndex. RepairProducts resets it to
        /// zero and RepairPackage advances it.
        /// </summary>
        private int currentPackageIndex;
        /// <summary>
        /// Repair progress total: the package count of the collection passed to RepairProducts.
        /// </summary>
        private int _totalPackagesCount;
        /// <summary>
        /// Updates whose packages were removed. UninstallProduct passes each one to
        /// RepairOlderVersions after all removals; the list can hold the same product more than
        /// once.
        /// </summary>
        private List<Product> _candidatesForRepair = new List<Product>();

        /// <summary>
        /// Constructor
        /// </summary>
        internal PerformUninstall()
        {
            this.fileLocation = SimApplicationContext.Current.ProductListingManager.PackageRepositoryPath;
            // Example: a repository path "Repo" becomes "Repo\", so "Repo\" + "a.msi" forms the
            // package path. A path that already ends in a backslash is kept as is.
            if (!this.fileLocation.EndsWith("\\"))
            {
                this.fileLocation += "\\";
            }
        }

        /// <summary>
        /// Gets or sets the NS root url
        /// </summary>
        public string NSRootUrl 
        {
            get { return this._webSvcUrl; }
            set { this._webSvcUrl = value; }
        }

        /// <summary>
        /// Uninstalls the content of productsForUninstallCollection.
        /// </summary>
        /// <param name="productsForUninstallCollection">The products for uninstall collection.</param>
        public bool UninstallProduct(List<Product> productsForUninstallCollection)
        {
            // If we are asked to uninstall an NNI server/client, uninstall just the requested products.
            bool withNNIPackage = productsForUninstallCollection.Any(prod => prod.ProductComponents.Any(y => y is ProductComponentNonPlPackage));
            // The out parameter receives the hierarchical products that stay installed. Packages
            // they contain are left out of unconfiguration and skipped by UninstallPackageSafe.
            ProductsCollection hierProductsList;
            List<Product> prodCandidatesList = DependencyWalker.BuildComponentsToUninstallList(productsForUninstallCollection, out hierProductsList);
            // A request holding any non-PL package component discards the dependency expansion, so
            // only the requested products run. The remaining-products list is cleared so no
            // package is skipped as shared. The reconfigure and unconfigure detection steps below
            // are also skipped.
            if (withNNIPackage)
            {
                prodCandidatesList = productsForUninstallCollection.ToList<Product>();
                hierProductsList.Clear();
            }
            

            // This copy drives reconfigure detection, unconfigure detection and the uninstall loop
            // alike.
            List<Product> usedOnlyForUnconfigure = prodCandidatesList.ToList();
            // Summary metric spanning the whole run; it is ended just before the completion event
            // on the successful path.
            MetricTransaction devUninstallSummary = SimApplicationContext.Current.MetricsLog.BeginTransaction("uninstall products", MetricCategory.Summary);

            try
            { 
                // Activities stay paused through unconfigure, removal and repair. The finally
                // block lifts the pause on every exit unless the wizard is in UninstallAll or
                // Update mode.
                ConfigureNS.SetPauseActivities(true);

                if (UninstallProgressEvent != null)
                {
                    // The first report carries a zero index and total, so subscribers can show the
                    // wait text before any counts exist.
                    UninstallProgressEvent.Invoke(this, new UninstallProgressEventArgs(UIStrings.UninstallingWait, 0, 0, 100, string.Empty));
                }
                // Must come before GenerateUnconfigureList, which registers each executable
                // package with the remover manager. UninstallPackageSafe later looks those
                // registrations up through LookupProduct.
                _packageRemoveManager.InitializeSession();
                // Cleared per call so that repairs queued by an earlier call are not run again.
                this._candidatesForRepair = new List<Product>();

                if (!withNNIPackage)
                {
                    // Dependents found here go onto ProductsToReconfigGuids.
                    // GenerateUnconfigureList then rebuilds the unconfigure list and its counters
                    // from scratch.
                    this.DetermineAndAddProductsToConfigStack(usedOnlyForUnconfigure);
                    this.GenerateUnconfigureList(usedOnlyForUnconfigure, hierProductsList);
                }

                // The progress denominator is the number of unconfigure items. There is one item
                // per executable, installed, non-shared package found by
                // DetectUninstallPackageConfigs.
                this._totalUninstallPackages = this._packagesUninstallList.Count;

                // The operation context is disposed on every exit from this block, including the
                // false returns.
                using (SIMInstallOperationContext.GetContext())
                {
                    // Unconfiguration needs IIS and core services running. If IIS cannot be
                    // brought up, the method returns false here before any package is removed, and
                    // the finally block still runs.
                    if (!this.DoUnconfigureProducts())
                    {
                        return false;
                    }

                    // Services are stopped only after unconfiguration is done.
                    // UninstallPackageSafe repeats this stop before every package pass.
                    PerformInstall.StopITMSServices("stop NS services",
                                    PerformInstall.ServicesOperationFlags.kPauseNSActivities                            
                                  | PerformInstall.ServicesOperationFlags.kStopIIS);

                    // Products are removed in candidate order. Each call recurses into child
                    // products and removes the product's own packages in reverse component order.
                    foreach (var product in usedOnlyForUnconfigure)
                    {
                        // On the first product that fails, IIS is restarted, and core services are
                        // restarted outside UninstallAll, before the run ends. Later products,
                        // queued repairs, FinalizeRemovers and the completion event are all
                        // skipped.
                        if (!this.UninstallProductSafe(product, hierProductsList))
                        {
                            if (ConfigureNS.VerifyIISInstalled() == true)
                            {
                                ConfigureNS.StartIIS();
                            }

                            if (SimWizardContext.Current.CurrentWizardMode != WizardMode.UninstallAll)
                            {
                                PerformInstall.StartCoreServices("restart core services (and AexNSClient)");
                            }

                            return false;
                        }
                    }
                    // perform all gathered repairs of packages for "Uninstall needs to repair other products to keep them functional"
                    foreach (Product product in this._candidatesForRepair)
                    {
                        RepairOlderVersions(product);
                    }
                    // Closes the remover session opened by InitializeSession, after both the
                    // removals and the repairs.
                    _packageRemoveManager.FinalizeRemovers();
                }


                // On success the services stopped during removal and repair are restarted here;
                // the failure path above does the same before it returns.
                if (ConfigureNS.VerifyIISInstalled() == true)
                {
                    ConfigureNS.StartIIS();
                }

                if (SimWizardContext.Current.CurrentWizardMode != WizardMode.UninstallAll)
                {
                    // Update mode keeps activities paused, and the finally block also leaves them
                    // paused in that mode.
                    if (SimWizardContext.Current.CurrentWizardMode != WizardMode.Update)
                    {
                        ConfigureNS.SetPauseActivities(false);
                    }

                    PerformInstall.StartCoreServices("restart core services (and AexNSClient)");
                }

                SimApplicationContext.Current.MetricsLog.EndTransaction(devUninstallSummary);
                if (this.UninstallCompleteEvent != null)
                {
                    this.UninstallCompleteEvent.Invoke(this, new UninstallProgressEventArgs(UIStrings.Done, this._totalUninstallPackages, this._totalUninstallPackages, 100, string.Empty));
                }
                return true;
            }
            finally
            {
                // Runs on success, on false returns and on exceptions. A failure to unpause is
                // logged as a warning, so it does not replace an exception already in flight.
                if (SimWizardContext.Current.CurrentWizardMode != WizardMode.UninstallAll
                    && SimWizardContext.Current.CurrentWizardMode != WizardMode.Update)
                {
                    try
                    {
                        ConfigureNS.SetPauseActivities(false);
                    }
                    catch (Exception ex)
                    {
                        LogActivity.ReportWarning("In finally block of UninstallProducts: " + ex);   
                    }
                }
            }
        }

        /// <summary>
        /// Removes one product and, depth first, its child products. It returns false only when a
        /// child returns false or a package throws; packages that are skipped or already absent
        /// still count as success. The field currentlyUninstallingProduct is set to this product
        /// and restored on every return, because UninstallPackageSafe and the repair queue read it.
        /// </summary>
        private bool UninstallProductSafe (Product product, ProductsCollection remainingProductCollection = null)
        {
            // save it so we can restore
            Product parentProduct = this.currentlyUninstallingProduct;
            this.currentPackageName = product.NameAndVersion;
			this.currentlyUninstallingProduct = product;

            // A product already marked uninstalled is still walked, so packages left over from an
            // interrupted earlier run are removed.
            if (!product.InstalledAndConfigured)
            {
                LogActivity.ReportVerbose(string.Format(@"'{0}' already marked as uninstalled"
                                + @" and may have already been uninstalled by a previous uninstall. Uninstalling any remaining components.",
                                product.NameAndVersion));
            }

            // Becomes true if any child product completes or any package call returns true. Only
            // then is the product marked not installed and written to history.
            bool somePackagesExecuted = false;

            // generate the list of packages in the following order: all child packages in the ascending order (from
            // the child to the parent product components) and all him child packages in the descending package order
            List<ProductComponentPackage> remaining = new List<ProductComponentPackage>();
            // Example: components [P1, Child, P2] remove Child at once, recursively, then P2 and
            // then P1, because each package is inserted at the front of the list.
            foreach (IProductComponentBase component in product.ProductComponents)
            {
                ProductComponentPackage packageComponent = component as ProductComponentPackage;
                if (packageComponent != null)
                {
                    remaining.Insert (0, packageComponent);
                    continue;
                }

                ProductComponentProduct productComponent = component as ProductComponentProduct;
                if (productComponent != null)
                {
                    // A child's failure has already been reported through its own error event and
                    // ends this product too; otherwise it feeds the "something ran" flag.
                    if (!this.UninstallProductSafe(productComponent.GetEntity(), remainingProductCollection))
                    {
                        // Restoring before every return leaves the field as the caller set it, all
                        // the way up the recursion.
                        this.currentlyUninstallingProduct = parentProduct;
                        return false;
                    }

                    somePackagesExecuted = true;
                }
            }

            // uninstall all packages
            foreach (ProductComponentPackage packageComponent in remaining)
            {
                try
                {
                    // UninstallPackageSafe returns false only when a remaining product keeps the
                    // package. It handles installer errors itself, so only other exceptions reach
                    // the catch below.
                    somePackagesExecuted |= UninstallPackageSafe(packageComponent.GetEntity(), remainingProductCollection);
                }
                catch (Exception)
                {
                    if (this.UninstallErrorEvent != null)
                    {
                        // Reports WindowsInstallerError.NoError. For exceptions raised inside its
                        // removal loop, UninstallPackageSafe has already recorded the detail in
                        // WizardDetectedErrors.
                        this.UninstallErrorEvent.Invoke(this, new UninstallErrorEventArgs(UIStrings.Uninstallation_Failed, WindowsInstallerError.NoError));
                    }

                    this.currentlyUninstallingProduct = parentProduct;
                    return false;
                }
            }

            // the whole product is updated when any of its components got changed
            if (somePackagesExecuted)
            {
                // Migration products also lose the MigrationPackage folder under the install
                // directory. The setting is joined to the folder name without a separator, so it
                // must end in one.
                if (product.ProductType == ProductType.kMigration)
                {
                    string migrationFolderPath = (string)SimRegistry.GetSimSetting(SimSetting.InstallDir) + "MigrationPackage";
                    DeleteProductFiles(migrationFolderPath);
                }

                // mark product as not installed
                SimApplicationContext.Current.ProductListingManager.MarkProductAsNotInstalled(product);

                // A history entry is written only when something ran, so a product whose packages
                // were all kept for remaining products gets no entry.
                HistoryData historyData = new HistoryData();
                historyData.WriteProduct(product, HistoryData.ActionType.uninstall);
                historyData.Save();

                // At this point the field still refers to this product, so each update is queued
                // here once per product for RepairOlderVersions.
                if (this.currentlyUninstallingProduct.IsUpdate)
                {
                    this._candidatesForRepair.Add(this.currentlyUninstallingProduct);
                }
            }

            this.currentlyUninstallingProduct = parentProduct;
            return true;
        }

        /// <summary>
        /// Determine the configurations required to uninstall, run the unconfigure and then cleanup.
        /// </summary>
        /// <param name="productsToCheck">The products to check for removal.</param>
        private void DetermineAndAddProductsToConfigStack(List<Product> productsToCheck)
        {
            // Each requested product's dependencies are checked against the full request list, so
            // products that are being removed are never queued for reconfiguration.
            foreach (Product product in productsToCheck)
            {
                this.DetermineAndAddProductToConfigStack(product, productsToCheck);
            }
        }

        /// <summary>
        /// Script all the packages that depend on given pakcages and add them to config stack
        /// </summary>
        /// <param name="productToCheck"></param>
        /// <param name="productsToCheck"></param>
        private void DetermineAndAddProductToConfigStack(Product productToCheck, List<Product> productsToCheck)
        {
            // Only dependencies declared with RunConfiguration None qualify. The stack's Contains
            // check stops repeats and cycles. Example: X depends on B, B on C, and C on B; B is
            // pushed, then C, and the walk from C stops because B is already on the stack.
            foreach (Dependency dependency in productToCheck.Dependencies)
            {
                Product prod = SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid);
                bool rcIsNone = dependency.RunConfiguration == ProductConfigMode.None;

                if (rcIsNone &&
                    !productsToCheck.Contains(prod) &&
                    prod.InstalledAndConfigured &&
                    !this.ProductsToReconfigGuids.Contains(prod.ProductInstallGuid))
                {
                    // The push comes before the recursion, so dependents of a dependent are also
                    // queued and deeper ones end up nearer the top of the stack.
                    this.ProductsToReconfigGuids.Push(prod.ProductInstallGuid);
                    this.DetermineAndAddProductToConfigStack(prod, productsToCheck);
                }
            }
        }

        /// <summary>
        /// Product whose packages are being removed. UninstallProductSafe sets and restores it; it
        /// is read to find removers, label errors and queue repairs.
        /// </summary>
        private Product currentlyUninstallingProduct;
        /// <summary>
        /// Unconfigure items in detection order. GenerateUnconfigureList rebuilds the list and
        /// DoUnconfigureProducts runs it.
        /// </summary>
        private List<UnconfigureItem> _packagesUninstallList = new List<UnconfigureItem>();
        /// <summary>
        /// Package codes already turned into unconfigure items. Key and value are the same code, so
        /// the dictionary serves only as a set.
        /// </summary>
        private Dictionary<Guid, Guid> _prodRegisteredConfigPackages = new Dictionary<Guid, Guid>();
        /// <summary>
        /// Number of unconfigure items, one per package rather than one per file; it is the
        /// unconfigure progress total.
        /// </summary>
        private int _totalConfigurationFiles;

        /// <summary>
        /// Uninstalls Package (package). When an extended remover exists for the package,
        /// a failed removal is retried once after the remover has resolved the conflicts.
        /// </summary>
        /// <param name="package">Package to process</param>
        /// <param name="remainingProductCollection">Collection of currently remaining hierarchical products that are being left on the machine after uninstall.</param>
        /// <returns></returns>
        private bool UninstallPackageSafe(Package package, ProductsCollection remainingProductCollection = null)
        {
            // Sets the name that msi_MsiUninstallProgressEvent shows for this package.
            currentPackageName = package.NameAndVersion;
            // The package carrying the installer's own upgrade code is never removed, yet it
            // counts as executed.
            if (package.UpgradeCode == SimApplicationContext.SIMUpgradeCode)
            {
                return true;
            }

            // A package that is not installed but matches the platform filter is treated as done
            // and returns true. A package outside the platform filter falls through, fails the
            // execute check below and also returns true without running.
            if ((InstallState.kInstalled != SimApplicationContext.Current.ProductListingManager.PackageInstalled(package)) &&
                ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                LogActivity.ReportVerbose(
                    string.Format(@"A package requested for uninstall ({0}, package code {1}) is not installed. This may be normal if the package was already removed earlier in the same product uninstall request.",
                    package.NameAndVersion, package.PackageCode));
                return true;
            }

            // This is the method's only false return. It keeps a shared package from counting as
            // executed for the product.
            if (remainingProductCollection != null &&
                remainingProductCollection.Contains(package))
            {
                LogActivity.ReportInfo(string.Format(@"A package requested for uninstall ({0}, package code {1}) is being skipped because other installed products contain it.",
                    package.NameAndVersion, package.PackageCode));
                return false;
            }
            if (!package.DoNotExecute && ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                // The agent needs to be shutdown and removed before allowing the core server to be replaced.
                if (package.UpgradeCode.Equals(SimApplicationContext.NSUpgradeCode))
                {
                    UninstallNSClient();
                }

                // False on the first pass. When a remover exists, the first installer error sets
                // it to true, and the loop runs once more with conflict resolution first. A second
                // error sets it back to false and ends the loop.
                bool retryRemoval = false;
                // The lookup finds a remover only for products that DetectUninstallPackageConfigs
                // registered in this session. Without a remover, no retry happens.
                ProductRemover remover = this._packageRemoveManager.LookupProduct(this.currentlyUninstallingProduct.ProductGuid,
                    package.FileName); // Get remover, there definitely should be some for Brareza packages! It can be NULL if not!!
                do
                {
                    try
                    {
                        // Example: with the index at 2 before this package, the first pass reports
                        // 3, the catch steps back to 2, and the retry pass reports 3 again.
                        this._currentPackageIndex++;

                        // On the retry pass the remover resolves conflicts first and may call back
                        // into RepairPackage for other packages. Its errors are logged, and the
                        // retry runs anyway.
                        if (remover != null && retryRemoval)
                        {
                            try
                            {
                                remover.ResolvePackageUninstallConflicts(package, this.currentlyUninstallingProduct,
                                    new Action<Package, bool, string>(this.RepairPackage));
                            }
                            catch (Exception exc)
                            {
                                LogActivity.ReportError(string.Format(@"Failed to apply extended remover logic for {0}. Error: {1};",
                                    package.FileName, exc));
                            }
                        }

                        MetricTransaction devUninstallDetail = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                            string.Format("uninstall of {0} ({1})", package.NameAndVersion, package.FileName),
                            MetricCategory.Uninstall, package.PackageCode, package.ProductGuid);

                        // Assigned to the static field so the finally block can detach the handler
                        // from this instance.
                        msi = new Msi()
                        {
                            Package = this.fileLocation + package.FileName,
                            ProductCode = package.ProductCode.ToString()
                        };

                        // Writes a per-package MSI log, named after the package file, into an
                        // UnInstallLogs subfolder created on demand. This is skipped when no log
                        // folder is configured.
                        if (SimApplicationContext.Current.EnableVerboseLogging)
                        {
                            string logFilesLocation = SimApplicationContext.LogFilesLocation;
                            if (!string.IsNullOrEmpty(logFilesLocation))
                            {
                                logFilesLocation = logFilesLocation + "\\UnInstallLogs";
                                DirectoryInfo di = new DirectoryInfo(logFilesLocation);
                                if (di.Exists == false)
                                {
                                    di.Create();
                                }
                                
                                msi.MsiLogFilePath = string.Format(CultureInfo.CurrentCulture, "{1}\\{0}_uninstall.log", package.FileName, di.FullName);
                            }
                        }

                        // REMOVE=ALL is the standard Windows Installer property for removing every
                        // feature; the other two properties are passed through as given.
                        msi.Arguments = "RUNBYAIM=1 REMOVE=ALL ARPSYSTEMCOMPONENT=1";

                        msi.MsiProgressEvent += this.msi_MsiUninstallProgressEvent;

                        // Services are stopped before every package and before every retry pass.
                        PerformInstall.StopITMSServices("stop NS services",
                                PerformInstall.ServicesOperationFlags.kPauseNSActivities
                              | PerformInstall.ServicesOperationFlags.kStopIIS);

                        LogActivity.ReportInfo(string.Format("Starting uninstall: {0} {1}", msi.Package, msi.Arguments));

                        // A false result is only logged. Only an MsiErrorException leads to a
                        // retry or a recorded error, and the code below runs in either case.
                        if (msi.UninstallPackage() == true)
                        {
                            LogActivity.ReportInfo("Uninstall successful.");
                        }
                        else
                        {
                            LogActivity.ReportError("Uninstall failed.");
                        }

                        SimApplicationContext.Current.MetricsLog.EndTransaction(devUninstallDetail);


                        // Reaching this line ends the loop, even when the current pass was a
                        // retry.
                        retryRemoval = false; // succeeded
                        if (remover != null)
                        {
                            // mark other bad component as good for they are uninstalled indirectly
                            remover.CompletePackageUninstall(this.currentlyUninstallingProduct,
                                new Action<Package, bool, string>(this.RepairPackage));
                        }
                    }
                    catch (MsiErrorException e)
                    {
                        // Without a remover, retryRemoval stays false, so the first installer
                        // error is final.
                        if (remover != null)
                        {
                            retryRemoval = !retryRemoval;
                        }

                        if (retryRemoval)
                        {
                            this._currentPackageIndex--; // for repeated pass' progress indicators to look corerct
                            LogActivity.ReportWarning(string.Format("Uninstall failure while removing {0}. msiexec.exe return code: {1}; {2}. Retry will be performed",
                            package.FileName, e.ErrorCode, e.Error));
                        }
                        else
                        {
                            // A final installer error is recorded as a warning, not as fatal, and
                            // the method still returns true. The product therefore counts the
                            // package as executed and is marked not installed.
                            LogActivity.ReportError(string.Format("Uninstall failure while removing {0}. msiexec.exe return code: {1}; {2}",
                                currentlyUninstallingProduct.GetProperty("Name").GetString(Language.kDefault), e.ErrorCode, e.Error));

                            SimWizardContext.Current.WizardDetectedErrors.Add(
                                new ProcessError
                                {
                                    ErrorContent = e.ToString(),
                                    ErrorDescription = string.Format( CultureInfo.CurrentCulture, UIStrings.Uninstall_Package_Failed, package.Name, e.ErrorCode, this.currentlyUninstallingProduct.NameAndVersion),
                                    ErrorType = ProcessError.ProcessErrorType.kWarning
                                }
                            );
                        }
                    }
                    catch (Exception m)
                    {
                        // Any other exception is recorded as fatal and rethrown to
                        // UninstallProductSafe, which raises the error event and stops that
                        // product.
                        SimWizardContext.Current.WizardDetectedErrors.Add(
                            new ProcessError
                            {
                                ErrorContent = m.ToString(),
                                ErrorDescription = UIStrings.Uninstallation_Failed,
                                ErrorType = ProcessError.ProcessErrorType.kFatalError
                            }
                            );
                        throw;
                    }
                    finally
                    {
                        // Detaches the handler after every pass, so repeated passes do not stack
                        // subscriptions.
                        msi.MsiProgressEvent -= this.msi_MsiUninstallProgressEvent;
                    }
                }
                while (retryRemoval);
            }

            return true;
        }

        /// <summary>
        /// Uninstalls the given package unless it is one of the packages to skip.
        /// </summary>
        /// <param name="package">The package to uninstall.</param>
        /// <param name="packagesToSkip">Keys of the packages that must stay installed.</param>
        private bool UninstallPackage(Package package, ICollection<string> packagesToSkip = null)
        {
            // Runs the same checks as UninstallPackageSafe but with no remover and no retry.
            // Installer errors propagate to the caller, and shared packages are matched by
            // PackageKey against packagesToSkip instead of by the remaining-products collection.
            this.currentPackageName = package.NameAndVersion;
            if (package.UpgradeCode == SimApplicationContext.SIMUpgradeCode)
            {
                return true;
            }

            // A missing package is logged here as a warning rather than as verbose; the result,
            // true, is the same.
            if ((InstallState.kInstalled != SimApplicationContext.Current.ProductListingManager.PackageInstalled(package)) &&
                ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                LogActivity.ReportWarning(
                    string.Format(@"A package requested for uninstall ({0}, package code {1}) is not installed. This may be normal if the package was already removed earlier in the same product uninstall request.",
                    package.NameAndVersion, package.PackageCode));
                return true;
            }

            if (packagesToSkip != null &&
                packagesToSkip.Contains(PackageKey.Key(package)))
            {
                LogActivity.ReportWarning(string.Format(@"A package requested for uninstall ({0}, package code {1}) is being skipped because other installed products contain it.",
                    package.NameAndVersion, package.PackageCode));
                return false;
            }

            if (!package.DoNotExecute && ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                if (package.UpgradeCode.Equals(SimApplicationContext.NSUpgradeCode))
                {
                    UninstallNSClient();
                }

                MetricTransaction uninstallDetail = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                    string.Format("uninstall of {0} ({1})", package.NameAndVersion, package.FileName),
                    MetricCategory.Uninstall, package.PackageCode, package.ProductGuid);

                msi = new Msi()
                {
                    Package = this.fileLocation + package.FileName,
                    ProductCode = package.ProductCode.ToString()
                };

                if (SimApplicationContext.Current.EnableVerboseLogging)
                {
                    string logFolder = SimApplicationContext.LogFilesLocation;
                    if (!string.IsNullOrEmpty(logFolder))
                    {
                        DirectoryInfo logDirectory = new DirectoryInfo(logFolder + "\\UnInstallLogs");
                        if (!logDirectory.Exists)
                        {
                            logDirectory.Create();
                        }

                        msi.MsiLogFilePath = string.Format(CultureInfo.CurrentCulture, "{1}\\{0}_uninstall.log", package.FileName, logDirectory.FullName);
                    }
                }

                msi.Arguments = "RUNBYAIM=1 REMOVE=ALL ARPSYSTEMCOMPONENT=1";
                msi.MsiProgressEvent += this.msi_MsiUninstallProgressEvent;
                // Advanced once per executed package, for the UninstallPackages progress
                // numbering.
                this._currentPackageIndex++;

                PerformInstall.StopITMSServices("stop NS services",
                        PerformInstall.ServicesOperationFlags.kPauseNSActivities
                      | PerformInstall.ServicesOperationFlags.kStopIIS);

                LogActivity.ReportInfo(string.Format("Starting uninstall: {0} {1}", msi.Package, msi.Arguments));
                // A false result is only logged. Exceptions leave this method uncaught and go to
                // UninstallPackages.
                if (msi.UninstallPackage())
                {
                    LogActivity.ReportInfo("Uninstall successful.");
                }
                else
                {
                    LogActivity.ReportError("Uninstall failed.");
                }

                SimApplicationContext.Current.MetricsLog.EndTransaction(uninstallDetail);
                msi.MsiProgressEvent -= this.msi_MsiUninstallProgressEvent;

                // Here an update is queued for repair per executed package, so the same product
                // can be added more than once.
                // A rollback (UninstallPackages) removes packages without a current product.
                if (this.currentlyUninstallingProduct?.IsUpdate == true)
                {
                    this._candidatesForRepair.Add(this.currentlyUninstallingProduct);
                }
            }

            return true;
        }

        /// <summary>
        /// Uninstalls the packages.
        /// </summary>
        /// <param name="componentStack">The component stack.</param>
        public void UninstallPackages(Stack<Package> componentStack)
        {
            // The progress total is the stack size at entry. Packages pop in last-in, first-out
            // order, so the last one pushed is removed first.
            this._totalUninstallPackages = componentStack.Count;

            while (componentStack.Count > 0)
            {
                Package package = componentStack.Pop();
                LogActivity.ReportInfo(string.Format("Removing configuration file for product guid {0}.", package.ProductGuid));
                // Subscribers drop the product's configuration before its package is removed.
                if (this.ModifyConfigurationEvent != null)
                {
                    this.ModifyConfigurationEvent.Invoke(this, InstallConfigurationEventArgs.RemoveConfiguration(package.ProductGuid));
                }

                try
                {
                	// Called without a skip set, so every installed, executable package on the
                	// stack runs.
                	UninstallPackage(package);
                }
                catch (MsiErrorException mex)
                {
                    // Clears the in-progress setting, shows and logs the installer error, raises
                    // the error event, then stops. Packages still on the stack stay there.
                    SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 0);
                    Utils.ShowErrorDialog(string.Format(CultureInfo.CurrentCulture, UIStrings.Uninstall_Failed, package.NameAndVersion, mex.ErrorCode), mex.ToString());
                    LogActivity.ReportError(string.Format("Uninstall failure while removing {0}. msiexec.exe return code: {1}; {2}",
                        package.GetProperty("Name").GetString(Language.kDefault), mex.ErrorCode, mex.Error));
                    if (this.UninstallErrorEvent != null)
                    {
                        this.UninstallErrorEvent.Invoke(this, new UninstallErrorEventArgs(UIStrings.Uninstallation_Failed, mex.Error));
                    }

                    break;
                }
                catch (Exception)
                {
                    // Any other exception ends the loop the same way, reported with the no-IIS
                    // failure text.
                    LogActivity.ReportError("Cannot get IIS service running. Uninstall cannot continue.");
                    SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 0);
                    if (this.UninstallErrorEvent != null)
                    {
                        this.UninstallErrorEvent.Invoke(this, new UninstallErrorEventArgs(UIStrings.Install_Failed_No_IIS, WindowsInstallerError.NoError));
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Recursively determine the configurations performed for the packages of a product and register them for removal.
        /// Make sure that configs of the packages that we do not want to remove are not included in removal.
        /// </summary>
        /// <param name="product">The Product.</param>
        /// <param name="remainingProductCollection">Collection of hierarchical products.</param>
        private void DetectUninstallProductConfigs(Product product,
            ProductsCollection remainingProductCollection)
        {
            currentPackageName = product.NameAndVersion;

            // As a first step, determine all possible uninstall configs for 
            // all packages within this product and add them to the list
            var components = product.ProductComponents.GetRange(0, product.ProductComponents.Count);
            // GetRange returned a copy, so reversing it leaves product.ProductComponents
            // untouched. Example: [P1, Child, P2] visits P2, then Child's components, then P1.
            components.Reverse();
            foreach (IProductComponentBase component in components)
            {
                ProductComponentPackage packageComponent = component as ProductComponentPackage;
                if (packageComponent != null)
                {
                    this.DetectUninstallPackageConfigs(packageComponent.GetEntity(), remainingProductCollection, product);
                    continue;
                }

                ProductComponentProduct productComponent = component as ProductComponentProduct;
                if (productComponent != null)
                {
                    this.DetectUninstallProductConfigs(productComponent.GetEntity(), remainingProductCollection);
                    continue;
                }
            }
        }
        
        private bool DetectUninstallPackageConfigs(Package package,
            ProductsCollection remainingProductCollection, Product product)
        {
            // Turns one package into an unconfigure item. It returns true when the package is
            // absent, already walked or newly added, and false only when a remaining product keeps
            // it; the caller ignores the result.
            this.currentPackageName = package.NameAndVersion;
            if ((InstallState.kInstalled != SimApplicationContext.Current.ProductListingManager.PackageInstalled(package)) &&
                ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                return true;
            }
            if (remainingProductCollection != null && remainingProductCollection.Contains(package))
            {
                return false;
            }

            if (this._prodRegisteredConfigPackages.ContainsKey(package.PackageCode))
            {
                return true; // this package has been walked already
            }

            // Only executable packages for this platform get an item, a remover registration and a
            // count.
            if (!package.DoNotExecute && (SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0)
            {
                string msiFileLocation = Path.Combine(this.fileLocation, package.FileName);
                List<string> configFileNames = new List<string>();

                // this gets the product code registry key for this package
                string productRegKey = package.ProductCode.ToString("B");

                // then we read from the registry for that product code
                string prodConfig = MsiProps.ReadProperty(new Guid(productRegKey), "ProductConfigFile");
                string prodUpgradeConfig = MsiProps.ReadProperty(new Guid(productRegKey), "ProductConfigUpdateFile");
                
                // The configuration folder is read from the installed product by its product code,
                // like the two properties above; the braces-format string parses back to the same
                // Guid. The configuration-table case below replaces it.
                var configDir = MsiProps.ReadConfigDir(new Guid(productRegKey));

                LogActivity.ReportInfo(string.Format("DetectUninstallComponentConfigs: Preparing to unconfigure before uninstall; checking {0} for configuration files.", msiFileLocation));

                SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("DetectUninstallComponentConfigs: Preparing to unconfigure before uninstall; checking {0} for configuration files.", msiFileLocation), MetricCategory.Configuration);

                // A ProductConfigFile value of ConfigurationTable means the file names are read
                // from the MSI at msiFileLocation, using the ConfigUpgradeFile key for updates and
                // ConfigFile otherwise. They are reversed so the last listed is unconfigured
                // first, with the platform install folder as their base.
                if (prodConfig == "ConfigurationTable")
                {
                    configDir = (string)SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir);
                    configFileNames = MsiProps.ReadConfigurationTable(msiFileLocation, product.IsUpdate ? "ConfigUpgradeFile" : "ConfigFile");
                    configFileNames.Reverse();
                }
                else if (!string.IsNullOrEmpty(prodUpgradeConfig) && product.IsUpdate)
                {
                    // Updates use their upgrade file when one is set; every other case uses the
                    // single ProductConfigFile value. DoUnconfigure skips any name that is not an
                    // existing file.
                    configFileNames.Add(prodUpgradeConfig);
                }
                else
                {
                    configFileNames.Add(prodConfig);
                }

                // register product here
                this._packageRemoveManager.RegisterProduct(product, package.FileName);

                // add to the _totalConfigurationFiles total, increment
                this._totalConfigurationFiles++;

                // Each item carries the package, its configuration folder, the MSI path and the
                // ordered file names; items run in detection order.
                UnconfigureItem unconfigItem = new UnconfigureItem()
                {
                    UnconfigurePackage = package,
                    ProductConfigFolder = configDir,
                    MSIFile = msiFileLocation,
                    ProdConfigFileList = configFileNames
                };

                // Recorded only after the item is built, so a package reached again through
                // another product is not added twice.
                this._prodRegisteredConfigPackages.Add(package.PackageCode, package.PackageCode);
                this._packagesUninstallList.Add(unconfigItem);
            }

            return true;
        }


        #region record structure unconfigure item
        /// <summary>
        /// container structure for all unconfigure items
        /// </summary>
        private class UnconfigureItem
        {
            /// <summary>
            /// Gets or sets the msi package.
            /// </summary>
            /// <value>The Package.</value>
            public Package UnconfigurePackage { get; set; }

            /// <summary>
            /// Gets or sets the product config folder.
            /// </summary>
            /// <value>The product config folder.</value>
            public string ProductConfigFolder { get; set; }

            /// <summary>
            /// Gets or sets the MSI file.
            /// </summary>
            /// <value>The MSI file.</value>
            public string MSIFile { get; set; }

            /// <summary>
            /// Gets or sets the prod config file list.
            /// </summary>
            /// <value>The prod config file list.</value>
            public List<string> ProdConfigFileList { get; set; }
        }
        #endregion

        /// <summary>
        /// Returns false only when IIS is missing or cannot be started. With no unconfigure items
        /// nothing is started, and it returns true.
        /// </summary>
        private bool DoUnconfigureProducts()
        {
            // restart NS so we can configure
            if (_packagesUninstallList.Count > 0)
            {
                // Only activities are paused here, without the IIS stop flag; the lines below
                // start IIS and the core server services for unconfiguration.
                PerformInstall.StopITMSServices("stop NS services",
                    PerformInstall.ServicesOperationFlags.kPauseNSActivities);

                // We have to ensure core server running fine - it is possible
                // that user uninstaller adndeleted IIS.
                bool iisInstalled = ConfigureNS.VerifyIISInstalled();
                if (iisInstalled)
                {
                    ConfigureNS.StartIIS();
                }
                PerformInstall.StartCoreServerServices("restart core services (and AexNSClient)");

                // Short-circuits: when IIS is not installed, the running check is not attempted,
                // and both cases lead to the fatal error below.
                bool iisRunning = iisInstalled && ConfigureNS.EnsureIISServiceIsRunning();
                if (iisInstalled == false ||
                    iisRunning == false)
                {
                    LogActivity.ReportError("Cannot get IIS service running. Uninstall cannot continue.");

                    SimWizardContext.Current.WizardDetectedErrors.Add(
                        new ProcessError
                        {
                            ErrorDescription = UIStrings.Install_Failed_No_IIS,
                            ErrorType = ProcessError.ProcessErrorType.kFatalError
                        }
                    );

                    if (this.UninstallErrorEvent != null)
                    {
                        UninstallErrorEvent.Invoke(this, new UninstallErrorEventArgs(UIStrings.Install_Failed_No_IIS, WindowsInstallerError.NoError));
                    }

                    return false;
                }

                // Shared across all items and keyed by lower-case path, so a configuration file
                // named by several packages runs once, regardless of case.
                var processedConfigFile = new Dictionary<string, string>();
                int currentConfigIndex = 0;
                foreach (UnconfigureItem unconfigItem in _packagesUninstallList)
                {
                    MetricTransaction devUninstallDetail = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                        string.Format("unconfigure of {0} ({1})",
                        unconfigItem.UnconfigurePackage.NameAndVersion,
                        unconfigItem.UnconfigurePackage.FileName),
                        MetricCategory.Configuration,
                        unconfigItem.UnconfigurePackage.PackageCode,
                        unconfigItem.UnconfigurePackage.ProductGuid);

                    if (UninstallProgressEvent != null)
                    {
                        // The pre-increment makes the first item report 1 of
                        // _totalConfigurationFiles.
                        UninstallProgressEvent.Invoke(this, new UninstallProgressEventArgs(
                            UIStrings.Unconfiguring_Components, ++currentConfigIndex,
                            this._totalConfigurationFiles, 100, unconfigItem.UnconfigurePackage.NameAndVersion));
                    }

                    this.DoUnconfigure(unconfigItem, ref processedConfigFile);

                    SimApplicationContext.Current.MetricsLog.EndTransaction(devUninstallDetail);
                }
            }

            return true;
        }

        /// <summary>
        /// Runs each configuration file in list order. A file runs when it exists and its
        /// lower-case path is not yet in processedConfigFiles. It is added only after success, so a
        /// file that failed may run again for a later item.
        /// </summary>
        private void DoUnconfigure(UnconfigureItem config, ref Dictionary<string, string> processedConfigFiles)
        {
            // where a package references multiple configurations we work through them in dependency order
            foreach (var cfgFile in config.ProdConfigFileList)
            {
                string path = Path.Combine(config.ProductConfigFolder, cfgFile);
                if (File.Exists(path) == true && !processedConfigFiles.ContainsKey(path.ToLowerInvariant()))
                {
                    LogActivity.ReportInfo(string.Format("DoUnconfigure: running unconfigure for {0} using {1}.", config.MSIFile, path));
                    SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("DoUnconfigure: running unconfigure for {0} using {1}.", config.MSIFile, path), MetricCategory.Configuration);
                    try
                    {
                        var unconfigureTask = new UnconfigTask(this.NSRootUrl,
                                path, DateTime.Now);
                        // The handler is attached and the flag cleared before Start. A completion
                        // raised during Start is therefore still seen, and a true left over from
                        // the previous task cannot end the wait early.
                        unconfigureTask.Completed += (a, b) => this._completed = true;
                        this._completed = false;
                        unconfigureTask.Start();

                        // Polls once a second until Completed fires.
                        while (!this._completed)
                        {
                            System.Threading.Thread.Sleep(1 * 1000);
                        }

                        processedConfigFiles.Add(path.ToLowerInvariant(), path);
                        LogActivity.ReportInfo(string.Format("DoUnconfigure: unconfigure complete for config file {0}.", path));
                        SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("Unconfigure complete for config file {0}.", path), MetricCategory.Configuration);
                    }
                    catch (Exception exInternal)
                    {
                        // A failure is recorded as a warning and logged, and the next file runs;
                        // the package is still removed later.
                        SimWizardContext.Current.WizardDetectedErrors.Add(
                            new ProcessError
                            {
                                ErrorContent = exInternal.ToString(),
                                ErrorDescription = string.Format(CultureInfo.CurrentCulture, UIStrings.Unconfigure_Failed, config.UnconfigurePackage.NameAndVersion),
                                ErrorType = ProcessError.ProcessErrorType.kWarning
                            }
                        );
                        LogActivity.ReportException(string.Format("DoUnconfigure: exception while unconfiguring {0} using {1}.", config.MSIFile, path), exInternal);
                        SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("Unconfiguring failed for {0}.", path), MetricCategory.Configuration);
                    }
                }
            }

            SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("Unconfigure complete for msi {0}.", config.MSIFile), MetricCategory.Configuration);
        }

        /// <summary>
        /// Relays the installer's percent for the current package along with the uninstall index
        /// and total, for example package 2 of 5 at 40 percent.
        /// </summary>
        private void msi_MsiUninstallProgressEvent(object sender, MsiProgressEventArgs e)
        {
            if (UninstallProgressEvent != null)
            {
                UninstallProgressEvent.Invoke(this, new UninstallProgressEventArgs(UIStrings.Uninstalling, this._currentPackageIndex, this._totalUninstallPackages, e.PercentComplete, this.currentPackageName));
            }
        }

        /// <summary>
        /// A custom event handler which reports the progress of specific repair
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void msi_MsiRepairProgressEvent(object sender, MsiProgressEventArgs e)
        {
            // The same relay for repairs, using the repair counters so the uninstall numbering is
            // left alone.
            this.UninstallProgressEvent.Invoke(this, new UninstallProgressEventArgs(UIStrings.Repairing, this.currentPackageIndex, this._totalPackagesCount, e.PercentComplete, this.currentPackageName));
        }

        /// <summary>
        /// Works depth first over the update chain, and a product that is not an update ends the
        /// recursion. Example: if C updates B and B updates A, calling this with C repairs A before
        /// B, each only when it is installed.
        /// </summary>
        private void RepairOlderVersions(Product productNewer)
        {
            if (!productNewer.IsUpdate)
            {
                return;
            }
            // perform repair
            foreach (Update updt in productNewer.Updates)
            {
                Product prodOlder = SimApplicationContext.Current.ProductListingManager.GetProduct(updt.ProductInstallGuid);

                // recursively repair all dependant updates
                this.RepairOlderVersions(prodOlder);

                // and now repair packages of this update
                if (prodOlder.InstallState == InstallState.kInstalled)
                {
                    // Each older product is repaired in its own one-item collection, so the repair
                    // progress total restarts for every product.
                    var tempProds = new ProductsCollection(ProductsTree.ReturnMode.Normal)
                                                     {
                                                         prodOlder
                                                     };
                    this.RepairProducts(tempProds);
                }
            }
        }

        /// <summary>
        /// Backs up coresettings.config before repairing and copies the backup back afterwards, so
        /// settings the repairs rewrite are restored. If the install folder setting cannot be read,
        /// there is no backup and no restore.
        /// </summary>
        private void RepairProducts(ProductsCollection productsToRepair)
        {
            var repairDetail = SimApplicationContext.Current.MetricsLog.BeginTransaction("repair during uninstall", MetricCategory.Summary);
            this.currentPackageIndex = 0;
            this._totalPackagesCount = productsToRepair.GetPackages().Count;
            object platformInstallDir = null;
            try
            {
                platformInstallDir = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir); // for rollback
            }
            catch (Exception e)
            {
                LogActivity.ReportException("Unable to get the PlatformInstallDir registry value", e);
            }

            string coreSettingsPath = "";

            // before performing another product repair, backup coresettings.config
            if (platformInstallDir != null)
            {
                // The file is looked for first under the platform install folder, then in the
                // common application data folder. coreSettingsPath keeps whichever path was
                // chosen, for the restore below.
                coreSettingsPath = platformInstallDir + "\\Notification Server\\Config\\coresettings.config";

                try
                {
                    if (File.Exists(coreSettingsPath))
                    {
                        // The old backup is deleted first because File.Copy without overwrite
                        // fails when the target already exists.
                        File.Delete(coreSettingsPath + ".sim.bak");
                        File.Copy(coreSettingsPath, coreSettingsPath + ".sim.bak");
                    }
                    else
                    {
                        coreSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            "\\Alvovio\\SMP\\Settings\\coresettings.config";
                        LogActivity.ReportInfo("RepairProducts: coreSettingsPath: " + coreSettingsPath);
                        if (File.Exists(coreSettingsPath))
                        {
                            File.Delete(coreSettingsPath + ".sim.bak");
                            File.Copy(coreSettingsPath, coreSettingsPath + ".sim.bak");
                        }
                    }
                }
                catch (Exception e)
                {
                    LogActivity.ReportException("Error occurred while attempting to backup coresettings.config", e);
                }
            }

            foreach (var product in productsToRepair)
            {
                try
                {
                    // Exceptions other than MsiErrorException propagate to the caller.
                    this.RepairProduct(product);
                }
                catch (MsiErrorException mex)
                {
                    // An installer error shows a dialog, asks subscribers to drop all
                    // configurations, raises the error event and returns at once. Any remaining
                    // products and the restore step are skipped.
                    Product tempProduct = product;
                    Utils.ShowErrorDialog(string.Format(CultureInfo.CurrentCulture, UIStrings.Repair_Failed, tempProduct.NameAndVersion, mex.ErrorCode), mex.ToString());
                    LogActivity.ReportError(string.Format("Repair failure while repairing {0}. Windows Installer API return code: {1}",
                        tempProduct.GetProperty("Name").GetString(Language.kDefault), mex.ErrorCode));
                    if (this.ModifyConfigurationEvent != null)
                    {
                        this.ModifyConfigurationEvent.Invoke(this, InstallConfigurationEventArgs.RemoveAllConfigurations());
                    }

                    if (this.UninstallErrorEvent != null)
                    {
                        this.UninstallErrorEvent.Invoke(this, new UninstallErrorEventArgs(UIStrings.RepairFailed, mex.Error));
                    }

                    return;
                }
            }

            // after performing all repairs, we must attempt to restore our backup of coresettings.config
            if (platformInstallDir != null)
            {
                try
                {
                    // The repaired file is replaced by the backup. If the file is missing at this
                    // point, nothing is restored.
                    if (File.Exists(coreSettingsPath))
                    {
                        File.Delete(coreSettingsPath);
                        File.Copy(coreSettingsPath + ".sim.bak", coreSettingsPath);
                    }
                }
                catch (Exception e)
                {
                    LogActivity.ReportException("Error occurred while attempting to restore coresettings.config", e);
                }

            }

            SimApplicationContext.Current.MetricsLog.EndTransaction(repairDetail);
        }

        private void RepairProduct(Product product)
        {
            // Repairs only products that are installed, configured and repairable. Child products
            // are repaired by recursion in component order, and each package is followed by its
            // patch package, if any.
            if (SimApplicationContext.Current.ProductListingManager.ProductInstalledAndConfigured(product.ProductInstallGuid))
            {
                if (!SimApplicationContext.Current.ProductListingManager.CanRepair(product))
                {
                    return;
                }

                foreach (IProductComponentBase component in product.ProductComponents)
                {
                    ProductComponentPackage packageComponent = component as ProductComponentPackage;
                    ProductComponentProduct productComponent = component as ProductComponentProduct;
                    // The display name is tracked only while someone listens to progress.
                    if (this.UninstallProgressEvent != null)
                    {
                        if (packageComponent != null)
                        {
                            this.currentPackageName = packageComponent.GetEntity().NameAndVersion;
                        }
                        else if (productComponent != null)
                        {
                            this.currentPackageName = productComponent.GetEntity().NameAndVersion;
                        }
                    }

                    if (packageComponent != null)
                    {
                        this.RepairPackage(packageComponent.GetEntity());
                        Package patchPackage = PerformInstall.GetPatchPackage(packageComponent.GetEntity());

                        // we also must repair all patches!
                        if (patchPackage != null)
                        {
                            this.RepairPackage(patchPackage);
                        }
                    }
                    else if (productComponent != null)
                    {
                        this.RepairProduct(productComponent.GetEntity());
                    }
                }
            }
        }

        /// <summary>
        /// The signature matches Action&lt;Package, bool, string&gt;, so removers can call it back.
        /// noProgressIncriment keeps such calls from advancing the repair index, and alternativeCMD
        /// is handed to the installer repair call.
        /// </summary>
        private void RepairPackage(Package package, bool noProgressIncriment = false, string alternativeCMD = null)
        {
            if (!package.DoNotExecute && ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & package.PLArchitecture) != 0))
            {
                MetricTransaction devUninstallDetail = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                    string.Format("repair of {0} ({1})", package.NameAndVersion, package.FileName),
                    MetricCategory.Repair, package.PackageCode, package.ProductGuid);
                // PackageLocation, when set, replaces the repository folder as the MSI's base
                // path; either one is joined to the file name by plain concatenation.
                Msi msiExec = new Msi() { Package = string.IsNullOrEmpty(package.PackageLocation) ? this.fileLocation + package.FileName : package.PackageLocation + package.FileName, ProductCode = package.ProductCode.ToString() };
                try
                {
                    if (!noProgressIncriment)
                    {
                        ++this.currentPackageIndex;
                    }

                    if (SimApplicationContext.Current.EnableVerboseLogging)
                    {
                        string logFilesLocation = SimApplicationContext.LogFilesLocation;
                        if (!string.IsNullOrEmpty(logFilesLocation))
                        {
                            logFilesLocation = logFilesLocation + "\\RepairLogs";
                            DirectoryInfo di = new DirectoryInfo(logFilesLocation);
                            if (di.Exists == false)
                            {
                                di.Create();
                            }

                            msiExec.MsiLogFilePath = string.Format(CultureInfo.CurrentCulture, "{1}\\{0}_repair.log", package.FileName, di.FullName);
                        }
                    }

                    // add additional message consume
                    msiExec.MsiProgressEvent += this.msi_MsiRepairProgressEvent;
                    // Services are stopped before each repair.
                    PerformInstall.StopITMSServices("stop NS services",
                                PerformInstall.ServicesOperationFlags.kPauseNSActivities
                              | PerformInstall.ServicesOperationFlags.kStopIIS);

                    msiExec.RepairProduct(true, alternativeCMD);
                }
                finally
                {
                    // Runs even when the repair throws, so the handler is detached and the metric
                    // closed before the exception reaches RepairProducts or the remover.
                    msiExec.MsiProgressEvent -= this.msi_MsiRepairProgressEvent;
                    SimApplicationContext.Current.MetricsLog.EndTransaction(devUninstallDetail);
                }
            }
        }

        /// <summary>
        /// Resets the registered set, the item list and the counter, then detects items for each
        /// product in order. Calling it again therefore starts from empty instead of adding to an
        /// earlier run.
        /// </summary>
        private void GenerateUnconfigureList(IEnumerable<Product> productsForUninstall,
            ProductsCollection remainingProductCollection)
        {
            this._prodRegisteredConfigPackages = new Dictionary<Guid, Guid>();
            this._packagesUninstallList = new List<UnconfigureItem>();
            this._totalConfigurationFiles = 0;

            // Determine all configurations of admin packages and the product packages
            foreach (Product product in productsForUninstall)
            {
                this.DetectUninstallProductConfigs(product, remainingProductCollection);
            }
        }

        /// <summary>
        /// Attempts to uninstall the NS Agent on this machine using the agent executable. 
        /// </summary>
        private static void UninstallNSClient()
        {
            // Returns quietly when the agent key, its executable or the started process is
            // missing. Any exception, such as reading ExitCode after the wait has expired or a
            // missing InstallDir value, is logged and swallowed, so package removal goes on.
            try
            {
                LogActivity.ReportInfo("Attempting to uninstall NS Agent on this machine.");
                RegistryKey nsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Brareza\\Brareza Agent");
                if (nsKey == null)
                {
                    return;
                }

                string uninstallExePath = Path.Combine(nsKey.GetValue("InstallDir").ToString(), "AeXNSAgent.exe");
                if (!File.Exists(uninstallExePath))
                {
                    return;
                }

                Process process = Process.Start(new ProcessStartInfo(uninstallExePath) { UseShellExecute = false, CreateNoWindow = true, Arguments = "/uninstall" });
                if (process == null)
                {
                    return;
                }

                process.WaitForExit(60000*10); // 10 minutes 
                if (process.ExitCode == 0)
                {
                    LogActivity.ReportInfo("Uninstall performed successfully. NS Agent (should be) uninstalled.");
                }
                else
                {
                    LogActivity.ReportError(string.Format("Uninstall failed with exit code {0}. NS Agent uninstall probably failed.", process.ExitCode));
                }
            }
            catch (Exception exc)
            {
                LogActivity.ReportException("Unable to uninstall NS Agent.", exc);
            }
        }

        /// <summary>
        /// Deletes Migration Folder at time of uninstalling SPM Migration Package
        /// </summary>
        /// <param name="path">The path of Migration Folder</param>
        private static void DeleteProductFiles(string path)
        {
            // Clears attributes such as read-only on each top-level file so File.Delete can remove
            // it, then deletes the folder recursively. Access and IO errors are logged, not
            // thrown.
            try
            {
                if (!Directory.Exists(path))
                {
                    return;
                }

                string[] existingFiles = Directory.GetFiles(path);
                foreach (string file in existingFiles)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }

                DeleteProductFolder(path);
            }
            catch (UnauthorizedAccessException ae)
            {
                LogActivity.ReportError("UnauthorizedAccessException while deleting product folder :" + ae.Message);
            }
            catch (IOException ioe)
            {
                LogActivity.ReportError("IOException while deleting product folder :" + ioe.Message);
            }
        }

        /// <summary>
        /// Deletes Migration Folder at time of uninstalling SPM Migration Package
        /// </summary>
        /// <param name="migrationFolderPath">The path of Migration Folder</param>
        private static void DeleteProductFolder(string migrationFolderPath)
        {
            // On an access or IO error, shows the migration-wizard message and calls itself again,
            // repeating until the recursive delete succeeds.
            try
            {
                Directory.Delete(migrationFolderPath, true);
            }
            catch (UnauthorizedAccessException ae)
            {
                Utils.ShowErrorDialog(UIStrings.Migration_Wizard_Running, ae.ToString());
                DeleteProductFolder(migrationFolderPath);
            }
            catch (IOException ioe)
            {
                Utils.ShowErrorDialog(UIStrings.Migration_Wizard_Running, ioe.ToString());
                DeleteProductFolder(migrationFolderPath);
            }
        }
    }
}
