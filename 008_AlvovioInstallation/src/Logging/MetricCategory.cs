namespace Alvovio.Installation.Logging
{
    /// <summary>
    /// The areas a metric transaction is logged under (MetricsLogManager writes the name).
    /// </summary>
    public enum MetricCategory
    {
        SIM,
        Configuration,
        IISRestart,
        Repair,
        Summary,
        Uninstall
    }
}
