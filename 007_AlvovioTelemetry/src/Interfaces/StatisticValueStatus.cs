namespace Alvovio.Telemetry.Interfaces
{
    /// <summary>
    /// Names the statistic value status of a value that was read successfully.
    /// </summary>
    public static class StatisticValueStatus
    {
        /// <summary>
        /// The value is available.
        /// </summary>
        public const ValueStatus Success = ValueStatus.Available;
    }
}
