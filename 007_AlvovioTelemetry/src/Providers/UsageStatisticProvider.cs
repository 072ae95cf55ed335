/*
 * Collects feature usage data from all usage statistic items and stores it as one sample per
 * distinct statistic value id. TakeSample skips repeated value ids and calls the static
 * TakeStatisticSample, which ignores the statistic's extra parameters. That method first loads
 * every item of the usage statistic class, then flattens each item's values into named entries.
 * The batch is stored through the inherited StoreSamples in one call.
 */
namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brareza.NS;
    using Brareza.NS.ItemManagement;

    using Constants;

    using Interfaces;

    using Items;

    /// <summary>
    /// The usage statistics statistics provider
    /// </summary>
    [System.Runtime.InteropServices.Guid("8D1CD554-811C-4BAC-AC56-8DAC89A92B93")]
    public class UsageStatisticProvider : SimpleStatisticsProvider, IStatisticsSampler
    {
        /// <summary>
        /// Check if id is valid for this provider
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool IsValidValueId(Guid id)
        {
            // Accepts every id.
            return true;
        }

        /// <summary>
        /// Take the features usage data
        /// </summary>
        /// <param name="statistics"></param>
        public void TakeSample(IList<Statistic> statistics)
        {
            List<StatisticSample> collectedSamples = new List<StatisticSample>();
            Dictionary<Guid, Statistic> processedValueIds = new Dictionary<Guid, Statistic>();

            foreach (Statistic statistic in statistics)
            {
                if (!processedValueIds.ContainsKey(statistic.ValueId))
                {
                    // Each distinct value id re-reads the same usage statistic items, so two ids
                    // yield two samples with the same entries.
                    collectedSamples.Add(TakeStatisticSample(statistic.Name, statistic.ValueId));
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            this.StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Take the dynamically supplied features usage data
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        /// <returns></returns>
        private static StatisticSample TakeStatisticSample(string statisticName, Guid valueId)
        {
            // Instance values are created up front so that per-item results can be appended in the
            // loop below.
            StatisticSample sample = new StatisticSample { ValueId = valueId, Timestamp = DateTime.Now, InstancesValues = new List<NamedValue>() };

            try
            {
                List<IUsageStatistic> usageStatistics = new List<IUsageStatistic>();

                foreach (Guid usageStatId in ItemHelper.GetGuidsByClassAsSet(Guids.UsageStatisticClass))
                {
                    IUsageStatistic usageStat = Item.GetItem<UsageStatistic>(usageStatId);
                    // Ids for which no item is returned are skipped.
                    if (usageStat != null)
                    {
                        usageStatistics.Add(usageStat);
                    }
                }

                foreach (IUsageStatistic usageStat in usageStatistics)
                {
                    try
                    {
                         // Values are staged in a separate list and added only after the whole
                         // item succeeds, so an item that throws part way through contributes no
                         // entries.
                         var usage = new List<NamedValue>();
                         var instancesData = usageStat.GetStatisticValues();
                         foreach (UsageStatisticValues instanceData in instancesData)
                         {
                             // For an instance named Jobs with values (count, 5) and (users, 2),
                             // the entry is named "FEATURE:Jobs" with the value "count=5;users=2".
                             NamedValue data = new NamedValue
                                         {
                                             Name = "FEATURE:" + instanceData.Name,
                                             Value = string.Join(";", instanceData.Values.Select(o => string.Format("{0}={1}", o.Name, o.Value)))
                                         };   
                           
                            usage.Add(data);
                         }

                        sample.InstancesValues.AddRange(usage);
                    }
                    catch (Exception ex)
                    {
                        // A failing item is reported and skipped; the remaining items are still
                        // collected.
                        Logger.Report(string.Format("Usage statistic values '{0}' statement execution for statistic '{1}' threw an exception", usageStat.GetType().FullName, statisticName), ex);
                    }
                }

                // The sample is Available even when no items exist or every item failed. In that
                // case it has an empty list, and StoreSamples writes no rows for it.
                sample.Status = ValueStatus.Available;
            }
            catch (Exception ex)
            {
                // Only failures outside the per-item handling, such as loading the item ids, mark
                // the whole sample as Error.
                sample.Status = ValueStatus.Error;
                sample.InstancesValues = null;
                Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);
                Logger.Report(
                    string.Format("Custom values statement execution for statistic '{0}' threw an exception", statisticName),
                    ex);
            }

            return sample;
        }
    }
}
