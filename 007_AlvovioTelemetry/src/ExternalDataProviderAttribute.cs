using System;

namespace Alvovio.Telemetry
{
    /// <summary>
    /// Statistic summarization mode.
    /// Describes final single-value data extraction method.
    /// </summary>
    public enum StatisticSummarization
    {
        /// <summary>
        /// Latest value should be used.
        /// </summary>
        Latest,
        /// <summary>
        /// Average value (arithmetical mean) should be used.
        /// </summary>
        Average,
        /// <summary>
        /// Number of invocations reported during the period should be used.
        /// </summary>
        Count,
        /// <summary>
        /// Maximal value should be used.
        /// </summary>
        Max,
        /// <summary>
        /// Minimal value should be used.
        /// </summary>
        Min
    }

    /// <summary>
    /// Statistic value type.
    /// Describes type of data stored in the stat.
    /// </summary>
    public enum StatisticValueType
    {
        /// <summary>
        /// Statistic value type is numeric (for example, include values like number of computers, agents etc).
        /// </summary>
        Numeric,
        /// <summary>
        /// Statistic value type is string (for example, it contains Machine name or OS version).
        /// </summary>
        String
    }
}
