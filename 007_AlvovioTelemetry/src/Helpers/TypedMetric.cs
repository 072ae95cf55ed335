namespace Alvovio.Telemetry.Helpers
{
    /// <summary>
    /// Kinds of typed metrics a statistic may belong to.
    /// </summary>
    public enum TypedMetric
    {
        /// <summary>
        /// Default is the zero value, so an unset TypedMetric field means Default.
        /// </summary>
        Default = 0,
        Product = 1,
        License = 2,
        Feature = 3,
        ScoreData = 4
    }
}
