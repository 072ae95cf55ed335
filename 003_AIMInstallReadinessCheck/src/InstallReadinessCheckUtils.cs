using System;

namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// Settings and facts that readiness checks share.
    /// </summary>
    public static class InstallReadinessCheckUtils
    {
        /// <summary>True when checks run unattended and their critical fixes are applied without asking.</summary>
        public static bool IsSilentMode { get; set; }

        /// <summary>True on Windows Server 2012 / Windows 8 (NT 6.2) or later.</summary>
        public static bool IsWin2k12OrLaterInstalled()
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 2);
        }
    }
}
