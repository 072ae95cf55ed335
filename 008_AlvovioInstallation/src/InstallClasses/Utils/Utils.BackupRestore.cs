using System;
using Microsoft.Win32;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils that the backup and restore pages use: which platform versions back up
    /// and restore their data.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Platform 8.5 RU2: from it on the platform backs up and restores its data (and reports the
        /// repository path). The code names 8.5 as 8.5.3073 and RU3 as 8.5.5032; this is the 8.5 build
        /// between them that the installer names (8.5.4400).
        /// </summary>
        public static readonly Version Smp85Ru2Version = new Version(8, 5, 4400);

        /// <summary>
        /// The version of the platform as the NS records it (the Version value of its registry key,
        /// which its updates raise); where the NS records none, the installed platform's version
        /// (GetInstalledPlatformVersion); SmpUnknownVersion when there is neither.
        /// </summary>
        public static Version GetActualSMPVersion(bool includeHigherVersion)
        {
            string recorded;
            Version version;
            if (GetRegistryValue(RegistryHive.LocalMachine, NotificationServerKey, "Version", RegistryValueKind.String, out recorded) && Version.TryParse(recorded, out version))
                return version;
            return GetInstalledPlatformVersion(includeHigherVersion) ?? SmpUnknownVersion;
        }
    }
}
