namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Whether the repair wizard shows the database page: not decided yet, shown, or skipped
    /// because nothing needs it. RepairConfiguration and ShowDBSettingsView name the same states
    /// differently.
    /// </summary>
    internal enum DatabasePageMode
    {
        kUndetected,
        kNotVisited = kUndetected,
        kVisible,
        kVisited = kVisible,
        kSupressed
    }
}
