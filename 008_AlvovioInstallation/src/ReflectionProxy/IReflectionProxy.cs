/*
 * Declares the WCF service contract for an out-of-process proxy. Through it the wizard reads
 * licenses, settings and backup data, imports and exports KMS keys, and configures services,
 * databases and SQL class nodes. Every member is an operation, so arguments and results cross the
 * channel serialized.
 */
using System.ServiceModel;
using Alvovio.Installation.Model;
using InstallClasses = Alvovio.Installation.InstallClasses;

namespace ReflectionProxy
{
    /// <summary>
    /// Only methods marked OperationContract are exposed, so a new member needs the attribute to be
    /// callable through a proxy.
    /// </summary>
    [ServiceContract]
    public interface IReflectionProxy
    {        
        [OperationContract()]
        string GetLicenses();

        [OperationContract()]
        void ReinitLicenes();

        /// <summary>
        /// Takes the key file path and its password.
        /// </summary>
        [OperationContract()]
        int ImportKMSKeys(string path, string password);

        [OperationContract()]
        int ExportKMSKeys(string path, string password);

        [OperationContract()]
        void SetCoreSettingString(string settingName, string value);

        [OperationContract()]
        void ConfigureServices(Brareza.NS.Installation.InstallationCredential credentials);

        /// <summary>
        /// The timeout is passed through unchanged.
        /// </summary>
        [OperationContract()]
        void ConfigureDatabase(Brareza.NS.Installation.InstallationCredential credentials, string server, string dbname, int timeout);

        [OperationContract()]
        void ConfigureDatabaseReporting(Brareza.NS.Installation.InstallationCredential credentials, string server, string dbname);

        [OperationContract()]
        void InstallSqlClassNodes(string configFile, bool installClasses);

        /// <summary>
        /// The description of the NS data a backup file holds, read with its password.
        /// </summary>
        [OperationContract()]
        string GetNSDataToRestore(string backupFile, string password);

        [OperationContract()]
        string GetAvailableBackupProviders();

        [OperationContract()]
        string GetCurrentRepositoryPath();
    }
}
