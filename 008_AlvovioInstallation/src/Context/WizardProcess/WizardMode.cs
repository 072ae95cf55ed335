namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The wizard's modes. WizardManager registers a step sequence for each mode but Undefined
    /// (the registry default) and InstallFromFile (named by the main window); the value is stored
    /// as a DWORD in the registry and read by name from automation files.
    /// </summary>
    public enum WizardMode
    {
        Undefined = 0,
        Install,
        PlatformInstall,
        UpgradeSIM,
        CreateInstallList,
        InstallOptions,
        Uninstall,
        UninstallAll,
        CriticalUpdate,
        CriticalUpdateUninstall,
        CriticalSIMUpdate,
        CreatePackage,
        Update,
        HotFixes,
        UpdateLicenses,
        KMSKeyBackup,
        ReconfigureDatabase,
        RepairITMS,
        InstallFromFile
    }
}
