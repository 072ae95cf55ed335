/*
 * Contract for a source of statistic values. Given a list of Statistic definitions and a time
 * range, it returns values, forgets stored ones and tests whether any were collected. It also
 * offers an IsValidValueId test on a single GUID. The interface carries an interop GUID attribute.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Alvovio.Telemetry.Interfaces
{
    /// <summary>
    /// Interface that provides access to statistics
    /// </summary>
    [Guid("457b25c8-ba0a-40e5-8122-48277f6382df")]
    public interface IStatisticsProvider
    {
        /// <summary>
        /// Gets registered statistics
        /// </summary>
        List<IStatisticValue> GetStatistics(IList<Statistic> statistics, DateTime startTime, DateTime endTime);

        void ForgetStatistics(IList<Statistic> statistics, DateTime startTime, DateTime endTime);

        bool IsValidValueId(Guid valueId);

        bool IsStatisticCollected(IList<Statistic> statistics, DateTime startTime, DateTime endTime);
    }
}
