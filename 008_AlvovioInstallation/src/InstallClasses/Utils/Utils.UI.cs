using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils that the main window and the wizard's WinForms pages use: OS and user
    /// checks, help links, product and port checks (the SQL Server checks are in Utils.SqlChecks.cs).
    /// </summary>
    public static partial class Utils
    {
        private const string UIAimKey = @"SOFTWARE\Brareza\Aim";
        private const string UINsKey = @"SOFTWARE\Brareza\eXpress\Notification Server";
        private const string SimHelpUrl = "https://help.example/docs/SIM";

        /// <summary>
        /// The platform is 64-bit only: the OS must be 64-bit and the installer run as a 64-bit process.
        /// </summary>
        public static bool IsSupportedOsForArchitecture()
        {
            return Environment.Is64BitOperatingSystem && Environment.Is64BitProcess;
        }

        /// <summary>
        /// True when HKLM\SOFTWARE\Brareza\Aim AllowInstallOnUnsupportedOS is set (non-zero).
        /// </summary>
        public static bool AllowInstallOnUnsupportedOS()
        {
            int allow;
            return GetRegistryValue(RegistryHive.LocalMachine, UIAimKey, "AllowInstallOnUnsupportedOS", RegistryValueKind.DWord, out allow) && allow != 0;
        }

        /// <summary>
        /// The installer must run as the platform's application identity once the platform has one
        /// (the NS key's AppIdentity, "domain\user" or "user"); before that anyone may.
        /// </summary>
        public static bool IsSMPIdentityUser()
        {
            string identity;
            if (!GetRegistryValue(RegistryHive.LocalMachine, UINsKey, "AppIdentity", RegistryValueKind.String, out identity) || string.IsNullOrEmpty(identity))
                return true;
            string domain = string.Empty, user = identity;
            ParseUserName(identity, ref domain, ref user);
            bool sameUser = string.Equals(user, Environment.UserName, StringComparison.OrdinalIgnoreCase)
                && (domain.Length == 0 || string.Equals(domain, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase));
            if (!sameUser)
                LogActivity.ReportWarning(string.Format("The installer runs as '{0}\\{1}', not as the application identity '{2}'", Environment.UserDomainName, Environment.UserName, identity));
            return sameUser;
        }

        public static void ShowSIMHelp()
        {
            OpenHelpLink(SimHelpUrl);
        }

        /// <summary>
        /// Opens the link with the system's browser; false when it cannot be opened.
        /// </summary>
        public static bool OpenHelpLink(string url)
        {
            try
            {
                Process.Start(url);
                return true;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(string.Format("Help link '{0}' could not be opened", url), ex);
                return false;
            }
        }

        /// <summary>
        /// The product type as shown in the product lists.
        /// </summary>
        public static string GetProductTypeString(Product product)
        {
            return product.ProductType.ToString();
        }

        /// <summary>
        /// Windows' FIPS policy (HKLM\SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy Enabled).
        /// </summary>
        public static bool IsFipsEnabled()
        {
            int enabled;
            return GetRegistryValue(RegistryHive.LocalMachine, @"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", "Enabled", RegistryValueKind.DWord, out enabled) && enabled != 0;
        }

        /// <summary>
        /// True when nothing listens on the port of this machine, so the help system may take it.
        /// </summary>
        public static bool IsUHSPortAvailable(int port)
        {
            try
            {
                TcpListener listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
