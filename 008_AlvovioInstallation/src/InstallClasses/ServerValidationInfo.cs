/*
 * Carries the results of checking a target SQL Server and database: the requested and detected
 * server names, the server type, whether the database exists, its recorded version, two autogrow
 * flags, a package count and the installation-to-product map. Every constructor argument is fixed
 * afterwards and exposed read-only. CompatibilityLevel, Licenses, CreateNew and OnBoxUpgradeMode
 * stay settable, so later steps can fill them in.
 */
namespace Alvovio.Installation.InstallClasses
{
    public class ServerValidationInfo
    {
        /// <summary>
        /// Also the initial value of CompatibilityLevel, so an instance reports 110 until a caller
        /// assigns another level.
        /// </summary>
        public const int AcceptableCompatibilityLevel = 110;

        private readonly string _server;
        private readonly string _reqserver;
        private readonly string _reqdb;
        private readonly bool _dbexists;
        private readonly string _dbNSversion;
        private readonly bool _tempdbAutogrow;
        private readonly bool _nsAutogrow;
        private readonly DBConfiguredProducts _nsConfiguredPackages;
        private readonly int _packageCount;
        /// <summary>
        /// This initializer is always replaced, because the only constructor assigns the detected
        /// type.
        /// </summary>
        private readonly SqlServerType _type = SqlServerType.SQLServer2005;

        public int CompatibilityLevel { get; set; } = AcceptableCompatibilityLevel;

        /// <summary>
        /// Stores each argument as given, with no checks. nsConfiguredPackages is kept as the same
        /// object, so registrations made on it later show through NsConfiguredPackages.
        /// </summary>
        public ServerValidationInfo(string requestedserver, string detectedserver, SqlServerType detectedType, string requestedDatabase, bool dbexists, string dbNsVersion, bool bTempdbAutogrow, bool bNSAutogrow, int packageCount, DBConfiguredProducts nsConfiguredPackages)
        {
            _server = detectedserver;
            _reqserver = requestedserver;
            _type = detectedType;
            _reqdb = requestedDatabase;
            _dbexists = dbexists;
            _dbNSversion = dbNsVersion;
            _tempdbAutogrow = bTempdbAutogrow;
            _nsAutogrow = bNSAutogrow;
            _packageCount = packageCount;
            _nsConfiguredPackages = nsConfiguredPackages;
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns a list.
        /// </summary>
        public System.Collections.Generic.List<LicenseDbInfo> Licenses { get; set; }

        public bool CreateNew { get; set; }

        public bool OnBoxUpgradeMode { get; set; }

        public bool TempdbAutogrow
        {
            get { return _tempdbAutogrow; }
        }

        public bool NSAutogrow
        {
            get { return _nsAutogrow; }
        }

        public int PackageCount
        {
            get { return _packageCount; }
        }

        public string DetectedServerName
        {
            get { return _server; }
        }

        public SqlServerType SqlServerType
        {
            get { return _type; }
        }

        public string RequestedServerName
        {
            get { return _reqserver; }
        }

        public string RequestedDatabaseName
        {
            get { return _reqdb; }
        }

        public bool DatabaseExists
        {
            get { return _dbexists; }
        }

        public string DatabaseNSVersion
        {
            get { return _dbNSversion; }
        }

        public DBConfiguredProducts NsConfiguredPackages
        {
            get { return _nsConfiguredPackages; }
        }

    }
}
