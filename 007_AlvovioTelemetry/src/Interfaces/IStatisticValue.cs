using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alvovio.Telemetry.Interfaces
{
    /// <summary>
    /// Statistic value status
    /// </summary>
    public enum ValueStatus
    {
        /// <summary>
        /// Statistic value is available
        /// </summary>
        Available,
        /// <summary>
        /// Statistic is temporary unavailable
        /// </summary>
        Unavailable,
        /// <summary>
        /// Statistic generation caused an error
        /// </summary>
        Error
    }

    /// <summary>
    /// Interface that describes the basic unit of statistic
    /// </summary>
    [Guid("9d6c5640-1ccf-4653-8580-45aceacf4d4d")]
    public interface IStatisticValue
    {
        /// <summary>
        /// Gets status of the statistic
        /// </summary>
        ValueStatus Status { get; }

        /// <summary>
        /// Gets product of caller picking up the statistics
        /// </summary>
        string Product { get; }

        /// <summary>
        /// Gets the id of the collector which triggered creation of this statistic
        /// </summary>
        Guid Collector { get; }

        /// <summary>
        /// Gets the id of a statistic
        /// </summary>
        Guid StatisticId { get; }

        /// <summary>
        /// Gets name of the statistic.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets complex value of the statistic.
        /// </summary>
        List<NamedValue> NamedValues { get; }       
    }
}
