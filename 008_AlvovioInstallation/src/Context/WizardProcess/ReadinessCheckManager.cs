/*
 * Runs the install readiness checks for the components chosen in the install manager and keeps
 * their results for the wizard to read. A public Begin method starts the work on a new thread:
 * DoInstallReadinessChecks rebuilds the result and exception lists, runs each check in order, and
 * updates the task state inherited from the base manager. Unencrypted check sources run only if
 * their whitespace-stripped SHA-256 digest is in a fixed allow list or a machine registry value
 * allows plain text checks. A check is skipped when it depends on a check that already failed
 * critically, and every run ends by sending telemetry for critical failures and raising the
 * complete event. InstallationAllowed reads the stored results after a run, and a change to the
 * component selection resets the check task so results from an older selection are not reused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using Alvovio.Installation.Win32Registry;
using Alvovio.Installation.UI.Controls;
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Task states are kept per ReadinessCheckManagerTask value through the base manager's
    /// SetTaskState and ResetTaskState.
    /// </summary>
    [Serializable]
    public sealed class ReadinessCheckManager : ManagerBase<ReadinessCheckManagerTask>
    {
        /// <summary>
        /// Thirty lowercase hex SHA-256 digests; an unencrypted check runs only if the digest of
        /// its whitespace-stripped UTF-16 source equals one of these exactly, since the comparison
        /// is ordinal and case-sensitive.
        /// </summary>
        private static readonly string[] _allowedPlHashes = {"5a142766c399eec227c9dd8e0fdac42658a9ea844f339d24c0cfb7ad20fc6189", "259b18083a295cc1979f2f1bf09c30f3b0a97b9d4c61a65a1f2ac5ac182b9a5d", "d01d06e39ede887c3aa075913e58f6390acb4a0d9cc51b98f5aeb9b64e7666b9", "2e1908f63659df98e5ef6ac0f2992585c6141bba6b74ebdd1acb4dbbf1a9e71f", "af0eeb97a4f8b735f12e39f474604899846338ecedabed0d567efd380a3c43a8", "98ff2e3bec79feb92e34124de7bd0c9b8fbdf35f08129cc90b08a28dec9bed42", "dde6b1c9ba7e4b219f4d7dec525d3aa3c6ad4130711720181fc10708ce0f77ac", "b278c7710e4af3072c3c473a133479560e36b2f1c6816e0e21a9d3118b6ea9cf", "35e889fe1b00cc527c0970c17e78b7d1dc3a63d72cfb7610fc8467a241831342", "c4111851d9ea7d92b982aa90128cb188e4c551d040c2f8bd6f6f6e258f002fce", "b602c00fa12827ef6bb32b081b2ee8dd35dde3b485acc164913d204ab8bd900e", "56fb28673a2f0b37b5579f7657963fe294dd8f291416fb9cec7cad119ef51b71", "cea20a1fd48a165c2708389d5bd14e3f607f26dfecc038279793629233f0bcfa", "61a3626a947a46c9131d36cf79359fb162cb0cf2b3043127a2fc6973fe3ad250", "cb915e0e6298b621c2bf81d0fa37351e44d46014593c8dec7da001be4c890703", "121317df26665c405247b72549a14f34f8561838bb03812b0fe714ea151049cf", "ac90c2bf3d94d9f3e22ae65989c3beb48cc3e4956ba27466bed6dfa6b8d8c4e6", "546f5db4ead4e2626ff6879d8e5860b1586b009479fda783728b189019b2a7f2", "75c020f4fb6870f79cb5d240588ec3803b49848baa08d205775641a5ac47fa51", "818c5673afe33bc84dcbe30d199ae590075a0c1b6beb3a4fa867e7b4b4037621", "bae37b2c53f6ad1383b2bfae0778d0bdd550e3bffc4d7d6371954388ae258ec9", "2ed60722730db236f607c4db4d032179abc8e6fd23702be344ef9bd9e4d75640", "aa250041721b7c2ee2032bce3b2251038cb9203e68551ffb653583059779b0b3", "5f17cc41cff90cf89e1a9a768fba3ba098aafeb1f1e85a3e12efecf639860759", "1f04784e88f9750aabf11b9e69296b5f921b401103d5ec11a73ffec3597eafac", "5d68a55710f52f1c563b7d75bbd3199c7b35bd5e924aeb1274f7efe9a5617741", "9c846dce002555c1f6006ee8a4e7915f8113fff67038dd9750a96e642c289905", "cf1462a2b29a2dea4975b9360eed66935f3091d119156cd55f5863ca81a2d480", "6cd5e94f15c578ef178b7db176248e29f419142189fa398d967cbd72593b2d4f", "e43df1b280754350409ae7743297763d17fb25b0de17bafdaad8f5ed58c30c48" };
        
        #region Members

        /// <summary>
        /// Holds the most recently started worker thread; each Begin call replaces it without
        /// waiting for an earlier run.
        /// </summary>
        Thread _readinessCheckThread;

        /// <summary>
        /// Replaced with a new list at the start of each run, so a reference taken from Exceptions
        /// before a rerun keeps the earlier run's content.
        /// </summary>
        private List<Exception> _exceptions = new List<Exception>();

		/// <summary>
		/// Replaced at the start of each run like the exception list; it holds one entry per check
		/// that was skipped, failed with an exception, or returned non-empty strings.
		/// </summary>
		private List<InstallReadinessCheckData> _items = new List<InstallReadinessCheckData>();

		readonly InstallManager _installMgr;
		#endregion

		#region Constructor

		/// <summary>
		/// The install manager is taken from the context only when the context is a wizard context,
		/// and the handler is then attached to its component collection.
		/// </summary>
		public ReadinessCheckManager(SimContext context)
			: base(context)
		{
			if (context is SimWizardContext)
			{
				_installMgr = ((SimWizardContext)context).InstallManager;
			}
			_installMgr.ComponentsToInstall.CollectionChanged += installMgr_SelectedComponentsChanged;
		}

		/// <summary>
		/// Resets the check task whenever the component collection changes, because results from an
		/// earlier run were produced for a different selection.
		/// </summary>
		private void installMgr_SelectedComponentsChanged(object sender, EventArgs e)
		{
			ResetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Passed to every check run and copied into the shared silent-mode flag, so checks can
		/// apply critical fixes without prompting.
		/// </summary>
		public bool ApplyCriticalFixesAutomatically { get; set; }
		#endregion

		#region Events

		/// <summary>
		/// Handlers are invoked on the thread that raises them, which for the Begin methods is the
		/// worker thread, so UI subscribers must marshal back themselves.
		/// </summary>
		public event EventHandler<ProgressEventArgs> InstallReadinessCheckStartEvent;

        public event EventHandler<ProgressEventArgs> InstallReadinessCheckProgress;

        public event EventHandler<ProgressEventArgs> InstallReadinessCheckCompleteEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Do all install readiness checks
        /// </summary>
        private void DoInstallReadinessChecks()
        {
            // Fresh lists are created rather than cleared, so readers never see a list that this
            // run is still filling.
            _exceptions = new List<Exception>();
            _items = new List<InstallReadinessCheckData>();

            // Perform install Readiness check
            try
            {
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.Running);
                var readinessChecks = _installMgr.ComponentsToInstall.GetReadinessChecks();
                var allowText = false;
                try
                {
                    // A missing key gives null and Convert.ToBoolean returns false; a missing
                    // value returns the default 0, which is false; any nonzero number or "True"
                    // string enables plain text checks, and any read or conversion error leaves
                    // them disabled.
                    allowText = Convert.ToBoolean(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\InstallReadinessCheck", "AllowTextChecks", 0));
                }
                catch
                { }
                // Collects the names of checks that failed critically in this run; only checks
                // earlier in the list can be in it, so the order of readinessChecks decides which
                // dependencies are honoured.
                HashSet<string> criticalChecks = new HashSet<string>();
                // The static flag on the utility class is set before any check runs, so every
                // check in this run sees the same silent-mode setting.
                InstallReadinessCheckUtils.IsSilentMode = this.ApplyCriticalFixesAutomatically;
                foreach (var test in readinessChecks)
                {
                    // Encrypted checks skip the hash gate entirely, and when plain text checks are
                    // allowed every unencrypted check also skips it.
                    if (!test.Encrypted && !allowText)
                    {
                        try
                        {
                            bool blockingUnencryptedPL = true;
                            var hasher = new SHA256CryptoServiceProvider();
                            // Whitespace is removed before hashing so formatting changes do not
                            // alter the digest; for example "a b\r\nc" becomes "abc", which
                            // Encoding.Unicode turns into 6 bytes before hashing into 32.
                            var hashBytes = hasher.ComputeHash(System.Text.Encoding.Unicode.GetBytes(StripAllWhiteSpace(test.Source)));
                            StringBuilder sb = new StringBuilder();
                            foreach (byte b in hashBytes)
                            {
                                // Each byte becomes two lowercase hex digits, so 0x0A gives "0a"
                                // and the 32 digest bytes give 64 characters in the same form as
                                // the allow list.
                                sb.Append(b.ToString("x2", CultureInfo.CurrentCulture.NumberFormat));
                            }
                            var hash = sb.ToString();
                            foreach (var plHash in _allowedPlHashes)
                            {
                                if (plHash == hash)
                                {
                                    blockingUnencryptedPL = false;
                                    break;
                                }
                            }
                            // A check whose digest is not in the list is logged and skipped,
                            // leaving no result entry and no exception, so it affects neither
                            // InstallationAllowed nor the dependency set.
                            if (blockingUnencryptedPL)
                            {
                                LogActivity.ReportWarning(string.Format("Install Readiness Check (IRC) '{0}' is not allowed to run because it is not encrypted and does not match any allowed unencrypted IRCs. Skipping....", test.DefinitionName));
                                continue;
                            }
                        }
                        catch (ObjectDisposedException ex)
                        {
                            LogActivity.ReportException(string.Format("Unencrypted Install Readiness Check (IRC) '{0}' could not be run because an excpetion was thrown while attempting to compute a hash. Skipping....", test.DefinitionName), ex);
                            continue;
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogActivity.ReportException(string.Format("While attempting to compute a hash for unencrypted Install Readiness Check (IRC) '{0}' an Invalid Operation Exception was thrown. This can be received if the following security setting is enabled either in the Local Security Policy or as part of Group Policy: \"System cryptography: Use FIPS compliant algorithms for encryption, hashing, and signing.\" Skipping IRC....", test.DefinitionName), ex);
                            continue;
                        }
                    }
                    // If this check depends on any check already in criticalChecks, it is not
                    // compiled or run; for example, when check A failed critically and
                    // DependsOnIRC("A") is true for check B, B gets an NA result.
                    if (criticalChecks.Any(p => test.DependsOnIRC(p)))
                    {
                        LogActivity.ReportInfo(String.Format("ReadinessCheckManager - PerformInstallReadinessCheck(): Test {0} execution skipped since prerequisite check was not passed.", test.DefinitionName));
                        // The runner here is built only to pull the "Requirement" string from the
                        // check's resources for display; nothing is compiled or executed.
                        var runner = InstallReadinessCheckRunner.FromString(test.Source, test.StringResources);
                        var installReadinessCheckStrings = new InstallReadinessCheckStrings
                        {
                            Recommended = runner.ExtractStringFromResources("Requirement", test.DefinitionName),
                            Requirement = test.DefinitionName + " " + UIStrings.Brareza_Install_Readiness_Check,
                            RecommendedNotMet = String.Format(UIStrings.InstallReadinessCheck_DependancyFailure, test.DefinitionName),
                            Result = UIStrings.Waiting
                        };

                        var installReadinessCheckData = new InstallReadinessCheckData(InstallReadinessCheckResult.NA, installReadinessCheckStrings);
                        installReadinessCheckData.Name = test.DefinitionName;
                        installReadinessCheckData.HelpContent = test.HelpHtml;

                        _items.Add(installReadinessCheckData);
                    }
                    else
                    {
                        try
                        {
                            var runner = InstallReadinessCheckRunner.FromString(test.Source, test.StringResources);

                            LogActivity.ReportInfo(String.Format("ReadinessCheckManager - PerformInstallReadinessCheck(): Building Test {0}", test.DefinitionName));
                            // Compilation comes before RunCheck, and a failure in either that
                            // raises InstallReadinessCheckException is handled below as a critical
                            // failure.
                            runner.CompileSource();

                            LogActivity.ReportInfo(String.Format("ReadinessCheckManager - PerformInstallReadinessCheck(): Running Test {0}", test.DefinitionName));
                            // Each check receives the product GUIDs of the current selection and
                            // the automatic fix flag.
                            var installReadinessCheckData =
                                runner.RunCheck(_installMgr.ComponentsToInstall.GetProductGuids().ToList(), this.ApplyCriticalFixesAutomatically);
                            installReadinessCheckData.HelpContent = test.HelpHtml;
                            installReadinessCheckData.Name = test.DefinitionName;
                            
                            // A result with empty strings is neither listed nor added to
                            // criticalChecks, so checks that depend on it still run.
                            if (installReadinessCheckData.Strings.IsEmpty() == false)
                            {
                                _items.Add(installReadinessCheckData);

                                if (installReadinessCheckData.Result == InstallReadinessCheckResult.CriticalCheckFailed)
                                {
                                    criticalChecks.Add(test.DefinitionName);
                                }
                            }
                        }
                        catch (InstallReadinessCheckException ex)
                        {
                            // An exception counts both as a run failure, through _exceptions, and
                            // as a critical failure, so dependent checks later in the list are
                            // skipped.
                            _exceptions.Add(ex);
                            var installReadinessCheckStrings = new InstallReadinessCheckStrings();

                            installReadinessCheckStrings.Requirement = test.DefinitionName + " " + UIStrings.Brareza_Install_Readiness_Check;
                            installReadinessCheckStrings.RequirementNotMet = String.Format(UIStrings.InstallReadinessCheck_ExceptionTest, test.DefinitionName);
                            installReadinessCheckStrings.Result = UIStrings.Failed;
                            criticalChecks.Add(test.DefinitionName);
                            var installReadinessCheckData = new InstallReadinessCheckData(InstallReadinessCheckResult.CriticalCheckFailed, installReadinessCheckStrings);

                            _items.Add(installReadinessCheckData);
                            LogActivity.ReportException("PerformInstallReadinessCheck - InstallReadinessCheckException occurred while executing test " + test.DefinitionName, ex);

                        }
                    }
                }

                // The task state reflects only exceptions; a run in which checks fail critically
                // without throwing still completes as success, and blocking those is left to
                // InstallationAllowed.
                if (_exceptions.Count == 0)
                {
                    this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedSuccess);
                }
                else
                {
                    this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
                }
            }
            catch (ThreadAbortException ex)
            {
                // The abort is logged and the task is marked failed; the finally block below still
                // sends telemetry and raises the complete event.
                LogActivity.ReportException("PerformInstallReadinessCheck - Tests aborted", ex);
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
            }
            catch (IOException ex)
            {
                _exceptions.Add(ex);
                LogActivity.ReportException("PerformInstallReadinessCheck - Exception occurred while executing tests", ex);
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
            }
            catch (Exception ex)
            {
                _exceptions.Add(ex);
                LogActivity.ReportException("PerformInstallReadinessCheck - Exception occurred while executing tests", ex);
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
            }
            finally
            {
                // Runs after success, failure or abort, so listeners always get a complete event
                // at 100 percent and any critical failures recorded so far are reported.
                List<NamedValue> failures = new List<NamedValue>();
                foreach(var item in _items)
                {
                    LogActivity.ReportInfo("Install Readiness Check Result: " + item);
                    if (item.Result == InstallReadinessCheckResult.CriticalCheckFailed)
                    {
                        NamedValue val = new NamedValue()
                        {
                            Name = item.Name,
                            Value = item.Strings.Result
                        };
                        failures.Add(val);
                    }
                }
                // Telemetry is sent only when at least one listed item failed critically, with one
                // name and result-text pair per failure.
                if (failures.Count > 0)
                {
                    StatisticValue statValue = new StatisticValue(
                        SIMStats.IRCFailures.ToString(),
                        null,
                        SimApplicationContext.SIMUpgradeCode,
                        failures);
                    SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(
                        SIMStats.IRCFailures.ToString(),
                        statValue,
                        false);
                }
                FireInstallReadinessCheckComplete(new ProgressEventArgs(100, UIStrings.InstallReadinessCheck_Status_Complete));

                LogActivity.ReportInfo("PerformInstallReadinessCheck - Install Readiness Check Complete");
            }
        }

        /// <summary>
        /// With the bypass setting present this returns true whatever happened; otherwise any
        /// recorded exception, or any listed result that failed critically, blocks installation. No
        /// exceptions and an empty result list give true.
        /// </summary>
        public bool InstallationAllowed
        {
            get
            {
                if (SimRegistry.IRCByPassEnabled())
                {
                    LogActivity.ReportWarning("Install Readiness Checks bypass enabled (ignoring results) (HKLM\\SOFTWARE\\Brareza\\Aim\\InstallReadinessCheck\\EnableNextButton registry setting present)");
                    return true;
                }

                if (this.Exceptions.Count == 0)
                {
                    foreach (var result in this.Results)
                    {
                        if (result.Result == InstallReadinessCheckResult.CriticalCheckFailed)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The pattern matches any run of whitespace, so all spaces, tabs and line breaks are
        /// removed rather than collapsed; a null source makes Regex.Replace throw, which the outer
        /// handler in DoInstallReadinessChecks records as an exception.
        /// </summary>
        string StripAllWhiteSpace(string str)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[\\s\\t\\r\\n]+");
            return r.Replace(str, "");
        }

        /// <summary>
        /// Returns the live list of the latest run, which the worker thread may still be filling
        /// while a run is in progress.
        /// </summary>
        public List<InstallReadinessCheckData> Results
        {
            get
            {
                return _items;
            }
        }

        public List<Exception> Exceptions
        {
            get
            {
                return _exceptions;
            }
        }

        /// <summary>
        /// Raises the start event at 0 percent and then runs every check on the calling thread;
        /// BeginPerformInstallReadinessCheck calls it on a worker thread.
        /// </summary>
        public void PerformInstallReadinessCheck()
        {
            LogActivity.ReportInfo("PerformInstallReadinessCheck - Install Readiness Check Started");
            FireInstallReadinessCheckStart(new ProgressEventArgs(0, UIStrings.InstallReadinessCheck_Status_Running));
            DoInstallReadinessChecks();
        }

        /// <summary>
        /// Applies one fix and then reruns all checks, so the results reflect the system after the
        /// fix.
        /// </summary>
        public void PerformInstallReadinessFixAndCheck(string testName, InstallReadinessCheckRunner fixToRun, ReadinessCondition condition)
        {
            LogActivity.ReportInfo("PerformInstallReadinessFixAndCheck - Install Readiness Fix Started");
            FireInstallReadinessCheckStart(new ProgressEventArgs(0, UIStrings.InstallReadinessFix_Status_Running));

            LogActivity.ReportInfo("PerformInstallReadinessFixAndCheck - Automatically resolving " + condition.ToString() + " condition for " + testName);
            try
            {
                // Only the fix matching the condition is run, and only if the runner provides one;
                // any other combination runs no fix and goes straight to the rerun.
                if (condition == ReadinessCondition.Warning && fixToRun.HasWarningFix)
                {
                    fixToRun.RunWarningFix();
                }

                if (condition == ReadinessCondition.Critical && fixToRun.HasCriticalFix)
                {
                    fixToRun.RunCriticalFix();
                }
            }
            catch (InstallReadinessCheckException ex)
            {
                // A failing fix is reported to the user in an error message box and does not
                // change the task state; the checks are still rerun afterwards.
                LogActivity.ReportException("PerformInstallReadinessFixAndCheck - InstallReadinessCheckException occurred while executing " + condition.ToString() + " fix for " + testName, ex);
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.InstallReadinessCheck_FixFailed, SimSkin.Current.AppName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error));
            }
            catch (ThreadAbortException ex)
            {
                // ThreadAbortException is raised again at the end of its catch block, so after an
                // abort the rerun below does not happen.
                LogActivity.ReportException("PerformInstallReadinessFixAndCheck - Tests aborted", ex);
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("PerformInstallReadinessFixAndCheck - Exception occurred while executing fix", ex);
                this.SetTaskState(ReadinessCheckManagerTask.PerformInstallReadinessCheck, ManagerTaskState.CompletedFailed);
            }
            // A progress event with -1 rather than a percentage is raised between the fix and the
            // rerun.
            FireInstallReadinessCheckProgress(new ProgressEventArgs(-1, UIStrings.InstallReadinessCheck_Status_Running));
            DoInstallReadinessChecks();
        }

        public void BeginPerformInstallReadinessFixAndCheck(string checkName, InstallReadinessCheckRunner fixToRun, ReadinessCondition condition)
        {
            // The arguments are captured by the lambda, and the thread uses the installer's
            // culture so that logged and displayed text follow it.
            _readinessCheckThread = new Thread(() =>
                {
                    this.PerformInstallReadinessFixAndCheck(checkName, fixToRun, condition);
                })
                {
                    CurrentCulture = EnvironmentInfo.Culture,
                    CurrentUICulture = EnvironmentInfo.Culture,
                };
            _readinessCheckThread.Start();
        }


        public void BeginPerformInstallReadinessCheck()
        {
            if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured && (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false) > new Version(7, 0, 0))) 
            {
                CheckPlatformHierarchy();
            }   
                   

            _readinessCheckThread = new Thread(this.PerformInstallReadinessCheck)
                {
                    CurrentCulture = EnvironmentInfo.Culture,
                    CurrentUICulture = EnvironmentInfo.Culture,
                };
            _readinessCheckThread.Start();
        }

        /// <summary>
        /// Checks the platform hierarchy and records whether hierarchy replication and n-tier hierarchy are enabled
        /// </summary>
        public void CheckPlatformHierarchy()
        {            
            // The user name paired with the chosen password, or empty when no credentials are set.
            string userName = String.Empty;
            // Starts as IntPtr.Zero; it points to an unmanaged BSTR only when a password is chosen
            // below, and the finally block clears and frees it.
            IntPtr password = new IntPtr();
            NsConfigureParameters nsConfig = new NsConfigureParameters();
            try
            {
                var reg = new RegistryHelper(SimRegistry.BaseKey);
                // Both flags are first made to exist and then set to "False", so any failure or
                // non-hierarchy result below leaves them false instead of keeping an older value.
                reg.EnsureDefaultValue(SimRegistry.AimKey, SimSetting.HierarchyReplicationEnabled.ToString(), false.ToString(), RegistryValueKind.String);
                reg.EnsureDefaultValue(SimRegistry.AimKey, SimSetting.NTierHierarchyEnabled.ToString(), false.ToString(), RegistryValueKind.String); 
                SimRegistry.SetSimSetting(SimSetting.HierarchyReplicationEnabled, false.ToString());
                SimRegistry.SetSimSetting(SimSetting.NTierHierarchyEnabled, false.ToString());
                if (SimWizardContext.Current.InstallManager.ConfigParams != null)
                {
                    nsConfig = SimWizardContext.Current.InstallManager.ConfigParams;
                    // Windows authentication with a platform password uses the platform
                    // credentials; otherwise the SQL password is used if one is set, and when
                    // neither applies the user name stays empty and no password is passed.
                    if (nsConfig.UseWindowsAuthentication && nsConfig.NsPassword != null)
                    {
                        password = Marshal.SecureStringToBSTR(nsConfig.NsPassword);
                        userName = nsConfig.NsUserName;
                    }
                    else if (nsConfig.SqlPassword != null)
                    {
                        password = Marshal.SecureStringToBSTR(nsConfig.SqlPassword);
                        userName = nsConfig.SqlUserName;
                    }
                }
                if (nsConfig != null)
                {
                    HierarchyEnvironmentHelper hierarchyEnvironmentHelper = new HierarchyEnvironmentHelper();
                    // The password is copied from the BSTR into a managed string for this call;
                    // when no password was chosen, PtrToStringUni on IntPtr.Zero yields null.
                    hierarchyEnvironmentHelper.PreconfigureDb(nsConfig.SqlServerName, nsConfig.DatabaseName, nsConfig.UseWindowsAuthentication, userName, Marshal.PtrToStringUni(password), nsConfig.DatabaseTimeout);
                    // The flags are set only when this server is a parent or child in a hierarchy,
                    // and each is set independently according to the environment the helper finds.
                    if (hierarchyEnvironmentHelper.IsChildSmp() || hierarchyEnvironmentHelper.IsParentSmp())
                    {                      
                         if (hierarchyEnvironmentHelper.IsHierarchyEnvironmentExist())
                         {
                             SimRegistry.SetSimSetting(SimSetting.HierarchyReplicationEnabled, true.ToString());
                         }
                         if (hierarchyEnvironmentHelper.IsNTierHierarchyEnvironmentExist())
                         {
                             SimRegistry.SetSimSetting(SimSetting.NTierHierarchyEnabled, true.ToString());
                         }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Only the message is logged and the error is not rethrown, so the readiness check
                // thread still starts afterwards.
                Logging.LogActivity.ReportError("Exception occured in function :: CheckPlatformHierarchy() :" + ex.Message);
            }
            finally
            {
                // ZeroFreeBSTR overwrites the password memory before freeing it, so the copy does
                // not stay in unmanaged memory.
                Marshal.ZeroFreeBSTR(password);
            }
        }
        #endregion

        #region Protected Event Methods
        /// <summary>
        /// Each Fire method checks for subscribers before invoking, because raising an event with
        /// no handlers would throw.
        /// </summary>
        private void FireInstallReadinessCheckStart(ProgressEventArgs e)
        {
            if (this.InstallReadinessCheckStartEvent != null)
            {
                this.InstallReadinessCheckStartEvent(this, e);
            }
        }

        private void FireInstallReadinessCheckProgress(ProgressEventArgs e)
        {
            if (this.InstallReadinessCheckProgress != null)
            {
                this.InstallReadinessCheckProgress(this, e);
            }
        }

        private void FireInstallReadinessCheckComplete(ProgressEventArgs e)
        {
            if (this.InstallReadinessCheckCompleteEvent != null)
            {
                this.InstallReadinessCheckCompleteEvent(this, e);
            }
        }
        #endregion
    }
}
