/*
 * Decides whether the wizard must show the ITA configuration pages by checking whether an already
 * installed ITA has its analysis and report servers configured. For installed versions 7.x with a
 * minor number below 6, a worker thread loads product assemblies by reflection inside a separate
 * AppDomain while a modal working dialog is shown. When the worker finishes, it unloads that
 * domain and runs a completion handler that closes the dialog and sets flags. The calling thread
 * polls one of those flags and then reads the stored result. Other versions are judged from the
 * install manager's ITA configuration parameters instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Web.Services;
using System.Windows.Forms;
using Microsoft.Win32;
using Alvovio.Installation.Logging;
using System.Security;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Handles configuring of ITA products
    /// </summary>
    [Serializable]
    public class ITAConfigurationManager : MarshalByRefObject
    {
        private bool _isITAConfigurationPageSkipped = false;
        private string _analysisServerSQLVersion = String.Empty;
        private string _reportServerSQLVersion = String.Empty;
        private bool _resetITAReportServerConfigurations;
        private bool _isITASelected;
        private string _itaConfigurationErrorMessage = string.Empty;
        public string InstalledITAVersion = string.Empty;
        /// <summary>
        /// Result of the most recent check, written either by the worker thread in CreateNewDomain
        /// or by the parameter check in IsITAServersConfigured.
        /// </summary>
        private bool _itaAlreadyConfigured = false;
        private SecureString _itaStoredCredentialPassword = new SecureString();
        /// <summary>
        /// Set only by the completion handler; once true, IsITAServersConfigured returns the stored
        /// result without reading the settings again.
        /// </summary>
        private bool _isITAConfigurationCheckCompleted = false;
        private event EventHandler<CompleteEventArgs> ReadITASettingsComplete;
        /// <summary>
        /// Auto-reset event signalled by CallbackManager when the asynchronous unload of the check
        /// domain has ended; CreateNewDomain waits on it with a timeout.
        /// </summary>
        private AutoResetEvent _evtITACheckDomainUnload = new AutoResetEvent(false);
        /// <summary>
        /// Created on the first CreateNewDomain call and reused on later calls while it is
        /// non-null.
        /// </summary>
        private AppDomain _newDomain;

        /// <summary>
        /// Gets IsITAAlreadyConfigured
        /// </summary>
        public bool IsITAAlreadyConfigured
        {
            get { return _itaAlreadyConfigured; }
        }
        /// <summary>
        /// Gets or sets ResetITAReportServerConfigurations
        /// </summary>
        public bool ResetITAReportServerConfigurations
        {
            get { return _resetITAReportServerConfigurations; }
            set { _resetITAReportServerConfigurations = value; }
        }
        /// <summary>
        /// Gets or sets IsITASelectedForInstallation
        /// </summary>
        public bool IsITASelectedForInstallation
        {
            get { return _isITASelected; }
            set { _isITASelected = value; }
        }
        /// <summary>
        /// Gets or sets AnalysisServerSQLVersion
        /// </summary>
        public string AnalysisServerSQLVersion
        {
            get { return _analysisServerSQLVersion; }
            set { _analysisServerSQLVersion = value; }
        }
        /// <summary>
        /// Gets or sets ReportServerSQLVersion
        /// </summary>
        public string ReportServerSQLVersion
        {
            get { return _reportServerSQLVersion; }
            set { _reportServerSQLVersion = value; }
        }
        /// <summary>
        /// Gets or sets ItaConfigurationErrorMessage
        /// </summary>
        public string ITAConfigurationErrorMessage
        {
            get { return _itaConfigurationErrorMessage; }
            set { _itaConfigurationErrorMessage = value; }
        }
        /// <summary>
        /// Gets or sets ItaStoredCredentialPassword
        /// </summary>
        public SecureString ITAStoredCredentialPassword
        {
            get { return _itaStoredCredentialPassword; }
            set { _itaStoredCredentialPassword = value; }
        }
        /// <summary>
        /// Gets or sets IsITAConfigurationPageSkipped
        /// </summary>
        public bool IsITAConfigurationPageSkipped
        {
            get { return _isITAConfigurationPageSkipped; }
            set { _isITAConfigurationPageSkipped = value; }
        }
        /// <summary>
        /// Determine if ITA Configuration pages need to be shown
        /// </summary>
        /// <returns>True or False</returns>
        public bool ShowITAConfigurationPages()
        {
            // Pages are shown only when ITA is selected and the wizard is not in hot-fix mode, and
            // then only if ITA is not installed yet or is installed but its servers are not
            // configured.
            if (IsITASelectedForInstallation && SimWizardContext.Current.CurrentWizardMode != WizardMode.HotFixes)
            {
                if (!SimApplicationContext.Current.ProductListingManager.IsITAInstalled)
                {
                    // ITA with SEP14 being installed for first time
                    return true;
                }
                else
                {
                    // Check if ITA is configured
                    if (SimApplicationContext.Current.ProductListingManager.IsITAInstalled && IsITAServersConfigured())
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        ///  Determines if ITA servers are configured
        /// </summary>
        private bool IsITAServersConfigured()
        {
            string installedITAVersion = SimApplicationContext.Current.ProductListingManager.InstalledITAVersion;
            bool itaAlreadyConfigured = false;
            LogActivity.ReportInfo("Is ITA selected for installation.." + _isITASelected);
            // Only the reflection path sets the completion flag, so the parameter-based result
            // below is recomputed on every call.
            if (_isITAConfigurationCheckCompleted)
            {
                return _itaAlreadyConfigured;
            }

            // With no installed version the servers count as unconfigured, so
            // ShowITAConfigurationPages returns true.
            if (String.IsNullOrEmpty(installedITAVersion))
                {
                    return false;
                }

            try
            {
                LogActivity.ReportInfo("Checking if ITA is already congiured for ITA version..." + installedITAVersion);
                Version currentVersion = new Version(String.Format("{0}.0", installedITAVersion));
                // SEP 14 version check
                if (currentVersion.Major == 7 && currentVersion.Minor < 6)
                {
                    StartITAConfigurationReadProcess(currentVersion);
                    LogActivity.ReportInfo("Waiting for dialog to close");

                    // StartITAConfigurationReadProcess returns once the modal dialog closes, or at
                    // once if no form was created. This loop then waits in 500 ms steps until the
                    // completion handler marks the dialog closed, so that _itaAlreadyConfigured
                    // holds the worker's result.
                    while (!_isWorkingDailogClosed)
                    {
                        Thread.Sleep(500);
                    }

                    return _itaAlreadyConfigured;
                }
                ITAConfigurationParameters parameters = SimWizardContext.Current.InstallManager.ITAConfigParams;
                // All three values must be non-empty: the analysis server name, the analysis
                // database name and the report server name. A null parameter object counts as
                // unconfigured.
                if (parameters != null && !String.IsNullOrEmpty(parameters.ITAAnalysisServerName) && !String.IsNullOrEmpty(parameters.ITAAnalysisServerDatabaseName) && !String.IsNullOrEmpty(parameters.ITAReportServerName))
                    itaAlreadyConfigured = true;
                _itaAlreadyConfigured = itaAlreadyConfigured;
                return itaAlreadyConfigured;
            }
            catch (Exception exception)
            {
                // Any failure, including an unparsable version, is logged and treated as not
                // configured, which makes the pages show.
                LogActivity.ReportException("Failed to read ITA configurations.", exception);
                _itaAlreadyConfigured = false;
                return false;
            }
        }

        /// <summary>
        /// Called directly from the worker thread's finally block. It marshals the closing of the
        /// dialog onto the form's UI thread through Invoke, and then sets the flags that end the
        /// poll loop and enable the stored result.
        /// </summary>
        private void ITAConfigurationManager_VerifyITASettingsCompleteEvent(object sender, CompleteEventArgs e)
        {
            WizardForm form = SimWizardContext.Current.WizardManager.WizardForm;
            if (form != null && form.Created)
            {
                form.Invoke((MethodInvoker)delegate
                {
                    _dlgVerifyITASettings.ProgressPercentage = 100;
                    _dlgVerifyITASettings.CloseDialog();
                    _dlgVerifyITASettings = null;
                });
            }
            // These flags are set even when there is no created form to close the dialog on, so
            // the waiting caller is always released.
            _isWorkingDailogClosed = true;
            _isITAConfigurationCheckCompleted = true;
        }

        /// <summary>
        /// Starts true so that the poll loop falls through at once when no read has been started.
        /// </summary>
        private bool _isWorkingDailogClosed = true;

        private WorkingDialog _dlgVerifyITASettings;

        /// <summary>
        /// Starts the AppDomain read on a separate thread and then blocks in a modal working
        /// dialog. The dialog stays open until
        /// ITAConfigurationManager_VerifyITASettingsCompleteEvent closes it from that thread.
        /// </summary>
        private void StartITAConfigurationReadProcess(Version itaVersion)
        {
            WizardForm formHandle = SimWizardContext.Current.WizardManager.WizardForm;
            ReadITASettingsComplete += new EventHandler<CompleteEventArgs>(ITAConfigurationManager_VerifyITASettingsCompleteEvent);
            _dlgVerifyITASettings = new WorkingDialog(UIStrings.CheckITAConfigurations);
            // The worker thread gets the installer's culture so that anything it formats or logs
            // matches the wizard's culture.
            var thread = new Thread(new ThreadStart(delegate()
            {
                CreateNewDomain(itaVersion);
            }))
            {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture,
            };
            thread.Start();

            _dlgVerifyITASettings.ProgressPercentage = 10;
            _dlgVerifyITASettings.AutoProgress = true;
            // The flag is cleared here, and IsITAServersConfigured polls it after this method
            // returns.
            _isWorkingDailogClosed = false;
            if (formHandle != null && formHandle.Created)
            {
                // ShowDialog runs inside Invoke on the UI thread and returns only when the dialog
                // is closed. Without a created form, no dialog is shown and the caller relies on
                // the poll loop alone.
                formHandle.Invoke((MethodInvoker)delegate()
                {
                    _dlgVerifyITASettings.ShowDialog(formHandle);
                });
            }
        }
        /// <summary>
        /// Runs on the worker thread. It loads the ITAConfigurationCheck type into the separate
        /// domain, asks it for the configuration state and stores the answer. Whatever the outcome,
        /// it then unloads the domain and signals completion.
        /// </summary>
        private void CreateNewDomain(Version itaVersion)
        {
            try
            {
                if (_newDomain == null)
                {
                    LogActivity.ReportInfo("Creating new Domain..");
                    _newDomain = AppDomain.CreateDomain("SIMAppDomain_ITAConfigurationCheck");
                    LogActivity.ReportVerbose("ITA configuration check:Created new appdomain SIMAppDomain_ITAConfigurationCheck");
                }
                // The assembly path is the directory of the running assembly joined with the file
                // name held in the LaunchApp setting.
                string assemblyToLoad = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + SimRegistry.GetSimSetting(SimSetting.LaunchApp);

                LogActivity.ReportVerbose("ITAConfigurationManager - Initializing separate AppDomain for ITAConfiguration using assembly " + assemblyToLoad);
                // The "+" in the type name is the reflection syntax for a nested type. Because
                // ITAConfigurationCheck derives from MarshalByRefObject, the unwrapped object is a
                // proxy and ReadITASetting runs inside the new domain, with only the bool
                // returned.
                ITAConfigurationCheck proxy = (ITAConfigurationCheck)this._newDomain.CreateInstanceFrom(assemblyToLoad, "Alvovio.Installation.Context.WizardProcess.ITAConfigurationManager+ITAConfigurationCheck").Unwrap();
                _itaAlreadyConfigured = proxy.ReadITASetting(itaVersion);
            }
            catch (ThreadAbortException)
            {
                LogActivity.ReportInfo("Thread read ITA settings is aborted.");
                _isITAConfigurationCheckCompleted = false;
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to read ITA configurations.", exception);
                _itaAlreadyConfigured = false;
            }
            finally
            {
                // The unload runs asynchronously through a delegate. The delegate is passed as the
                // async state so that CallbackManager can call EndInvoke on it.
                if (_newDomain != null)
                {
                    Action<AppDomain> ad = AppDomain.Unload;
                    LogActivity.ReportInfo("SIM BeginInvoke unload AppDomain created for ReinitializeNSLicensing");
                    InstallClasses.Utils.Utils.BeforeAppDomainUnload();
                    ad.BeginInvoke(this._newDomain, CallbackManager, ad);

                    // If the callback never signals within UIAppDomainTimeoutValue, the failure is
                    // only logged and the method goes on.
                    if (_evtITACheckDomainUnload.WaitOne(SimApplicationContext.Current.UIAppDomainTimeoutValue))
                    {
                        LogActivity.ReportInfo("SIM unloaded AppDomain ITAConfigurationCheck created for ITA");
                    }
                    else
                    {
                        LogActivity.ReportInfo("SIM unloaded AppDomain ITAConfigurationCheck created for ITA failed");
                    }
                }
                // Completion is reported on every path, so the dialog closes and the caller's poll
                // loop ends even after an exception.
                ITAConfigurationManager_VerifyITASettingsCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
            }
        }
        /// <summary>
        /// Completes the asynchronous AppDomain.Unload. Each failed EndInvoke is logged and retried
        /// after 2 seconds, for at most 5 attempts (about 10 seconds of sleeping). If every attempt
        /// fails, the event is never set and CreateNewDomain's wait ends by timeout.
        /// </summary>
        private void CallbackManager(IAsyncResult ar)
        {
            int attempts = 0;
            bool unloaded = false;

            var unloadAction = ar.AsyncState as Action<AppDomain>;
            while ((unloaded == false) && (attempts < 5))
            {
                try
                {
                    unloadAction.EndInvoke(ar);
                    _evtITACheckDomainUnload.Set();
                    unloaded = true;
                    LogActivity.ReportInfo("SIM: Callback ITA check AppDomain Unloaded");
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Encountered exception while unloading of appdomain for ITA.", ex);
                    attempts++;
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// This class created only for reading it's methods in new app domain
        /// </summary>
        [Serializable]
        public class ITAConfigurationCheck : MarshalByRefObject
        {
            /// <summary>
            /// Returns true only when all three analytics connection values (database, server and
            /// report URL) are non-empty. Any exception thrown along the way, such as a missing
            /// type, method or property or a null value, is logged and gives false.
            /// </summary>
            public bool ReadITASetting(Version itaVersion)
            {
                bool itaAlreadyConfigured = false;
                try
                {
                    System.Reflection.Assembly nsAssembly = System.Reflection.Assembly.Load("Brareza.NS, Version=7.0.0.0, Culture=neutral, PublicKeyToken=d516cb311cfb6e4f");
                    // The object returned by ImpersonateAsSvc is disposed at the end of the using
                    // block, so the reads inside run under that impersonation.
                    using (nsAssembly.GetType("Brareza.NS.Utilities.Impersonate").GetMethod("ImpersonateAsSvc", BindingFlags.Static | BindingFlags.Public).Invoke(null, null) as IDisposable)
                    {
                        Type securityContextManagerType = nsAssembly.GetType("Brareza.NS.Security.SecurityContextManager");
                        // The empty type array selects the parameterless overload of
                        // SetContextData.
                        securityContextManagerType.GetMethod("SetContextData", BindingFlags.Public | BindingFlags.Static, null, new Type[] { }, null).Invoke(null, null);
                        Assembly itaAnalyticsAssembly = Assembly.Load(string.Format("Brareza.ITAnalytics, Version={0}, Culture=neutral,  PublicKeyToken=e6a16ca321c1982f", itaVersion));
                        LogActivity.ReportInfo("Successfully loaded the ITA dll");
                        var itaAnalyticsConnectionType = itaAnalyticsAssembly.GetType("Brareza.ITAnalytics.Resources.ITAnalyticsConnections");
                        var configurationObject = Activator.CreateInstance(itaAnalyticsConnectionType);
                        LogActivity.ReportInfo("Object of connection created");
                        // GetItem is called on an instance of the connections type's base class,
                        // not on the connections object itself.
                        var itaAnalyticsConnection = Activator.CreateInstance(configurationObject.GetType().BaseType);
                        // Picks the first public GetItem overload whose first parameter is a Guid.
                        // An overload without parameters would make ElementAt throw, and no match
                        // would make First throw; both end in the catch.
                        var getMethod = itaAnalyticsConnection.GetType().GetMethods().First(method => method.Name == "GetItem" && method.GetParameters().ElementAt(0).ParameterType == typeof(Guid));
                        LogActivity.ReportInfo("Reading ITA properties...");
                        // The fixed Guid is the key passed to GetItem to obtain the analytics
                        // configuration item whose properties are read below.
                        var analyticConfigs = getMethod.Invoke(itaAnalyticsConnection, new object[] { new Guid("ce7c50d0-7f50-413d-bb4a-44e28b60245a") });

                        // ToString on a missing or null property value throws, which the catch
                        // turns into false.
                        string adsDatabaseName = analyticConfigs.GetType().GetProperty("ASDatabase").GetValue(analyticConfigs).ToString();
                        string adsDatabaseServer = analyticConfigs.GetType().GetProperty("ASServer").GetValue(analyticConfigs).ToString();
                        string adsReportURL = analyticConfigs.GetType().GetProperty("RSURL").GetValue(analyticConfigs).ToString();

                        if (!String.IsNullOrEmpty(adsDatabaseName) && !String.IsNullOrEmpty(adsDatabaseServer) && !String.IsNullOrEmpty(adsReportURL))
                        {
                            LogActivity.ReportInfo("ITA is already configured");
                            itaAlreadyConfigured = true;
                        }
                        // FreeContextData is only reached when every step before it has succeeded.
                        securityContextManagerType.GetMethod("FreeContextData", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                    }
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("In LoadITASetting", ex);
                    itaAlreadyConfigured = false;
                }
                return itaAlreadyConfigured;
            }
        }
    }

}
