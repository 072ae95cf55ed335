/*
 * Holds the settings used to preconfigure ITA as one serializable object, which SimRegistry reads,
 * writes and removes as the ITAConfiguration setting. The attributes on the fields give each
 * registry value a name and a kind. The class-level attribute sets local-machine scope for values
 * marked for encryption.
 */
using System;
using Alvovio.Installation.Win32Registry;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace Alvovio.Installation
{

    #region ITAConfigurationParameters

    /// <summary>
    /// Helper class intended to hold all config values required for pre-configuration of ITA
    /// </summary>
    [Serializable]
    [RegistryObject(EncryptionScope=DataProtectionScope.LocalMachine)]
    public class ITAConfigurationParameters
    {
        [RegistryValue("ITAAnalysisServerName", RegistryValueKind.String)]
        public string ITAAnalysisServerName = string.Empty;
        [RegistryValue("ITASQLDBVersion", RegistryValueKind.String)]
        public string ITASQLDBVersion = string.Empty;
        [RegistryValue("ITAAnalysisServerDatabaseName", RegistryValueKind.String)]
        public string ITAAnalysisServerDatabaseName = string.Empty;
        /// <summary>
        /// Boolean flags are declared with the DWord kind, while text settings use String.
        /// </summary>
        [RegistryValue("UseExistingITAAnalysisServerDatabase", RegistryValueKind.DWord)]
        public bool UseExistingITAAnalysisServerDatabase = false;
        [RegistryValue("UseExistingITAReportServerFolder", RegistryValueKind.DWord)]
        public bool UseExistingITAReportServerFolder = false;
        [RegistryValue("ITAReportServerName", RegistryValueKind.String)]
        public string ITAReportServerName = string.Empty;
        [RegistryValue("ITAReportFolderName", RegistryValueKind.String)]
        public string ITAReportFolderName = string.Empty;
        [RegistryValue("ITAReportServerUseWindowsAuthentication", RegistryValueKind.DWord)]
        public bool ITAReportServerUseWindowsAuthentication = true;
        /// <summary>
        /// Only this user name is flagged Encrypt, so it is the one value that uses the
        /// local-machine protection scope declared on the class.
        /// </summary>
        [RegistryValue("ITAReportServerUserName", RegistryValueKind.String,Encrypt=true)]
        public string ITAReportServerUserName = string.Empty;
        [RegistryValue("LocalizeReportParameters", RegistryValueKind.DWord)]
        public bool LocalizeReportParamters = false;
        [RegistryValue("ITARSBrowserRole", RegistryValueKind.String)]
        public string ITARSBrowserRole = string.Empty;

        public static ITAConfigurationParameters Load()
        {
            // Casts whatever SimRegistry returns for this setting, so a stored object of another
            // type would throw InvalidCastException here.
            return (ITAConfigurationParameters)SimRegistry.GetSimSetting(SimConfigurationSetting.ITAConfiguration);
        }

        public void DeleteITAConfigurations()
        {
            SimRegistry.RemoveSIMSetting(SimConfigurationSetting.ITAConfiguration);
        }

        public void Save()
        {
            SimRegistry.SetSimSetting(Installation.SimConfigurationSetting.ITAConfiguration, this);
        }
    }
    #endregion

}
