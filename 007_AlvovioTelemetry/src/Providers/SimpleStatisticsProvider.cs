/*
 * Gives statistics providers that store samples through the base class a shared way to query and
 * delete them: both methods reduce the statistics to their distinct value ids and work on stored
 * samples within the given window. GetStatistics then passes those samples, together with the
 * definitions, to StatSummarizer to build the returned values.
 */
using Alvovio.Telemetry.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alvovio.Telemetry.Summarization;

namespace Alvovio.Telemetry.Providers
{
	/// <summary>
	/// Base implementation for a statistics provider that stores all its samples in the Telemetry Samples database.
	/// </summary>
	[Guid("281772ac-dc1d-49a0-a878-081096a30dca")]
	public abstract class SimpleStatisticsProvider : BaseStatisticsProvider, IStatisticsProvider
	{
		#region IStatisticProvider Members

		public List<IStatisticValue> GetStatistics(IList<Statistic> statistics, DateTime startTime, DateTime endTime)
		{
			List<StatisticSample> samples = GetStoredSamples(GetStatisticsDistinctValuesIds(statistics), startTime, endTime);
			return StatSummarizer.SummarizeAllStatistics(statistics, samples);
		}

		public void ForgetStatistics(IList<Statistic> statistics, DateTime startTime, DateTime endTime)
		{
			DeleteStoredSamples(GetStatisticsDistinctValuesIds(statistics), startTime, endTime);
		}

		#endregion
	}
}
