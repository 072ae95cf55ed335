using System;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation
{
    /// <summary>
    /// Class to store and retrieve optional install selections
    /// </summary>
    [Serializable]
    [RegistryObject]
    public class OptionalInstallsSettings
    {
        /// <summary>
        /// Whether migration wizard was selected to install or not
        /// </summary>
        [RegistryValue("InstallMigrationWizard", Microsoft.Win32.RegistryValueKind.String)]
        public bool InstallMigrationWizard;

        /// <summary>
        /// Whether language packs were selected to install or not
        /// </summary>
        [RegistryValue("InstallLanguagePacks", Microsoft.Win32.RegistryValueKind.String)]
        public bool InstallLanguagePacks;

        /// <summary>
        /// Whether migration wizard is included for installation.
        /// </summary>
        [RegistryValue("IncludeMigrationWizard", Microsoft.Win32.RegistryValueKind.String)]
        public bool IncludeMigrationWizard = true;
        
        /// <summary>
        /// Whether language packs are included for installation.
        /// </summary>
        [RegistryValue("IncludeLanguagePacks", Microsoft.Win32.RegistryValueKind.String)]
        public bool IncludeLanguagePacks = true;
        
        /// <summary>
        /// Whether Documentation packs are included for installation.
        /// </summary>
        [RegistryValue("IncludeDocumentationPacks", Microsoft.Win32.RegistryValueKind.String)]
        public bool IncludeDocumentationPacks = true;
        
        /// <summary>
        /// Whether Documentation packs were selected to install or not
        /// </summary>
        [RegistryValue("InstallDocumentationPacks", Microsoft.Win32.RegistryValueKind.String)]
        public bool InstallDocumentationPacks = true;

        /// <summary>
        /// Returns options settings
        /// </summary>
        public static OptionalInstallsSettings Load()
        {
            // The cast assumes the registry setting for OptionalInstalls deserializes to this
            // type; any other stored object makes the cast throw InvalidCastException.
            return (OptionalInstallsSettings)SimRegistry.GetSimSetting(SimConfigurationSetting.OptionalInstalls);
        }
        
        /// <summary>
        /// Saves the options settings
        /// </summary>
        public void Save()
        {
            // The whole object is written under the OptionalInstalls setting, so every field
            // marked with RegistryValue is persisted together, each as a string value.
            SimRegistry.SetSimSetting(SimConfigurationSetting.OptionalInstalls, this);
        }
    }   
}
