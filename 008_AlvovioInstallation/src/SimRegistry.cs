/*
 * Reads, writes and seeds the installer's machine-wide settings, which live in registry subkeys
 * under HKEY_LOCAL_MACHINE. An instance's InitializeSettings fills in every missing default in a
 * fixed order, since later defaults are built from values written just before them. It then moves
 * the default and active product listings to their newer sources and removes the system's
 * crash-debugger registration values. The static GetSimSetting and SetSimSetting overloads pick
 * the subkey from the enum type of the setting, and each call builds its own RegistryHelper, so
 * they share no state apart from the key paths. A few internal flags are read straight through
 * Registry.GetValue, and any failure there returns a fixed fallback.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Alvovio.Installation.Win32Registry;
using System.IO;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using System.Net;
namespace Alvovio.Installation
{
    public class SimRegistry
    {
        #region Public Constants & Static

        /// <summary>
        /// Every relative key path in this class is opened under HKEY_LOCAL_MACHINE through this
        /// key, so all settings here are machine-wide, even the per-user ones.
        /// </summary>
        public static readonly RegistryKey BaseKey = Registry.LocalMachine;
        public static readonly string BrarezaKey = @"SOFTWARE\Brareza";
        public static readonly string AimKey = @"SOFTWARE\Brareza\AIM";
        public static readonly string AimConfigurationKey = @"SOFTWARE\Brareza\AIM\Configuration";
        public static readonly string AimContextKey = @"SOFTWARE\Brareza\AIM\Configuration\Context";
        /// <summary>
        /// This is the Wow6432Node view of the Context key, which 32-bit code sees on 64-bit
        /// Windows. GetSimSetting(SimContextSetting) reads it only when the value is missing from
        /// AimContextKey.
        /// </summary>
        public static readonly string AimContext6432Key = @"SOFTWARE\Wow6432Node\Brareza\AIM\Configuration\Context";
        public static readonly string AimProductListingsKey = @"SOFTWARE\Brareza\AIM\Configuration\ProductListings";
        public static readonly string AimProductListings0Key = @"SOFTWARE\Brareza\AIM\Configuration\ProductListings\0";
        public static readonly string AimUsersKey = @"SOFTWARE\Brareza\AIM\Configuration\Users";
        public static readonly string AimLicensingKey = @"SOFTWARE\Brareza\AIM\Licensing";

        /// <summary>
        /// Static initializers run in textual order, so AimUsersKey is already set when this runs.
        /// The two keys below are built from this one. The value is computed once, when the type is
        /// first used, so it keeps the identity the process had at that moment.
        /// </summary>
        public static string AimCurrentUserKey = getCurrentUserKey();
        public static string AimCurrentUserProxyKey = AimCurrentUserKey + @"\Proxy";
        public static string AimCurrentUserRepositoriesKey = AimCurrentUserKey + @"\Repositories";
        public static string NsPreferredHostKey = @"SOFTWARE\Brareza\eXpress\Notification Server";
        public static string UHSPortKey = @"SOFTWARE\Brareza\UHSPort";
        public static string AimITAConfigurationKey = @"SOFTWARE\Brareza\AIM\Configuration\ITAConfiguration";
        #endregion

        #region Property

        /// <summary>
        /// Each read of this property builds a new collection over the listings key. Code that
        /// reads an item and later saves it therefore works through two separate collection
        /// objects.
        /// </summary>
        public static RegistryObjectCollection SimProductListings
        {
            get
            {
                return new RegistryObjectCollection(BaseKey, AimProductListingsKey);
            }
        }

        /// <summary>
        /// This collection covers the current user's Repositories subkey. The true and "Host"
        /// arguments are passed straight to the collection constructor.
        /// </summary>
        public static RegistryObjectCollection SimCurrentUserRepositories
        {
            get
            {
                return new RegistryObjectCollection(BaseKey, AimCurrentUserRepositoriesKey, true, "Host");
            }
        }

        #endregion

        #region Instance Attributes

        /// <summary>
        /// Used only by instance methods. The static methods create their own RegistryHelper on
        /// each call.
        /// </summary>
        private readonly RegistryHelper registry;

        #endregion

        #region Static Methods

        // if this is run as an elevated user, it will say the current user is the elevated one and the registry stuff will be different

        private static string getCurrentUserKey()
        {
            // User data is stored per user name and domain
            var loggedInUser = Environment.UserName + "@" + Environment.UserDomainName;
            return SimRegistry.AimUsersKey + @"\" + loggedInUser;
        }

        #endregion

        #region Constructor

        public SimRegistry()
        {
            registry = new RegistryHelper(BaseKey);
        }

        #endregion

        #region Public Methods

        public void InitializeSettings()
        {
            bool updateUserVersionOnlySettings = false;
            // Check if the registry was copied from another machine by our uninstaller
            // If so, reset any values that are not appropriate for this machine
            if (registry.ReadValue(AimContextKey, SimContextSetting.UpdateRegValues.ToString()) != null)
            {
                // The marker is deleted right after it is seen, so the flag applies to only one
                // run. Only the two updateable licensing values below receive the flag.
                updateUserVersionOnlySettings = true;
                registry.DeleteValue(AimContextKey, SimContextSetting.UpdateRegValues.ToString());
            }

            LogActivity.ReportInfo(String.Format("AimRegistry - InitializeSettings(): Ensuring Registry Settings"));

            // Essential required key install location
            registry.EnsureDefaultKey(AimKey);
            // The values are passed in their .NET types: strings, ints, bools and an enum member,
            // each with the kind the value should be stored as.
            registry.EnsureDefaultValue(AimKey, SimSetting.DisplayName.ToString(), "Alvovio Platform and Solutions", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.InstallDir.ToString(), @"C:\Program Files\Brareza\LorneNia\", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.InstallInProgress.ToString(), 0, Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimKey, SimSetting.LaunchApp.ToString(), "LorneNia.exe", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.LaunchAppCmd.ToString(), "SimConsole.dll", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.PackageRepositoryPath.ToString(), (string)registry.ReadValue(AimKey, SimSetting.InstallDir.ToString()) + @"Installs\Brareza\", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(BrarezaKey, SimSetting.DomainNames.ToString(), "corp,testlab.example,", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.PlatformInstallDir.ToString(), @"C:\Program Files\Brareza\", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.ProductVersion.ToString(), "7.0.0", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.DefaultPlSource.ToString(), "https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.PrivacyPolicyUrl.ToString(), "http://www.vendor.example/about/profile/policies/privacy.jsp", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.InetCheckFile.ToString(), "https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimKey, SimSetting.WizardMode.ToString(), WizardMode.Undefined, Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimKey, SimSetting.DoMigration.ToString(), 0, Microsoft.Win32.RegistryValueKind.DWord);
            // 2 * 60 * 1000 = 120000, two minutes if read as milliseconds. The functional timeout
            // below is 300000, which is five minutes on the same reading.
            registry.EnsureDefaultValue(AimKey, SimSetting.UIAppDomainTimeout.ToString(), 2 * 60 * 1000, Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimKey, SimSetting.FunctionalAppDomainTimeout.ToString(), 5 * 60 * 1000, Microsoft.Win32.RegistryValueKind.DWord);

            // The installer sets this setting which is used to determine install phase - (0 = default = modify UI option; 1 = repair; 2 = uninstall)
            SetSimSetting(SimSetting.WizardMode, 0);

            // Licensing settings group

            registry.EnsureDefaultKey(AimLicensingKey);
            // Unlike EnsureDefaultValue, these calls also take updateUserVersionOnlySettings,
            // which is true only when the copied-registry marker was found above.
            registry.EnsureUpdateableDefaultValue(AimLicensingKey, SimLicensingSetting.LicensingServiceUrl.ToString(), "https://licensing.vendor.example/eval_license_broker/get_licenses.asmx", Microsoft.Win32.RegistryValueKind.String, updateUserVersionOnlySettings);
            registry.EnsureUpdateableDefaultValue(AimLicensingKey, SimLicensingSetting.LicensingServiceTimeout.ToString(), 10000, Microsoft.Win32.RegistryValueKind.DWord, updateUserVersionOnlySettings);
            // The licenses folder is InstallDir plus Licenses\, read through the static getter and
            // not the instance helper.
            registry.EnsureDefaultValue(AimLicensingKey, SimLicensingSetting.LocalRepository.ToString(), (string)GetSimSetting(SimSetting.InstallDir) + @"Licenses\", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimLicensingKey, SimLicensingSetting.RestartServicesAfterApply.ToString(), true, Microsoft.Win32.RegistryValueKind.String);

            // Configuration settings group

            registry.EnsureDefaultKey(AimConfigurationKey);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.DependencyCheckedNotification.ToString(), false, Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.DependencyUncheckedNotification.ToString(), false, Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.PlTimerUpdateNotification.ToString(), true, Microsoft.Win32.RegistryValueKind.String);

            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.MsiVerboseLogging.ToString(), "true", Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.MaxAllowedAgentConfig.ToString(), 500, Microsoft.Win32.RegistryValueKind.DWord);

            // Disconnected mode notify/warn behavior - Default is to warn.  Warn if connected - no warning if disconnected
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.DisconnectedModeNotification.ToString(), true, Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.LicensingRestartServiceNotification.ToString(), true, Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.EnablePerformanceLogging.ToString(), false, Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.PerformanceLogPurgeDays.ToString(), 30, Microsoft.Win32.RegistryValueKind.DWord);
            // 20 * 60 * 1000 = 1200000, twenty minutes if read as milliseconds.
            registry.EnsureDefaultValue(AimConfigurationKey, SimConfigurationSetting.ConfigurationWebServiceTimeout.ToString(), 20 * 60 * 1000, Microsoft.Win32.RegistryValueKind.DWord);

            // Context and ProductListing settings group
            registry.EnsureDefaultKey(AimContextKey);

            registry.EnsureDefaultKey(AimProductListingsKey);

            // Current is the index of the active product listing. Later code reads it back and
            // casts it to int.
            registry.EnsureDefaultValue(AimProductListingsKey, SimProductListingsSetting.Current.ToString(), "0", Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimProductListingsKey, SimProductListingsSetting.Previous.ToString(), "0", Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimProductListingsKey, SimProductListingsSetting.RequireSIMUpdate.ToString(), "0", Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimProductListingsKey, SimProductListingsSetting.Destination.ToString(), (string)registry.ReadValue(AimKey, SimSetting.InstallDir.ToString()) + @"Installs\Brareza\", Microsoft.Win32.RegistryValueKind.String);

            registry.EnsureDefaultKey(AimProductListings0Key);
            registry.EnsureDefaultValue(AimProductListings0Key, "ObjectType", "Alvovio.Installation.ProductListingInfo", Microsoft.Win32.RegistryValueKind.String);
            // Path.GetFileName returns the last segment of the source address, which becomes the
            // listing name.
            registry.EnsureDefaultValue(AimProductListings0Key, "Name", System.IO.Path.GetFileName((string)registry.ReadValue(AimKey, SimSetting.DefaultPlSource.ToString())), Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimProductListings0Key, "Source", registry.ReadValue(AimKey, SimSetting.DefaultPlSource.ToString()), Microsoft.Win32.RegistryValueKind.String);
            // 10080 minutes is seven days, and 1440 minutes below is one day.
            registry.EnsureDefaultValue(AimProductListings0Key, "NotificationFrequencyMinutes", 10080, Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimProductListings0Key, "RefreshIntervalMinutes", 1440, Microsoft.Win32.RegistryValueKind.DWord);
            // Starting at the current time makes the first listing refresh due right away.
            registry.EnsureDefaultValue(AimProductListings0Key, "NextPlUpdateTime", DateTime.Now.ToString(), Microsoft.Win32.RegistryValueKind.String);
            registry.EnsureDefaultValue(AimProductListings0Key, "NewUpgradeAvailableCount", 0, Microsoft.Win32.RegistryValueKind.DWord);
            registry.EnsureDefaultValue(AimProductListings0Key, "NewHotFixesAvailableCount", 0, Microsoft.Win32.RegistryValueKind.DWord);

            // Current User settings group
            registry.EnsureDefaultValue(AimCurrentUserKey, SimCurrentUserSetting.PackageBuildDir.ToString(), Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\", Microsoft.Win32.RegistryValueKind.String);

            // This must run after listing 0 has been ensured above, because UpdateDefaultPl reads
            // its Source without a null check.
            UpdateDefaultPl();

            // following code is for updating torritix default pl
            object storedIndex = GetSimSetting(SimProductListingsSetting.Current);
            // A missing Current value falls back to listing 0.
            int activeIndex = 0;
            if (storedIndex != null)
                activeIndex = (int)storedIndex;

            // GetItem returns null for an index with no listing, and the null check below then
            // skips the rewrite.
            ProductListingInfo torritixItem = ((ProductListingInfo)SimProductListings.GetItem(activeIndex.ToString()));
            // Only the active listing is moved from the torritix source to the _v2 zip.
            // NextPlUpdateTime is reset to now so the new source is fetched promptly.
            if (torritixItem != null && torritixItem.Source.ToLower().Contains("https://pl.vendor.example/solutions/pl/torritix.pl.xml"))
            {
                torritixItem.Name = System.IO.Path.GetFileName("https://pl.vendor.example/solutions/pl/torritix_v2.pl.xml.zip");
                torritixItem.Source = "https://pl.vendor.example/solutions/pl/torritix_v2.pl.xml.zip";
                torritixItem.NextPlUpdateTime = System.DateTime.Now.ToString();
                // The updated item is written back under the same index through a newly built
                // collection.
                SimProductListings.SetItem(activeIndex.ToString(), torritixItem);
            }
            // This runs last. Its failures are logged inside the method and do not abort
            // initialization.
            DisableJustInDebuggerKeys();
        }

        /// <summary>
        /// The match uses a lowercased substring test, so a source that differs only in letter case
        /// is also rewritten. The same address is then stored in DefaultPlSource and InetCheckFile,
        /// so the AimKey values stay in step with listing 0.
        /// </summary>
        private static void UpdateDefaultPl()
        {
            ProductListingInfo pl = ((ProductListingInfo)SimProductListings.GetItem("0"));

            // If it's v1, update it to v2
            if (pl.Source.ToLower().Contains("http://pl.vendor.example/solutions/pl/alvovio.pl.xml") ||
                pl.Source.ToLower().Contains("http://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip"))
            {
                pl.Name = System.IO.Path.GetFileName("https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip");
                pl.Source = "https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip";
                pl.NextPlUpdateTime = System.DateTime.Now.ToString();
                SimProductListings.SetItem("0", pl);
                SetSimSetting(SimSetting.DefaultPlSource, (object)"https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip");
                SetSimSetting(SimSetting.InetCheckFile, (object)"https://pl.vendor.example/solutions/pl/alvovio_v2.pl.xml.zip");
            }
        }

        public static bool SettingExists(SimContextSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            // This checks only AimContextKey. It does not use the Wow6432Node fallback that
            // GetSimSetting(SimContextSetting) uses.
            return tmp_registry.ValueExists(AimContextKey, setting.ToString());
        }

        public void DeleteSettings()
        {
            // The whole AimKey subtree is removed, including Configuration, Licensing, Context,
            // product listings and all Users data. Values under the vendor root key and the
            // notification and port keys stay.
            registry.DeleteSubKeyTree(AimKey);
        }

        #endregion

        #region Static Getter Methods

        public static Object GetSimSetting(SimSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(AimKey, setting.ToString());
        }

        /// <summary>
        /// These two methods read and write directly under the vendor root key rather than AimKey.
        /// InitializeSettings seeds DomainNames there.
        /// </summary>
        public static Object GetBrarezaKeySetting(SimSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(BrarezaKey, setting.ToString());
        }

        public static void SetBrarezaKeySetting(SimSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(BrarezaKey, setting.ToString(), value);
        }

        public static Object GetSimSetting(SimContextSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            // A null result from the main key triggers a second read from the Wow6432Node copy.
            // The method returns null only when both reads give null.
            Object rv = tmp_registry.ReadRegistryItem(AimContextKey, setting.ToString());
            if (rv == null)
                rv = tmp_registry.ReadRegistryItem(AimContext6432Key, setting.ToString());
            return rv;
        }

        public static Object GetSimSetting(SimConfigurationSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(AimConfigurationKey, setting.ToString());
        }

        public static Object GetSimSetting(SimLicensingSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(AimLicensingKey, setting.ToString());
        }

        public static Object GetSimSetting(SimProductListingsSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(AimProductListingsKey, setting.ToString());
        }

        /// <summary>
        /// This read has a side effect. If Current is missing, it writes 0 and then reads listing
        /// 0, so after the first call Current always exists.
        /// </summary>
        public static Object GetSimSetting(SimUpdateSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            int itemId;

            // Get the matching product listing with the current id
            Object storedIndex = GetSimSetting(SimProductListingsSetting.Current);
            if (storedIndex != null)
                itemId = (int)storedIndex;
            else
            {
                itemId = 0;
                SetSimSetting(SimProductListingsSetting.Current, itemId);
            }

            // For example, Current = 2 gives AimProductListingsKey followed by \2.
            string strKeyName = AimProductListingsKey + @"\" + itemId.ToString();
            return tmp_registry.ReadRegistryItem(strKeyName, setting.ToString());
        }

        /// <summary>
        /// This reads one listing by explicit index and never touches Current.
        /// </summary>
        public static Object GetSimSetting(SimUpdateSetting setting, int itemId)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);

            // Get the matching product listing with the current id
            string strKeyName = AimProductListingsKey + @"\" + itemId.ToString();
            return tmp_registry.ReadRegistryItem(strKeyName, setting.ToString());
        }

        public static Object GetSimSetting(SimCurrentUserSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            return tmp_registry.ReadRegistryItem(AimCurrentUserKey, setting.ToString());
        }
        #endregion

        #region Static Setter Methods

        /// <summary>
        /// Any value written here can replace what InitializeSettings seeded. InitializeSettings
        /// itself uses this to set WizardMode to 0 on every run.
        /// </summary>
        public static void SetSimSetting(SimSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimKey, setting.ToString(), value);
        }

        public static void SetSimSetting(SimConfigurationSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimConfigurationKey, setting.ToString(), value);
        }

        public static void SetSimSetting(SimLicensingSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimLicensingKey, setting.ToString(), value);
        }

        public static void SetSimSetting(SimProductListingsSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimProductListingsKey, setting.ToString(), value);
        }

        public static void SetSimSetting(SimUpdateSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            // The target is the subkey of the listing named by Current. This write does not set
            // Current to 0 when it is missing, unlike the matching getter.
            string strKeyName = AimProductListingsKey + @"\" + GetSimSetting(SimProductListingsSetting.Current)?.ToString();
            tmp_registry.WriteRegistryItem(strKeyName, setting.ToString(), value);
        }

        public static void SetSimSetting(SimContextSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimContextKey, setting.ToString(), value);
        }

        public static void SetSimSetting(SimCurrentUserSetting setting, Object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteRegistryItem(AimCurrentUserKey, setting.ToString(), value);
        }
        #endregion

        #region Remove Methods

        /// <summary>
        /// The value is removed only if it currently reads as non-null. When removed, a subkey with
        /// the same name under Configuration is deleted along with it.
        /// </summary>
        public static void RemoveSIMSetting(SimConfigurationSetting setting)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            if (tmp_registry.ReadRegistryItem(AimConfigurationKey, setting.ToString()) != null)
            {
                tmp_registry.DeleteValue(AimConfigurationKey, setting.ToString());
                tmp_registry.DeleteSubKeyTree(AimConfigurationKey + @"\" + setting.ToString());
            }
        }

        #endregion
        #region SetNSHost

        /// <summary>
        /// Unlike the enum-based setters, this takes a raw value name and writes through
        /// WriteValue.
        /// </summary>
        public static void SetNsPreferredHost(string setting, object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteValue(NsPreferredHostKey, setting, value);
        }
        #endregion

        #region SetUHSPort
        public static void SetUHSPort(string setting, object value)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.WriteValue(UHSPortKey, setting, value);
        }

        /// <summary>
        /// Convert.ToInt32 accepts either a DWORD or a numeric string, so "8080" gives 8080. A
        /// non-numeric value throws, is logged as a warning, and the default is returned, as it is
        /// when the value is missing.
        /// </summary>
        public static int GetUHSPort(int nDefaultPortValue)
        {
            try
            {
                RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
                Object port = tmp_registry.ReadValue(UHSPortKey, "Port");
                if (port != null)
                    return Convert.ToInt32(port);
            }
            catch (Exception regException)
            {
                LogActivity.ReportWarning("Failed to read UHS port from regsitry: " + regException);
            }
            return nDefaultPortValue;
        }
        #endregion
        #region Export Settings

        public static void ExportSIMRoot(string path)
        {
            RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
            tmp_registry.ExportKey(AimKey, path);
        }
        #endregion

        #region JIT Debugger
        /// <summary>
        /// Each step deletes a named value, not a key, from both the native and Wow6432Node views.
        /// The four deletions share one try block, so an exception stops the ones still left and is
        /// only logged.
        /// </summary>
        private void DisableJustInDebuggerKeys()
        {
            try
            {
                // Debugger keys - these let the system launch a debugger when a crash occurs
                DeleteIfKeyExists(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AeDebug", "Debugger");
                DeleteIfKeyExists(@"SOFTWARE\Microsoft\.NETFramework", "DbgManagedDebugger");
                DeleteIfKeyExists(@"SOFTWARE\Wow6432Node\Microsoft\Windows NT\CurrentVersion\AeDebug", "Debugger");
                DeleteIfKeyExists(@"SOFTWARE\Wow6432Node\Microsoft\.NETFramework", "DbgManagedDebugger");
            }
            catch (Exception x)
            {
                LogActivity.ReportException("Failed to delete JIT keys from regsitry", x);
            }
        }

        private void DeleteIfKeyExists(string key, string value)
        {
            // Reading first means a missing value is skipped rather than passed to DeleteValue.
            if(registry.ReadValue(key, value) != null)
            {
                registry.DeleteValue(key, value);
            }
        }

        #endregion

        #region ServerManager
        public bool IsServerManagerRebootRequired()
        {
            var isRequired = false;
            // The choice of value depends on the OS check. An OS whose product name matches the
            // 2012 R2 pattern reads RestartRequired under the component cache, and any other OS
            // reads CurrentRebootAttempts.
            var result = IsServer2k12() ? registry.ReadValue(@"SOFTWARE\Microsoft\ServerManager\ServicingStorage\ServerComponentCache", "RestartRequired")
                                        : registry.ReadValue(@"SOFTWARE\Microsoft\ServerManager", "CurrentRebootAttempts");
            if (result != null)
            {
                // The value is unboxed as an int, so a DWORD is expected. Any nonzero count or
                // flag means a reboot is needed, and a missing value means none is.
                isRequired = ((int)result != 0);
            }
            return isRequired;
        }

        bool IsMatch(string input)
        {
            // The pattern needs "Windows", then " Server 2012 R2", with optional words around
            // them. "Windows Server 2012 R2 Standard" matches, but "Windows Server 2012 Standard"
            // does not, because it has no R2.
            Regex regEx = new Regex("(([ ]?)(([A-Z]|[a-z])*)?)(Windows)(([ ]?)(([A-Z]*[a-z]*)?)?)[ ]Server[ ](2012)[ ]R2(([ ]?)(([A-Z]|[a-z])*)?)(([ ]?)(([A-Z]|[a-z])*)?)(([ ]?)(([A-Z]|[a-z])*)?)");
            return regEx.IsMatch(input);
        }

        bool IsServer2k12()
        {
            // A missing CurrentVersion key is treated as not a matching server. A missing
            // ProductName converts to an empty string, which does not match.
            RegistryKey winVersionKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\");
            if (null == winVersionKey)
                return false;

            if (IsMatch(Convert.ToString(winVersionKey.GetValue("ProductName"))))
                return true;
            return false;
        }
        #endregion // Server manager

        internal static bool MigrationPackageByPassEnabled()
        {
            try {
                // Registry.GetValue returns null when the key is missing and the string "0" when
                // only the value is missing. Casting either to int throws, and the catch turns
                // that into false. The result is true only for a DWORD greater than zero.
                return (int)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim", "SkipMigrationBuild", "0") > 0;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        internal static bool NoRestartOnRestore()
        {
            try
            {
                // The value is read from the same key and follows the same rule: true only for a
                // DWORD greater than zero.
                return (int)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim", "NoRestartRestore", "0") > 0;
            }
            catch (System.Exception)
            {
            }

            return false;
        }
        internal static bool IRCByPassEnabled()
        {
            try
            {
                // This reads from the InstallReadinessCheck subkey. Its missing-key and
                // missing-value cases also end in false.
                return (int)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim\\InstallReadinessCheck", "EnableNextButton", "0") > 0;
            }
            catch (System.Exception)
            {
            }
            return false;
        }
        internal static int ParallelDownloadsCount(int nDefaultValue)
        {
            try
            {
                RegistryHelper tmp_registry = new RegistryHelper(BaseKey);
                // ConcurrentDownloads is read from the Configuration key and converted the same
                // way as the port, so a missing or unconvertible value gives nDefaultValue.
                Object count = tmp_registry.ReadValue(AimConfigurationKey, "ConcurrentDownloads");
                if (count != null)
                    return Convert.ToInt32(count);
            }
            catch (Exception regException)
            {
                LogActivity.ReportWarning("Failed to read downloads concurrency from regsitry: " + regException);
            }
            return nDefaultValue;
        }
        internal static void SimulateUncConnectionLossError(out int wnetError)
        {
            // The out value is set before the try, so it stays 0 if the read or cast throws.
            wnetError = 0;
            try
            {
                // The ?? 0 covers a missing key, where GetValue returns null. A missing value
                // already yields the default 0, so in both cases no error is simulated.
                wnetError = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim", "ConnectionWNETError", 0) ?? 0);
            }
            catch (System.Exception)
            {
            }
        }
        internal static void SimulateHttpConnectionLossError(out WebExceptionStatus error)
        {
            error = WebExceptionStatus.Success;
            try
            {
                // The boxed int is unboxed straight into the enum, so 0 maps to
                // WebExceptionStatus.Success and any other DWORD maps to that status number.
                error = (WebExceptionStatus)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Brareza\\Aim", "ConnectionHTTPError", 0) ?? 0);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
