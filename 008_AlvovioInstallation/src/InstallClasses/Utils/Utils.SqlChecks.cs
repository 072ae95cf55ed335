using System;
using System.Data.SqlClient;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The checks of the SQL Server the platform's database is on, made by the product selection page
    /// before an install goes on.
    /// </summary>
    public static partial class Utils
    {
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
            return level == null || Convert.ToInt32(level) >= ServerValidationInfo.AcceptableCompatibilityLevel;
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
