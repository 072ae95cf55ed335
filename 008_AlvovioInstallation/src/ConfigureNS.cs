/*
 * Runs the configuration that follows an install as a chain of tasks that execute one after
 * another. CreateTasks builds an ordered list of ITask objects from the wizard mode, the platform
 * version and the AllowedConfigTasks flags. BeginConfiguration starts the first task, and each
 * Completed event, handled by task_Completed, either retries that task or moves _currentTask on
 * and starts the next one. Configure blocks until a complete or failed event sets a flag. Around
 * the run, the customErrors mode in the web config is set to Off and later restored, NS activities
 * are paused and resumed through the registry, and IIS is restarted once the last task is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using System.Security.Principal;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using Brareza.NS.Installation;
using Alvovio.Installation.Context;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.NSConfiguration;
using Alvovio.Installation.NSConfiguration.Tasks;
using System.Security;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    /// <summary>
    /// Holds the state of one configuration run, shared by the event handlers: the task list, the
    /// index of the running task, the retry count, the progress timer values and the saved
    /// customErrors mode.
    /// </summary>
    public class ConfigureNS
    {

        /// <summary>
        /// Bit flags combined in AllowedConfigTasks; each Add*Task method that is gated tests its
        /// own bit with a bitwise AND and returns early when the result is zero. For example, a
        /// value of 5 (kSQLConfiguration plus kConfigConfiguration) queues the SQL install and
        /// config-file tasks but skips the email, KMS restore and database tasks.
        /// </summary>
        [Flags]
        internal enum AllowedConfigurationTasks : int
        {
            kNone = 0,
            kSQLConfiguration = 1, //0001
			kEMailConfiguration = 2 ,//0010
            kConfigConfiguration = 4,//0100
            kKMSRestore = 8,//1000
            kDatabaseConfiguration = 16,
            /// <summary>
            /// Has all sixteen low bits set, so every flag defined above passes the AND test.
            /// </summary>
            kAll = 65535
        };

        private const string LogCategory = "ConfigureNS";
        public const string _databaseStatMessage = "Error creating database";
        /// <summary>
        /// Used as the name of the single property value in the failure statistic recorded by
        /// UpdateFailureTelemetry.
        /// </summary>
        public const string _executionFailureMessage = "to start task excution";
        /// <summary>
        /// Index into _tasks of the running task. BeginConfiguration sets it to 0 and only
        /// task_Completed increments it; when it reaches _tasks.Count, the IIS restart and the
        /// final event follow.
        /// </summary>
        private int _currentTask;
        /// <summary>
        /// Text shown in progress events by the timer tick, and by the status handler when a task
        /// sends an empty message.
        /// </summary>
        private string _currentTaskDescription;
        /// <summary>
        /// Ordered task list, rebuilt by each CreateTasks call; tasks run strictly in this order.
        /// </summary>
        private List<ITask> _tasks;
        /// <summary>
        /// Opened only on the first attempt of a task, so retries of the same task share one metric
        /// transaction; it is ended when the task completes.
        /// </summary>
        private MetricTransaction _currentConfigurationTaskMetric;
        /// <summary>
        /// Drives a simulated progress bar for tasks that do not report their own progress; the
        /// interval grows by _autointervalmult and the value grows by _autoincvalue on every tick.
        /// </summary>
        private System.Timers.Timer _progresstimer;
        private int _progressvalue;
        private double _autointervalmult = 1.5;
        private int _autoincvalue = 5;
        /// <summary>
        /// Filled by callers through Configurations with the product config files to process; read
        /// when the SQL and config-file tasks are built.
        /// </summary>
        private readonly List<ConfigurationInfo> _configs = new List<ConfigurationInfo>();
        /// <summary>
        /// Set on any failure that ends a task. In unattended mode the chain carries on after such
        /// a failure, and this flag makes the final step raise the failed event instead of the
        /// complete event. It is static, so all instances share it, and BeginConfiguration clears
        /// it.
        /// </summary>
        private static bool _configFailed = false;
        /// <summary>
        /// Leaves AllowedConfigTasks at kNone and ConfigParams null, so a caller must set both
        /// before starting; AddServicesTask reads ConfigParams without a null check.
        /// </summary>
        internal ConfigureNS()
        {
            ConfigParams = null;
            DeleteBadFilesAndFolder = false;
            ConfigurePlatform = false;
            OrgPlatfomVersion = null;
        }

		/// <summary>
		/// Last web config document loaded; TurnOffCustomErrors and ResetCustomErrors each reload
		/// it before use.
		/// </summary>
		private XmlDocument xDoc;
		/// <summary>
		/// The original customErrors mode saved by TurnOffCustomErrors, which ResetCustomErrors
		/// writes back.
		/// </summary>
		private string customError;
		/// <summary>
		/// True only after the mode was successfully switched to Off, so a restore is attempted
		/// once and only when there is something to restore.
		/// </summary>
		private bool resetCustomError;
		/// <summary>
		/// Number of retries made for the current task; task_Completed sets it back to 0 when a
		/// task finishes.
		/// </summary>
		private int tryAgainCount;
        /// <summary>
        /// Applies entries from _replacements to one queued config. An entry applies when its
        /// relative ProductConfigPath occurs in the config's path, its version gate passes, and the
        /// installed config file names the entry's product guid and MSI product code. Matching
        /// entries copy replacement files next to the config and install assemblies into the GAC.
        /// Every file and GAC failure is only logged, so this method does not stop task creation.
        /// </summary>
        private void ReplaceConfigFiles(ConfigurationInfo configInfo)
        {
            if (!string.IsNullOrEmpty(configInfo.ProductConfigPath))
            {
                // Filters by substring of the path. For an Update or Upgrade of ...\Notification
                // Server\Config\NS_Update.config, every entry with that relative path is
                // considered; for an Install of the same file, only entries with CleanInstall set
                // are considered.
                foreach (var replace in _replacements.Where(rc =>
                    configInfo.ProductConfigPath.Contains(rc.ProductConfigPath) &&
                    ((configInfo.ConfigType != ConfigurationType.Install) || rc.CleanInstall)))
                {
                    if (OrgPlatfomVersion != null && replace.SMPVersionStart != null && replace.SMPVersionStart > OrgPlatfomVersion)
                    {
                        continue;
                    }

                    // Reads the installed config and checks that it identifies the product this
                    // entry targets; read or XPath errors are logged as warnings by the handler
                    // passed to SafeOperation.
                    bool installedMatchesReplacements = UtilsOps.SafeOperation<bool>(() =>
                    {
                        var configFile = new XmlDocument();
                        configFile.Load(configInfo.ProductConfigPath);
                        // The XPath translate lowercases the file's guid attribute, and
                        // ToString("D") yields a lowercase hyphenated guid, so the match ignores
                        // case. Because contains is a substring test, braces around the guid in
                        // the file still match. The path is relative to the document, so only a
                        // root element named item is examined.
                        var itemNode = configFile.SelectSingleNode(string.Format("item[contains(translate(@guid,'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz'),'{0}')]",
                            replace.ProductinstallGuid.ToString("D")));
                        if (itemNode == null)
                            return false;

                        // Compares the msiProductCode child text with the same lowercase substring
                        // test.
                        var productCodeNode = itemNode.SelectSingleNode(string.Format("msiProductCode[contains(translate(text(),'ABCDEFGHIJKLMNOPQRSTUVWXYZ','abcdefghijklmnopqrstuvwxyz'),'{0}')]",
                            replace.MsiProductCode.ToString("D")));
                        if (productCodeNode == null)
                            return false;

                        return true;
                    }, null, ex =>
                    {
                        LogActivity.ReportWarning("Fail to read:" + configInfo.ProductConfigPath + ", exception: " + ex?.ToString());
                    });

                    // A different installed product code means this entry targets another release,
                    // so its files are left untouched.
                    if (!installedMatchesReplacements)
                    {
                        continue;
                    }

                    if (replace.Configs != null)
                    {
                        foreach (var config in replace.Configs)
                        {
                            // The install directory setting is concatenated directly with the file
                            // name, so the setting must end with a path separator for the source
                            // path to be valid.
                            string srcPath = SimRegistry.GetSimSetting(SimSetting.InstallDir) + config.Item1;
                            string destPath = config.Item2;
                            string configFolder = Path.GetDirectoryName(configInfo.ProductConfigPath);
                            // The destination name is resolved against the folder of the config
                            // being processed. For example, CoreDatabase.config lands beside
                            // NS_Update.config, and the copy overwrites any existing file.
                            destPath = string.IsNullOrEmpty(configFolder) ? destPath : Path.Combine(configFolder, destPath);

                            UtilsOps.SafeOperation<bool>(() =>
                            {
                                File.Copy(srcPath, destPath, true);
                                LogActivity.ReportInfo("File copied:" + srcPath + " to:" + destPath);
                                return true;
                            }, null, ex =>
                            {
                                LogActivity.ReportWarning("Fail to copy from:" + srcPath + " to:" + destPath +
                                                          ", exception: " + ex?.ToString());
                            });
                        }

                        // Runs once per entry that has Configs, even when some copies failed,
                        // because copy errors are only logged.
                        NSConfiguration.ServicesManager.RestartITMSServices();
                    }

                    // Each assembly is first copied into the temp folder under the second tuple
                    // item as its file name, then installed into the GAC from there, and finally
                    // the temp copy is deleted.
                    if (replace.GacAssemblies != null)
                    {
                        foreach (var gacAssembly in replace.GacAssemblies)
                        {
                            // An error from creating the temp folder is caught for the current
                            // assembly only; the loop continues with the next one.
                            var tempFileFolder = Path.GetTempPath();
                            try
                            {
                                //Creating tmp folder to copy the Gac files.
                                string srcPath = SimRegistry.GetSimSetting(SimSetting.InstallDir) + gacAssembly.Item1;
                                string destPath = Path.Combine(tempFileFolder, gacAssembly.Item2);
                                Directory.CreateDirectory(tempFileFolder);

                                UtilsOps.SafeOperation<bool>(() =>
                                {
                                    File.Copy(srcPath, destPath, true);
                                    // Uses System.EnterpriseServices.Internal.Publish to install
                                    // into the GAC. The temp file is deleted only if the install
                                    // did not throw, since both calls share one operation.
                                    new System.EnterpriseServices.Internal.Publish().GacInstall(destPath);
                                    LogActivity.ReportInfo("File added to GAC:" + destPath);
                                    //Delete file after the GAC Installation.
                                    File.Delete(destPath);
                                    return true;
                                }, null, ex =>
                                {
                                    LogActivity.ReportWarning("Fail to GAC assembly from:" +
                                              destPath +
                                              ", exception: " + ex?.ToString());
                                });
                            }
                            catch (Exception ex)
                            {
                                LogActivity.ReportWarning("Fail to create dir: " + tempFileFolder + ", exception: " + ex);

                            }
                        }
                    }
                }

            };
        }

        /// <summary>
        /// These static helpers each log and append one task to the list they receive.
        /// </summary>
        private static void AddNSAgentRegistrationTask(ref List<ITask> tasks)
        {
            LogActivity.ReportInfo("Adding RegisterNSAgent.", LogCategory);
            tasks.Add(new RegisterNSAgent());
        }

        private static void AddEnsureAppPoolTask(ref List<ITask> tasks)
        {
            LogActivity.ReportInfo("Adding EnsureleAppPoolTask.", LogCategory);
            tasks.Add(new EnsureleAppPoolTask());
        }

        private static void AddRecycleAppPoolTask(ref List<ITask> tasks)
        {
            LogActivity.ReportInfo("Adding RecycleAppPoolTask.", LogCategory);
            tasks.Add(new RecycleAppPoolTask());
        }

        /// <summary>
        /// Queues the task that sets up services under the NS account. Platforms below
        /// Utils.Smp81Version get ServicesTask with the NS root URL and a credential built by
        /// Utils.GetCredentials; newer ones get ServicesTask81 with the plain user name and
        /// password.
        /// </summary>
        private void AddServicesTask(ref List<ITask> tasks, Version smpVersion)
        {
            LogActivity.ReportInfo("Adding ConfigurationServicesTask.", LogCategory);
            string hostName = Dns.GetHostName();
            string nsUserName = ConfigParams.NsUserName;
            string[] userParts = nsUserName.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            // the domain part of a local account is limited to the NetBIOS name length
            if (string.Compare(userParts[0], hostName, StringComparison.OrdinalIgnoreCase) == 0 && userParts[0].Length > 15)
            {
                // Trims a local-account domain to 15 characters. For example, with host name
                // BUILDSERVER-PRIMARY01 (21 characters), BUILDSERVER-PRIMARY01\svc becomes
                // BUILDSERVER-PRI\svc. A domain part that differs from the host name is never
                // trimmed.
                nsUserName = userParts[0].Remove(15) + "\\" + userParts[1];
            }

            if (smpVersion < Utils.Smp81Version)
            {
                InstallationCredential credential = Utils.GetCredentials(nsUserName, ConfigParams.NsPassword, smpVersion);
                tasks.Add(new ServicesTask(ConfigParams.GetNsRootUrl(), credential));
                return;
            }

            tasks.Add(new ServicesTask81(nsUserName, ConfigParams.NsPassword));
        }

        /// <summary>
        /// Queued only when ConfigurePlatform is true, the kEMailConfiguration bit is set and
        /// ConfigParams.ConfigEmail is true. CreateTasks calls it at one of two points depending on
        /// the platform version, and only in install mode.
        /// </summary>
        private void AddEmailTask(ref List<ITask> tasks, Version smpVersion)
        {
            if (!ConfigurePlatform || (AllowedConfigTasks & AllowedConfigurationTasks.kEMailConfiguration) == 0 || !ConfigParams.ConfigEmail)
            {
                return;
            }

            LogActivity.ReportInfo("Added EmailTask.", LogCategory);
            InstallationCredential credential = Utils.GetCredentials(ConfigParams.SmtpUserName, ConfigParams.SmtpPassword, smpVersion);
            tasks.Add(new EmailTask(ConfigParams.GetNsRootUrl(), ConfigParams.SmtpServer, ConfigParams.SmtpPort,
                ConfigParams.FromAddress, ConfigParams.ToAddress, credential, ConfigParams.SmtpEnableSsl));
        }

        /// <summary>
        /// Queues the database task followed by the reporting task; they are always added together
        /// and in that order. Platforms below Utils.Smp81Version use the credential-based variants
        /// with the NS root URL, newer ones the 81 variants.
        /// </summary>
        private void AddDatabaseConfigurationTask(ref List<ITask> tasks, Version smpVersion)
        {
            if (!ConfigurePlatform || (AllowedConfigTasks & AllowedConfigurationTasks.kDatabaseConfiguration) == 0)
            {
                return;
            }

            LogActivity.ReportInfo("Adding DatabaseTask.", LogCategory);
            // With Windows authentication, the credential gets an empty user name and password;
            // otherwise the stored SQL password is passed through Utils.GetPassword first.
            InstallationCredential credential = Utils.GetCredentials(
                !ConfigParams.UseWindowsAuthentication ? ConfigParams.SqlUserName : string.Empty,
                !ConfigParams.UseWindowsAuthentication ? Utils.GetPassword(ConfigParams.SqlPassword) : string.Empty,
                smpVersion);

            if (smpVersion < Utils.Smp81Version)
            {
                tasks.Add(new DatabaseTask(ConfigParams.GetNsRootUrl(), ConfigParams.SqlServerName, ConfigParams.DatabaseName, ConfigParams.DatabaseTimeout, credential));
            }
            else
            {
                // The 81 variants receive the raw SqlUserName and SqlPassword from ConfigParams,
                // not the credential built above.
                tasks.Add(new DatabaseTask81(ConfigParams.SqlServerName, ConfigParams.DatabaseName, ConfigParams.DatabaseTimeout, ConfigParams.SqlUserName, ConfigParams.SqlPassword));
            }

            LogActivity.ReportInfo("Adding ReportingTask.", LogCategory);
            if (smpVersion < Utils.Smp81Version)
            {
                tasks.Add(new ReportingTask(ConfigParams.GetNsRootUrl(), credential));
                return;
            }

            tasks.Add(new ReportingTask81(ConfigParams.SqlUserName, ConfigParams.SqlPassword));
        }

        /// <summary>
        /// Queues a KMS import only when every condition holds: ConfigurePlatform is true, the
        /// kKMSRestore bit is set, a restore path is set, the platform version of
        /// ComponentsToInstall is at least 8.0.0, and UseExisting is set. UseExisting is read from
        /// the wizard install manager's parameters, not from this instance's ConfigParams.
        /// </summary>
        private void AddKMSRestoreTask(ref List<ITask> tasks)
        {
            if (!ConfigurePlatform || (AllowedConfigTasks & AllowedConfigurationTasks.kKMSRestore) == 0 || string.IsNullOrEmpty(SimApplicationContext.Current.KMSRestorePath))
            {
                return;
            }

            if (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(ComponentsToInstall, false) < new Version(8, 0, 0)
                || !SimWizardContext.Current.InstallManager.ConfigParams.UseExisting)
            {
                return;
            }

            LogActivity.ReportInfo("Adding KMSImportTask.", LogCategory);
            tasks.Add(new KMSImportTask(SimApplicationContext.Current.KMSRestorePath, SimApplicationContext.Current.KMSRestorePassword));
        }

        /// <summary>
        /// Queues the SQL install over the queued configurations, gated only by the
        /// kSQLConfiguration bit and not by ConfigurePlatform.
        /// </summary>
        private void AddSQLInstallTask(ref List<ITask> tasks, Version smpVersion)
        {
            if ((AllowedConfigTasks & AllowedConfigurationTasks.kSQLConfiguration) == 0)
            {
                return;
            }

            IList<ConfigurationInfo> sqlConfigurations = Configurations;
            // Below Utils.SmpPost80Version, only the NS_Update.config and CoreSolution.config
            // configurations are passed on. Union keeps the NS_Update ones first and drops
            // repeated items.
            if (smpVersion < Utils.SmpPost80Version)
            {
                sqlConfigurations = Configurations.Where(c => c.ProductConfigPath.Contains(@"Notification Server\Config\NS_Update.config"))
                    .Union(Configurations.Where(c => c.ProductConfigPath.Contains(@"Notification Server\Config\CoreSolution.config")))
                    .ToList();
            }

            LogActivity.ReportInfo("Adding InstallSQLTask.", LogCategory);
            // Below Utils.Smp81Version, a ConfigurationServicesTask with false is placed right
            // before the SQL install.
            if (smpVersion < Utils.Smp81Version)
            {
                tasks.Add(new ConfigurationServicesTask(false, ServicesManager.Service.ConfigurationServices));
            }

            // The second argument is true from Utils.Smp81Version upward.
            tasks.Add(new InstallSQLTask(sqlConfigurations, smpVersion >= Utils.Smp81Version));
        }

        /// <summary>
        /// Builds one task per queued config file that exists. Update and Upgrade configs get
        /// UpgradeConfigTask; all other types get ConfigTask. When pre/post configuration is
        /// enabled, the sequence is wrapped as PreConfigureTask, config tasks, PostConfigureTask.
        /// </summary>
        private void AddConfigurationTasks(ref List<ITask> tasks, bool post80SMP)
        {
            if ((AllowedConfigTasks & AllowedConfigurationTasks.kConfigConfiguration) == 0)
            {
                return;
            }

            // Config tasks are collected separately so they can be appended after
            // PreConfigureTask.
            List<ITask> configTasks = new List<ITask>();

            if (SimApplicationContext.Current.EnablePrePostConfiguration)
            {
                tasks.Add(new PreConfigureTask(ConfigParams.GetNsRootUrl()));
            }

            foreach (ConfigurationInfo configInfo in Configurations)
            {
                // A config file that is missing is logged as a warning and skipped, not treated as
                // a failure.
                if (File.Exists(configInfo.ProductConfigPath))
                {
                    // Each task records the time it was queued, not the time it runs.
                    DateTime queuedTime = DateTime.Now;
                    if (configInfo.ConfigType == ConfigurationType.Update || configInfo.ConfigType == ConfigurationType.Upgrade)
                    {
                        // File replacement happens here while the list is built. CreateTasks runs
                        // before the first task starts, so replaced files are in place before any
                        // task runs.
                        ReplaceConfigFiles(configInfo);
                        LogActivity.ReportInfo(string.Format("Adding UpgradeConfigTask for {0}.", configInfo.ProductConfigPath), LogCategory);
                        configTasks.Add(new UpgradeConfigTask(ConfigParams.GetNsRootUrl(), configInfo.ProductConfigPath, queuedTime, post80SMP));
                    }
                    else
                    {
                        ReplaceConfigFiles(configInfo);
                        LogActivity.ReportInfo(string.Format("Adding ConfigTask for {0}.", configInfo.ProductConfigPath), LogCategory);
                        configTasks.Add(new ConfigTask(ConfigParams.GetNsRootUrl(), configInfo.ProductConfigPath, queuedTime, post80SMP));
                    }
                }
                else
                {
                    LogActivity.ReportWarning(string.Format("The configuration file {0} was queued to run but could not be found.", configInfo.ProductConfigPath), LogCategory);
                }
            }

            LogActivity.ReportInfo("Adding RestartServicesTask.", LogCategory);
            tasks.AddRange(configTasks);

            if (SimApplicationContext.Current.EnablePrePostConfiguration)
            {
                tasks.Add(new PostConfigureTask(ConfigParams.GetNsRootUrl()));
            }
        }

        /// <summary>
        /// Builds the ordered task list. Below Utils.Smp81Version the order is: recycle app pool,
        /// services task for W3SVC, services setup, configuration services false then true, email,
        /// KMS, database and reporting, configuration services false with SQL install,
        /// configuration services true, license check, config tasks, restart services, agent
        /// registration. From Utils.Smp81Version the order is: optional app pool check, services
        /// setup, KMS, database and reporting, SQL install, configuration services true, license
        /// check, email, config tasks, restart services, agent registration. Optional tasks are
        /// dropped by their guards.
        /// </summary>
        private void CreateTasks()
        {
            WizardMode wizardMode = SimWizardContext.Current.WizardManager.CurrentWizardMode;
            // Reconfigure and repair modes read the platform version differently and also add the
            // agent registration task at the end.
            bool reconfigureOrRepair = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.ReconfigureDatabase
                                       || SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS;
            Version smpVersion = reconfigureOrRepair ? Utils.GetPlatformVersion(true, false) : Utils.GetPlatformVersion(false, false);
            bool installMode = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.Install
                               || SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.PlatformInstall;

            // When the version is unknown in Install or InstallOptions mode, the installed
            // platform version is used instead and install mode is turned off, so no email task is
            // queued.
            if (smpVersion == Utils.SmpUnknownVersion)
            {
                if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.Install
                    || SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.InstallOptions)
                {
                    installMode = false;
                    smpVersion = Utils.GetInstalledPlatformVersion(true);
                }
            }

            // Computed after the fallback above, so config tasks see the version actually used.
            bool post80SMP = smpVersion >= Utils.SmpPost80Version;

            LogActivity.ReportInfo("Building configuration task list.", LogCategory);
            _tasks = new List<ITask>();

            LogActivity.ReportInfo("Adding ServicesTask.", LogCategory);
            if (smpVersion < Utils.Smp81Version)
            {
                AddRecycleAppPoolTask(ref _tasks);
                _tasks.Add(new ConfigurationServicesTask(true, ServicesManager.Service.W3SVC));
            }

            // Only database reconfiguration from Utils.Smp80Version upward ensures the app pool.
            if (smpVersion >= Utils.Smp80Version && SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.ReconfigureDatabase)
            {
                AddEnsureAppPoolTask(ref _tasks);
            }

            AddServicesTask(ref _tasks, smpVersion);

            if (smpVersion < Utils.Smp81Version)
            {
                _tasks.Add(new ConfigurationServicesTask(false, ServicesManager.Service.ConfigurationServices));
                _tasks.Add(new ConfigurationServicesTask(true, ServicesManager.Service.ConfigurationServices));
            }

            // Below Utils.Smp81Version, email comes before the database tasks; from
            // Utils.Smp81Version it is queued after the license check.
            if (smpVersion < Utils.Smp81Version && installMode)
            {
                AddEmailTask(ref _tasks, smpVersion);
            }

            AddKMSRestoreTask(ref _tasks);
            AddDatabaseConfigurationTask(ref _tasks, smpVersion);
            AddSQLInstallTask(ref _tasks, smpVersion);

            _tasks.Add(new ConfigurationServicesTask(true, ServicesManager.Service.ConfigurationServices));
            _tasks.Add(new LicensesVerificationTask());

            if (smpVersion >= Utils.Smp81Version && installMode)
            {
                AddEmailTask(ref _tasks, smpVersion);
            }

            AddConfigurationTasks(ref _tasks, post80SMP);

            LogActivity.ReportInfo("Adding RestartServicesTask.", LogCategory);
            // Always the last task before the optional agent registration.
            _tasks.Add(new RestartServicesTask(true));

            if (reconfigureOrRepair)
            {
                AddNSAgentRegistrationTask(ref _tasks);
            }

            // A new timer is created and wired on every build. It stays idle until
            // StartCurrentTask starts it, and System.Timers.Timer raises Elapsed on a thread-pool
            // thread.
            _progresstimer = new System.Timers.Timer();
            _progresstimer.Elapsed += _progresstimer_Tick;
        }

        /// <summary>
        /// Progress arguments carry a message, a step number (_currentTask + 1) and a step total
        /// (_tasks.Count + 1), where the extra step is the IIS restart. With 10 tasks, steps run 1
        /// to 10 of 11, and the restart is reported as step 11 of 11.
        /// </summary>
        public event EventHandler<ConfigureProgressEventArgs> ConfigureProgressEvent;
        public event EventHandler<ConfigureProgressEventArgs> ConfigureCompleteEvent;
        public event EventHandler<ConfigureProgressEventArgs> ConfigureFailedEvent;
        public event EventHandler<InstallRollbackEventArgs> ConfigureRollbackEvent;

        /// <summary>
        /// Used by the KMS restore check to find the platform version being installed.
        /// </summary>
        public ProductsCollection ComponentsToInstall { get; set; }

        /// <summary>
        /// Gates the email, database and KMS restore tasks together with the flags in
        /// AllowedConfigTasks.
        /// </summary>
        public bool ConfigurePlatform { get; set; }

        /// <summary>
        /// When true, the first StartCurrentTask call cleans the event queue folders and sets it
        /// back to false, so the cleanup runs once per run.
        /// </summary>
        public bool DeleteBadFilesAndFolder { get; set; }

        private string _nseFilesPath = string.Empty;

        private string componentName = string.Empty;

        /// <summary>
        /// The web config is found either in the Notification Server folder or in its Web
        /// subfolder, and the backup is written next to it; the paths are built once, from the
        /// registry, when the object is created.
        /// </summary>
        private string webConfigFile = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"Notification Server\Web.config";
        private string backupWebConfigFile = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"Notification Server\AIM_Temp_Web.config";
        private string webConfigFile_7_1 = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"Notification Server\Web\Web.config";
        private string backupWebConfigFile_7_1 = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"Notification Server\Web\AIM_Temp_Web.config";

        /// <summary>
        /// Platform version in place before this run; null disables the version gate in
        /// ReplaceConfigFiles.
        /// </summary>
        internal Version OrgPlatfomVersion { get; set; }

        /// <summary>
        /// Defaults to kNone, so unless a caller sets it, every flag-gated task is skipped.
        /// </summary>
        internal AllowedConfigurationTasks AllowedConfigTasks { get; set; }

        /// <summary>
        /// Returns the live list itself; callers add to it before configuration starts.
        /// </summary>
        public List<ConfigurationInfo> Configurations
        {
            get { return _configs; }
        }

        public NsConfigureParameters ConfigParams { get; set; }

        /// <summary>
        /// Runs the whole configuration on the calling thread and returns once a complete or failed
        /// event fires. It marks the install as in progress in the registry, turns off
        /// customErrors, wraps the run in a summary metric transaction and restores customErrors
        /// afterwards, including after a failure.
        /// </summary>
        internal void Configure()
        {
            bool completed = false;

            // Must happen before any task runs so that web service errors reach the installer with
            // their real message.
            TurnOffCustomErrors();

            // These handlers are attached before BeginConfiguration, so a failure while building
            // the tasks also ends the wait below.
            ConfigureCompleteEvent += ((a,b) => completed = true);
            ConfigureFailedEvent += ((a, b) => completed = true);

            SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 1);

			var currentCtx = SimApplicationContext.Current; if (currentCtx == null) throw new ArgumentNullException("start_currentCtx");

			var log = currentCtx.MetricsLog; if (log == null) throw new ArgumentNullException("start_log");

			var configureMetric = log.BeginTransaction("configuration", MetricCategory.Summary);

			if (configureMetric == null) throw new ArgumentNullException("configureMetric");

            BeginConfiguration();

            // wait for completion ............
            while (!completed)
            {
                // Tasks advance through event handlers, so this thread only polls the flag;
                // returning can lag the end of the run by up to two seconds.
                System.Threading.Thread.Sleep(2000);
            }

            SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 0);

            // After a successful run task_Completed has already restored the mode and cleared the
            // flag, so this call only has an effect after a failure.
            ResetCustomErrors();

            // The context is read again and the metric is ended only when a context is still
            // present.
            currentCtx = SimApplicationContext.Current;
			if (currentCtx != null)
			{
				var metricsLog = currentCtx.MetricsLog; if (metricsLog == null) throw new ArgumentNullException("end_log");

				metricsLog.EndTransaction(configureMetric);
			}


        }


        /// <summary>
        /// Cleans the event queue folders under the given path. For each direct subfolder whose
        /// lowercased full path contains one of the listed names, it deletes all nested folders and
        /// every top-level file whose extension is not exactly .nse. The test runs on the whole
        /// path, so a parent folder containing one of the words also matches. One of the caught
        /// exceptions ends the sweep and is logged; other exception types reach the caller.
        /// </summary>
        private void GetAndDeleteBadFilesAndFolder(string nseFilesPath)
        {
            string currentFile = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(nseFilesPath))
                {
                    var directorypaths = Directory.GetDirectories(nseFilesPath);
                    //loop to verify all subfolders of Notification Server\NSCap folder are checked 
                    for (int i = 0; i < directorypaths.Length; i++)
                    {
                        // The file list is taken before any deletion, and only top-level files of
                        // the matched folder are ever removed.
                        var filepaths = Directory.GetFiles(directorypaths[i], "*.*");
                        var directories = Directory.GetDirectories(directorypaths[i]);

                        //to convert the folder path in lower case characters to avoid comparing case sensitive string
                        currentFile = directorypaths[i].ToLower();

                        if (currentFile.Contains(@"evtinbox") || currentFile.Contains(@"evtqfast")
                            || currentFile.Contains(@"evtqlarge") || currentFile.Contains(@"evtqpriority")
                            || currentFile.Contains(@"evtqslow") || currentFile.Contains(@"evtqueue") || currentFile.Contains(@"temp"))
                        {
                            #region "Delete Subfolders Files"

                            if (directories.Length != 0)
                            {
                                for (int j = 0; j < directories.Length; j++)
                                {
                                    var directoryFiles = Directory.GetFiles(directories[j]);
                                    var subDirectories = Directory.GetDirectories(directories[j]);

                                    if (subDirectories.Length != 0 || directoryFiles.Length != 0)
                                    {
                                        // Deletes recursively when the folder has content; an
                                        // empty folder is deleted without the recursive flag.
                                        Directory.Delete(directories[j], true);
                                    }
                                    else
                                    {
                                        //folder is empty
                                        Directory.Delete(directories[j]);
                                    }
                                }
                            }
                            //directories variable for current folder needs to be updated since the value in the variable is stale.(files deleted are still in the old values of the variable)
                            directories = Directory.GetDirectories(directorypaths[i]);
                            // The fresh list is normally empty because the pass above removed
                            // every subfolder; these deletes are not recursive.
                            if (directories.Length != 0)
                            {
                                for (int j = 0; j < directories.Length; j++)
                                {
                                    Directory.Delete(directories[j]);
                                }
                            }

                            // deleting files !*.nse
                            for (int j = 0; j < filepaths.Length; j++)
                            {
                                // The comparison is case-sensitive, so a file named X.NSE is
                                // deleted while X.nse is kept.
                                if (Path.GetExtension(filepaths[j]) != ".nse")
                                    File.Delete(filepaths[j]);
                            }
                            #endregion

                        }
                    }
                }
            }
            catch (UnauthorizedAccessException UnAuthExcep)
            {
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + UnAuthExcep.Message, UnAuthExcep);
            }
            catch (ArgumentNullException ArgNullExcep)
            {
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + ArgNullExcep.Message, ArgNullExcep);
            }
            catch (DirectoryNotFoundException DirNotFoundExcep)
            {
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + DirNotFoundExcep.Message, DirNotFoundExcep);
            }
            catch (ArgumentOutOfRangeException ArgOutOfRangeExcep)
            {
                // Must stay ahead of the ArgumentException catch, since C# rejects a catch for a
                // derived type placed after one for its base.
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + ArgOutOfRangeExcep.Message, ArgOutOfRangeExcep);
            }
            catch (ArgumentException ArgExcep)
            {
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + ArgExcep.Message, ArgExcep);
            }
            catch (IOException IOExcep)
            {
                // DirectoryNotFoundException derives from IOException, which is why it is caught
                // earlier.
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + IOExcep.Message, IOExcep);
            }
            catch (NotSupportedException NotSuppExcep)
            {
                LogActivity.ReportException("Exception occured in Function GetAndDeleteBadFilesAndFolder(): " + NotSuppExcep.Message, NotSuppExcep);
            }
        }

        /// <summary>
        /// Resets the run state, builds the task list and starts the first task; later tasks are
        /// started from task_Completed. If building fails, the failed event is raised with progress
        /// 0 and no task is started.
        /// </summary>
        internal void BeginConfiguration()
        {
            _currentTask = 0;
            _configFailed = false;
            // Times only the building and queueing of tasks, not their execution.
            var performInstall = SimApplicationContext.Current.MetricsLog.BeginTransaction("creating and queueing configuration tasks", MetricCategory.SIM);

            try
            {
                CreateTasks();
            }
            catch (Exception ex)
            {
                Alvovio.Installation.Logging.LogActivity.ReportWarning(string.Format("Error CreateTasks.System error: {0}", ex.Message));
                if (ConfigureFailedEvent != null)
				{
					ConfigureFailedEvent(this, new ConfigureProgressEventArgs(UIStrings.ConfigurationFailed + UIStrings.DiskFull_Message, 0, 0, _progressvalue));
				}
                return;
            }

            SimApplicationContext.Current.MetricsLog.EndTransaction(performInstall);

            // Returns as soon as the first task has started; the rest of the run continues in
            // event handlers.
            StartCurrentTask();
        }

        /// <summary>
        /// Animates progress while a task gives no feedback. Starting from interval 10 and value 0,
        /// the interval becomes 15, 22.5 and so on; on the 16th tick it reaches about 6568, which
        /// is over 5000, so it goes back to 10. The value climbs by 5 per tick until 100; the next
        /// tick gives 105, which wraps to 5.
        /// </summary>
        private void _progresstimer_Tick(object sender, EventArgs e)
        {
            _progresstimer.Interval = _progresstimer.Interval * _autointervalmult;
            _progressvalue += _autoincvalue;

            if (_progressvalue > 100)
            {
                _progressvalue = _autoincvalue;
            }

            if (_progresstimer.Interval > 5000)
            {
                _progresstimer.Interval = 10;
            }

            if (ConfigureProgressEvent != null)
			{
				// The total counts the IIS restart as an extra step, in the same way as the other
				// progress events.
				ConfigureProgressEvent(this, new ConfigureProgressEventArgs(_currentTaskDescription, _currentTask + 1, _tasks.Count + 1, _progressvalue));
			}
        }

        /// <summary>
        /// Starts the task at _currentTask. This covers the first start, the next task after a
        /// completion and each retry. It opens the task's metric on the first attempt, starts the
        /// progress timer when needed, pauses NS activities, runs the one-time folder cleanup,
        /// hooks the task's events and calls Start. A failure anywhere here, including an index
        /// outside the list, records telemetry and raises the failed event.
        /// </summary>
        private void StartCurrentTask()
        {
            try
            {
                ITask currentTask = _tasks[_currentTask];

                // Retries reuse the transaction opened by the first attempt.
                if (tryAgainCount == 0)
                {
					_currentConfigurationTaskMetric = SimApplicationContext.Current.MetricsLog.BeginTransaction(string.Format("running configuration task {0}",
					currentTask.TaskDescription), MetricCategory.Configuration);
                }

                // config files can wait for ITMS which can take >100 seconds
                if (!(currentTask is ConfigTask) && !(currentTask is RestartServicesTask))
                {
                    // ConfigTask and RestartServicesTask run without the simulated progress; every
                    // other task restarts it from interval 10 and value 0.
                    _progresstimer.Interval = 10;
                    _progressvalue = 0;
                    _progresstimer.Start();
                }

                // Called before every task; it returns early when activities are already paused.
                SetPauseActivities(true);

                if (DeleteBadFilesAndFolder)
                {
                    if (SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) != null)
                    {
                        LogActivity.ReportInfo("Deleting Bad Files and Folder from EventQue folder.");
                        //Delete bad files and folder from EventQue folder.
                        _nseFilesPath = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"\Notification Server\NSCap";
                        GetAndDeleteBadFilesAndFolder(_nseFilesPath);
                        DeleteBadFilesAndFolder = false;
                        LogActivity.ReportInfo("Deleted Bad Files and Folder from EventQue folder Successfully.");
                    }
                }

                var methodName = string.Format("{0}.{1}", MethodInfo.GetCurrentMethod().ReflectedType.ToString(), MethodInfo.GetCurrentMethod().Name);
                // The handlers are attached before Start so that a task finishing at once still
                // reaches task_Completed. task_Completed detaches them, so a retry does not double
                // the subscriptions.
                currentTask.Completed += task_Completed;
                currentTask.StatusChanged += task_StatusChanged;
                _currentTaskDescription = currentTask.TaskDescription;

                if (ConfigureProgressEvent != null)
				{
					ConfigureProgressEvent(this, new ConfigureProgressEventArgs(_currentTaskDescription, _currentTask + 1, _tasks.Count + 1, _progressvalue));
				}

                
               
				LogActivity.ReportInfo(string.Format("{0}: starting configuration task {1}.", methodName, currentTask.TaskDescription));
                // The outcome arrives through the Completed event and not as a return value.
                currentTask.Start();
            }
            catch (Exception ex)
            {
                // Counts a failure to start as a product configuration failure in telemetry.
                UpdateFailureTelemetry();
                LogActivity.ReportException("ConfigureNS - task_Completed(): Configuration Failed", ex);
                _progresstimer.Stop();
                _configFailed = true;

                if (ConfigureFailedEvent != null)
				{
					LogActivity.ReportInfo("Raising configuration failed event");
					ConfigureFailedEvent(this, new ConfigureProgressEventArgs(UIStrings.ConfigurationFailed, 0, 0, _progressvalue));
				}
            }
        }

        /// <summary>
        /// Forwards task status as a progress event. The percent is clamped to 0 to 100 and
        /// truncated: 130 gives 100, -5 gives 0 and 42.7 gives 42. Only an exact empty string falls
        /// back to the task description, so a null message is passed on as is.
        /// </summary>
        private void task_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (ConfigureProgressEvent != null)
            {
                int progress = 0;

                if (e.Progress > 100)
                {
                    progress = 100;
                }
                else if (e.Progress < 0)
                {
                    progress = 0;
                }
                else
                {
                    progress = (int)e.Progress;
                }

                string message;
                if (e.Message != string.Empty)
                {
                    message = e.Message;
                }
                else
                {
                    message = _currentTaskDescription;
                }

                ConfigureProgressEvent(this, new ConfigureProgressEventArgs(message, _currentTask + 1, _tasks.Count + 1, progress));
            }
        }

        /// <summary>
        /// Handles the end of a task. A failed task is retried after 20 seconds while its retry
        /// count allows; after that the failure is final. In interactive mode a final failure ends
        /// the run with the failed event. In unattended mode it is recorded in _configFailed and
        /// the chain moves on. When the last task is done, IIS is restarted and the complete or
        /// failed event is raised.
        /// </summary>
        private void task_Completed(object sender, CompletedEventArgs e)
        {
            try
            {
                ITask task = (ITask)sender;
                // Detached first so that a retry, which attaches them again, does not deliver each
                // event twice.
                task.Completed -= task_Completed;
                task.StatusChanged -= task_StatusChanged;

                if (e.Exception != null)
                {
					// The post-increment allows three runs in total. The first failure sees 0 and
					// retries, the second sees 1 and retries, and the third sees 2 and falls
					// through with the count at 3.
					if (tryAgainCount++ < 2)
					{
						LogActivity.ReportInfo(
								string.Format(
										"Failure {0} during product configure:(exception: {1}). Trying again in 20 seconds....",
										tryAgainCount, e.Exception.Message));
						// Blocks the thread that raised Completed for the whole wait.
						System.Threading.Thread.Sleep(20000);
						StartCurrentTask();
						return;
					}
					else
					{
                        LogActivity.ReportException(
                            string.Format(
                              "ConfigureNS - task_Completed(): Configuration Task {0} Failed: {1}",
                              _tasks[_currentTask].TaskDescription, e.Exception.Message), e.Exception);
						_progresstimer.Stop();

						//70053 catch web exception to display inner exception to user
						string strExceptionMessage = string.Empty;
						// For a WebException, the inner exception message is shown when there is
						// one, since it carries the server-side cause.
						if ((e.Exception is WebException) == false)
						{
							strExceptionMessage = e.Exception.Message;
						}
						else
						{
							if (e.Exception.InnerException != null)
							{
								strExceptionMessage = e.Exception.InnerException.Message;
							}
							else
							{
								strExceptionMessage = e.Exception.Message;
							}
						}


						// The message box is shown before any event is raised, so the run does not
						// go on until the user has answered it.
						SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CriticalError + "\r\n" + strExceptionMessage + "\r\n\r\n" +
								UIStrings.ConfigAttemptFailed + " " + task.TaskDescription,
								UIStrings.ConfigurationFailed, MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
						var configTask = _tasks[_currentTask];
						
						// Gives an empty name for task types without a mapped component, and then
						// the wizard error message is left unchanged.
						componentName = GetTaskCompenentName(configTask);
						
						if (!string.IsNullOrEmpty(componentName))
						{
							SimWizardContext.Current.WizardErrorMessage = componentName + " " + UIStrings.ConfigurationHasFailed;
							LogActivity.ReportError(SimWizardContext.Current.WizardErrorMessage);
						}
						
						_configFailed = true;

						// Interactive runs stop here without ending the task's metric and without
						// starting later tasks.
						if (SimApplicationContext.Current.InteractivityMode != InteractivityMode.Unattended)
						{
							if (ConfigureFailedEvent != null)
							{
								LogActivity.ReportInfo("Raising configuration failed event");
								ConfigureFailedEvent(this, new ConfigureProgressEventArgs(UIStrings.ConfigurationFailed, 0, 0, _progressvalue));
							}
							return;
						}
						else
						{
							LogActivity.ReportWarning("Current configuration task has failed, skipping to trigger failed event in order to complete installation/configuration of other components in silent mode");
						}
					}

					
                }
                // Reached after a success, or after a final failure in unattended mode, which is
                // then treated like a completion.
                if (_currentConfigurationTaskMetric != null)
                {
                    SimApplicationContext.Current.MetricsLog.EndTransaction(_currentConfigurationTaskMetric);
                }

                LogActivity.ReportInfo(string.Format("ConfigureNS - task_Completed(): Configuration Task {0} Complete", _tasks[_currentTask].TaskDescription));
                _progresstimer.Stop();

                if (ConfigureProgressEvent != null)
                {
                    // The 400 ms pause gives the UI time to draw the bar at 100% before the next
                    // task resets it.
                    ConfigureProgressEvent(this, new ConfigureProgressEventArgs(_currentTaskDescription, _currentTask + 1, _tasks.Count + 1, 100));
                    // give UI some time to update the progress bar to 100%
                    System.Threading.Thread.Sleep(400);
                }

                // The retry count is reset only when the chain moves on, so a count left over from
                // a retried task never carries into the next task.
                _currentTask++;
				tryAgainCount = 0;
                // Equal to the count only after the last task, so the IIS restart follows the
                // final task and no other.
                if (_currentTask == _tasks.Count)
                {
                    // must restart IIS for our configuration to take affect.
                    _currentTaskDescription = UIStrings.Restarting_IIS;
                    if (ConfigureProgressEvent != null)
                    {
                        ConfigureProgressEvent(this, new ConfigureProgressEventArgs(_currentTaskDescription, _currentTask + 1, _tasks.Count + 1, 0));
                    }

                    // start the progress dialog to 'tick'
                    _progresstimer.Interval = 10;
                    // The timer keeps the bar moving during the blocking restart, which includes a
                    // fixed 10 second wait.
                    _progressvalue = 0;
                    _progresstimer.Start();

                    //restart IIS
                    RestartIIS();

                    // stop the progress "ticker"
                    _progresstimer.Stop();
                    // In unattended mode, any earlier task failure turns the end of the run into
                    // the failed event. In that case customErrors and NS activities are left for
                    // the caller, and Configure restores customErrors.
                    if (SimApplicationContext.Current.InteractivityMode == InteractivityMode.Unattended && _configFailed)
                    {
                        if (ConfigureFailedEvent != null)
                        {
                            LogActivity.ReportInfo("Raising configuration failed event");
                            ConfigureFailedEvent(this, new ConfigureProgressEventArgs(UIStrings.ConfigurationFailed, 0, 0, _progressvalue));
                        }
                    }
                    else
                    {
                        // On the success path, the web config mode is restored and NS activities
                        // resume before listeners hear of completion.
                        ResetCustomErrors();
                        SetPauseActivities(false);
                        if (ConfigureCompleteEvent != null)
                        {
                            LogActivity.ReportInfo("Raising configuration completed event");
                            ConfigureCompleteEvent(this, new ConfigureProgressEventArgs(UIStrings.Complete, _currentTask + 1, _tasks.Count + 1, 100));
                        }
                    }
                    
                }
                else
                {
                    // Each completion starts the next task from inside this handler.
                    StartCurrentTask();
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("ConfigureNS - task_Completed(): Configuration Failed", ex);
                
                // Marks the run as failed for any exception here, including one from RestartIIS.
                _configFailed = true;

                // After the last task, _currentTask equals the count, so an IIS restart failure is
                // not recorded as a product configuration failure.
                if (_currentTask != _tasks.Count)
                {
                    UpdateFailureTelemetry();
                }
                
                if (ConfigureFailedEvent != null)
                {
                    LogActivity.ReportInfo("Raising configuration failed event");
                    ConfigureFailedEvent(this, new ConfigureProgressEventArgs(UIStrings.ConfigurationFailed, 0, 0, _progressvalue));
                }
            }
        }

        /// <summary>
        /// Records one product configuration failure statistic with a single named value, so
        /// telemetry can count failed runs.
        /// </summary>
        private void UpdateFailureTelemetry()
        {
            List<NamedValue> extnamedPropertyValues = new List<NamedValue>();
            extnamedPropertyValues.Add(new NamedValue() { Name = _executionFailureMessage, Value = UIStrings.ConfigAttemptFailed + " to start task excution" });
            // Uses the ProductConfigurationFailures name both as the statistic's name and as the
            // key it is stored under.
            StatisticValue stats = new StatisticValue(SIMStats.ProductConfigurationFailures.ToString(), null, SimApplicationContext.SIMUpgradeCode, extnamedPropertyValues);                   
            // adding stats
            SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.ProductConfigurationFailures.ToString(), stats, false);
        }

        /// <summary>
        /// Maps a failed task to the component name shown in the wizard error. Config tasks are
        /// looked up by their config file name, and the listed platform tasks give the platform
        /// name and version. Any other task type gives an empty string.
        /// </summary>
        private string GetTaskCompenentName(ITask configTask)
        {
            string configFileName = string.Empty;
            string taskCompenentName = string.Empty;

            // The is checks also match types derived from these classes.
            if (configTask is ConfigTask || configTask is UpgradeConfigTask)
            {
                if (configTask is ConfigTask)
                {
                    configFileName = ((ConfigTask)configTask).GetConfigFileName();
                }
                else
                {
                    configFileName = ((UpgradeConfigTask)configTask).GetConfigFileName();
                }

                taskCompenentName = InstallSessionQueue.GetConfigFileProductName(configFileName);
            }
            else if (configTask is ReportingTask || configTask is DatabaseTask || configTask is EmailTask || configTask is ServicesTask)
            {
                taskCompenentName = PerformInstall.PlatformNameAndVersion;
            }

            return taskCompenentName;
        }

		/// <summary>
		/// Copies the web config to its backup and then sets the mode attribute of customErrors to
		/// Off, keeping the old value in customError. The root location is checked before the Web
		/// subfolder. A missing customErrors element or mode attribute causes an exception that is
		/// only logged. resetCustomError then stays false, so no restore is attempted later.
		/// </summary>
		private void TurnOffCustomErrors()
		{
			//70053 - Catch web exception to display inner exception to user
			//change to catch the "user friendly" error instead of yellow screened when in ITMS upgrade
			string webConfig = string.Empty;
			string webConfigBackup = string.Empty;
			
			if (File.Exists(webConfigFile))
			{
				webConfig = webConfigFile;
				webConfigBackup = backupWebConfigFile;
			}
            else if (File.Exists(webConfigFile_7_1))
            {
                webConfig = webConfigFile_7_1;
                webConfigBackup = backupWebConfigFile_7_1;
            }
			
			if (string.IsNullOrEmpty(webConfig) == false)
			{
				try
				{
					// The backup is written before the edit and overwritten on each run.
					File.Copy(webConfig, webConfigBackup, true);
					
					xDoc = new XmlDocument();
					xDoc.Load(webConfig);

					// The leading // lets the configuration element sit at any depth in the
					// document.
					XmlNode oldCustomError = xDoc.SelectSingleNode("//configuration/system.web/customErrors").Attributes.GetNamedItem("mode");
					
					customError = oldCustomError.InnerText;
					oldCustomError.InnerText = "Off";

                    xDoc.Save(webConfig);
					// Set only after the save succeeds, so the restore runs only when the file
					// really holds Off.
					resetCustomError = true;
				}
				catch (Exception ex)
				{
				    Alvovio.Installation.Logging.LogActivity.ReportWarning(string.Format("Error setting customErrors mode to 'Off' in file {0}. System error: {1}", webConfig, ex.Message));
				}
			}
		}

		/// <summary>
		/// Writes the saved mode back to whichever web config exists now. A restore that succeeds
		/// clears resetCustomError, so later calls do nothing; a failed restore is logged and
		/// leaves the flag set for another attempt.
		/// </summary>
		private void ResetCustomErrors()
		{
			if (resetCustomError)
			{
				string webConfig = string.Empty;
				if (File.Exists(webConfigFile))
				{
					webConfig = webConfigFile;
				}
				else if (File.Exists(webConfigFile_7_1)) 
				{
					webConfig = webConfigFile_7_1;
				}

				if (string.IsNullOrEmpty(webConfig) == false)
				{
					try
					{
						xDoc = new XmlDocument();
						xDoc.Load(webConfig);

                        XmlNode oldCustomError = xDoc.SelectSingleNode("//configuration/system.web/customErrors").Attributes.GetNamedItem("mode");
                        oldCustomError.InnerText = customError;
                        xDoc.Save(webConfig);
                        resetCustomError = false;
					}
					catch (Exception ex)
					{
                        Alvovio.Installation.Logging.LogActivity.ReportWarning(
                            string.Format("Error setting customErrors mode to 'Off' in file {0}. System error: {1}",
                                webConfig, ex.Message));
					}
				}
			}
		}

        /// <summary>
        /// Stops and restarts W3SVC with a fixed 10 second pause between the two steps. Errors
        /// arrive as the ApplicationException thrown by StopIIS or StartIIS.
        /// </summary>
        public static void RestartIIS()
        {
            Alvovio.Installation.Logging.LogActivity.ReportInfo("Beginning IIS restart...");
            StopIIS();
			// wait for the services to be completely stopped
			System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10));

            StartIIS();
        }

        /// <summary>
        /// Reads the current status of the W3SVC service and logs it.
        /// </summary>
        public static ServiceControllerStatus IISServiceStatus()
        {
            Alvovio.Installation.Logging.LogActivity.ReportInfo("Checking IIS service status...");
            ServiceController iis = new ServiceController("W3SVC");

            Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("IIS service status = {0}", iis.Status.ToString()));

            return iis.Status;
        }

        /// <summary>
        /// Attempts to get the installed IIS version.
        /// </summary>
        /// <param name="v">If function returns true, set to the version of IIS installed.</param>
        /// <returns>True if the IIS version could be determined.</returns>
        public static bool GetIISVersion(ref Version v)
        {
            // True only when the InetStp key and both version values exist; otherwise v keeps the
            // value it came in with.
            bool versionFound = true;
            RegistryKey iisKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp");
            if (iisKey == null)
            {
                return false;
            }
            
            versionFound &= (iisKey.GetValue("MajorVersion") != null);
            versionFound &= (iisKey.GetValue("MinorVersion") != null);
            if (versionFound)
            {
                // The values are parsed from their string form. For example, MajorVersion 10 and
                // MinorVersion 0 give version 10.0.
                v = new Version(int.Parse(iisKey.GetValue("MajorVersion").ToString()), int.Parse(iisKey.GetValue("MinorVersion").ToString()));
            }
            return versionFound;
        }

        /// <summary>
        /// Treats IIS as installed when its version can be read from the registry.
        /// </summary>
        public static bool VerifyIISInstalled()
        {
            Version v = null;
            return GetIISVersion(ref v);
        }
        /// <summary>
        /// The &amp;&amp; chain checks the three web service proxies in order and stops at the
        /// first one that is unavailable.
        /// </summary>
        public bool EnsureConfigWebServicesRunning(string webServiceRootUrl)
        {
            return WebServiceFactory.ServiceAvailable<NSConfigurationWebServiceProxy>(webServiceRootUrl)
                   && WebServiceFactory.ServiceAvailable<ServiceConfigurationWebServiceProxy>(webServiceRootUrl)
                   && WebServiceFactory.ServiceAvailable<ProductConfigurationWebServiceProxy>(webServiceRootUrl);
        }

        /// <summary>
        /// Tries to bring W3SVC to Running from any state, waiting up to five minutes for each
        /// transition. If it still is not running, the user is asked whether to retry; Retry loops
        /// and Cancel returns false. WaitForStatus throws System.ServiceProcess.TimeoutException
        /// when its timeout runs out, and this method does not catch it.
        /// </summary>
        public static bool EnsureIISServiceIsRunning()
        {
            bool iisServiceIsRunning = false;

            ServiceController iis = new ServiceController("W3SVC");

            bool loop = true;
            while (loop)
            {
                // Ensure IIS service running
                Alvovio.Installation.Logging.LogActivity.ReportInfo("Checking that IIS service is running...");
                if (iis.Status != ServiceControllerStatus.Running)
                {
                    switch (iis.Status)
                    {
                        case ServiceControllerStatus.Stopped:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service currently stopped. Attempting to start the IIS service...");
                                iis.Start();
                                // Each transition is waited for here so that the Running check
                                // below sees the outcome.
                                iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                break;
                            }
                        case ServiceControllerStatus.Paused:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service currently paused. Attempting to unpause the IIS service...");
                                iis.Continue();
                                iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                break;
                            }
                        // A paused service can only be continued, so a pending pause is allowed to
                        // finish first.
                        case ServiceControllerStatus.PausePending:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS is PausePending. Waiting until it's paused...");

                                iis.WaitForStatus(ServiceControllerStatus.Paused, TimeSpan.FromMinutes(5));
                                if (iis.Status != ServiceControllerStatus.Paused)
                                {
                                    Alvovio.Installation.Logging.LogActivity.ReportError("IIS never paused.");
                                }
                                else
                                {
                                    iis.Continue();
                                    iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                }
                                break;
                            }
                        case ServiceControllerStatus.StopPending:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS is StopPending. Waiting until it's stopped...");

                                iis.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));
                                if (iis.Status != ServiceControllerStatus.Stopped)
                                {
                                    Alvovio.Installation.Logging.LogActivity.ReportError("IIS never stopped.");
                                }
                                else
                                {
                                    iis.Start();
                                    iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                }
                                break;
                            }
                        case ServiceControllerStatus.StartPending:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS is StartPending. Waiting until it's started...");

                                iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                if (iis.Status != ServiceControllerStatus.Running)
                                {
                                    Alvovio.Installation.Logging.LogActivity.ReportError("IIS never started.");
                                }

                                break;
                            }
                        case ServiceControllerStatus.ContinuePending:
                            {
                                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS is ContinuePending. Waiting until it's started...");

                                iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                                if (iis.Status != ServiceControllerStatus.Running)
                                {
                                    Alvovio.Installation.Logging.LogActivity.ReportError("IIS never started.");
                                }

                                break;
                            }
                        default:
                            {
                                if (iis.Status != ServiceControllerStatus.Running)
                                {
                                    Alvovio.Installation.Logging.LogActivity.ReportError("IIS in unknown state.");
                                }
                                break;
                            }
                    }

                    if (iis.Status == ServiceControllerStatus.Running)
                    {
                        Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service now running.");
                        iisServiceIsRunning = true;
                    }
                    else
                    {
                        Alvovio.Installation.Logging.LogActivity.ReportError("Could not start the IIS service.");
                        iisServiceIsRunning = false;
                    }
                }
                else
                {
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service running.");
                    iisServiceIsRunning = true;
                }

                if (!iisServiceIsRunning)
                {
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("Asking user to restart IIS.");
                    // Cancel is passed as the second argument of the prompt along with the message
                    // box.
                    if (DialogResult.Retry == SimApplicationContext.Current.PromptUser(
                              MessageBoxSIM.Create(String.Format(UIStrings.Cannot_Start_IIS, UIStrings.App_Name),
                                                   UIStrings.App_Name, MessageBoxButtons.RetryCancel,
                                                   MessageBoxIcon.Hand), DialogResult.Cancel))
                    {
                        Alvovio.Installation.Logging.LogActivity.ReportInfo("User attempting to restart IIS...");
                        loop = true;
                    }
                    else
                    {
                        Alvovio.Installation.Logging.LogActivity.ReportInfo(
                            "User selected Cancel, choosing not to try and manually restart IIS.");
                        loop = false;
                    }

                }
                else
                {
                    loop = false;
                }
            }

            return iisServiceIsRunning;
        }

        /// <summary>
        /// Stops W3SVC if it is running and can be stopped, waiting up to five minutes. An already
        /// stopped service returns at once, and a service whose CanStop is false is only logged.
        /// Any exception is wrapped in an ApplicationException.
        /// </summary>
        public static void StopIIS()
        {
            var stopIISMX = SimApplicationContext.Current.MetricsLog.BeginTransaction("stop IIS", MetricCategory.IISRestart);
            try
            {
                ServiceController iis = new ServiceController("W3SVC");

                Alvovio.Installation.Logging.LogActivity.ReportInfo("Attempting to stop IIS service...");
                if (iis.Status == ServiceControllerStatus.Stopped)
                {
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service already stopped.");
                    return;
                }
                if (iis.CanStop)
                {
                    iis.Stop();
                    iis.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service stopped.");
                }
                else
                {
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("Cannot stop IIS service ('CanStop' property was false).");
                }

            }
            catch (Exception x)
            {
                throw new ApplicationException("Failed while stopping IIS service.", x);
            }

            SimApplicationContext.Current.MetricsLog.EndTransaction(stopIISMX);
        }

        /// <summary>
        /// Starts W3SVC unless it is already running, waiting up to five minutes for Running.
        /// Failures are wrapped in an ApplicationException.
        /// </summary>
        public static void StartIIS()
        {
            var startIISMX = SimApplicationContext.Current.MetricsLog.BeginTransaction("start IIS", MetricCategory.IISRestart);
            try
            {
                ServiceController iis = new ServiceController("W3SVC");

                Alvovio.Installation.Logging.LogActivity.ReportInfo("Attempting to start IIS...");
                if (iis.Status == ServiceControllerStatus.Running)
                {
                    Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service already running.");
                    return;
                }

                iis.Start();
                iis.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));
                Alvovio.Installation.Logging.LogActivity.ReportInfo("IIS service started.");
            }
            catch (Exception x)
            {
                throw new ApplicationException("Failed while starting IIS service.", x);
            }

            SimApplicationContext.Current.MetricsLog.EndTransaction(startIISMX);
        }

        /// <summary>
        /// Reads the InstallPath value from the same HKLM key that SetPauseActivities opens.
        /// </summary>
        private static string InstallPath
        {
            get
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Brareza\eXpress\Notification Server"))
                {
                    return key.GetValue("InstallPath").ToString();
                }
            }
        }

        /// <summary>
        /// Sets the NS PauseActivities state through PauseActivitiesHelper, but only when it
        /// differs from the registry value. A missing key or value means NS is not installed yet,
        /// and nothing happens. Requesting a pause when the value is 1, or a resume when it is 0,
        /// also does nothing. Errors from the helper are logged and not thrown.
        /// </summary>
        public static void SetPauseActivities(bool pause)
        {
            Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Preparing to {0} NS activities....", pause ? "pause" : "resume"));
            // The key is opened with write access, which needs rights to HKLM.
            var basicPathKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Brareza\eXpress\Notification Server", true);
            if (basicPathKey == null)
            {
                Alvovio.Installation.Logging.LogActivity.ReportInfo("Pause NS activities registry key does not exist. This is normal if NS is not yet installed.");
                return;
            }

            object value = basicPathKey.GetValue("PauseActivities");
            if (value == null)
            {
                Alvovio.Installation.Logging.LogActivity.ReportInfo("Pause NS activities registry value does not exist. This is normal if NS is not yet installed.");
                return;
            }

            // Convert.ToInt32 accepts the stored value whether it is a number or a numeric string.
            int intValue = Convert.ToInt32(value);
            if (pause && intValue == 1)
            {
                Alvovio.Installation.Logging.LogActivity.ReportInfo("NS activities already paused.");
                return;
            }

            if (!pause && intValue == 0)
            {
                Alvovio.Installation.Logging.LogActivity.ReportInfo("NS activities already resumed.");
                return;
            }
             
           try
            {
                PauseActivitiesHelper pauseActivitiesHelper = new PauseActivitiesHelper();
                pauseActivitiesHelper.SetPauseActivities(pause);
            }
            catch (Exception e)
            {
                LogActivity.ReportException("Unable to impersonate to pause or resume NS activities.", e);
            }
        }

        /// <summary>
        /// Describes one replacement that applies when a product config matches: the config path
        /// fragment, the product guid and MSI code that must appear in the installed config, the
        /// version gate, and whether it also applies to clean installs.
        /// </summary>
        private class Replacement
        {
            /// <summary>
            /// Null means the entry applies whatever OrgPlatfomVersion is.
            /// </summary>
            public Version SMPVersionStart { get; set; }
            /// <summary>
            /// When false, the entry is used only for update and upgrade configs.
            /// </summary>
            public bool CleanInstall { get; set; }
            public string ProductConfigPath { get; set; }
            public Guid ProductinstallGuid { get; set; }
            public Guid MsiProductCode { get; set; }
            /// <summary>
            /// Each pair is a source file name under the install directory and a destination file
            /// name relative to the config's folder.
            /// </summary>
            public List<Tuple<string, string>> Configs { get; set; }
            /// <summary>
            /// Each pair is a source file name under the install directory and the file name the
            /// temporary copy gets before it is installed into the GAC.
            /// </summary>
            public List<Tuple<string, string>> GacAssemblies { get; set; }
        }

        private static readonly List<Replacement> _replacements = new List<Replacement>()
        {
          new Replacement()
         {
             SMPVersionStart = null, //Beginigng of time
             CleanInstall = false,
             ProductConfigPath = @"Notification Server\Config\NS_Update.config",
             ProductinstallGuid = Guid.Parse("a808f068-0f9f-45da-9432-38a248163be5"),
             MsiProductCode = Guid.Parse("5c3d0345-c97c-43b7-87eb-71b96a9d8102"),
             Configs = new List<Tuple<string, string>>() { new Tuple<string, string>("SMP_Update.config", "CoreDatabase.config") }
         },
         new Replacement()
         {
             SMPVersionStart = null, //Beginigng of time
             CleanInstall = false,
             ProductConfigPath = @"Notification Server\Config\NS_Update.config",
             ProductinstallGuid = Guid.Parse("a808f068-0f9f-45da-9432-38a248163be5"),
             MsiProductCode = Guid.Parse("161bba36-3d2c-4c6f-8aa8-3c0781569903"),//NS 8.0
             Configs = new List<Tuple<string, string>>() { new Tuple<string, string>("SMP80_CoreDatabase.config", "CoreDatabase.config") }
         },
         new Replacement()
         {
             SMPVersionStart = null, //Beginigng of time
             CleanInstall = false,
             ProductConfigPath = @"Patch Management\Core\Config\PatchManagementCore.config",
             ProductinstallGuid = Guid.Parse("E7DD99AF-7F3B-4498-BED2-92ADB76A6EE3"),
             MsiProductCode = Guid.Parse("198BB2C9-C9E9-4DA4-BFAD-96EFD41F266B"),//PM 8.0
             Configs = new List<Tuple<string, string>>()
             {
                 new Tuple<string, string>("PM80_PatchManagementCore_ResourceDataClasses.config", "PatchManagementCore_ResourceDataClasses.config"),
                 new Tuple<string, string>("PM80_PMCore_Database_Objects.config", "PMCore_Database_Objects.config"),
                 new Tuple<string, string>("PM80_PMCore_PostDataClasses.config", "PMCore_PostDataClasses.config")
             }
         },
         new Replacement()
         {
             SMPVersionStart = new Version(8,0,0,0), //8.0
             CleanInstall = false,
             ProductConfigPath = @"Notification Server\Config\NS_Update.config",
             ProductinstallGuid = Guid.Parse("a808f068-0f9f-45da-9432-38a248163be5"),
             MsiProductCode = Guid.Parse("D9E3FCD1-8B8A-40EE-B973-117287AAA03C"),//NS 8.1
             Configs = new List<Tuple<string, string>>() { new Tuple<string, string>("NS81_Update_PI_items.config", "NS_Update_PI_items.config") },
             GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza81.NS.dll", "Brareza.NS.dll") }
         },
         new Replacement()
         {
             SMPVersionStart = null, //Beginigng of time
             CleanInstall = true,
             ProductConfigPath = @"Notification Server\Config\NS_Update.config",
             ProductinstallGuid = Guid.Parse("a808f068-0f9f-45da-9432-38a248163be5"),
             MsiProductCode = Guid.Parse("D9E3FCD1-8B8A-40EE-B973-117287AAA03C"),//NS 8.1
             GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza81.NS.dll", "Brareza.NS.dll") }
         },
          new Replacement()
          {
              SMPVersionStart = null, //Beginigng of time
              CleanInstall = true,
              ProductConfigPath = @"Notification Server\Config\CoreSolution.config",
              ProductinstallGuid = Guid.Parse("A18DA391-B2DC-4bbd-83A9-84B2FDFD6F9F"),
              MsiProductCode = Guid.Parse("D9E3FCD1-8B8A-40EE-B973-117287AAA03C"),//NS8.1
              GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza81.NS.dll", "Brareza.NS.dll") }
          },
           new Replacement()
           {
               SMPVersionStart = null, //Beginigng of time
               CleanInstall = true,
               ProductConfigPath = @"Inventory\Config\Inventory.config",
               ProductinstallGuid = Guid.Parse("69894b64-4029-4ad0-bba7-a81457b7822a"),
               MsiProductCode = Guid.Parse("F939B7A5-06D4-4CDD-A5E2-E496A48E8827"),//INV 8.1
               Configs = new List<Tuple<string, string>>() { new Tuple<string, string>("Inventory81_SQL.config", "Inventory_SQL.config") }
           },
           new Replacement()
           {
               SMPVersionStart = null, //Beginigng of time
               CleanInstall = true,
               ProductConfigPath = @"SoftwareManagementSolution\Config\SoftwareManagementSolution.config",
               ProductinstallGuid = Guid.Parse("e93ed16f-f1e8-4bb1-8d39-78693ce06728"),
               MsiProductCode = Guid.Parse("4E1B0197-5773-4B0C-9C7F-FAD17A5A5E29"),// SWM 8.7
               GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza87.SoftwareManagement.dll", "Brareza.SoftwareManagement.dll") }, //Gac the SoftwareManagement assemblies
           },
           new Replacement()
           {
               SMPVersionStart = null, //Beginigng of time
               CleanInstall = true,
               ProductConfigPath = @"Notification Server\Config\NS_Update.config",
               ProductinstallGuid = Guid.Parse("a808f068-0f9f-45da-9432-38a248163be5"),
               MsiProductCode = Guid.Parse("43E32A8F-4909-4699-AD62-85014672B6F2"),// 8.7
               GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza87.NS.dll", "Brareza.NS.dll") }
           },
           new Replacement()
          {
              SMPVersionStart = null, //Beginigng of time
              CleanInstall = true,
              ProductConfigPath = @"Notification Server\Config\CoreSolution.config",
              ProductinstallGuid = Guid.Parse("A18DA391-B2DC-4bbd-83A9-84B2FDFD6F9F"),
              MsiProductCode = Guid.Parse("43E32A8F-4909-4699-AD62-85014672B6F2"),//NS8.7
              GacAssemblies = new List<Tuple<string, string>>() { new Tuple<string, string>("Brareza87.NS.dll", "Brareza.NS.dll") }
          },
        };
    }
}
