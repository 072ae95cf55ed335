/*
 * Names the installer's configuration settings. Members take implicit values 0 to 16 in
 * declaration order, so inserting or reordering a member renumbers every member after it.
 */
namespace Alvovio.Installation
{
    /// <summary>
    /// Values (or stored objects) under HKLM\SOFTWARE\Brareza\AIM\Configuration.
    /// </summary>
    public enum SimConfigurationSetting
    {
        NsConfiguration,
        ITAConfiguration,
        OptionalInstalls,
        DependencyCheckedNotification,
        DependencyUncheckedNotification,
        PlTimerUpdateNotification,
        DisconnectedModeNotification,
        LicensingRestartServiceNotification,
        MsiVerboseLogging,
        MaxAllowedAgentConfig,
        EnablePerformanceLogging,
        PerformanceLogPurgeDays,
        ConfigurationWebServiceTimeout,
        LastBackupFolder,
        LastRestoreFolder,
        LastKMSBackupFolder,
        LastKMSRestoreFolder
    }
}
