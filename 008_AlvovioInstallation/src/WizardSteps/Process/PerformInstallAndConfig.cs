/*
 * Runs the combined install-and-configure phase of the wizard. ExecuteStep prepares the database
 * and web site settings, then calls BeginPerformInstallAndConfig. From then on, the install
 * manager's events, subscribed in the constructor, drive the rest. Shared state lives in
 * SimWizardContext.Current.Properties: "DcomEnabled" is recorded before the install and read by
 * both configure handlers, and "DisabledPackageRefresh" switches package refresh off before and
 * back on after. The sessions-complete handler writes install history and advances the wizard,
 * while the failure handlers record a Failed InstallationStatus statistic and set the Error state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using System.Diagnostics;
using Alvovio.Installation.Managers;
using System.Xml.Serialization;
using System.ServiceProcess;
using Alvovio.Installation.Context;
using Alvovio.Installation.Xml;
using System.Diagnostics.Eventing.Reader;
using System.Xml.XPath;
using System.ComponentModel.Design;
using System.Windows.Forms;


namespace Alvovio.Installation.WizardSteps.Process
{
    [WizardStep(AllowCancel = false)]
    class PerformInstallAndConfig : WizardStep
    {
        public PerformInstallAndConfig()
        {  
            // ExecuteStep only starts the work, so these subscriptions are how this step learns
            // the outcome.
            SimWizardContext.Current.InstallManager.InstallCompleteEvent += new EventHandler<InstallProgressEventArgs>(InstallComplete);
            SimWizardContext.Current.InstallManager.InstallFailedEvent += new EventHandler<InstallErrorEventArgs>(InstallFailed);
            SimWizardContext.Current.InstallManager.ConfigureCompleteEvent += new EventHandler<ConfigureProgressEventArgs>(ConfigureComplete);
            SimWizardContext.Current.InstallManager.InstallSessionsCompleteEvent += new EventHandler<ProgressEventArgs>(InstallManager_InstallSessionsCompleteEvent);
            SimWizardContext.Current.InstallManager.ConfigureFailedEvent += new EventHandler<ConfigureProgressEventArgs>(ConfigureFailed);
        }

        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // Acts only when the key exists and holds true; a missing key skips the block.
            if (SimWizardContext.Current.Properties.ContainsKey("DisabledPackageRefresh") && (bool)SimWizardContext.Current.Properties["DisabledPackageRefresh"])
            {
                NsConfigureParameters ns = SimWizardContext.Current.InstallManager.ConfigParams;
                LogActivity.ReportWarning(String.Format("SMP database '{0}' has a large number of packages defined. Package refresh is being disabled (it will be automatically re-enabled after upgrade).", ns.DatabaseName));
                SQLAuth auth = new SQLAuth(ns.UseWindowsAuthentication, ns.SqlServerName, ns.SqlUserName, ns.SqlPassword, ns.NsUserName, ns.NsPassword);
                try
                {
                    auth.DisablePackageRefreshBeforeUpgrade(ns.DatabaseName);
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Failed to disable package refresh before upgrade.", ex);
                    // Rethrowing ends ExecuteStep here, so BeginPerformInstallAndConfig is not
                    // called when package refresh cannot be disabled.
                    throw;
                }
            }

            // By C# precedence this reads as (configured platform and version above 7.1.0) or the
            // DetectedNsDatabase flag; a version of exactly 7.1.0 fails the strict comparison,
            // leaving only the flag to trigger the query.
            if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured &&
                SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(
                SimWizardContext.Current.InstallManager.ComponentsToInstall, false) > new Version("7.1.0") ||
                (SimWizardContext.Current.Properties.ContainsKey("DetectedNsDatabase") && (bool)SimWizardContext.Current.Properties["DetectedNsDatabase"]))
            {
                NsConfigureParameters ns = SimWizardContext.Current.InstallManager.ConfigParams;
                SQLAuth auth = new SQLAuth(ns.UseWindowsAuthentication, ns.SqlServerName, ns.SqlUserName, ns.SqlPassword, ns.NsUserName, ns.NsPassword);
                try
                {
                    //Execute TrusteeUpgrade query before upgrade
                    auth.ExcuteTrusteeUpgradeQuery(ns.DatabaseName);
                    LogActivity.ReportInfo("Executed TrusteeUpgrade query For SMP upgrade");
                }
                catch (Exception ex)
                {
                    // Unlike the package refresh and web site steps, a failure here is only logged
                    // and the step continues.
                    LogActivity.ReportException("Failed to execute TrusteeUpgrade query For SMP upgrade.", ex);
                    // Intentionally continue w/ upgrade
                }
            }

            // This is only relevant when there is a currently configured SMP platform.
            if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured)
            {
                try
                {
                    // Validation precedes the update, and Save follows so the stored configuration
                    // parameters carry the new web site settings; any failure is logged and
                    // rethrown, so the install does not start.
                    Utils.ValidateWebSitePortSetting();
                    Utils.UpdateAlvovioWebSiteSettings(SimWizardContext.Current.InstallManager.ConfigParams);
                    SimWizardContext.Current.InstallManager.ConfigParams.Save();
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Failed to update Alvovio web site settings.", ex);
                    throw;
                }
            }

            // If the Platform version in the components to install is less than 7.5 
            //don't even try to do the Pre/Post config
            if (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false) >= new Version("7.5.0"))
            {
                // Set on both branches, so the flag always matches the version computed here; by
                // System.Version rules 7.5.0 enables, 7.4.9 disables, and "7.5" with no build part
                // compares below 7.5.0 and also disables.
                SimApplicationContext.Current.EnablePrePostConfiguration = true;
                LogActivity.ReportInfo("Pre/Post configuration task enabled");
            }
            else
            {
                SimApplicationContext.Current.EnablePrePostConfiguration = false;
                LogActivity.ReportInfo("Pre/Post configuration task disabled");
            }

            // Only create registry backups in interactive mode.
            if (!SimWizardContext.Current.WizardManager.NonUImode)
            {
                // Unattended runs get no registry backup.
                Utils.RegistrySettingsInitializeAndBackup();
            }
            // remember whether DCOM is enabled before the install
            if (Utils.CheckDcomEnabled())
            {
                // Only true is ever stored here; when DCOM is off the key is left untouched, and
                // the configure handlers use it to decide whether to re-enable DCOM.
                SimWizardContext.Current.Properties["DcomEnabled"] = true;
            }
            // Must come last, after all preparation; the result arrives only through the
            // subscribed events.
            SimWizardContext.Current.InstallManager.BeginPerformInstallAndConfig();
        }

        private void InstallComplete(object sender, InstallProgressEventArgs e)
        {
        }

        private void InstallFailed(object sender, InstallErrorEventArgs e)
        {
            // Stores a single-entry InstallationStatus statistic marked Failed and uploads it at
            // once, then sets Error with the manager's message; this handler does not navigate.
            List<NamedValue> namedValueList = new List<NamedValue>();

            namedValueList.Add(new NamedValue() { Name = SIMStats.InstallationStatus.ToString(), Value = UIStrings.Failed });

            StatisticValue statVal = new StatisticValue(SIMStats.InstallationStatus.ToString(), null, SimApplicationContext.SIMUpgradeCode, namedValueList);

            SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.InstallationStatus.ToString(), statVal, false);
            SimApplicationContext.Current.SIMTelemetryManager.UploadStatsToServer();
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
            SimWizardContext.Current.WizardErrorMessage = e.Message;
        }

        private void ConfigureComplete(object sender, ConfigureProgressEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Success);

            // if DCOM was enabled before the install and is now disabled, re-enable it
            if (SimWizardContext.Current.Properties.ContainsKey("DcomEnabled") && (bool)SimWizardContext.Current.Properties["DcomEnabled"])
            {
                // Re-enabled only when DCOM was on before the install and is now off.
                if (!Utils.CheckDcomEnabled())
                {
                    Utils.EnableDcom();
                }
            }

            // Mirrors the disable step in ExecuteStep with the same flag and connection
            // parameters; a failure is logged and rethrown out of this handler.
            if (SimWizardContext.Current.Properties.ContainsKey("DisabledPackageRefresh") && (bool)SimWizardContext.Current.Properties["DisabledPackageRefresh"])
            {
                NsConfigureParameters ns = SimWizardContext.Current.InstallManager.ConfigParams;
                LogActivity.ReportWarning(String.Format("Re-enabling package refresh for SMP database '{0}'.", ns.DatabaseName));
                SQLAuth auth = new SQLAuth(ns.UseWindowsAuthentication, ns.SqlServerName, ns.SqlUserName, ns.SqlPassword, ns.NsUserName, ns.NsPassword);
                try
                {
                    auth.EnablePackageRefreshAfterUpgrade(ns.DatabaseName);
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Failed to re-enable package refresh before upgrade.", ex);
                    throw;
                }
            }
        }

        private void ConfigureFailed(object sender, ConfigureProgressEventArgs e)
        {
            // Same Failed statistic as InstallFailed, but the upload waits until DCOM is restored
            // and the message is composed.
            List<NamedValue> namedValueList = new List<NamedValue>();
            namedValueList.Add(new NamedValue() { Name = SIMStats.InstallationStatus.ToString(), Value = UIStrings.Failed });

            StatisticValue statVal = new StatisticValue(SIMStats.InstallationStatus.ToString(), null, SimApplicationContext.SIMUpgradeCode, namedValueList);

            SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.InstallationStatus.ToString(), statVal, false);

            // if DCOM was enabled before the install and is now disabled, re-enable it
            if (SimWizardContext.Current.Properties.ContainsKey("DcomEnabled") && (bool)SimWizardContext.Current.Properties["DcomEnabled"])
            {
                if (!Utils.CheckDcomEnabled())
                {
                    Utils.EnableDcom();
                }
            }
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
            // A message already containing ConfigurationHasFailed is kept. An empty one becomes
            // Configuration_Failed. Otherwise it is trimmed and followed by a blank line and
            // Configuration_Failed, so "Error X  " becomes "Error X", two line breaks, then the
            // failure text.
            if (!SimWizardContext.Current.WizardErrorMessage.Contains(UIStrings.ConfigurationHasFailed))
            {
                if (string.IsNullOrEmpty(SimWizardContext.Current.WizardErrorMessage))
                {
                    SimWizardContext.Current.WizardErrorMessage = UIStrings.Configuration_Failed;
                }
                else
                {
                    SimWizardContext.Current.WizardErrorMessage = SimWizardContext.Current.WizardErrorMessage.Trim();
                    SimWizardContext.Current.WizardErrorMessage += "\r\n\r\n";
                    SimWizardContext.Current.WizardErrorMessage += UIStrings.Configuration_Failed;
                }
            }
            SimApplicationContext.Current.SIMTelemetryManager.UploadStatsToServer();
        }

        private void InstallManager_InstallSessionsCompleteEvent(object sender, ProgressEventArgs e)
        {
            // Reports the state the install manager holds for the ExecuteInstallSessions task.
            this.FireWizardStepStatus(
                SimWizardContext.Current.InstallManager.State(InstallManagerTask.ExecuteInstallSessions),
                "Install Sessions Complete");

            // Create the PL for history purposes based on installed components.
            SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(
                            ProductListingManager.get_installed_flags.All_if_not_upgrading_sim_then_installed);

            // The installed-products list is refreshed just before this, so history is built from
            // it. If CreateHistoryPL throws, EndTransaction is skipped and the exception is only
            // logged: a warning for XmlValidationException, an error otherwise.
            try
            {
                MetricTransaction transaction = SimApplicationContext.Current.MetricsLog.BeginTransaction(
                    "write install history", MetricCategory.SIM);
                SimApplicationContext.Current.ProductListingManager.CreateHistoryPL(null);
                SimApplicationContext.Current.MetricsLog.EndTransaction(transaction);
            }
            catch (XmlValidationException)
            {
                LogActivity.ReportWarning("Did not write/update install history pl xml-incomplete product data exists;  This can happen when one or more components fail during an initial install.");
            }
            catch (Exception ex)
            {
                LogActivity.ReportError(String.Format("Did not write/update install history pl xml-incomplete product data exists;{0}", ex.Message));
            }
            // The package list is written under the SIM install directory whether or not history
            // succeeded; then stats upload and the wizard advances.
            Context.WizardProcess.InstallManager.SerializePackageList(String.Format("{0}\\{1}",
                           SimRegistry.GetSimSetting(SimSetting.InstallDir), @"InstallHistory\LatestInstallPackages.xml"), SimWizardContext.Current.InstallManager.InstalledPackages);
            SimApplicationContext.Current.SIMTelemetryManager.UploadStatsToServer();
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }
    }
}
