namespace Alvovio.Installation
{
    /// <summary>
    /// Values under HKLM\SOFTWARE\Brareza\AIM (DomainNames under HKLM\SOFTWARE\Brareza); the name is the value name.
    /// </summary>
    public enum SimSetting
    {
        DisplayName,
        InstallDir,
        InstallInProgress,
        LaunchApp,
        LaunchAppCmd,
        PackageRepositoryPath,
        DomainNames,
        PlatformInstallDir,
        ProductVersion,
        DefaultPlSource,
        PrivacyPolicyUrl,
        InetCheckFile,
        WizardMode,
        DoMigration,
        UIAppDomainTimeout,
        FunctionalAppDomainTimeout,
        HierarchyReplicationEnabled,
        NTierHierarchyEnabled,
        KMSBackupPath,
        KMSBackupDate
    }
}
