namespace Alvovio.Installation.Context
{
    /// <summary>
    /// Names of the installer's telemetry statistics.
    /// </summary>
    public enum SIMStats
    {
        DownloadFailureError,
        DownloadFailures,
        DownloadLocations,
        DownloadTimes,
        InstallationStatus,
        IRCFailures,
        LicenseSerialNumbers,
        ProductConfigurationFailures
    }
}
