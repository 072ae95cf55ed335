using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils that the main window and the wizard's WinForms pages use: OS and user
    /// checks, help links, and the checks of the SQL Server the platform's database is on.
    /// </summary>
    public static partial class Utils
    {
        private const string AimKey = @"SOFTWARE\Brareza\Aim";
        private const string NsKey = @"SOFTWARE\Brareza\eXpress\Notification Server";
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
            return GetRegistryValue(RegistryHive.LocalMachine, AimKey, "AllowInstallOnUnsupportedOS", RegistryValueKind.DWord, out allow) && allow != 0;
        }

        /// <summary>
        /// The installer must run as the platform's application identity once the platform has one
        /// (the NS key's AppIdentity, "domain\user" or "user"); before that anyone may.
        /// </summary>
        public static bool IsSMPIdentityUser()
        {
            string identity;
            if (!GetRegistryValue(RegistryHive.LocalMachine, NsKey, "AppIdentity", RegistryValueKind.String, out identity) || string.IsNullOrEmpty(identity))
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

        /// <summary>
        /// The platform's SQL Server is no Express edition (EngineEdition 4); true while the platform
        /// has no database yet.
        /// </summary>
        public static bool IsSQLVersionValid()
        {
            object edition = QueryPlatformDatabase("SELECT SERVERPROPERTY('EngineEdition')");
            return edition == null || Convert.ToInt32(edition) != 4;
        }

        /// <summary>
        /// The platform's SQL Server is 2012 (11) or later; true while the platform has no database yet.
        /// </summary>
        public static bool CheckSuportedSQLForUpgrade()
        {
            object version = QueryPlatformDatabase("SELECT CAST(SERVERPROPERTY('ProductVersion') AS nvarchar(128))");
            return version == null || new Version(Convert.ToString(version)).Major >= 11;
        }

        /// <summary>
        /// The platform's database has compatibility level 110 (SQL Server 2012) or later; true while the
        /// platform has no database yet.
        /// </summary>
        public static bool CheckSQLCompatibilityLevel()
        {
            object level = QueryPlatformDatabase("SELECT compatibility_level FROM sys.databases WHERE name = DB_NAME()");
            return level == null || Convert.ToInt32(level) >= 110;
        }

        /// <summary>
        /// Runs the query on the platform's database (configuration parameters of the wizard); null when
        /// the platform is not installed or its database is not named.
        /// </summary>
        private static object QueryPlatformDatabase(string query)
        {
            SimWizardContext wizard = SimWizardContext.Current;
            if (!SimApplicationContext.Current.ProductListingManager.PlatformInstalled || wizard == null
                || string.IsNullOrEmpty(wizard.InstallManager.ConfigParams.SqlServerName))
                return null;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = wizard.InstallManager.ConfigParams.SqlServerName,
                InitialCatalog = wizard.InstallManager.ConfigParams.DatabaseName,
                IntegratedSecurity = true
            };
            using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
            using (SqlCommand command = new SqlCommand(query, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
