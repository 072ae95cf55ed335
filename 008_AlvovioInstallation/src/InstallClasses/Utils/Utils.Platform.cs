using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils about the platform (SMP) on this machine: its versions, the point fixes
    /// installed on it and the platform programs that are running.
    /// </summary>
    public static partial class Utils
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string NotificationServerKey = @"SOFTWARE\Brareza\eXpress\Notification Server";

        private const string PointFixesKey = NotificationServerKey + @"\PointFixes";

        /// <summary>
        /// The pcAnywhere solution (the GUID UpdateProductsView checks for the pcAnywhere upgrade).
        /// </summary>
        public static readonly Guid PCAGuid = new Guid("f6340781-5ce0-42c6-86d9-08dd235eb1e4");

        /// <summary>
        /// The version of the platform among products, else (includeInstalled) of the installed one;
        /// SmpUnknownVersion when there is none.
        /// </summary>
        public static Version GetPlatfromVersion(IEnumerable<Product> products, bool includeInstalled = true)
        {
            return SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(products, includeInstalled);
        }

        /// <summary>
        /// The version of the installed platform, null when none is installed. With
        /// includeHigherVersion a platform of the listing counts also when a higher version of it is
        /// installed; then the version Windows Installer registered for it is the answer.
        /// </summary>
        public static Version GetInstalledPlatformVersion(bool includeHigherVersion)
        {
            Product platform = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.Installed, includeHigherVersion).Values
                .Where(p => p.IsPlatform).OrderByDescending(p => p.VersionValue).FirstOrDefault();
            if (platform == null)
                return null;
            if (platform.InstallState != InstallState.HigherVersion)
                return platform.VersionValue;
            return GetRegisteredVersion(platform) ?? platform.VersionValue;
        }

        /// <summary>
        /// The highest version registered in the Uninstall keys under the upgrade code of one of
        /// the product's packages; null when none is registered.
        /// </summary>
        private static Version GetRegisteredVersion(Product product)
        {
            HashSet<Guid> upgradeCodes = new HashSet<Guid>(product.ProductComponents.OfType<ProductComponentPackage>()
                .Select(c => c.GetEntity()).Where(p => p != null).Select(p => p.UpgradeCode));
            Version highest = null;
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                if (uninstall == null)
                    return null;
                foreach (string name in uninstall.GetSubKeyNames())
                {
                    using (RegistryKey key = uninstall.OpenSubKey(name))
                    {
                        Guid upgradeCode;
                        Version registered;
                        if (key != null && Guid.TryParse(key.GetValue("UpgradeCode") as string, out upgradeCode) && upgradeCodes.Contains(upgradeCode)
                            && Version.TryParse(key.GetValue("DisplayVersion") as string, out registered) && (highest == null || registered > highest))
                            highest = registered;
                    }
                }
            }
            return highest;
        }

        /// <summary>
        /// The point fixes installed for the platform version that is installed: each subkey of the
        /// NS key's PointFixes holds one (values Version, the platform version it is made for,
        /// Solution, InstallDate and Abstract).
        /// </summary>
        public static List<InstalledPF> GetPFInstalledForCurrentVersion()
        {
            List<InstalledPF> pfs = new List<InstalledPF>();
            Version current = GetInstalledPlatformVersion(true);
            using (RegistryKey pointFixes = Registry.LocalMachine.OpenSubKey(PointFixesKey))
            {
                if (pointFixes == null)
                    return pfs;
                foreach (string name in pointFixes.GetSubKeyNames())
                {
                    using (RegistryKey key = pointFixes.OpenSubKey(name))
                    {
                        Version version;
                        if (current == null || key == null || !Version.TryParse(key.GetValue("Version") as string, out version) || version != current)
                            continue;
                        DateTime installDate;
                        if (!DateTime.TryParse(key.GetValue("InstallDate") as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate))
                            installDate = DateTime.MinValue;
                        pfs.Add(new InstalledPF { Solution = key.GetValue("Solution") as string, InstallDate = installDate, Abstract = key.GetValue("Abstract") as string });
                    }
                }
            }
            return pfs;
        }

        /// <summary>
        /// The names of the running platform programs with a window (consoles and tools started from
        /// the platform's install folder), which the user is asked to close before the install.
        /// </summary>
        public static List<string> GetITMSProcessesRunning()
        {
            List<string> running = new List<string>();
            string platformDir = SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) as string;
            if (string.IsNullOrEmpty(platformDir))
                return running;
            platformDir = Path.GetFullPath(platformDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.MainWindowHandle != IntPtr.Zero
                        && process.MainModule.FileName.StartsWith(platformDir, StringComparison.OrdinalIgnoreCase)
                        && !running.Contains(process.ProcessName))
                        running.Add(process.ProcessName);
                }
                catch (Exception ex)
                {
                    // processes of other users or that have ended cannot be read
                    LogActivity.ReportException(LogActivity.SEVERITY_PROFILE, string.Format(CultureInfo.InvariantCulture, "Process {0} could not be read", process.Id), ex);
                }
                finally
                {
                    process.Dispose();
                }
            }
            return running;
        }
    }
}
