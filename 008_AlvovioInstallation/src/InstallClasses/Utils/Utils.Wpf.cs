using System;
using System.Linq;
using Microsoft.Win32;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils that the WPF pages use: the platform version test of the NS settings
    /// page and the pending-reboot test of the summary page.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Compares the platform with version: the installed one when installedOnly, else the one
        /// being installed (the installed one when none is selected). atLeast: platform &gt;= version;
        /// otherwise platform &lt; version. E.g. (8.0, false, true) and (8.6.2000, false, false) both
        /// hold for a platform 8.5 being installed.
        /// </summary>
        public static bool PlatformVersionCheck(Version version, bool installedOnly, bool atLeast)
        {
            Version platform = SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(
                installedOnly ? Enumerable.Empty<Product>() : SimWizardContext.Current.InstallManager.ComponentsToInstall);
            return atLeast ? platform >= version : platform < version;
        }

        /// <summary>
        /// Windows waits for a reboot: component servicing or Windows Update asks for one, or file
        /// renames are queued for the next start.
        /// </summary>
        public static bool IsPendingReboot()
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                using (RegistryKey servicing = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
                using (RegistryKey update = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
                using (RegistryKey session = hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"))
                {
                    return servicing != null || update != null
                        || (session != null && session.GetValue("PendingFileRenameOperations") is string[] renames && renames.Length > 0);
                }
            }
        }
    }
}
