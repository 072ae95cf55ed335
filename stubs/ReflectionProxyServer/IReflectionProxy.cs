// The contract the installer (008 ReflectionProxy/IReflectionProxy.cs) calls, as the stand-in server sees it:
// same name, namespace and operations, so the WCF messages match.
using System.ServiceModel;

namespace ReflectionProxy
{
    [ServiceContract]
    public interface IReflectionProxy
    {
        [OperationContract()]
        string GetLicenses();

        [OperationContract()]
        void ReinitLicenes();

        [OperationContract()]
        int ImportKMSKeys(string path, string password);

        [OperationContract()]
        int ExportKMSKeys(string path, string password);

        [OperationContract()]
        void SetCoreSettingString(string settingName, string value);

        [OperationContract()]
        void ConfigureServices(Brareza.NS.Installation.InstallationCredential credentials);

        [OperationContract()]
        void ConfigureDatabase(Brareza.NS.Installation.InstallationCredential credentials, string server, string dbname, int timeout);

        [OperationContract()]
        void ConfigureDatabaseReporting(Brareza.NS.Installation.InstallationCredential credentials, string server, string dbname);

        [OperationContract()]
        void InstallSqlClassNodes(string configFile, bool installClasses);

        [OperationContract()]
        string GetNSDataToRestore(string backupFile, string password);

        [OperationContract()]
        string GetAvailableBackupProviders();

        [OperationContract()]
        string GetCurrentRepositoryPath();
    }
}
