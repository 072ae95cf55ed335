/*
 * Drives the wizard's install, repair, reconfiguration, backup and restore work by queuing
 * sessions of tasks on an InstallSessionQueue and running them on worker threads. Each Begin
 * method starts a thread that uses the environment culture; that thread enqueues one or more
 * sessions and calls ExecuteNextTask. Each task either advances the queue itself or hands off to a
 * package installer or a ConfigureNS object, and the completion and failure handlers of those
 * objects advance the queue. A failure clears the remaining sessions and sets the closing message.
 * When the queue reports completion, the manager marks its task state and raises
 * InstallSessionsCompleteEvent. The tasks share the NS parameters and a preserved copy of them,
 * the component selections, the platform version captured at install, and a temporary KMS key
 * export; helpers also prepare the ITA analysis and report servers and write package lists to XML.
 */
#region using
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Alvovio.Installation;
using Alvovio.Installation.Automation;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.ITAConfiguration;
using Alvovio.Installation.Model;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

using PkgInstaller = Alvovio.Installation.PerformInstall;

#endregion


namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Coordinates install-related work for one SimWizardContext and reports it through the
    /// ManagerBase task state keyed by InstallManagerTask. ExecuteInstallSessions is the only task
    /// this class moves between Running, CompletedSuccess and CompletedFailed.
    /// </summary>
    [Serializable]
    public sealed class InstallManager : ManagerBase<InstallManagerTask>
    {
        /// <summary>
        /// Starts true and is cleared only after ApplyConfigurationFix succeeds on an installed and
        /// configured platform. Until then the fix is attempted again on every successful
        /// configuration completion.
        /// </summary>
        private bool _configFixNeedsToRun = true;
        private const string LogCategory = "InstallManager";
        /// <summary>
        /// Path of a KMS key export made by SaveKMSConfiguration; empty means no backup exists.
        /// PerformConfig deletes the file and empties this field in its finally block, so
        /// RestoreKMSConfiguration can only use the export before that block runs.
        /// </summary>
        private string _kmsBackupFile = string.Empty;
        /// <summary>
        /// Worker thread for repair, reconfiguration and database reconfiguration runs. Each Begin
        /// call overwrites it with a new thread, and nothing here joins or checks the previous one.
        /// </summary>
        private Thread performRepairAndConfigThread;
        /// <summary>
        /// Captured by PerformInstall and handed to ConfigureNS as OrgPlatfomVersion. It is null
        /// when no platform is installed and no existing database is being reused.
        /// </summary>
        private Version _originalNSVersion;
        private Thread performInstallThread;
        /// <summary>
        /// Selection for fresh installs. The reference never changes, but callers fill it through
        /// ComponentsToInstall. PerformConfig also passes it to ConfigureNS outside the reconfigure
        /// and repair modes.
        /// </summary>
        private readonly ProductsCollection _compsToInstall = new ProductsCollection(ProductsTree.ReturnMode.Normal);
        /// <summary>
        /// Caller-supplied repair selection, read by PerformRepairAndConfig and PerformReConfig;
        /// the setter may replace the whole collection.
        /// </summary>
        private ProductsCollection _compsToRepair = new ProductsCollection(ProductsTree.ReturnMode.Normal);
        private ProductInstallGuid _upgradePlatformGUID;
        /// <summary>
        /// Refreshed from the installer's ConfigureNSRequired after every install or repair
        /// completion or failure. When building a ConfigureNS it decides whether the platform
        /// itself is configured and whether the KMS restore task stays allowed.
        /// </summary>
        private bool _configureNsPlatform;
        /// <summary>
        /// Current NS parameters and their preserved counterpart; the constructor replaces both
        /// initializers with loaded or freshly built instances.
        /// </summary>
        private readonly NsConfigureParameters _nsParams = new NsConfigureParameters();
        private readonly NsConfigureParameters _nsParamsCopy = new NsConfigureParameters();
        private readonly RepairConfiguration _repairConfiguration = new RepairConfiguration();
        private readonly NSSettingsConfiguration _nsConfiguration = new NSSettingsConfiguration();
        /// <summary>
        /// Queue that holds the sessions; its InstallSessionsComplete event is wired in the
        /// constructor.
        /// </summary>
        private readonly InstallSessionQueue _installSessions = new InstallSessionQueue();
        /// <summary>
        /// Text reported with InstallSessionsCompleteEvent when the queue finishes. Each task sets
        /// its success text when it starts, and the failure and cancel handlers overwrite it
        /// afterwards.
        /// </summary>
        private string _sessionCompleteEventMessage = string.Empty;
        /// <summary>
        /// Package list shared with the installer across sessions; PerformInstallAndConfig replaces
        /// it for each run.
        /// </summary>
        private List<Package> installedPackages;
        private readonly OptionalInstallsSettings _optionalInstallsSettings;
        /// <summary>
        /// Set by the reconfiguration entry points so that the next PerformInstall or
        /// PerformDatabaseReconfiguration reports the configuration-complete text instead of the
        /// installation text. Whichever of those runs first clears it, so later sessions in the
        /// same queue report installation again.
        /// </summary>
        private bool _showConfiguredMessage;
        int installsAttempted = 0;
        private readonly ITAConfigurationParameters _itaConfig = new ITAConfigurationParameters();
        private readonly ITAConfigurationManager _itaConfigurationManager = new ITAConfigurationManager();
        /// <summary>
        /// Post-install URL taken from the first installer that reports one; later completions and
        /// failures leave a non-empty value unchanged.
        /// </summary>
        private string currentPostInstallUrl = string.Empty;

        /// <summary>
        /// Items to back up or restore; IsBackupCollection chooses the operation. It must be set
        /// and non-empty before a kBackupRecovery repair reaches PerformBackupOrRecovery.
        /// </summary>
        internal RecoveryContentCollection RecoveryContent { get; set; }

        /// <summary>
        /// Runs as the only task of the component-less session that PerformRepairAndConfig queues
        /// in kBackupRecovery mode.
        /// </summary>
        private void PerformBackupOrRecovery()
        {
            // An empty collection throws before any installer is created, so no task state is
            // changed and no installer events are raised.
            if (!RecoveryContent.Any())
                throw new InvalidOperationException("Backup or recovery content is not set.");

            if (SimWizardContext.Current.InstallManager.RecoveryContent.IsBackupCollection)
                PerformBackup();
            else
                PerformRecovery();
        }

        /// <summary>
        /// Runs the backup through a package installer whose complete, error and progress events
        /// reach the same handlers used for installs, so the queue advances from those handlers. A
        /// cancel reaches performInstall_BackupCancelledEvent instead, which records the cancel
        /// text.
        /// </summary>
        private void PerformBackup()
        {
            _sessionCompleteEventMessage = UIStrings.Backup_Complete;

            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);

            var installer = new PkgInstaller();
            installer.InstallCompleteEvent += performInstall_InstallCompleteEvent;
            installer.InstallErrorEvent += performInstall_InstallFailedEvent;
            installer.InstallCancelEvent += performInstall_BackupCancelledEvent;
            installer.InstallProgressEvent += performInstall_InstallProgressEvent;
            installer.ModifyConfigurationEvent += performInstall_ModifyConfigurationEvent;
            installer.InstallDir = ConfigParams.InstallPath;

            // While BackupSettings runs, the wizard's cancel request goes to this handler. It asks
            // the user to confirm and, on Yes, sets ProcessingCancelled on the installer. It
            // returns true whichever answer is given. Disposing the setter when BackupSettings
            // returns removes the handler from the wizard manager.
            using (new WizardFormCancelSetter(() =>
                {
                    var mbox = MessageBoxSIM.Create(UIStrings.Wizard_BackupCancel_Confirmation, SimSkin.Current.AppName,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (SimApplicationContext.Current.PromptUser(mbox, DialogResult.Yes) == DialogResult.Yes)
                        installer.ProcessingCancelled = true;
                    return true;
                }))
                installer.BackupSettings(RecoveryContent);
        }

        /// <summary>
        /// Mirrors PerformBackup for restoring, with the same handlers and cancel routing. It uses
        /// the restore completion and confirmation strings, and RestoreSettings as the operation.
        /// </summary>
        private void PerformRecovery()
        {
            _sessionCompleteEventMessage = UIStrings.Restore_Complete;

            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);

            var installer = new PkgInstaller();
            installer.InstallCompleteEvent += performInstall_InstallCompleteEvent;
            installer.InstallErrorEvent += performInstall_InstallFailedEvent;
            installer.InstallCancelEvent += performInstall_BackupCancelledEvent;
            installer.InstallProgressEvent += performInstall_InstallProgressEvent;
            installer.ModifyConfigurationEvent += performInstall_ModifyConfigurationEvent;
            installer.InstallDir = ConfigParams.InstallPath;

            using (new WizardFormCancelSetter(() =>
                {
                    var mbox = MessageBoxSIM.Create(UIStrings.Wizard_RestoreCancel_Confirmation, SimSkin.Current.AppName,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (SimApplicationContext.Current.PromptUser(mbox, DialogResult.Yes) == DialogResult.Yes)
                        installer.ProcessingCancelled = true;
                    return true;
                }))
                installer.RestoreSettings(RecoveryContent);
        }

        /// <summary>
        /// Treats a cancelled backup or restore like a failure: subscribers receive
        /// InstallFailedEvent, queued sessions are dropped and the queue is advanced. The closing
        /// message becomes the cancel text rather than the backup or restore completion text set at
        /// the start.
        /// </summary>
        private void performInstall_BackupCancelledEvent(object sender, InstallErrorEventArgs e)
        {
            LogActivity.ReportWarning("Backup/restore cancelled.  Dequeuing any additional queued install sessions.");
            if (InstallFailedEvent != null)
                InstallFailedEvent(sender, e);
            _sessionCompleteEventMessage = UIStrings.CancelBackupRestore;
            SessionQueue.ClearRemainingSessions();
            SessionQueue.ExecuteNextTask();
        }
        #region Public Properties

        /// <summary>
        /// Indicates that the database server setting cleared during preconfiguration has to be restored.
        /// </summary>
        private bool DBAccessRevertIsRequired { get; set; }

        /// <summary>
        /// Flag which mandates reconfiguring the components of the current session instead of all installed ones.
        /// </summary>
        internal bool ReconfigureInstalledProductsThatDependFromSelected { get; set; }

        /// <summary>
        /// Flag which mandate that reconfiration of selected products to be performed.
        /// </summary>
        internal ReconfigurationMode ManagerReconfigurationMode { get; set; }

        /// <summary>
        /// The group of components that are going to be reconfigured.
        /// </summary>
        public ProductsCollection ComponentsToReconfigure { get; private set; }

        #endregion

        #region Invoked from outside of the InstallManager

        /// <summary>
        /// Begins the database reconfiguration.
        /// </summary>
        public void BeginDatabaseReconfiguration()
        {
            // The worker copies the environment culture so that localized strings and formatting
            // in this run match the wizard's culture; the other Begin methods do the same.
            performRepairAndConfigThread = new Thread(PerformDatabaseReConfig)
                                               {
                                                   CurrentCulture = EnvironmentInfo.Culture,
                                                   CurrentUICulture = EnvironmentInfo.Culture
                                               };
            performRepairAndConfigThread.Start();
        }

        /// <summary>
        /// Performs the database reconfiguration.
        /// </summary>
        public void PerformDatabaseReConfig()
        {
            _showConfiguredMessage = true;
            // Queues two sessions. The first has no components and only a preconfig step, which
            // may blank the database server setting. The second covers every installed product and
            // runs PerformDatabaseReconfiguration followed by PerformConfig. Only the first task
            // is started here; each later task is started by the previous step's completion path.
            SessionQueue.Enqueue(new InstallSession(null, new InstallTask(PerformDatabasePreconfig)));
            SessionQueue.Enqueue(new InstallAndConfigureSession(DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig(), new InstallTask(PerformDatabaseReconfiguration), new InstallTask(PerformConfig)));
            SessionQueue.ExecuteNextTask();
        }
        #endregion

        #region DatabaseReconfiguration

        /// <summary>
        /// Shuts down all services and sets the db connection strings to null.
        /// It is important when we try to resolve the db access problem.
        /// </summary>
        private void PerformDatabasePreconfig()
        {
            // Acts only when the product listing reports the database as unreachable; otherwise
            // the task just advances the queue.
            if (SimApplicationContext.Current.ProductListingManager.DatabaseIsNotAccessible)
            {
                // Reconfiguration of database started, shutting down all related services
                InstallProgressEvent(this, new InstallProgressEventArgs(UIStrings.StoppingServices, 0, 0, 100, string.Empty));
                // Services are stopped before the DbServer setting is blanked, so nothing is
                // running against the half-changed configuration while the database is
                // reconfigured.
                PkgInstaller.StopITMSServices("stop services", PkgInstaller.ServicesOperationFlags.kStopIIS);

                // Report that the database is being configured
                InstallProgressEvent(this, new InstallProgressEventArgs(UIStrings.ConfiguringDatabase, 0, 0, 100, string.Empty));

                // Force reconfiguration of the database.
                ReflectionProxy.Instance.SetCoreSettingString("DbServer", string.Empty);

                // Records that DbServer was blanked, so that RevertDatabasePreconfig restores the
                // preserved SQL server name when configuration completes or fails.
                DBAccessRevertIsRequired = true;
            }
            // This step has no asynchronous work, so it advances the queue itself; without this
            // call the following session would never start.
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Reverts database connection string.
        /// </summary>
        private void RevertDatabasePreconfig()
        {
            // Both conditions must hold. The flag shows that the preconfig step blanked the
            // setting, and clearing it makes the revert run at most once per blanking. Called from
            // configuration completion and failure and from install failure.
            if (SimApplicationContext.Current.ProductListingManager.DatabaseIsNotAccessible && DBAccessRevertIsRequired)
            {
                ReflectionProxy.Instance.SetCoreSettingString("DbServer", PreserverdConfigParams.SqlServerName);
                DBAccessRevertIsRequired = false;
            }
        }

        /// <summary>
        /// Performs the database reconfiguration.
        /// </summary>
        private void PerformDatabaseReconfiguration()
        {
            // The configured text applies only to the first run after a reconfiguration entry
            // point, because the flag is cleared here.
            if (_showConfiguredMessage)
            {
                _sessionCompleteEventMessage = UIStrings.Configuration_Complete;
                _showConfiguredMessage = false;
            }
            else
            {
                _sessionCompleteEventMessage = UIStrings.Installation_Complete;
            }

            // Marks the install task as running before the installer starts, so the wizard shows
            // progress from this point; the final state is set when the queue completes.
            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);
            var installer = new PkgInstaller();
            installer.InstallProgressEvent += performInstall_InstallProgressEvent;
            installer.InstallCompleteEvent += performInstall_InstallCompleteEvent;
            installer.InstallErrorEvent += performInstall_InstallFailedEvent;
            installer.InstallRollbackEvent += performInstall_InstallRollbackEvent;
            installer.ModifyConfigurationEvent += performInstall_ModifyConfigurationEvent;
            installer.InstallDir = ConfigParams.InstallPath;
            installer.NSWebSite = ConfigParams.NsWebSite;
            installer.NSRootUrl = ConfigParams.GetNsRootUrl();

            installer.IsCriticalUpdate = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdate;
            // The download manager's wait result becomes InstallFilesReady before any products are
            // handed to the installer.
            installer.InstallFilesReady = SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete();
            installer.IgnoreNotInstalledProducts = true;

            // Marks installer that products should be reconfigured regardless of the content actually installed.
            if (ConfigParams.NewSQLOrDatabaseCreation(PreserverdConfigParams) || ConfigParams.ForceSolutionsReconfiguration)
            {
                // Set when NewSQLOrDatabaseCreation, comparing ConfigParams with the preserved
                // copy, returns true, or when ForceSolutionsReconfiguration is on. The same test
                // feeds the task choices in PerformConfig and the rollback.
                installer.RegisterProcessedProductsForReconfiguration = true;
            }

            // Update platform installed packages. 
            if ((SessionQueue.TotalSessions - SessionQueue.RemainingSessions) != 1)
            {
                // The installed-product listing is refreshed whenever TotalSessions minus
                // RemainingSessions is anything other than 1. The argument depends on database
                // reachability: 0 when unreachable, 4 when reachable.
                SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(SimApplicationContext.Current.ProductListingManager.DatabaseIsNotAccessible ? 0 : 4);
            }

            // With ReconfigureInstalledProductsThatDependFromSelected, the session's own
            // components are used; otherwise the full installed list is rebuilt. The result is
            // stored in ComponentsToReconfigure because PerformConfig and the rollback hand the
            // same set to ConfigureNS.
            ComponentsToReconfigure = ReconfigureInstalledProductsThatDependFromSelected ? CurrentSession.Components : DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig();
            installer.InstallProducts(ComponentsToReconfigure, installedPackages, SimWizardContext.Current.InstallManager.ConfigParams);
        }

        #endregion

        #region Perform and Rollback Configuration

        /// <summary>
        /// Performs all related configurations depending on <seealso cref="ConfigurationInfo"/> items.
        /// </summary>
        private void PerformConfig()
        {
            // The finally block removes any KMS key export, whichever path this method leaves by,
            // including the early returns.
            try
            {
                SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);
                // With NoNS NS configuration is skipped: the run completes as a configured one and
                // the queue is advanced.
                if (SimApplicationContext.Current.NoNS)
                {
                    // The NoNS path skips the revert and the configuration fix that
                    // configNs_ConfigureCompleteEvent would perform; it only refreshes the listing
                    // with argument 4 and reports completion.
                    SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(4);
                    if (ConfigureCompleteEvent != null)
                        ConfigureCompleteEvent(this, new ConfigureProgressEventArgs(UIStrings.Complete, 0, 0, 100));
                    SessionQueue.ExecuteNextTask();
                    return;
                }
                //
                //  Skip NS Configuration if there is only one component and its  SCE.
                //
                if (CurrentSession.Components.Count == 1 && (int)CurrentSession.Components.First().ProductType == 65536)
                {
                    // A session holding a single component whose ProductType equals 65536 skips NS
                    // configuration. The queue advances without ConfigureCompleteEvent being
                    // raised.
                    SessionQueue.ExecuteNextTask();
                    return;
                }
                // The completion and failure handlers of ConfigureNS advance the queue after
                // Configure, so they must be wired before Configure is called.
                var configNs = new ConfigureNS();
                configNs.ConfigureProgressEvent += configNs_ConfigureProgressEvent;
                configNs.ConfigureCompleteEvent += configNs_ConfigureCompleteEvent;
                configNs.ConfigureFailedEvent += configNS_ConfigureFailedEvent;
                configNs.ConfigParams = ConfigParams;
                configNs.ConfigurePlatform = ConfigureNsPlatform;
                configNs.ComponentsToInstall = ComponentsToInstall;
                configNs.OrgPlatfomVersion = _originalNSVersion;
                // Starts with every task allowed and then narrows the set with flag arithmetic.
                // Without platform configuration, KMS restore is removed first.
                configNs.AllowedConfigTasks = ConfigureNS.AllowedConfigurationTasks.kAll;
                //
                //  Skip configuration if the platform is reconfigured or there reconfiguration is not required to eh fact that persistent storage is not changed.
                //
                if (!ConfigureNsPlatform)
                    configNs.AllowedConfigTasks &= ~ConfigureNS.AllowedConfigurationTasks.kKMSRestore;
                //
                //  The section below defines modifies the configuration process according to the mode we're running.
                //
                if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.ReconfigureDatabase ||
                    SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS)
                {
                    // In these modes ConfigureNS receives ComponentsToReconfigure, which was set
                    // earlier by PerformDatabaseReconfiguration or PerformRepair, instead of the
                    // install selection.
                    configNs.ComponentsToInstall = ComponentsToReconfigure;
                    //
                    //  If restoration or we're configuring on new server we just exercise all configuration
                    //
                    if (!ConfigParams.NewSQLOrDatabaseCreation(PreserverdConfigParams))
                    {
                        //
                        //  If we are performing reinstallation we need to re-register the application with its own keys but we skip all the rest
                        //  If the database settings are changed then we need also reconfigure them as well.
                        //
                        if (SimWizardContext.Current.WizardManager.CurrentWizardMode != WizardMode.RepairITMS ||
                            SimWizardContext.Current.InstallManager.RepairParameters.DatabaseSettingsChanged ||
                            !SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured)
                        {
                            // When the connection is unchanged, ReconfigureDatabase always gets
                            // only kDatabaseConfiguration. RepairITMS gets the same when the
                            // database settings changed or the platform is not yet installed and
                            // configured, and kNone otherwise. Plain assignment replaces kAll, so
                            // the earlier KMS removal no longer matters on this path.
                            configNs.AllowedConfigTasks = ConfigureNS.AllowedConfigurationTasks.kDatabaseConfiguration;
                        }
                        else
                        {
                            configNs.AllowedConfigTasks = ConfigureNS.AllowedConfigurationTasks.kNone;
                        }

                        // Forcing solution reconfiguration adds the SQL and config tasks on top of
                        // that choice. For example, an unchanged RepairITMS run goes from kNone to
                        // kSQLConfiguration plus kConfigConfiguration.
                        if (ConfigParams.ForceSolutionsReconfiguration)
                        {
                            configNs.AllowedConfigTasks |= ConfigureNS.AllowedConfigurationTasks.kSQLConfiguration |
                                                           ConfigureNS.AllowedConfigurationTasks.kConfigConfiguration;
                        }
                    }
                    else if (SimWizardContext.Current.InstallManager.ConfigParams.UseExisting)
                    {
                        //
                        //  We need to configure with the new parametes if we are configuring a new database in order to set-up correct KMS keys.
                        //
                        configNs.AllowedConfigTasks |= ConfigureNS.AllowedConfigurationTasks.kKMSRestore;
                        // When a changed connection reuses an existing database, KMS restore is
                        // re-enabled even when the platform is not being configured. The current
                        // keys are exported first, so that a failed ReconfigureDatabase run can
                        // hand them to the rollback.
                        SaveKMSConfiguration();
                    }
                }
                //
                //  The case where we're performing an update (platform is not changed) we need to ensure that certain files to be removed because ARP setting
                //  won't allow removing them during removal session.
                //
                if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.Update && configNs.ConfigurePlatform)
                {
                    // In Update mode with platform configuration, ConfigureNS is asked to delete
                    // leftover files and folders, which the removal session cannot remove under
                    // the ARP setting.
                    configNs.DeleteBadFilesAndFolder = true;
                }
                //
                //  The case where NS repair fixes the platform files we need to cleanup entire directory structurte.
                //
                if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.Install && SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured && configNs.ConfigurePlatform)
                {
                    // An Install over a platform that is already installed and configured, and
                    // that still needs platform configuration, gets the same cleanup.
                    configNs.DeleteBadFilesAndFolder = true;
                }
                // Only an InstallAndConfigureSession carries configuration items, which are
                // collected through performInstall_ModifyConfigurationEvent; other session types
                // pass none to ConfigureNS.
                if (SessionQueue.CurrentSession is InstallAndConfigureSession)
                {
                    if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.ReconfigureDatabase
                        || SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS)
                    {
                        //We need to reconfigure properly in database failover scenarios. 
                        configNs.Configurations.AddRange(DependencyWalker.GetOrderedConfigList(ComponentsToReconfigure, ((InstallAndConfigureSession)SessionQueue.CurrentSession).Configurations));
                    }
                    else
                    {
                        // Outside the reconfigure modes the items are passed in the enumeration
                        // order of Values, without the dependency ordering used above.
                        foreach (var cfg in ((InstallAndConfigureSession)SessionQueue.CurrentSession).Configurations.Values)
                            configNs.Configurations.Add(cfg);
                    }
                }
                configNs.Configure();
            }
            finally
            {
                if (!string.IsNullOrEmpty(_kmsBackupFile))
                {
                    // Once this runs the export is gone and the path is empty, so a later
                    // SaveKMSConfiguration starts fresh and no stale file remains in the data
                    // folder.
                    File.Delete(_kmsBackupFile);
                }
                _kmsBackupFile = string.Empty;
            }
        }

        //
        //  This routine is called when database restoration is failed.
        //
        private void PerformDBConfigurationRollback()
        {
            // Saves the preserved parameters before ConfigureNS runs with them, so the stored
            // settings match what the rollback reapplies.
            PreserverdConfigParams.Save();
            // Points the KMS restore path at the export from SaveKMSConfiguration, but only while
            // _kmsBackupFile still holds it.
            RestoreKMSConfiguration();
            
            var configNs = new ConfigureNS();
            configNs.ConfigureProgressEvent += configNs_ConfigureProgressEvent;
            // Rollback results are only logged. Advancing the queue and setting the failure
            // message stay with configNS_ConfigureFailedEvent, which calls this method.
            configNs.ConfigureCompleteEvent += configNS_RollbackCompleteEvent;
            configNs.ConfigureFailedEvent += configNS_RollbackFailedEvent;
            configNs.ConfigParams = PreserverdConfigParams;
            configNs.ConfigurePlatform = ConfigureNsPlatform;
            configNs.ComponentsToInstall = ComponentsToReconfigure;
            configNs.AllowedConfigTasks = ConfigureNS.AllowedConfigurationTasks.kDatabaseConfiguration;
            // KMS restore is added when NewSQLOrDatabaseCreation is true, which is the case in
            // which PerformConfig may have exported the keys.
            if (ConfigParams.NewSQLOrDatabaseCreation(PreserverdConfigParams))
            {
                configNs.AllowedConfigTasks |= ConfigureNS.AllowedConfigurationTasks.kKMSRestore;
            }
            configNs.Configure();
        }

        /// <summary>
        /// Leaves KMSRestorePath untouched when no export was made, so any path set elsewhere stays
        /// in effect.
        /// </summary>
        private void RestoreKMSConfiguration()
        {
            if (!string.IsNullOrEmpty(_kmsBackupFile))
                SimApplicationContext.Current.KMSRestorePath = _kmsBackupFile;
        }

        /// <summary>
        /// Exports the current KMS keys, protected by the restore password, to a temp-named file in
        /// the install directory's data folder. It returns without an export when no restore path
        /// is set or no key is available for backup; configuration continues in every case, with
        /// only a log entry.
        /// </summary>
        private void SaveKMSConfiguration()
        {
            if (string.IsNullOrEmpty(SimApplicationContext.Current.KMSRestorePath))
            {
                LogActivity.ReportWarning("KMS keys are not specified. Misconfigured KMS keys will result in set of problems while NS will try to access protected data in database.", LogCategory);
                return;
            }

            if (KMSManager.IsKeyAvailableForBackup() == false)
            {
                LogActivity.ReportWarning("No exisiting KMS keys detected.", LogCategory);
                return;
            }

            LogActivity.ReportVerbose("Creating KMS keys backup...", LogCategory);

            string backupFile = Path.Combine((string)SimRegistry.GetSimSetting(SimSetting.InstallDir), "data", Path.GetFileName(Utils.GetTempFileName()));
            // ExportKey reports success with a nonzero result. On zero the path is not recorded,
            // so neither the cleanup nor the rollback ever uses that file name.
            if (KMSManager.ExportKey(backupFile, SimApplicationContext.Current.KMSRestorePassword) != 0)
            {
                _kmsBackupFile = backupFile;
                LogActivity.ReportVerbose("KMS keys backup created.", LogCategory);
            }
            else
            {
                LogActivity.ReportError("Failed to backup KMS keys.", LogCategory);
            }
        }

        /// <summary>
        /// Forwards ConfigureNS progress to subscribers of this manager unchanged.
        /// </summary>
        private void configNs_ConfigureProgressEvent(object sender, ConfigureProgressEventArgs e)
        {
            if (ConfigureProgressEvent != null)
                ConfigureProgressEvent(sender, e);
        }

        /// <summary>
        /// Success path for PerformConfig and PerformNSReConfig: restore the blanked DbServer, run
        /// the one-time configuration fix, notify subscribers, then advance the queue.
        /// ApplyConfigurationFix catches its own exceptions, so this catch sees an
        /// ApplicationException only from the revert or from a subscriber; the queue advances after
        /// the try in either case.
        /// </summary>
        private void configNs_ConfigureCompleteEvent(object sender, ConfigureProgressEventArgs e)
        {
            try
            {
                RevertDatabasePreconfig();
                if (_configFixNeedsToRun)
                    ApplyConfigurationFix();
                if (ConfigureCompleteEvent != null)
                    ConfigureCompleteEvent(sender, e);
            }
            catch (ApplicationException ex)
            {
                LogActivity.ReportWarning(string.Format("A error was encountered while applying Configuration Fix: {0}", ex));
            }
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Runs SQLAuth's configuration fix against ConfigParams.DatabaseName with the SQL and NS
        /// credentials from ConfigParams, and only when the platform is installed and configured.
        /// Any exception is logged and leaves _configFixNeedsToRun set, so the next successful
        /// configuration tries again.
        /// </summary>
        private void ApplyConfigurationFix()
        {
            try
            {
                if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured)
                {
                    NsConfigureParameters configureParameters = SimWizardContext.Current.InstallManager.ConfigParams;
                    var sqlAuth = new SQLAuth(configureParameters.UseWindowsAuthentication, configureParameters.SqlServerName, configureParameters.SqlUserName, configureParameters.SqlPassword, configureParameters.NsUserName, configureParameters.NsPassword);
                    sqlAuth.DoConfigurationFix(configureParameters.DatabaseName);
                    _configFixNeedsToRun = false;
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Failed in appdomain SIMAppDomain_ContextConfigFix.", ex);
            }
        }

        /// <summary>
        /// Invoked when configNS fails to configure.  Execution halts on the queue.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configNS_ConfigureFailedEvent(object sender, ConfigureProgressEventArgs e)
        {
            // The revert happens before the rollback, so DbServer holds the preserved name again
            // by the time the rollback reconfigures.
            RevertDatabasePreconfig();
            if (SimWizardContext.Current != null
                && SimWizardContext.Current.WizardManager != null
                && SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.ReconfigureDatabase
                )
            {
                // Rollback runs only in ReconfigureDatabase mode; a failed RepairITMS
                // configuration goes straight to dequeuing.
                PerformDBConfigurationRollback();
            }

            LogActivity.ReportWarning("Configuration failure occurred.  Dequeuing any additional queued install sessions.");
            if (ConfigureFailedEvent != null)
                ConfigureFailedEvent(sender, e);
            // The ConfigureNS failure text becomes the message reported when the cleared queue
            // completes.
            _sessionCompleteEventMessage = e.Message;
            SessionQueue.ClearRemainingSessions();
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Invoked when configNS fails to rollback configuration in case of database configuration errors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configNS_RollbackFailedEvent(object sender, ConfigureProgressEventArgs e)
        {
            LogActivity.ReportWarning("Database rollback failure.");
        }

        private void configNS_RollbackCompleteEvent(object sender, ConfigureProgressEventArgs e)
        {
            LogActivity.ReportWarning("Database rollback completed successfully.");
        }
        #endregion

        #region Repair and NS Reconfiguration
        /// <summary>
        /// Starts NS reconfiguration on a worker thread with the environment culture, like the
        /// other Begin methods.
        /// </summary>
        public void BeginNSReconfiguration()
        {
            performRepairAndConfigThread = new Thread(PerformNSReconfiguration)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };

            performRepairAndConfigThread.Start();

        }

        /// <summary>
        /// Performs reconfiguration of the application without any changing to the supported package set, essentially that is atttemp to restore access to
        /// persistent storage.
        /// </summary>
        public void PerformNSReconfiguration()
        {
            // One session with no components. The preconfig step may blank DbServer, and
            // PerformNSReConfig then runs ConfigureNS with no optional tasks allowed.
            _showConfiguredMessage = true;
            SessionQueue.Enqueue(new InstallAndConfigureSession(null, new InstallTask(PerformNSPreconfig), new InstallTask(PerformNSReConfig)));
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Disables access to persistent storage, so persistent storage validation will be marked as valid.
        /// </summary>
        private void PerformNSPreconfig()
        {
            // Same steps and conditions as PerformDatabasePreconfig, including setting the revert
            // flag that the completion or failure handler later consumes.
            if (SimApplicationContext.Current.ProductListingManager.DatabaseIsNotAccessible)
            {
                // Reconfiguration of database started, shutting down all related services
                InstallProgressEvent(this, new InstallProgressEventArgs(UIStrings.StoppingServices, 0, 0, 100, string.Empty));
                PkgInstaller.StopITMSServices("stop services", PkgInstaller.ServicesOperationFlags.kStopIIS);

                // Report that the database is being configured
                InstallProgressEvent(this, new InstallProgressEventArgs(UIStrings.ConfiguringDatabase, 0, 0, 100, string.Empty));

                // Force reconfiguration of the database.
                ReflectionProxy.Instance.SetCoreSettingString("DbServer", string.Empty);

                DBAccessRevertIsRequired = true;
            }
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Performs actual reconfiguration of the application.
        /// </summary>
        private void PerformNSReConfig()
        {
            // Marks the task as running, then builds a ConfigureNS with the same handlers as
            // PerformConfig, so the revert, the one-time fix and queue advancement happen on
            // completion exactly as there.
            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);

            var configNs = new ConfigureNS();
            configNs.ConfigureProgressEvent += configNs_ConfigureProgressEvent;
            configNs.ConfigureCompleteEvent += configNs_ConfigureCompleteEvent;
            configNs.ConfigureFailedEvent += configNS_ConfigureFailedEvent;
            configNs.ConfigParams = ConfigParams;
            configNs.ConfigurePlatform = ConfigureNsPlatform;
            configNs.ComponentsToInstall = ComponentsToInstall;
            configNs.OrgPlatfomVersion = _originalNSVersion;
            // kNone disables every optional configuration task, so only ConfigureNS's base
            // processing for the platform flag and components takes place.
            configNs.AllowedConfigTasks = ConfigureNS.AllowedConfigurationTasks.kNone;
            configNs.Configure();
        }
        #endregion

        #region Repair And Installation
        /// <summary>
        /// Starts repair on a worker thread; the work is done by PerformRepairAndConfig.
        /// </summary>
        public void BeginPerformRepairAndConfig()
        {
            performRepairAndConfigThread = new Thread(PerformRepairAndConfig)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            performRepairAndConfigThread.Start();

        }

        /// <summary>
        /// Performs repair and configuration.
        /// </summary>
        public void PerformRepairAndConfig()
        {
            // Starts from the caller's repair selection; the mode checks below may replace it.
            ProductsCollection productsToRepair = ComponentsToRepair;

            if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS &&
                SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != RepairSelectionMode.kBackupRecovery &&
                SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kBackup)
            {
                // In RepairITMS with kBackup selected, the repair covers every installed product,
                // rebuilt for reconfiguration, instead of the caller's selection.
                productsToRepair = DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig();
            }

            if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kBackupRecovery)
            {
                // Backup or recovery replaces repair entirely: a single component-less session
                // whose only task is PerformBackupOrRecovery, with no configuration step.
                SessionQueue.Enqueue(new InstallSession(null, new InstallTask(PerformBackupOrRecovery)));
            }
            else if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS
                && SimWizardContext.Current.InstallManager.ManagerReconfigurationMode == ReconfigurationMode.kReconfigureDatabase)
            {
                // Database reconfiguration inside a repair uses the same task pair as
                // PerformDatabaseReConfig but without the preconfig session. The whole installed
                // list is used when NewSQLOrDatabaseCreation is true; otherwise the selection from
                // above is kept.
                _showConfiguredMessage = true;
                //We need to reconfigure properly in database failover scenarios.
                productsToRepair =
                    ConfigParams.NewSQLOrDatabaseCreation(PreserverdConfigParams)
                        ? DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig()
                        : productsToRepair;
                SessionQueue.Enqueue(new InstallAndConfigureSession(productsToRepair, new InstallTask(PerformDatabaseReconfiguration), new InstallTask(PerformConfig)));                
            }
            else
            {
                // Default repair: PerformRepair followed by PerformConfig over the chosen
                // products.
                SessionQueue.Enqueue(new InstallAndConfigureSession(productsToRepair, new InstallTask(PerformRepair), new InstallTask(PerformConfig)));
            }

            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Performs repair or configuration according to the mode selected
        /// </summary>
        private void PerformRepair()
        {
            // The repair text is the closing message unless a later failure handler replaces it.
            _sessionCompleteEventMessage = UIStrings.Repair_Complete;
            
            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);
            
            var installer = new PkgInstaller();
            installer.InstallCompleteEvent += performInstall_InstallCompleteEvent;
            installer.InstallErrorEvent += performInstall_InstallFailedEvent;
            installer.InstallProgressEvent += performInstall_InstallProgressEvent;
            installer.ModifyConfigurationEvent += performInstall_ModifyConfigurationEvent;
            installer.InstallDir = ConfigParams.InstallPath;
            installer.NSWebSite = ConfigParams.NsWebSite;
            installer.NSRootUrl = ConfigParams.GetNsRootUrl();
            
            installer.IsCriticalUpdate = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdate;
            installer.InstallFilesReady = SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete();
            installer.IgnoreNotInstalledProducts = true;

            // Marks installer that products should be reconfigured regardless of the content actually installed.
            if (ConfigParams.NewSQLOrDatabaseCreation(PreserverdConfigParams) || ConfigParams.ForceSolutionsReconfiguration)
            {
                installer.RegisterProcessedProductsForReconfiguration = true;
            }
            // Stored for PerformConfig, which in the RepairITMS and ReconfigureDatabase modes
            // hands this set to ConfigureNS.
            ComponentsToReconfigure = CurrentSession.Components;
            // kRepairOnly passes null in place of the parameters; both other modes pass
            // ConfigParams.
            installer.RepairProducts(ComponentsToReconfigure, ManagerReconfigurationMode == ReconfigurationMode.kRepairOnly 
                ? null
                : SimWizardContext.Current.InstallManager.ConfigParams);
        }

        /// <summary>
        /// Mode of reconfiguration related session.
        /// </summary>
        internal enum ReconfigurationMode
        {
            /// <summary>
            /// Preforms configuration of database related parameters.
            /// </summary>
            kReconfigureDatabase,

            /// <summary>
            /// Performs verification of NS core, however does not touch configuration.
            /// </summary>
            kRepairOnly,

            /// <summary>
            /// Performs full reconfiguration of NS core and all other current.
            /// </summary>
            kRepairAndReconfigure
        }

        #endregion



        #region Event definitions
        /// <summary>
        /// Configure events are forwarded from ConfigureNS, and install events from the package
        /// installers. Subscribers are called synchronously on whichever thread raises them, which
        /// for queued tasks is not the UI thread unless the raiser marshals.
        /// </summary>
        public event EventHandler<ConfigureProgressEventArgs> ConfigureProgressEvent;
        public event EventHandler<ConfigureProgressEventArgs> ConfigureCompleteEvent;
        public event EventHandler<ConfigureProgressEventArgs> ConfigureFailedEvent;

        public event EventHandler<InstallProgressEventArgs> InstallProgressEvent;
        public event EventHandler<InstallProgressEventArgs> InstallCompleteEvent;
        /// <summary>
        /// Raised once per queue completion with a value of 100 and the current closing message.
        /// </summary>
        public event EventHandler<ProgressEventArgs> InstallSessionsCompleteEvent;
        public event EventHandler<InstallErrorEventArgs> InstallFailedEvent;

        /// <summary>
        /// Forwarded from PerformUpgradeSIM's installer, or raised directly by the major-upgrade
        /// path with ApplicationReturnReason.MajorUpgrade.
        /// </summary>
        public event EventHandler<ShutdownEventArgs> ShutdownRequestEvent;
        #endregion

        #region Public Properties
        /// <summary>
        /// The queue every entry point enqueues into; its CurrentSession supplies the components
        /// and configuration items for the running task.
        /// </summary>
        public InstallSessionQueue SessionQueue
        {
            get { return _installSessions; }
        }

        public InstallSession CurrentSession
        {
            get { return _installSessions.CurrentSession; }
        }

        /// <summary>
        /// Package list handed to InstallProducts; it may be null until an install entry point
        /// creates it.
        /// </summary>
        public List<Package> InstalledPackages
        {
            get { return installedPackages; }
            set { installedPackages = value; }
        }

        public string CurrentPostInstallUrl
        {
            get { return currentPostInstallUrl; }
            set { currentPostInstallUrl = value; }
        }

        public ProductsCollection ComponentsToRepair
        {
            get { return _compsToRepair; }
            set { _compsToRepair = value; }
        }

        public ProductInstallGuid UPgradePlatformGuid
        {
            get { return _upgradePlatformGUID; }
            set { _upgradePlatformGUID = value; }
        }

        public ProductsCollection ComponentsToInstall
        {
            get { return _compsToInstall; }
        }

        public OptionalInstallsSettings OptionalInstallsSettings
        {
            get { return _optionalInstallsSettings; }
        }

        /// <summary>
        /// Written by the install completion and failure handlers, and read whenever a ConfigureNS
        /// is built, including during the rollback.
        /// </summary>
        public bool ConfigureNsPlatform
        {
            get { return _configureNsPlatform; }
            set { _configureNsPlatform = value; }
        }

        public NsConfigureParameters ConfigParams
        {
            get { return _nsParams; }
        }

        /// <summary>
        /// Loaded at construction alongside ConfigParams. It is the reference for
        /// NewSQLOrDatabaseCreation, the source of the server name restored to DbServer, and the
        /// parameter set used by the rollback.
        /// </summary>
        public NsConfigureParameters PreserverdConfigParams
        {
            get { return _nsParamsCopy; }
        }

        internal RepairConfiguration RepairParameters
        {
            get { return _repairConfiguration; }
        }

        internal NSSettingsConfiguration NSReconfigurationParameters
        {
            get { return _nsConfiguration; }
        }



        public ITAConfigurationParameters ITAConfigParams
        {
            get { return _itaConfig; }
        }

        public ITAConfigurationManager ITAConfigurationManager
        {
            get { return _itaConfigurationManager; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Restores saved NS, ITA and optional-install settings when they exist, and builds
        /// defaults otherwise.
        /// </summary>
        public InstallManager(SimWizardContext context)
            : base(context)
        {
            // Wired first, so that every run of the queue ends by setting the task state and
            // raising InstallSessionsCompleteEvent.
            _installSessions.InstallSessionsComplete += _installSessions_InstallSessionsComplete;

            // Deskerialized parameters pre-initializes parameters.
            NsConfigureParameters fileParams = NsConfigureParameters.Load();
            ITAConfigurationParameters itaOldConfigParams = ITAConfigurationParameters.Load();
            // Saved parameters, when present, seed both the current and the preserved sets.
            // Otherwise both start empty except for the platform install directory read from the
            // registry.
            if (fileParams != null)
            {
                _nsParams = fileParams;
                // The preserved set comes from a second Load call rather than from a reference to
                // fileParams; it is the value compared against ConfigParams later.
                _nsParamsCopy = NsConfigureParameters.Load();
            }
            else
            {
                _nsParams = new NsConfigureParameters();
                _nsParams.InstallPath = ((string)SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir));

                _nsParamsCopy = new NsConfigureParameters();
                _nsParamsCopy.InstallPath = ((string)SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir));
            }

            // The ITA parameters fall back to a new, empty instance when none are saved.
            if (itaOldConfigParams != null)
            {
                _itaConfig = itaOldConfigParams;
            }
            else
            {
                _itaConfig = new ITAConfigurationParameters();
            }

            //If Non US English Language is selected then by default Language Pack should be selected
            var fileOptionalParams = new OptionalInstallsSettings();
            // With a supported culture other than US English, the default settings turn language
            // packs on. These defaults are used only when no saved OptionalInstallsSettings can be
            // loaded.
            if (EnvironmentInfo.IsSupportedCulture && !EnvironmentInfo.IsUserCultureUSEnglish)
                fileOptionalParams.InstallLanguagePacks = true;

            var optionalInstallsSettings = Alvovio.Installation.OptionalInstallsSettings.Load();
            if (optionalInstallsSettings != null)
            {
                _optionalInstallsSettings = optionalInstallsSettings;
            }
            else
            {
                _optionalInstallsSettings = fileOptionalParams;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Increments the attempt count on every call, then starts the install worker with the
        /// environment culture.
        /// </summary>
        public void BeginPerformInstallAndConfig()
        {
            installsAttempted++;
            
            performInstallThread = new Thread(PerformInstallAndConfig)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            performInstallThread.Start();
        }

        /// <summary>
        /// Starts the major-upgrade install on its own worker and replaces performInstallThread.
        /// </summary>
        public void BeginPerformInstallMajorUpgradeApp()
        {
            performInstallThread = new Thread(PerformInstallMajorUpgradeApp)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            performInstallThread.Start();
        }

        /// <summary>
        /// Starts the setup-application upgrade on a worker; that path does not use the session
        /// queue.
        /// </summary>
        public void BeginPerformUpgradeSIM()
        {
            performInstallThread = new Thread(PerformUpgradeSIM)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            performInstallThread.Start();
        }

        /// <summary>
        /// Starts reconfiguration of ComponentsToRepair on the repair worker thread.
        /// </summary>
        public void BeginConfig()
        {
            performRepairAndConfigThread = new Thread(PerformReConfig)
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            performRepairAndConfigThread.Start();

        }

        /// <summary>
        /// Called when Install now is selected for ITA components and Install and configure session will be created.
        /// </summary>
        public void PerformInstallAndConfig()
        {
            // A fresh package list is created for each install run, and PerformInstall passes this
            // same list to the installer for every queued session.
            installedPackages = new List<Package>();
            InstalledPackages = installedPackages;

            // The ITA servers are prepared on this worker before any session is queued. Their
            // failures only set ITAConfigurationErrorMessage and do not stop the install.
            ValidateAndConfigureITASettings(); 
            // Splits the selection into one or more install-and-configure sessions, each running
            // PerformInstall and then PerformConfig.
            EnqueueInstallAndConfigureSessions(ComponentsToInstall, new InstallTask(PerformInstall), new InstallTask(PerformConfig));
            SessionQueue.ExecuteNextTask();
        }

        public void PerformInstallMajorUpgradeApp()
        {
            ProductsCollection componentsToInstall = ComponentsToInstall;

            // With nothing selected, no install session is queued. The user is told the migration
            // wizard is launching, it is started with export arguments, and a MajorUpgrade
            // shutdown is requested.
            if (componentsToInstall.Count == 0)
            {
                bool installed = true;
                foreach (Product p in ComponentsToInstall)
                {
                    if (!SimApplicationContext.Current.ProductListingManager.ProductInstalledAndConfigured(p.ProductInstallGuid))
                    {
                        installed = false;
                        break;
                    }
                }

                if (installed)
                {
                    string msgText = string.Format(UIStrings.Migration_Wizard_Launching, SimSkin.Current.AppName, SimSkin.Current.AppServer6xShortName);
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(msgText, SimSkin.Current.AppName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information));

                    MajorUpgrade.LaunchUpgradeWizard("/command Export /launchAIM");

                    if (ShutdownRequestEvent != null)
                    {
                        ShutdownRequestEvent(this, new ShutdownEventArgs(ApplicationReturnReason.MajorUpgrade));
                    }
                    return;
                }

                // if migration util is not needed and the util is not already installed then the util wasn't installed correctly
                LogActivity.ReportError("Unable to install Migration utility.  Cannot migrate data on this server.");
                return;
            }

            // Keeps any existing package list, creating one only when none exists yet.
            if (installedPackages == null)
            {
                installedPackages = new List<Package>();
            }

            SessionQueue.Enqueue(new InstallSession(componentsToInstall, new InstallTask(PerformInstall)));
            // After the install session completes, this handler shows the launching message,
            // starts the migration wizard and requests a MajorUpgrade shutdown; a failure deletes
            // the context execution file instead. Both handlers are added to the manager's public
            // events and remain subscribed after this run.
            InstallCompleteEvent += ((sender, e) =>
                                         {
                                             string msgText = string.Format(UIStrings.Migration_Wizard_Launching, SimSkin.Current.AppName,
                                                         SimSkin.Current.AppServer6xShortName);
                                             SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(msgText, SimSkin.Current.AppName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.Information));

                                             MajorUpgrade.LaunchUpgradeWizard("/command Export /launchAIM");

                                             if (ShutdownRequestEvent != null)
                                             {
                                                 ShutdownRequestEvent(this, new ShutdownEventArgs(ApplicationReturnReason.MajorUpgrade));
                                             }

                                         });

            InstallFailedEvent += (sender, e) =>
                                      {
                                          SimContextExecution.DeleteContextExecFile();
                                      };
            SessionQueue.ExecuteNextTask();
        }

        public void PerformReConfig()
        {
            // Flags the configured message, then queues one install-and-configure session over
            // ComponentsToRepair.
            _showConfiguredMessage = true;
            SessionQueue.Enqueue(new InstallAndConfigureSession(ComponentsToRepair, new InstallTask(PerformInstall), new InstallTask(PerformConfig)));
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Upgrades the setup application outside the session queue. Only the installer's shutdown
        /// request is forwarded, and the install selection is passed once the download wait
        /// returns.
        /// </summary>
        private void PerformUpgradeSIM()
        {
            var installer = new PkgInstaller();
            installer.ShutdownRequestEvent += performInstall_ShutdownRequestEvent;
            installer.InstallFilesReady = SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete();
            installer.UpgradeSIM(ComponentsToInstall);
        }
        #endregion

        #region Perform Install And Repair
        /// <summary>
        /// Install step of an install-and-configure session; it also serves PerformReConfig and the
        /// major-upgrade session.
        /// </summary>
        private void PerformInstall()
        {
            if (_showConfiguredMessage)
            {
                _sessionCompleteEventMessage = UIStrings.Configuration_Complete;
                _showConfiguredMessage = false;
            }
            else
            {
                _sessionCompleteEventMessage = UIStrings.Installation_Complete;
            }

            //
            //  Evaluate the original platform version according to the way we are configuring.
            //
            _originalNSVersion = SimApplicationContext.Current.ProductListingManager.PlatformInstalled
                                     ? Utils.GetInstalledPlatformVersion(true)
                                     : SimWizardContext.Current.InstallManager.ConfigParams.UseExisting
                                           ? SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion
                                           : null;

            // By this point _originalNSVersion holds the installed platform version, else the
            // existing database version when UseExisting is set, else null. PerformConfig later
            // passes it to ConfigureNS, so this step must run before the configuration step of the
            // session.
            SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.Running);
            var installer = new PkgInstaller();
            installer.InstallProgressEvent += performInstall_InstallProgressEvent;
            installer.InstallCompleteEvent += performInstall_InstallCompleteEvent;
            installer.InstallErrorEvent += performInstall_InstallFailedEvent;
            installer.InstallRollbackEvent += performInstall_InstallRollbackEvent;
            installer.ModifyConfigurationEvent += performInstall_ModifyConfigurationEvent;
            installer.InstallDir = ConfigParams.InstallPath;
            installer.NSWebSite = ConfigParams.NsWebSite;
            installer.NSRootUrl = ConfigParams.GetNsRootUrl();

            installer.IsCriticalUpdate = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdate;
            installer.InstallFilesReady = SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete();

            // Update platform installed packages. 
            if ((SessionQueue.TotalSessions - SessionQueue.RemainingSessions) != 1)
            {
                // Same refresh rule as in PerformDatabaseReconfiguration, but the argument is
                // always 4 regardless of database reachability.
                SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(4);
            }

            // Collects the GUIDs of dependencies flagged InstallAfterDependent that are themselves
            // in this session. For example, if session {A, B} has A depending on B with that flag,
            // the list is [B]. No Distinct is applied, so a dependency named by two components
            // appears twice.
            var dependantProducts =
                CurrentSession.Components.SelectMany(
                    p => p.Dependencies.Where(dep => dep.InstallAfterDependent && CurrentSession.Components.Contains(dep.ProductInstallGuid))).Select(p => p.ProductInstallGuid).ToList();
            if (dependantProducts.Any())
            {
                // Assigned only when the list is non-empty, which leaves the installer's own
                // default otherwise.
                installer.ReconfigureProducts = dependantProducts;
            }
            installer.InstallProducts(CurrentSession.Components, installedPackages, SimWizardContext.Current.InstallManager.ConfigParams);
        }
        #endregion

        #region Event Handlers

        #region Install Event Handlers

        /// <summary>
        /// Keeps the configuration items of the current InstallAndConfigureSession in step with
        /// what the installer reports. Events arriving during other session types are ignored.
        /// </summary>
        private void performInstall_ModifyConfigurationEvent(object sender, InstallConfigurationEventArgs e)
        {
            if (SessionQueue.CurrentSession is InstallAndConfigureSession)
            {
                var installAndConfigureSession = (InstallAndConfigureSession)SessionQueue.CurrentSession;
                switch (e.Action)
                {
                    case InstallConfigurationEventArgs.InstallConfigurationAction.Add:
                        // Keys are the lowercased product GUID plus a per-event index, so two
                        // items for one product become guid_0 and guid_1. The index restarts at 0
                        // on every Add event.
                        int cfgIndex = 0;
                        foreach (var cfg in e.Info)
                        {
                            installAndConfigureSession.AddConfiguration(string.Format("{0}_{1}", e.Guid, cfgIndex).ToLower(), cfg);
                            cfgIndex++;
                        }
                        break;

                    case InstallConfigurationEventArgs.InstallConfigurationAction.Remove:
                        // Any key containing the lowercased GUID is removed, which covers every
                        // indexed entry for that product. The keys are collected into a separate
                        // list before removal rather than removed while Configurations.Keys is
                        // being enumerated.
                        var keysToRemove = new List<string>();
                        foreach (var key in installAndConfigureSession.Configurations.Keys)
                        {
                            if (key.Contains(e.Guid.ToString().ToLower()))
                                keysToRemove.Add(key.ToLower());
                        }
                        foreach (var key in keysToRemove)
                        {
                            installAndConfigureSession.RemoveConfiguration(key.ToLower());
                        }
                        break;

                    case InstallConfigurationEventArgs.InstallConfigurationAction.RemoveAll:
                        installAndConfigureSession.RemoveAllConfigurations();
                        break;
                }
            }
        }

        private void performInstall_InstallRollbackEvent(object sender, InstallRollbackEventArgs e)
        {
            // The installer's rollback request is handed to the uninstall manager with the
            // components it names.
            SimWizardContext.Current.UninstallManager.PerformUninstall(e.ComponentsToUninstall);
        }

        /// <summary>
        /// The task is marked failed when the wizard status is Error at the moment the queue
        /// finishes, and successful otherwise. The outcome is read from the wizard context, not
        /// from which handler ran last.
        /// </summary>
        private void _installSessions_InstallSessionsComplete(object sender, EventArgs e)
        {
            if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
            {
                SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.CompletedFailed);
            }
            else
            {
                SetTaskState(InstallManagerTask.ExecuteInstallSessions, ManagerTaskState.CompletedSuccess);
            }

            if (InstallSessionsCompleteEvent != null)
                InstallSessionsCompleteEvent(this, new ProgressEventArgs(100, _sessionCompleteEventMessage));
        }

        private void performInstall_InstallFailedEvent(object sender, InstallErrorEventArgs e)
        {
            // The sender is the package installer that raised the event. Its ConfigureNSRequired
            // and PostInstallUrl are captured before the remaining sessions are dropped.
            var sess = (PkgInstaller)sender;
            ConfigureNsPlatform = sess.ConfigureNSRequired;
            if (string.IsNullOrEmpty(CurrentPostInstallUrl))
            {
                CurrentPostInstallUrl = sess.PostInstallUrl;
            }
            // Restores DbServer if a preconfig step had blanked it, so that a failed install does
            // not leave the setting empty.
            RevertDatabasePreconfig();
            LogActivity.ReportWarning("Install/repair failure occurred.  Dequeuing any additional queued install sessions.");
            if (InstallFailedEvent != null)
            {
                InstallFailedEvent(sender, e);
            }
            _sessionCompleteEventMessage = UIStrings.FailInstall;
            SessionQueue.ClearRemainingSessions();
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Success path for install, repair, backup and restore. It records the installer's
        /// platform flag and its URL if none is set yet, notifies subscribers, then starts the next
        /// task, which is usually PerformConfig of the same session.
        /// </summary>
        private void performInstall_InstallCompleteEvent(object sender, InstallProgressEventArgs e)
        {
            ConfigureNsPlatform = ((PkgInstaller)sender).ConfigureNSRequired;
            if (string.IsNullOrEmpty(CurrentPostInstallUrl))
            {
                CurrentPostInstallUrl = ((PkgInstaller)sender).PostInstallUrl;
            }

            if (InstallCompleteEvent != null)
                InstallCompleteEvent(sender, e);
            SessionQueue.ExecuteNextTask();
        }

        /// <summary>
        /// Passes the installer's shutdown request straight through to subscribers of this manager.
        /// </summary>
        private void performInstall_ShutdownRequestEvent(object sender, ShutdownEventArgs e)
        {
            if (ShutdownRequestEvent != null)
                ShutdownRequestEvent(sender, e);
        }

        /// <summary>
        /// Forwards installer progress unchanged; the preconfig steps raise InstallProgressEvent
        /// directly instead.
        /// </summary>
        private void performInstall_InstallProgressEvent(object sender, InstallProgressEventArgs e)
        {
            if (InstallProgressEvent != null)
                InstallProgressEvent(sender, e);
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Turns a selection into install-and-configure sessions, keeping update products out of
        /// the sessions that hold the products they update. The split rule depends on the platform
        /// version found in the selection.
        /// </summary>
        public void EnqueueInstallAndConfigureSessions(ProductsCollection selectedComponents, InstallTask installTask, InstallTask configTask)
        {
            var allCompsToInstall = selectedComponents;
            var compsToInstall = new ProductsCollection(ProductsTree.ReturnMode.Normal);

            // At or above the Smp81Version platform, base products go into the first session and
            // updates into a second one; either session is skipped when empty. A selection with no
            // updates becomes a single session.
            if (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(allCompsToInstall, false) >= Utils.Smp81Version)
            {
                if (allCompsToInstall.Any(c => c.IsUpdate))
                {
                    var updatesToInstall = new ProductsCollection(ProductsTree.ReturnMode.Normal);
                    var baseSelectionToInstall = new ProductsCollection(ProductsTree.ReturnMode.Normal);
                    updatesToInstall.AddRange(allCompsToInstall, p => p.Product.IsUpdate && allCompsToInstall.Contains(p.Product));
                    baseSelectionToInstall.AddRange(allCompsToInstall, p => !p.Product.IsUpdate && allCompsToInstall.Contains(p.Product));
                    if (baseSelectionToInstall.Count > 0)
                        SessionQueue.Enqueue(new InstallAndConfigureSession(baseSelectionToInstall, installTask, configTask));
                    if (updatesToInstall.Count > 0)
                        SessionQueue.Enqueue(new InstallAndConfigureSession(updatesToInstall, installTask, configTask));
                }
                else
                {
                    SessionQueue.Enqueue(new InstallAndConfigureSession(allCompsToInstall, installTask, configTask));
                }
            }
            else
            {
                // Below that version the order of the selection decides the split: each update
                // that follows at least one collected product closes the current session. For
                // example, [A, B, U1, C, U2] gives sessions [A, B], [U1, C] and [U2]; a leading
                // update does not close an empty session.
                foreach (var product in allCompsToInstall)
                {
                    if (product.IsUpdate && compsToInstall.Count > 0)
                    {
                        SessionQueue.Enqueue(new InstallAndConfigureSession(compsToInstall, installTask, configTask));
                        compsToInstall = new ProductsCollection(ProductsTree.ReturnMode.Normal);
                    }
                    compsToInstall.Add(product, p => allCompsToInstall.Contains(p.Product));
                }
                if (compsToInstall.Count > 0)
                    SessionQueue.Enqueue(new InstallAndConfigureSession(compsToInstall, installTask, configTask));
            }
        }

        /// <summary>
        /// Writes the packages as an installList document with one package element each, holding
        /// version attributes, child elements for the names and codes, repositories and file
        /// details. Any exception is logged with the file path and is not rethrown.
        /// </summary>
        public static void SerializePackageList(string file, List<Package> packages)
        {
            try
            {
                // Serialize installed packages.
                XmlTextWriter xmlTextWriter = new XmlTextWriter(file, null);
                // An XmlTextWriter created with a null encoding writes UTF-8 and omits the
                // encoding attribute, and it creates or overwrites the file at the given path.
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteWhitespace(Environment.NewLine);
                xmlTextWriter.WriteStartElement("installList");
                xmlTextWriter.WriteWhitespace(Environment.NewLine);
                foreach (var package in packages)
                {
                    xmlTextWriter.WriteStartElement("package");
                    // Versions and flags use their ToString forms, and the dates are written as
                    // tick counts, so a reader must parse these same forms back.
                    xmlTextWriter.WriteAttributeString("definitionName", package.DefinitionName);
                    xmlTextWriter.WriteAttributeString("majorVersion", package.VersionMajor.ToString());
                    xmlTextWriter.WriteAttributeString("minorVersion", package.VersionMinor.ToString());
                    xmlTextWriter.WriteAttributeString("buildVersion", package.VersionBuild.ToString());
                    xmlTextWriter.WriteAttributeString("doNotExecute", package.DoNotExecute.ToString());
                    xmlTextWriter.WriteAttributeString("requireLicense", package.RequireLicense.ToString());
                    xmlTextWriter.WriteAttributeString("updateDate", package.UpdateDate.Ticks.ToString());
                    xmlTextWriter.WriteAttributeString("createdDate", package.CreatedDate.Ticks.ToString());
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("name");
                    xmlTextWriter.WriteString(package.Name);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("description");
                    xmlTextWriter.WriteString(package.Description);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("msiPackageCode");
                    xmlTextWriter.WriteString(package.PackageCode.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("msiProductCode");
                    xmlTextWriter.WriteString(package.ProductCode.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("msiUpgradeCode");
                    xmlTextWriter.WriteString(package.UpgradeCode.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("productGuid");
                    xmlTextWriter.WriteString(package.ProductGuid.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("repositories");
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    foreach (var repository in package.AvailableRepositories)
                    {
                        xmlTextWriter.WriteStartElement("repository");
                        xmlTextWriter.WriteAttributeString("authenticate", repository.AuthenticateRepository.ToString());
                        // The repository path and the file name are written as CDATA, so
                        // characters such as & or < in a path need no escaping.
                        xmlTextWriter.WriteCData(repository.RepositoryPath);
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    }
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("fileName");
                    xmlTextWriter.WriteCData(package.FileName);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("fileSize");
                    xmlTextWriter.WriteString(package.FileSize.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteStartElement("fileHash");
                    xmlTextWriter.WriteString(package.FileHash.ToString());
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteWhitespace(Environment.NewLine);
                }
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
                xmlTextWriter.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged with the target file and not rethrown, so callers get no
                // signal that the file is incomplete.
                LogActivity.ReportException(string.Format("Error while Serializes a list of Package to the: {0}.", file), ex);
            }
        }

        /// <summary>
        /// Runs only when the ITA pages are shown and were not skipped. It clears the previous
        /// error, validates the settings, then sets up the analysis server and, only if that
        /// succeeds, the report server. Any failure leaves the same info message telling the user
        /// to configure ITA from NS.
        /// </summary>
        private void ValidateAndConfigureITASettings()
        {
            if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.ShowITAConfigurationPages() &&
                !SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped)
            {
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAConfigurationErrorMessage = string.Empty;

                if (IsITASettingsValid())
                {
                    if (ConfigureAnalysisServer())
                    {
                        if (!ConfigureReportServer())
                            SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAConfigurationErrorMessage =
                                UIStrings.InfoToConfigureITAFromNS;
                    }
                }
                else
                {
                    SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAConfigurationErrorMessage =
                                UIStrings.InfoToConfigureITAFromNS;
                }
            }
        }

        /// <summary>
        /// Returns whether the analysis server is ready. Across the existing-database option and
        /// the database's existence: not using existing and absent creates the database; not using
        /// existing and present fails; using existing and absent fails; using existing and present
        /// succeeds without changes. A connection failure also fails, and every failure sets the
        /// info message.
        /// </summary>
        private bool ConfigureAnalysisServer()
        {
            bool configStatus = true;
            ITAConfigurationParameters configParams = SimWizardContext.Current.InstallManager.ITAConfigParams;
            AnalysisServerConfiguration analysisServerConfiguration = new AnalysisServerConfiguration(configParams.ITAAnalysisServerName,
                                                                                                      SimWizardContext.Current.InstallManager.ConfigParams.NsUserName,
                                                                                                      SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);
            if (analysisServerConfiguration.VerifyConnection())
            {
                if (!configParams.UseExistingITAAnalysisServerDatabase && !analysisServerConfiguration.DatabaseExists(configParams.ITAAnalysisServerDatabaseName))
                {
                    configStatus = analysisServerConfiguration.CreateDatabase(configParams.ITAAnalysisServerDatabaseName);

                    if (!configStatus)
                    {
                        LogActivity.ReportError(string.Format("On Begin Installation: Failed to create database on analysis server. The database with the same name already exists on analysis server."));
                    }
                }
                else if (!configParams.UseExistingITAAnalysisServerDatabase && analysisServerConfiguration.DatabaseExists(configParams.ITAAnalysisServerDatabaseName))
                {
                    LogActivity.ReportError("On Begin Installation: Database with the same name already exists on the Analysis Server.");
                    configStatus = false;
                }
                else if (configParams.UseExistingITAAnalysisServerDatabase && !analysisServerConfiguration.DatabaseExists(configParams.ITAAnalysisServerDatabaseName))
                {
                    LogActivity.ReportError("On Begin Installation: The selected database was not present on the analysis server");
                    configStatus = false;
                }
            }
            else
            {
                LogActivity.ReportError("On Begin Installation: Failed to connect to Analysis Server");
                configStatus = false;
            }

            if (!configStatus)
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAConfigurationErrorMessage =
                                UIStrings.InfoToConfigureITAFromNS;

            return configStatus;
        }

        /// <summary>
        /// Applies the same four-way rule to the report folder under the root path. Only when that
        /// rule succeeds is the data source created, pointing at the analysis server and database
        /// with the stored credential password. The caller sets the error message when this returns
        /// false.
        /// </summary>
        private bool ConfigureReportServer()
        {
            bool configStatus = true;
            ITAConfigurationParameters configParams = SimWizardContext.Current.InstallManager.ITAConfigParams;
            ReportServerConfiguration reportServerConfiguration = new ReportServerConfiguration(configParams.ITAReportServerName,
                                                                                                SimWizardContext.Current.InstallManager.ConfigParams.NsUserName,
                                                                                                SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);
            if (reportServerConfiguration.VerifyConnection())
            {
                if (!configParams.UseExistingITAReportServerFolder && !reportServerConfiguration.IsFolderExists(configParams.ITAReportFolderName, "/"))
                {
                    if (!reportServerConfiguration.CreateFolder(configParams.ITAReportFolderName, "/"))
                    {
                        LogActivity.ReportError("On Begin Installation: Failed to create database on the report server.");
                        configStatus = false;
                    }
                }
                else if (!configParams.UseExistingITAReportServerFolder && reportServerConfiguration.IsFolderExists(configParams.ITAReportFolderName, "/"))
                {
                    LogActivity.ReportError("On Begin Installation: Folder with the same name already exist on report server.");
                    configStatus = false;
                }
                else if (configParams.UseExistingITAReportServerFolder && !reportServerConfiguration.IsFolderExists(configParams.ITAReportFolderName, "/"))
                {
                    LogActivity.ReportError("On Begin Installation: Selected folder is not present on the existing report server.");
                    configStatus = false;
                }

                // The data source is attempted only after the folder checks pass, so a folder
                // failure is never compounded by a second error from SetDataSource.
                if (configStatus && !reportServerConfiguration.SetDataSource(configParams.ITAReportFolderName, configParams.ITAReportServerUseWindowsAuthentication, configParams.ITAReportServerUserName, SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAStoredCredentialPassword, configParams.ITAAnalysisServerName, configParams.ITAAnalysisServerDatabaseName))
                {
                    LogActivity.ReportError("On Begin Installation: Failed to create data source on the report server.");
                    configStatus = false;
                }
            }
            else
            {
                LogActivity.ReportError("On Begin Installation: Failed to connect to Report Server");
                configStatus = false;
            }

            return configStatus;
        }

        /// <summary>
        /// Checks the required ITA names in a fixed order and returns false at the first blank one.
        /// Each failure is logged as a warning.
        /// </summary>
        private bool IsITASettingsValid()
        {
            ITAConfigurationParameters configParams = SimWizardContext.Current.InstallManager.ITAConfigParams;

            if (string.IsNullOrEmpty(configParams.ITAAnalysisServerName))
            {
                LogActivity.ReportWarning("On Begin Installation: Analysis Server name can not be null or blank");
                return false;
            }

            if (string.IsNullOrEmpty(configParams.ITAAnalysisServerDatabaseName))
            {
                LogActivity.ReportWarning("On Begin Installation: Analysis Server database name can not be null or blank");
                return false;
            }

            if (string.IsNullOrEmpty(configParams.ITAReportServerName))
            {
                LogActivity.ReportWarning("On Begin Installation: Report Server name can not be null or blank");
                return false;
            }

            if (string.IsNullOrEmpty(configParams.ITAReportFolderName))
            {
                LogActivity.ReportWarning("On Begin Installation: Report folder name can not be null or blank");
                return false;
            }

            // Credentials are checked only without Windows authentication: the user name must be
            // non-blank, but the password is rejected only when null, so an empty password passes.
            if (!configParams.ITAReportServerUseWindowsAuthentication)
            {
                if (string.IsNullOrEmpty(configParams.ITAReportServerUserName))
                {
                    LogActivity.ReportWarning("On Begin Installation: Report server user name cannot be null or blank");
                    return false;
                }

                if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAStoredCredentialPassword == null)
                {
                    LogActivity.ReportWarning("On Begin Installation: Report server password cannot be null");
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Installs a cancel request handler on the wizard for the lifetime of the instance.
        /// </summary>
        private class WizardFormCancelSetter : IDisposable
        {
            /// <summary>
            /// The wizard manager holds one cancel handler at a time, so constructing a setter
            /// replaces any handler already set.
            /// </summary>
            public WizardFormCancelSetter(Func<bool> handler)
            {
                SimWizardContext.Current.WizardManager.HandleCancelRequest = handler;
            }

            /// <summary>
            /// Clears the handler rather than restoring a previous one, so with nested setters no
            /// handler remains after the inner one is disposed.
            /// </summary>
            public void Dispose()
            {
                SimWizardContext.Current.WizardManager.HandleCancelRequest = null;
            }
        }

        #endregion
    }
}
