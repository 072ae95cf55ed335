/*
 * Wraps one server name and its SQL and Windows credentials, and answers installer questions about
 * that server: reachability, version and edition, the databases and NS schema version it holds,
 * and whether the login has enough rights. Most public methods run inside ImpersonateUser, open
 * their own DatabaseContext, and turn failures into log entries, an Error message and a default
 * result. VerifyConnection has to run before anything that reads its results: it fills Databases,
 * DetectedServer, DetectedVersion and SQLServerType, and may rewrite Server to a \SQLEXPRESS
 * instance. Other methods rewrite package, item and trustee state in the database, and static
 * DetectLocalSQLServer lists local services through WMI.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security;
using Alvovio.Installation;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;
using Brareza.NS.Licensing;
using System.Xml;
using System.Management;
using System.Security.Principal;
using System.Text;
using Alvovio.Installation.Context;
using Alvovio.Installation.Managers;
using License = Brareza.NS.Licensing.License;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets code in another AppDomain use an instance through a
    /// proxy, so state such as Server and Error lives in this one object. Instances take no lock,
    /// and VerifyConnection writes several fields that other methods read.
    /// </summary>
    public class SQLAuth : MarshalByRefObject
    {

        /// <summary>
        /// Database names from the last TryConnect, written through its out parameter. Stays null
        /// until VerifyConnection has run.
        /// </summary>
        private List<string> _databases;

        private readonly string _sqlUserName;

        private readonly SecureString _sqlPassword;

        /// <summary>
        /// When true, VerifyDBPermissions checks the current Windows identity and its groups
        /// instead of the SQL login name. The flag is also handed to every DatabaseContext this
        /// class opens.
        /// </summary>
        private readonly bool _useIntegratedSecurity;

        /// <summary>
        /// Account used by ImpersonateUser on every impersonated call. Also the name shown in
        /// VerifyDBPermissions' impersonation error text.
        /// </summary>
        private readonly string _winUserName;

        private readonly SecureString _winPassword;

        /// <summary>
        /// These three are written only by VerifyConnection, through TryConnect's out parameters
        /// and SQLTypeDetection. Until it runs they read as empty strings and the enum's default
        /// value.
        /// </summary>
        private string _detectedServer = string.Empty;
        private string _detectedVersion = string.Empty;
        private SqlServerType _detectedType;
        /// <summary>
        /// Returns the field itself, not a copy, so a caller that changes the list changes what
        /// this instance holds until the next VerifyConnection replaces it.
        /// </summary>
        public IList<string> Databases { get { return _databases; } }
        public SqlServerType SQLServerType { get { return _detectedType; } }
        public string DetectedVersion { get { return _detectedVersion; } }
        public string DetectedServer { get { return _detectedServer; } }
        /// <summary>
        /// Set by the constructor and changed only by VerifyConnection, which may append
        /// \SQLEXPRESS when that instance is the one that answers.
        /// </summary>
        public string Server { get; private set; }
        /// <summary>
        /// Cleared only by the constructor. A failing method overwrites it with a user-facing
        /// message, and a successful one leaves it unchanged, so the text may come from an earlier
        /// call.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Only the server and user names reach the log, with a null name logged as the text null.
        /// The two SecureString passwords are stored as given and handed on to Impersonation and
        /// DatabaseContext later.
        /// </summary>
        public SQLAuth(bool useIntegratedSecurity, string server, string sqluser, SecureString sqlpassword, string winuser, SecureString winpassword)
        {
            LogActivity.ReportVerbose(string.Format("SQL access to server {2} initialized with sa user {0}, winuser {1}", sqluser ?? "null", winuser ?? "null", server ?? "null"));
            Error = string.Empty;
            Server = server;
            _sqlUserName = sqluser;
            _sqlPassword = sqlpassword;
            _winUserName = winuser;
            _winPassword = winpassword;
            _useIntegratedSecurity = useIntegratedSecurity;
        }
        /// <summary>
        /// Returns the disposable handle that each caller wraps in a using block, so impersonation
        /// is tied to that block. Any exception from the first attempt causes one retry with the
        /// part before the backslash removed. For example, CORP\svc-install is retried as
        /// svc-install. An exception from the retry goes to the caller.
        /// </summary>
        private Impersonation ImpersonateUser()
        {
            try
            {
                return Impersonation.Impersonate(_winUserName, _winPassword);
            }
            catch
            {
                return Impersonation.Impersonate(_winUserName.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)[1], _winPassword);
            }
        }

        /// <summary>
        /// Pairs the plain and Express server types for one version prefix. ExpressVersion is
        /// Unknown where no Express variant is mapped.
        /// </summary>
        private class SQLVersionType
        {
            public SqlServerType DefaultVersion { get; set; }
            public SqlServerType ExpressVersion { get; set; }
        }

        /// <summary>
        /// Keys are matched as prefixes of the product version text. '10.5' catches 10.50.x builds,
        /// '10.0' catches 10.0.x, and two-digit majors such as '11' or '15' need no minor part.
        /// </summary>
        private static readonly Dictionary<string, SQLVersionType> _sqlTypesMap = new Dictionary<string, SQLVersionType>{
            {"8.0",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2000, ExpressVersion=SqlServerType.Unknown}},
            {"9.00",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2005, ExpressVersion=SqlServerType.SQLServer2005Express}},
            {"10.0",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2008,ExpressVersion=SqlServerType.SQLServer2008Express}},
            {"10.5",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2008,ExpressVersion=SqlServerType.SQLServer2008Express}},
            {"11",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2012,ExpressVersion=SqlServerType.SQLServer2012Express}},
            {"12",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2014,ExpressVersion=SqlServerType.SQLServer2014Express}},
            {"13",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2016,ExpressVersion=SqlServerType.SQLServer2016Express}},
            {"14",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2017,ExpressVersion=SqlServerType.SQLServer2017Express}},
            {"15",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2019,ExpressVersion=SqlServerType.SQLServer2019Express}},
            {"16",new SQLVersionType{DefaultVersion=SqlServerType.SQLServer2022,ExpressVersion=SqlServerType.SQLServer2022Express}},

        };

        /// <summary>
        /// Maps a product version string to a SqlServerType, returning Unknown when no key matches,
        /// including for an empty version. Example: version '15.0.2000.5' with server
        /// 'HOST\SQLEXPRESS' matches key '15' and returns SQLServer2019Express. The same version
        /// with server 'HOST' returns SQLServer2019.
        /// </summary>
        private static SqlServerType SQLTypeDetection(string detectedVersion, string detectedServer, string server)
        {
            var retval = SqlServerType.Unknown;

            foreach (var key in _sqlTypesMap.Keys)
            {
                // No key is a prefix of another key, so at most one entry can match and the
                // dictionary's enumeration order does not change the result. Trim lets leading or
                // trailing spaces in the version text still match.
                if (detectedVersion.Trim().StartsWith(key))
                {
                    retval = _sqlTypesMap[key].DefaultVersion;

                    // ToUpper makes the instance-name check case-insensitive, so 'host\sqlexpress'
                    // also counts. Either the reported server name or the configured one may carry
                    // it. The 8.0 entry never switches because its ExpressVersion is Unknown.
                    if (_sqlTypesMap[key].ExpressVersion != SqlServerType.Unknown &&
                        (detectedServer.ToUpper().Contains(@"\SQLEXPRESS") ||
                         server.ToUpper().Contains(@"\SQLEXPRESS")))
                    {
                        retval = _sqlTypesMap[key].ExpressVersion;
                    }

                    break;
                }
            }

            return retval;
        }
        /// <summary>
        /// Connects to master under impersonation. If the plain name fails and contains no
        /// backslash, it retries once with the Express instance name appended. The results land in
        /// Databases, DetectedServer, DetectedVersion and SQLServerType, and the type is computed
        /// even after failure. Exceptions are logged and returned as false. Only the Win32Exception
        /// and general catch blocks set Error; the other listed types leave it as TryConnect or an
        /// earlier call left it.
        /// </summary>
        public bool VerifyConnection()
        {
            var initialServer = Server;

            try
            {             
                // Impersonation sits inside the try here, so a failure to impersonate is caught
                // below and returned as false.
                using (ImpersonateUser())
                {
                    var attemptsucceded = TryConnect(out _databases, out _detectedServer, out _detectedVersion);
                    // A name that already names an instance, such as 'HOST\INST', is not retried.
                    // Example: Server 'DBHOST' fails, so the second attempt uses
                    // 'DBHOST\SQLEXPRESS'.
                    if (!attemptsucceded && !Server.Contains("\\"))
                    {
                        // Kept because the second TryConnect overwrites Error, and the first
                        // failure concerns the name that was supplied.
                        var initialError = Error;
                        Server += @"\SQLEXPRESS";
                        // On success Server keeps the \SQLEXPRESS suffix, and every later method
                        // on this instance connects to that instance.
                        attemptsucceded = TryConnect(out _databases, out _detectedServer, out _detectedVersion);
                        if (!attemptsucceded)
                        {
                            // Both attempts failed, so Server returns to the supplied name. Error
                            // gets the first message back only when that message was non-empty;
                            // otherwise the second attempt's message stays.
                            Server = initialServer;
                            if (!String.IsNullOrEmpty(initialError))
                            {
                                Error = initialError;
                            }
                        }
                    }

                    // After a failed attempt TryConnect has left both strings empty, which
                    // SQLTypeDetection maps to Unknown.
                    _detectedType = SQLTypeDetection(_detectedVersion, _detectedServer, Server);

                    return attemptsucceded;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException("Exception:", ex);
                return false;
            }
            catch (System.Security.SecurityException ex)
            {
                LogActivity.ReportException("Exception:", ex);
                return false;
            }
            catch (System.IO.IOException ex)
            {
                LogActivity.ReportException("Exception:", ex);
                return false;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                LogActivity.ReportException("Exception:", ex);
                return false;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogActivity.ReportException("Win32 Exception occurred while impersonating Application Identity account. The account either does not exists or password is incorrect.", ex);
                Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                return false;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while verifying SQL connection", ex);
                Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                return false;
            }
            finally
            {
                // Runs on every path, including the returns inside the catch blocks, so the log
                // records the server name and detected values in effect when the method ended.
                LogActivity.ReportInfo("VerifyConnection: Server: " + this.Server);
                LogActivity.ReportInfo("VerifyConnection: AuthType: " + (this._useIntegratedSecurity ? "Windows" : "SQL"));
                LogActivity.ReportInfo("VerifyConnection: Detected Server: " + this.DetectedServer);
                LogActivity.ReportInfo("VerifyConnection: Detected Version: " + this.DetectedVersion);
                LogActivity.ReportInfo("VerifyConnection: Detected Type: " + this.SQLServerType.ToString());
            }
        }


        /// <summary>
        /// Reads the database's compatibility level from sys.databases by name, which works
        /// whichever database the connection currently uses. The result starts at
        /// ServerValidationInfo.AcceptableCompatibilityLevel and keeps that value when the query
        /// throws (the exception is only logged) or returns DBNull. A null name is sent as an empty
        /// string.
        /// </summary>
        private int DetectCompatibilityLevel(DatabaseContext context, string databaseName)
        {
            int compatLevel = ServerValidationInfo.AcceptableCompatibilityLevel;

            try
            {
                var command = new SqlCommand("SELECT compatibility_level FROM sys.databases WHERE name = @DatabaseName", context.Connection);
                command.Parameters.AddWithValue("@DatabaseName", (object)databaseName ?? string.Empty);

                var attribute = command.ExecuteScalar();

                // When no row matches, ExecuteScalar returns null rather than DBNull. Null passes
                // this check, and Convert.ToInt32(null) yields 0.
                if (attribute != DBNull.Value)
                {
                    compatLevel = Convert.ToInt32(attribute);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while impersonating user", ex);
            }

            return compatLevel;
        }

        /// <summary>
        /// Reads the non-trial rows of LicenseStatus in the given database under impersonation,
        /// passing 0 retries to DatabaseContext. Each readable row becomes a LicenseDbInfo. The
        /// list is returned on every path, holding the rows read before any failure, and Error is
        /// never set here.
        /// </summary>
        public List<LicenseDbInfo> LoadLicenseInstances(string databaseName)
        {
            System.Collections.Generic.List<LicenseDbInfo> licenseDbInfos = new List<LicenseDbInfo>();
            try
            {
                using (ImpersonateUser())
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var reader = new SqlCommand(@"
                        SELECT [LicensingPolicyGuid],
                               [ProductGuid],
                               [LicenseGuidInUse],
                               [AupDate],
                               [ExpireDate]
                        FROM LicenseStatus
                        WHERE IsTrial = 0
                        ", context.Connection).ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                try
                                {
                                    // A NULL or non-GUID value in the first three columns makes
                                    // its Get call throw; that row is logged and skipped, and
                                    // reading continues with the next row. A NULL AupDate becomes
                                    // License.NoAupDate instead of throwing.
                                    var licenseInfo = new LicenseDbInfo
                                    {
                                        LicensePolicyGuid = reader.GetGuid(0),
                                        ProductGuid = reader.GetGuid(1),
                                        LicenseGuidInUse = reader.GetGuid(2),
                                        AupDate = reader.IsDBNull(3) ? License.NoAupDate : reader.GetDateTime(3)
                                    };

                                    licenseDbInfos.Add(licenseInfo);
                                }
                                catch (Exception ex)
                                {
                                    LogActivity.ReportException("Failed to parse database version.", ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException("Exception:", ex);
                return licenseDbInfos;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogActivity.ReportException("Win32 Exception occurred while impersonating user", ex);
                return licenseDbInfos;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while impersonating user", ex);
                return licenseDbInfos;
            }
            return licenseDbInfos;
        }

        /// <summary>
        /// Fills four out values for one database: the highest NS schema version in its DBSchema
        /// table, whether its files can grow, its package count and its compatibility level. Every
        /// out value gets a default first, so callers see the defaults after any failure. Only a
        /// SqlException sets Error; impersonation and other exceptions are only logged.
        /// </summary>
        public void DetectNSDatabaseVersion(string databaseName, out string databaseVersion, out bool databaseAutoGrow, out int packageCount, out int compatibilityLevel)
        {
            databaseVersion = String.Empty;
            databaseAutoGrow = false;
            packageCount = 0;
            compatibilityLevel = ServerValidationInfo.AcceptableCompatibilityLevel;
            var list = new List<Version>();

            try{
                using (ImpersonateUser())
                {

                    try {
                        using (var context = new DatabaseContext(Server, null, _sqlUserName, _sqlPassword, _useIntegratedSecurity,0))
                        {
                            // sp_helpdb takes the database name as a parameter, so the autogrow
                            // check can run before ChangeDatabase. CheckDbAutogrow closes its
                            // reader before returning, which frees the connection for the next
                            // command.
                            databaseAutoGrow = this.CheckDbAutogrow(context.Connection, databaseName);
                            // A missing or inaccessible database makes ChangeDatabase fail, and
                            // the catch blocks below log it with the out values still at their
                            // defaults.
                            context.Connection.ChangeDatabase(databaseName);
                            // Yields one text column in three shapes: the Version rows of DBSchema
                            // when that table exists, the single text EMPTY when the database has
                            // no user tables, or one empty string when it has user tables but no
                            // DBSchema.
                            const string NSVersionQuery = @"
    IF EXISTS (SELECT 1 
        FROM sysobjects 
        WHERE xtype='U' AND name='DBSchema') 
            SELECT Version from DBSchema
    ELSE IF ((SELECT COUNT(name) FROM sysobjects WHERE xtype='U') = 0)
	    SELECT 'EMPTY'
    ELSE
            SELECT ''";
                            using (var reader = new SqlCommand(NSVersionQuery, context.Connection).ExecuteReader())
                            {
                                while (reader.Read())
                                {

                                    try
                                    {
                                        // Empty strings are skipped. Text that System.Version
                                        // cannot parse, EMPTY included, throws here and is logged.
                                        // As a result, an empty database and one without DBSchema
                                        // both leave databaseVersion empty.
                                        string version = reader.GetString(0);
                                        if (!String.IsNullOrEmpty(version))
                                        {
                                            list.Add(new System.Version(version));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogActivity.ReportException("Failed to parse database version.", ex);
                                    }
                                }
                            }

                            // Version compares component by component, so after sorting the last
                            // item is the highest. Rows '8.0.9' and '8.0.10' give '8.0.10',
                            // whereas an ordinal string sort would put '8.0.9' last.
                            list.Sort();
                            if (list.Count > 0)
                            {
                                databaseVersion = list[list.Count - 1].ToString();
                            }

                            // The package count is read only for a database that reported a
                            // version, so it stays 0 otherwise.
                            if (databaseVersion != String.Empty){
                                packageCount = this.CheckPackageCount(context.Connection);
                            }

                            // Runs on the same open connection. DetectCompatibilityLevel catches
                            // its own exceptions, so a failure there keeps the default level
                            // without setting Error.
                            compatibilityLevel = this.DetectCompatibilityLevel(context, databaseName);
                        }
                    }          
                    catch (SqlException ex)
                    {
                        LogActivity.ReportException("DetectNSDBVersion failed", ex);
                        Error = String.Format(UIStrings.SQLAuth_Connect_Error +"\r\n\r\n"+ ex.Message, Server);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException("Exception:", ex);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogActivity.ReportException("Win32 Exception occurred while impersonating user", ex);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while impersonating user", ex);
            }
        }

        /// <summary>
        /// Answers false only when the server's product version starts with 9.00, the prefix
        /// _sqlTypesMap assigns to SQLServer2005. The database name is required and used for the
        /// connection, but the answer is server-wide. A failed query leaves the version empty and
        /// the result true; only a SqlException sets Error.
        /// </summary>
        public bool IsSupportedServerVersion(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            string serverVersion = String.Empty;
            bool retval = true;

            // ImpersonateUser is outside the try, so an impersonation failure is not caught here
            // and reaches the caller. The same holds for every method that opens this using before
            // its try.
            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"select serverproperty ('productversion')", context.Connection))
                        {
                            var productVersion = command.ExecuteScalar();


                            if (productVersion != DBNull.Value)
                                serverVersion = (string)productVersion;
                        }

                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("Is supported Server version check failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);

                }
            }

            // Example: '9.00.5000.00' gives false, while '10.50.1600.1' and an empty version give
            // true.
            if (!string.IsNullOrEmpty(serverVersion) && serverVersion.Trim().StartsWith("9.00"))
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Looks up the named database's compatibility level in sys.databases over a context opened
        /// with a null database name. It answers false only for a known level under 100. A missing
        /// database, a NULL result or a failed query leaves the level at 0, which counts as
        /// supported. Only a SqlException sets Error.
        /// </summary>
        public bool IsSupportedSQLCompatibilityLevel(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            int compatLevel = 0;
            bool retval = true;

            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, null, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"Select compatibility_level From sys.databases Where Name = @DatabaseName", context.Connection))
                        {
                            command.Parameters.AddWithValue("@DatabaseName", databaseName);
                            var productVersion = command.ExecuteScalar();

                            // compatibility_level is a tinyint column, which ADO.NET returns boxed
                            // as a byte, so it is unboxed as byte before widening to int. The null
                            // test covers a name with no matching row.
                            if (productVersion != null && productVersion != DBNull.Value)
                                compatLevel = Convert.ToInt32((byte)productVersion);
                        }
                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("Supported compatibility level check failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);

                }
            }

            // Examples: 90 gives false; 100, 150 and 0 give true.
            if (compatLevel != 0 && compatLevel < 100)
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Reports whether the server's edition text mentions 64-bit, compared in lower case, so an
        /// edition such as 'Enterprise Edition (64-bit)' gives true. Any other text, DBNull, or a
        /// logged InvalidOperationException or SqlException gives false, and Error is not touched.
        /// </summary>
        public bool IsSQLVersionX64()
        {
            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, null, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"select serverproperty ('edition')", context.Connection))
                        {
                            var productVersion = command.ExecuteScalar();

                            if (productVersion != DBNull.Value && ((string)productVersion).ToLower().Contains("64-bit"))
                            {
                                return true;
                            }
                        }
                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("Supported compatibility level check failed", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Treats a successful DatabaseContext construction against the given database as proof of
        /// access; no query runs. The retries value goes straight to DatabaseContext. Only a
        /// SqlException sets Error. Impersonation failures, DatabaseNotAccessibleException and any
        /// other exception are logged and give false.
        /// </summary>
        public bool PingDatabase(string databaseName, int retries = 4)
        {
            try
            {
                using (ImpersonateUser())
                {

                    try
                    {
                        using (new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, retries))
                        {
                            LogActivity.ReportInfo("PingDatabase: NS database is accessible.");
                            return true;
                        }
                    }
                    catch (SqlException ex)
                    {
                        LogActivity.ReportException(LogActivity.SEVERITY_ERROR, "PingDatabase failed", ex);
                        Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException("PingDatabase Exception.", ex);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogActivity.ReportException("Win32 Exception occurred while impersonating user", ex);
            }
            catch (DatabaseNotAccessibleException ex)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_ERROR, "PingDatabase failed to connect to database.", ex);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("PingDatabase failed", ex);
            }
            return false;
        }

        /// <summary>
        /// Gets the product auto generated unique database identifier of all configured NS endpoint products.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="dbAccessFailed"></param>
        /// <param name="retries"></param>
        /// <returns>Database product identifier</returns>
        public System.Collections.Generic.List<Guid> GetProductGuidsOfConfiguredItems(string databaseName, out bool dbAccessFailed, int retries = 4)
        {
            // Each vProductInstallation row contributes the msiProductCode found in its State XML.
            // Rows without one are left out, and duplicates are kept. dbAccessFailed becomes true
            // only for a DatabaseNotAccessibleException, so callers can tell an unreachable
            // database from an empty result.
            System.Collections.Generic.List<Guid> products = new System.Collections.Generic.List<Guid>();
            dbAccessFailed = false;
            // Failures are logged as errors when ProductListingManager reports the platform
            // installed, and at profile level otherwise. The outer catch blocks use this value;
            // the SqlException catch evaluates the same condition again.
            var severity = SimApplicationContext.Current.ProductListingManager.PlatformInstalled ? LogActivity.SEVERITY_ERROR : LogActivity.SEVERITY_PROFILE;
            try
            {
                using (ImpersonateUser())
                {
                    try
                    {
                        using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, retries))
                        {

                            const string commandText = @"
    select [State] from vProductInstallation";

                            using (var reader = new SqlCommand(commandText, context.Connection).ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var state = reader.GetString(0);
                                    var xmlDocument = new XmlDocument();
                                    // There is no per-row catch. State that is not well-formed
                                    // XML, or a code that is not a GUID, throws to the outer
                                    // catch, which returns the codes gathered from earlier rows.
                                    // SelectSingleNode takes the first item/msiProductCode element
                                    // at any depth.
                                    xmlDocument.LoadXml(state);
                                    var msiProductCode = Guid.Empty;
                                    var xmlNode = xmlDocument.SelectSingleNode("//item/msiProductCode");
                                    if (xmlNode != null)
                                    {
                                        msiProductCode = new Guid(xmlNode.InnerText);
                                    }

                                    if (msiProductCode != Guid.Empty)
                                        products.Add(msiProductCode);
                                }
                            }
                        }
                    }

                    catch (SqlException ex)
                    {
                        LogActivity.ReportException(SimApplicationContext.Current.ProductListingManager.PlatformInstalled ? LogActivity.SEVERITY_ERROR : LogActivity.SEVERITY_PROFILE, "GetProductGuidsOfConfiguredItems failed", ex);
                        Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException(severity, "GetProductGuidsOfConfiguredItems Exception.", ex);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LogActivity.ReportException(severity, "Win32 Exception occurred while impersonating user", ex);
            }
            catch (DatabaseNotAccessibleException ex)
            {
                LogActivity.ReportException(severity, "GetProductGuidsOfConfiguredItems failed to connect to database.", ex);
                dbAccessFailed = true;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(severity, "GetProductGuidsOfConfiguredItems failed", ex);
            }

            return products;
        }

       
        /// <summary>
        /// Builds a DBConfiguredProducts from ProductListingManager when that already knows
        /// configured products, and reads vProductInstallation only when its dictionary is null or
        /// empty. Rows that cannot be read are logged as warnings and skipped. Every exception is
        /// caught: a SqlException also sets Error, others are only logged, and the possibly partial
        /// object is returned.
        /// </summary>
        public DBConfiguredProducts GetConfiguredProductInstallations(string databaseName, int retries = 4)
        {
            var dbConfiguredProducts = new DBConfiguredProducts();
            try
            {
                using (ImpersonateUser())
                {
                    try
                    {
                        Dictionary<Guid, Guid> dbResources = ProductListingManager.GetConfiguredProducts();
                        // Each dictionary entry is registered with its value first and its key
                        // second. These are the same positions that the database path below fills
                        // with ProductGuid and the MSI product code.
                        if (dbResources != null && dbResources.Count > 0)
                        {
                            foreach (var item in dbResources)
                                dbConfiguredProducts.RegisterProductInstallation(item.Value, item.Key);
                        }
                        else
                        {

                            using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, retries))
                            {
                                const string commandText = @"select [State], [ProductGuid] from vProductInstallation";
                                using (var reader = new SqlCommand(commandText, context.Connection).ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        try
                                        {
                                            var xmlDocument = new XmlDocument();
                                            var state = reader.GetString(0);
                                            xmlDocument.LoadXml(state);
                                            var msiProductCode = Guid.Empty;
                                            var xmlNode = xmlDocument.SelectSingleNode("//item/msiProductCode");
                                            if (xmlNode != null)
                                            {
                                                msiProductCode = new Guid(xmlNode.InnerText);
                                            }

                                            // A row whose State has no msiProductCode is not
                                            // registered, even though its ProductGuid is read.
                                            var productGuid = reader.GetGuid(1);

                                            if (msiProductCode != Guid.Empty)
                                                dbConfiguredProducts.RegisterProductInstallation(productGuid, msiProductCode);

                                        }
                                        catch (Exception ex)
                                        {
                                            LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "GetConfiguredProductInstallations failed to read product installation item", ex);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    catch (SqlException ex)
                    {
                        LogActivity.ReportException("GetConfiguredProductInstallations failed", ex);
                        Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("GetConfiguredProductInstallations failed", ex);
            }

            return dbConfiguredProducts;
        }

        /// <summary>
        /// Rewrites the executionEnvironment element inside Item.State for a fixed set of item
        /// GUIDs: User becomes Administrator, canRunWhen no longer requires a logged-on user, and
        /// minConnectionSpeed goes from 0 to -1. Each UPDATE is a plain text REPLACE, so a row
        /// changes only when its State holds the old element exactly, attribute for attribute. Rows
        /// already rewritten no longer contain that text, so running this again changes nothing. An
        /// empty name throws ArgumentException, and only a SqlException sets Error.
        /// </summary>
        public void DoConfigurationFix(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        // Deployment server packages
                        LogActivity.ReportInfo(@"Applying Deployment Solution fixes");
                        // Casting State to nvarchar(max) gives REPLACE a string to work on, and
                        // REPLACE on a max type does not cut results at 8000 bytes. The result is
                        // written back into State.
                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'DA063821-9B7D-418a-B8C3-6898D329D10C'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'C1F096EF-68E6-4a93-ABE0-D3A37787F478'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'F002FE6F-9EFD-4d84-9CFA-5C3D8D56CF87'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'FD3BA7BD-C342-4718-932E-007F35D11B26'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'cd03abd2-5913-4cfe-8092-45c2168ca5e0'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'aa36e9e7-f513-4553-beff-019c741264dd'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        LogActivity.ReportInfo(@"Applying Software Management Solution fixes");
                        // The same replacement for a second group of item GUIDs. Another item
                        // needs one more command with its GUID, and the search text must match the
                        // stored element character for character.
                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'd5edef44-0767-418e-9d53-66c82c6682fb'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = '1de88a88-06b8-413d-9549-8428e98a54a9'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = '92F59BE2-126D-4a92-A729-9E4BBA0F9273'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = '28338669-164D-48a8-9F64-CA055D9E752F'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State = REPLACE(Cast(State as nvarchar(max)), '<executionEnvironment executionContext=""User"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Only when a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""0"" />','<executionEnvironment executionContext=""Administrator"" userName="""" userDomain="""" userPassword="""" interactive=""false"" canRunWhen=""Whether or not a user is logged on"" startWindow=""Normal"" minConnectionSpeed=""-1"" />') where Guid = 'F68C7452-A15E-4ab4-A954-6B6A685A6F95'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("DoConfigurationFix failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                }
            }
        }

        /// <summary>
        /// Runs sp_helpdb for the named database on an already open connection. It returns true
        /// when any listed file has a growth setting that does not start with 0, or when the files
        /// report different sizes. The reader is closed before a normal return, so the caller can
        /// run its next command on the same connection.
        /// </summary>
        public bool CheckDbAutogrow(SqlConnection conn, string dbname)
        {
                    SqlCommand cmd = new SqlCommand("exec sp_helpdb @DbName", conn);
                    cmd.Parameters.AddWithValue("@DbName",dbname);                    
                    SqlDataReader reader = cmd.ExecuteReader();

                    bool retval = false;
                    bool retvalsize = false;
                    string size = null;

                    //move to the file list result set
                    reader.NextResult();

                    while (reader.Read())
                    {
                        object sizeForStorage = reader["size"];
                        string db_size = sizeForStorage.ToString();

                        // The first file's size text is the reference, and any later file with
                        // different text sets retvalsize. Example: two files at '8192 KB' keep it
                        // false, while '8192 KB' and '1024 KB' make it true even when neither file
                        // can grow.
                        if (size == null)
                        {
                            size = db_size;
                        }
                        else if (size != db_size)
                        {
                            retvalsize = true;
                        }

                        object growth = reader["growth"];
                        string db_growth = growth.ToString();

                        // Growth comes back as text such as '10%' or '65536 KB'. Only a leading 0
                        // counts as no growth, so '0 KB' leaves retval false.
                        if ('0' != db_growth[0])
                        {
                            retval = true;
                        }


                    }
                    //close reader
                    reader.Close();

                    return retval || retvalsize;                
            }

        /// <summary>
        /// Deletes the schedules of every package item and turns each
        /// &lt;enabled&gt;True&lt;/enabled&gt; into False in the two package resource tables and in
        /// the items of one resource type. The schedule delete uses vRM_Package_Item, so it does
        /// not depend on the enabled flags. An empty name throws ArgumentException; a SqlException
        /// is logged and sets Error.
        /// </summary>
        public void DisablePackageRefreshBeforeUpgrade(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"delete from ItemSchedule where ItemGuid in (select Guid from vRM_Package_Item)", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // The LIKE filter limits the rewrite to rows containing the enabled-true
                        // text, so rows already disabled are not rewritten.
                        using (var command = new SqlCommand(@"update RM_ResourceSoftware_Package set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>True</enabled>', '<enabled>False</enabled>') FROM RM_ResourceSoftware_Package where State like '%<enabled>True</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update RM_ResourcePackage set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>True</enabled>', '<enabled>False</enabled>') FROM RM_ResourcePackage where State like '%<enabled>True</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // Only Item rows whose GUID is listed in ItemResource_NonPartitioned with
                        // this resource type are changed.
                        using (var command = new SqlCommand(@"update Item set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>True</enabled>', '<enabled>False</enabled>') FROM Item where Guid in (select Guid from ItemResource_NonPartitioned WHERE [ResourceTypeGuid]='5FFDE679-C018-416F-9EC9-5103A3C1613B') and State like '%<enabled>True</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("DetectNSDBVersion failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                }
            }
        }

        /// <summary>
        /// Reverses DisablePackageRefreshBeforeUpgrade: sets &lt;enabled&gt;False&lt;/enabled&gt;
        /// back to True in the same three places and recreates missing package schedules. Every row
        /// holding the false text is switched on, because nothing records which rows the disable
        /// step changed. Only SqlException is caught, so an InvalidOperationException or an
        /// impersonation failure reaches the caller.
        /// </summary>
        public void EnablePackageRefreshAfterUpgrade(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"update RM_ResourceSoftware_Package set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>False</enabled>', '<enabled>True</enabled>') FROM RM_ResourceSoftware_Package where State like '%<enabled>False</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update RM_ResourcePackage set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>False</enabled>', '<enabled>True</enabled>') FROM RM_ResourcePackage where State like '%<enabled>False</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (var command = new SqlCommand(@"update Item set State=REPLACE(CAST(State as nvarchar(max)), '<enabled>False</enabled>', '<enabled>True</enabled>') FROM Item where Guid in (select Guid from ItemResource_NonPartitioned WHERE [ResourceTypeGuid]='5FFDE679-C018-416F-9EC9-5103A3C1613B') and State like '%<enabled>False</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }

                        // Runs after the State updates so the enabled-true filter sees the
                        // re-enabled packages. For each package item with no ItemSchedule row, it
                        // inserts the item GUID, a fixed schedule GUID, the package's CreatedDate
                        // and the current time, in the table's column order. Items that still have
                        // a schedule are skipped, so a second run adds nothing.
                        using (var command = new SqlCommand(@"insert into ItemSchedule select Guid,'BD6BF880-BFAE-4DAD-B746-E8BE99F3B8A8',p.CreatedDate,GETDATE() from  vRM_Package_Item p left join ItemSchedule s on ItemGuid=p.Guid where s.ItemGuid is null and State like '%<enabled>True</enabled>%'", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                catch (SqlException ex)
                {
                    LogActivity.ReportException("DetectNSDBVersion failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                }
            }
        }

        /// <summary>
        /// Counts the rows of vRM_Package_Item on the caller's open connection. It returns 0 when
        /// the view does not exist in the current database, instead of letting the count query
        /// fail. A null connection throws ArgumentNullException.
        /// </summary>
        public int CheckPackageCount(SqlConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // The existence check's reader is disposed before the count runs, so the connection is
            // free for the second command.
            using (var cmd = new SqlCommand("select object_id from sys.views where name = 'vRM_Package_Item'", connection))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return 0;
                    }
                }
            }

            using (var cmd = new SqlCommand("Select Count(*) from vRM_Package_Item", connection))
            {
                    return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Decides whether the login may create (createNew true) or alter the target database,
        /// setting Error to the matching message on each false result. It relies on SQLServerType,
        /// so VerifyConnection must have run first unless SimRegistry.IRCByPassEnabled returns
        /// true. As a side effect, bTempdbAutogrow reports whether tempdb can grow.
        /// </summary>
        public bool VerifyDBPermissions(string dbname, bool createNew, int timeout,ref bool bTempdbAutogrow)
        {
            // The > comparison uses SqlServerType's underlying values, so the order of that enum's
            // members decides which detected types pass.
            if ((SQLServerType > SqlServerType.SQLServer2000) || (SimRegistry.IRCByPassEnabled()))
            {

                try
                {
                    using (ImpersonateUser())
                    {

                        try
                        {
                            using (var context = new DatabaseContext(Server, null, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                            {
                                string userName = _sqlUserName;
                                if (_useIntegratedSecurity)
                                    userName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

                                bTempdbAutogrow = this.CheckDbAutogrow(context.Connection, "tempdb");

                                // Builds the comma-separated list that the permission queries
                                // place inside IN (...). Each name is wrapped in single quotes
                                // with any embedded quote doubled, as T-SQL string literals need.
                                // Example: login O'Neil and group CORP\Admins give 'O''Neil',
                                // 'CORP\Admins'.
                                StringBuilder s = new StringBuilder();
                                s.Append("'");

                                if (userName.Contains("'"))
                                {
                                    userName = userName.Replace("'", "''");
                                }

                                s.Append(userName);
                                s.Append("'");

                                if (_useIntegratedSecurity)
                                {
                                    foreach (var group in WindowsIdentity.GetCurrent().Groups)
                                    {
                                        try
                                        {
                                            // Translate runs before the separator is appended. A
                                            // group SID that cannot be mapped to an account name
                                            // is therefore logged and skipped without leaving a
                                            // stray quote in the list.
                                            var currentGroup = (NTAccount)group.Translate(typeof(NTAccount));
                                            s.Append(", '");

                                            if (currentGroup.Value.Contains("'"))
                                            {
                                                var value = currentGroup.Value.Replace("'", "''");
                                                s.Append(value);
                                                s.Append("'");
                                            }
                                            else
                                            {
                                                s.Append(currentGroup.Value);
                                                s.Append("'");
                                            }
                                        }catch (Exception ex)
                                        {
                                            LogActivity.ReportWarning("Cannot translate group:" + group + ", ex:" + ex);
                                        }
                                    }
                                }

                                bool isDbOwner = false;

                                // Creating a database needs server-level rights: membership in
                                // sysadmin or dbcreator, or an explicit CREATE DATABASE, CREATE
                                // ANY DATABASE or ALTER ANY DATABASE server permission held by the
                                // login or one of its groups. Nothing inside the target database
                                // is checked on this path.
                                if (createNew)
                                {
                                    if ((int)new SqlCommand("SELECT COUNT(*) FROM sys.server_principals p INNER JOIN sys.server_role_members rm ON p.principal_id=rm.member_principal_id INNER JOIN sys.server_principals r ON r.principal_id=rm.role_principal_id WHERE p.name in (" + s + ") AND r.name in ('sysadmin', 'dbcreator')", context.Connection).ExecuteScalar() > 0)
                                    {
                                        isDbOwner = true;
                                    }
                                    else
                                    {
                                        LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined login '{0}' is not in server role (sysadmin, dbcreator, diskadmin, serveradmin)",userName));
                                    }

                                    if (!isDbOwner)
                                    {
                                        if ((int)new SqlCommand("SELECT COUNT(*) FROM sys.server_permissions x INNER JOIN sys.server_principals p ON p.principal_id=x.grantee_principal_id WHERE p.name in (" + s + ") AND permission_name in ('CREATE DATABASE', 'CREATE ANY DATABASE',  'ALTER ANY DATABASE' )", context.Connection).ExecuteScalar() > 0)
                                        {
                                            isDbOwner = true;
                                        }
                                        else
                                        {
                                            LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined login {0}' does not have explicit server permission for (CREATE DATABASE, CREATE ANY DATABASE, ALTER ANY DATABASE)", userName));
                                        }
                                    }

                                    if (!isDbOwner)
                                    {
                                        LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined login '{0}' has insufficient permissions to create database", userName));
                                        Error = String.Format(UIStrings.DB_Insufficient_Privileges_Server, userName);
                                        return false;
                                    }
                                    LogActivity.ReportInfo(String.Format("VerifyDBPermissions determined login '{0}' has sufficient permissions to create database", userName));
                                }
                                else
                                {
                                    // For an existing database, only sysadmin counts at role
                                    // level, followed by the same explicit server permissions.
                                    // Failing both here is not final, because the database-level
                                    // checks below can still pass.
                                    if ((int)new SqlCommand("SELECT COUNT(*) FROM sys.server_principals p INNER JOIN sys.server_role_members rm ON p.principal_id=rm.member_principal_id INNER JOIN sys.server_principals r ON r.principal_id=rm.role_principal_id WHERE p.name in (" + s + ") AND r.name in ('sysadmin')", context.Connection).ExecuteScalar() > 0)
                                    {
                                        isDbOwner = true;
                                    }
                                    else
                                    {
                                        LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined login '{0}' is not in server role (sysadmin, diskadmin, serveradmin)", userName));
                                    }

                                    if (!isDbOwner)
                                    {
                                        if ((int)new SqlCommand("SELECT COUNT(*) FROM sys.server_permissions x INNER JOIN sys.server_principals p ON p.principal_id=x.grantee_principal_id WHERE p.name in (" + s + ") AND permission_name in ('CREATE DATABASE', 'CREATE ANY DATABASE',  'ALTER ANY DATABASE' )", context.Connection).ExecuteScalar() > 0)
                                        {
                                            isDbOwner = true;
                                        }
                                        else
                                        {
                                            LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined login {0}' does not have explicit server permission for (CREATE DATABASE, CREATE ANY DATABASE, ALTER ANY DATABASE)", userName));

                                        }
                                    }

                                    // From here the queries run inside the target database. A
                                    // missing database, or one the login cannot enter, throws, and
                                    // the catch blocks below report it.
                                    context.Connection.ChangeDatabase(dbname);

                                    string userAccountName = string.Empty;
                                    string schemaOwner = string.Empty;

                                    // database_principal_id() is the caller's user in this
                                    // database. When no row is read, both strings stay empty,
                                    // which then fails the dbo schema check.
                                    var schemaReader = new SqlCommand(@"SELECT name, default_schema_name FROM sys.database_principals WHERE principal_id = database_principal_id()", context.Connection).ExecuteReader();
                                    while (schemaReader.Read())
                                    {
                                        userAccountName = (string)schemaReader["name"];
                                        schemaOwner = (string)schemaReader["default_schema_name"];
                                    }

                                    schemaReader.Close();

                                    // Database-level rights are checked only when no server-level
                                    // right was found. isDBOwner holds this database result,
                                    // separate from the server-level isDbOwner. Membership in
                                    // db_owner, or an explicit CREATE DATABASE, CREATE ANY
                                    // DATABASE, ALTER ANY DATABASE or ALTER DATABASE permission,
                                    // is enough.
                                    if (!isDbOwner)
                                    {

                                        bool isDBOwner = false;

                                        if ((int)new SqlCommand("SELECT COUNT(*) FROM sys.database_principals p INNER JOIN sys.database_role_members rm ON p.principal_id=rm.member_principal_id INNER JOIN sys.database_principals r ON r.principal_id=rm.role_principal_id WHERE p.principal_id = database_principal_id() AND r.name in ('db_owner')", context.Connection).ExecuteScalar() > 0)
                                        {
                                            isDBOwner = true;
                                        }
                                        else
                                        {
                                            LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined user '{0}' for database {1} associated with login '{2}' is not in database role (db_owner)", userAccountName, dbname, userName));
                                        }

                                        if (!isDBOwner)
                                        {
                                            if ((int)new SqlCommand("SELECT count(*) FROM sys.database_permissions WHERE grantee_principal_id=database_principal_id() AND permission_name in ('CREATE DATABASE', 'CREATE ANY DATABASE',  'ALTER ANY DATABASE', 'ALTER DATABASE' )", context.Connection).ExecuteScalar() > 0)
                                            {
                                                isDBOwner = true;
                                                LogActivity.ReportInfo(String.Format("VerifyDBPermissions determined user '{0}' for database {1} associated with login '{2}' has explicit database permissions to alter database {1}", userAccountName, dbname, userName));
                                            }
                                            else
                                            {

                                                LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined user '{0}' for database {1} associated with login '{2}' does not have explicit database permission for (CREATE DATABASE, CREATE ANY DATABASE, ALTER ANY DATABASE OR ALTER DATABASE)", userAccountName, dbname, userName));
                                            }
                                        }

                                        if (!isDBOwner)
                                        {
                                            LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined user '{0}' for database {1} associated with login '{2}' has insufficient permissions to alter database {1}", userAccountName, dbname, userName));
                                            Error = String.Format(UIStrings.DB_Insufficient_Privileges_Database, userName, dbname);
                                            return false;

                                        }
                                        LogActivity.ReportInfo(String.Format("VerifyDBPermissions determined user '{0}' for database {1} associated with login '{2}' has sufficient permissions to alter database {1}", userAccountName, dbname, userName));
                                    }

                                    // Applies to every login on the existing-database path,
                                    // including one that passed at server level. The comparison
                                    // ignores letter case, so 'DBO' passes, while an empty or
                                    // other schema returns false.
                                    if (schemaOwner.ToLower() != @"dbo")
                                    {
                                        LogActivity.ReportWarning(String.Format("VerifyDBPermissions determined user '{0}' for database {1} is associated with login '{2}' but user does not have default_schema_name explicitly assigned to 'dbo'", userAccountName, dbname, userName));
                                        Error = String.Format(UIStrings.SQLAuth_Schema_Must_Be_Dbo, userAccountName, dbname);
                                        return false;
                                    }
                                    LogActivity.ReportInfo(String.Format("VerifyDBPermissions determined user '{0}' for database {1} is associated with login '{2}' with default_schema_name explicitly assigned to 'dbo'", userAccountName, dbname, userName));

                                }

                                return true;
                            }
                        }

                        catch (InvalidOperationException ex)
                        {
                            LogActivity.ReportException("Exception:", ex);
                            return false;
                        } 
                        catch (SqlException ex)
                        {
                            LogActivity.ReportException("VerifyDBPermissions failed", ex);
                            Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                            return false;
                        }
                    }
                }

                catch (System.ComponentModel.Win32Exception ex)
                {
                    // Errors that escape the inner catch blocks, including impersonation failures
                    // from the using statement, are reported with the Windows account name rather
                    // than the SQL error text.
                    LogActivity.ReportException("Win32 Exception occurred while impersonating user", ex);
                    Error = String.Format(UIStrings.SQLUser_Impersonation_Exception, _winUserName);
                    return false;
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Exception occurred while impersonating user", ex);
                    Error = String.Format(UIStrings.SQLUser_Impersonation_Exception, _winUserName);
                    return false;
                }

            }

            // Reached only when the version gate fails: the type is not above SQLServer2000 and
            // the registry bypass is off.
            LogActivity.ReportError("VerifyDBPermissions failed: SQLServer versions earlier than SQLServer 2005 not supported");
            Error = UIStrings.SQLUnsupported_NS_Error;
            return false;
        }

        /// <summary>
        /// Compares the server's default collation with the named database's collation and logs a
        /// warning on mismatch. Both values come from one context opened with a null database name.
        /// A database that does not exist yields NULL, which arrives as DBNull with empty text, so
        /// the result is false whenever the server collation is non-empty.
        /// </summary>
        public bool VerifyCollation(string dbName)
        {
            string serverCollation = string.Empty;
            string databaseCollation = string.Empty;

            // CONVERT to varchar without a length uses 30 characters, so both values are cut to at
            // most 30 characters before they are compared.
            string getDBColStmt = "SELECT CONVERT (varchar, DATABASEPROPERTYEX(@DbName,'collation'))";

            try
            {
                using (ImpersonateUser())
                {
                    using (var context = new DatabaseContext(Server, null, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {
                        using (var command = new SqlCommand(@"SELECT CONVERT(varchar, SERVERPROPERTY('collation'))", context.Connection))
                        {
                            serverCollation = command.ExecuteScalar().ToString();
                        }
                        using (var command = new SqlCommand(getDBColStmt, context.Connection))
                        {
                            command.Parameters.AddWithValue("@DbName", (object)dbName ?? string.Empty);
                            databaseCollation = command.ExecuteScalar().ToString();
                        }
                    }
                }
            }

            catch (InvalidOperationException ex)
            {
                LogActivity.ReportException("Exception:", ex);
            }
            catch (SqlException ex)
            {
                LogActivity.ReportException("VerifyCollation failed", ex);
            }

            // string.Equals is ordinal and case-sensitive, so collation names that differ only in
            // letter case count as different.
            bool isCollationEqual = serverCollation.Equals(databaseCollation);

            if (!isCollationEqual)
            {
                LogActivity.ReportWarning("Collation for server[" + serverCollation + "] does not equal to DB collation[" + databaseCollation + "]");
            }

            return isCollationEqual;
        }

        /// <summary>
        /// Under impersonation, hands everything owned by trustees whose Trustee value starts with
        /// S (any case) to the AppIdentityGuid from ServerSettingGuids, then removes those trustees
        /// along with their permission, privilege and owner-link rows. Nothing happens when the
        /// SecurityTrustee table is missing. An empty name throws ArgumentException; only
        /// SqlException sets Error.
        /// </summary>
        public void ExcuteTrusteeUpgradeQuery(string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName))
                throw new ArgumentException(@"Required argument: 'databaseName'.", "databaseName");

            using (ImpersonateUser())
            {
                try
                {
                    using (var context = new DatabaseContext(Server, databaseName, _sqlUserName, _sqlPassword, _useIntegratedSecurity, 0))
                    {

                        // The statements run in this order because each finds its rows through a
                        // subquery on SecurityTrustee; deleting SecurityTrustee first would leave
                        // the other statements matching nothing. If no AppIdentityGuid row exists,
                        // @AppIDGuid stays NULL and the reassigned owners become NULL.
                        using (var command = new SqlCommand(
@"
IF EXISTS ( SELECT TOP 1 1 FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[SecurityTrustee]') AND type = N'U' )
BEGIN
    DECLARE @AppIDGuid Uniqueidentifier
    select @AppIDGuid=Value from ServerSettingGuids where Name='AppIdentityGuid'
    UPDATE SecurityEntity SET OwnerGuid=@AppIDGuid
    WHERE OwnerGuid IN (SELECT Guid FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S')
    UPDATE ResourceTarget SET OwnerTrusteeGuid=@AppIDGuid
    WHERE OwnerTrusteeGuid IN (SELECT Guid FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S')
    DELETE FROM ResourceTargetOwnerTrustees
    WHERE TrusteeGuid IN (SELECT Guid FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S')
    DELETE FROM SecurityTrusteePermission
    WHERE TrusteeGuid IN (SELECT Guid FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S')
    DELETE FROM SecurityPrivilegeTrustee
    WHERE TrusteeGuid IN (SELECT Guid FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S')
    DELETE FROM SecurityTrustee WHERE UPPER(LEFT(Trustee,1))='S'
END", context.Connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }

                catch (InvalidOperationException ex)
                {
                    LogActivity.ReportException("Exception:", ex);
                }
                catch (SqlException ex)
                {
                    LogActivity.ReportException("TrusteeUpgrade failed", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error + "\r\n\r\n" + ex.Message, Server);
                }
            }
        }

        /// <summary>
        /// Retrieves a list of databases names, that correspond to any logical DB name under the database server.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private List<string> GetDatabases(DatabaseContext context)
        {
            List<string> result = new List<string>();
            // sysdatabases lists every database on the server. The names in this list are left
            // out, and the rest are returned in reader order.
            using (var command = new SqlCommand("select [name] from sysdatabases where [name] not in ('master', 'model', 'msdb', 'Northwind', 'pubs', 'tempdb')", context.Connection))
            {
                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    result.Add(reader.GetSqlString(0).ToString());
                }

                reader.Close();
            }
            return result;
        }

        /// <summary>
        /// Gets the name of the local SQL Server instance.
        /// </summary>
        /// <param name="context">DatabaseContext containing the connection to SQL Server</param>
        /// <returns>Server name to which the connection is established.</returns>
        private string GetServerName(DatabaseContext context)
        {
            string result;

            // @@servername can be NULL; in that case the configured Server name is reported
            // instead.
            object serventerName = new SqlCommand("select @@servername", context.Connection).ExecuteScalar();

            if (serventerName != DBNull.Value)
            {
                result = (String)serventerName;
            }
            else
            {
                result = Server;
            }

            return result;
        }

        /// <summary>
        /// Returns the product version text, such as '15.0.2000.5', which SQLTypeDetection matches
        /// by prefix. DBNull gives an empty string.
        /// </summary>
        private string GetVersion(DatabaseContext context)
        {
            string serverVersion = string.Empty;

            object ProductVersion = new SqlCommand(@"select serverproperty ('productversion')", context.Connection).ExecuteScalar();

            if (ProductVersion != DBNull.Value)
                serverVersion = (string)ProductVersion;

            return serverVersion;
        }
        /// <summary>
        /// Makes one connection attempt against master on the current Server, passing 3 retries to
        /// DatabaseContext, and reads the database list, server name and version in that order. The
        /// out values are reset first so every path assigns them; a failure after GetDatabases can
        /// still return the list it read. Exceptions other than the three caught types reach
        /// VerifyConnection's handlers.
        /// </summary>
        private bool TryConnect(out System.Collections.Generic.List<string> databases,out string detectedserver, out string detectedversion)
        {
            detectedserver = string.Empty;
            detectedversion = string.Empty;
            databases = new List<string>();

            try
            {
                using (var context = new DatabaseContext(Server, "master", _sqlUserName, _sqlPassword, _useIntegratedSecurity, 3))
                {
                    databases = GetDatabases(context);
                    detectedserver = GetServerName(context);
                    detectedversion = GetVersion(context);

                    return true;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogActivity.ReportWarning(String.Format("TryConnect failed to connect ({0}).", ex.Message));
                // Only this path appends the exception text to Error. The SqlException and
                // SemaphoreFullException paths show the plain connect message with the server
                // name.
                Error = String.Format(UIStrings.SQLAuth_Connect_Error+"\r\n\r\n"+ex.Message, Server);

                return false;
            }
            catch (SqlException ex)
            {
                LogActivity.ReportException("TryConnect failed to connect: ", ex);
                Error = String.Format(UIStrings.SQLAuth_Connect_Error,Server);

                return false;
            }
            catch (System.Threading.SemaphoreFullException ex)
                {
                    LogActivity.ReportException("TryConnect failed to connect: ", ex);
                    Error = String.Format(UIStrings.SQLAuth_Connect_Error, Server);
                    return false;
                }



            
        }

        /// <summary>
        /// Lists SQL Server services on this machine through WMI, trying the ComputerManagement
        /// namespace of each major version from 10 to 16 in turn. Results are keyed by ServiceName
        /// and merged across namespaces, so a service reported by several namespaces takes its
        /// Version and type from the last one. Namespaces that are missing or fail are collected
        /// and logged at trace level afterwards. The method does not throw for them and may return
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<string, SQLServerDetectInfo> DetectLocalSQLServer()
        {
            var retval = new Dictionary<string, SQLServerDetectInfo>();
            var exceptions = new List<Exception>();

            var namespaces = new[] { @"root\Microsoft\SqlServer\ComputerManagement10",
                                     @"root\Microsoft\SqlServer\ComputerManagement11",
                                     @"root\Microsoft\SqlServer\ComputerManagement12",
                                     @"root\Microsoft\SqlServer\ComputerManagement13",
                                     @"root\Microsoft\SqlServer\ComputerManagement14",
                                     @"root\Microsoft\SqlServer\ComputerManagement15",
                                     @"root\Microsoft\SqlServer\ComputerManagement16"
                                     };
            foreach (var nameSpace in namespaces)
            {
                try
                {
                    var searcher = new ManagementObjectSearcher(nameSpace,
                        @"select * from SqlServiceAdvancedProperty where SQLServiceType = 1  and PropertyName = 'VERSION'");


                    // Get runs the query; namespaces with no matching rows are skipped, and the
                    // foreach below runs the query again for its results.
                    if (searcher.Get().Count == 0)
                        continue;

                    foreach (var o in searcher.Get())
                    {
                        var thisObject = o;
                        var key = thisObject["ServiceName"].ToString();
                        // A service is added and marked IsInstalled when first seen; later rows
                        // for the same service only update its version fields.
                        if (!retval.ContainsKey(key))
                        {
                            retval.Add(key, new SQLServerDetectInfo());
                            retval[key].IsInstalled = true;
                        }

                        if (thisObject["PropertyName"].ToString() == @"VERSION")
                        {
                            var propertyStrValue = thisObject["propertyStrValue"].ToString();
                            retval[key].Version = propertyStrValue;
                            // Empty server names are passed, so the Express types are never chosen
                            // here: a 15.x service maps to SQLServer2019 whatever its instance
                            // name.
                            retval[key]._sqlServerVersion = SQLTypeDetection(propertyStrValue, string.Empty, string.Empty);
                        }                        
                    }
                }
                catch(ManagementException ex)
                {
                    exceptions.Add(ex);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Exceptions are logged only after every namespace has been tried, so one failing
            // namespace does not stop detection in the others.
            foreach (var exception in exceptions)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_TRACE, "No Local server detected", exception);
            }

            return retval;
        }


        /// <summary>
        /// Holder for one detected service. IsInstalled is set when the service is first seen,
        /// Version holds the raw VERSION property text, and _sqlServerVersion holds its mapped
        /// type.
        /// </summary>
        public class SQLServerDetectInfo
        {
            public bool IsInstalled;
            public string Version = string.Empty;
            public SqlServerType _sqlServerVersion;
        }
    }
}
