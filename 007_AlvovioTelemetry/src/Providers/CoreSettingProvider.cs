/*
 * Samples the values of named core settings for each distinct statistic value id and stores them
 * through the inherited StoreSamples. TakeSample skips repeated value ids and hands each
 * statistic's setting names to TakeStatisticSample, which returns a sample that is Available,
 * Unavailable or Error. The batch is stored in one call at the end.
 */
namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using Brareza.NS;
    using Brareza.NS.Configuration;
    using Interfaces;

    /// <summary>
    /// The core settings statistics provider
    /// </summary>
    [System.Runtime.InteropServices.Guid("38623da3-77a4-4a38-af8f-47db4ce2bfa3")]
    public class CoreSettingProvider : SimpleStatisticsProvider, IStatisticsSampler
    {
        /// <summary>
        /// Check if id is valid for this provider
        /// </summary>
        /// <param name="valueId"></param>
        /// <returns></returns>
        public override bool IsValidValueId(Guid valueId)
        {
            // Accepts every id.
            return true;
        }

        /// <summary>
        /// Take the samples of the core settings
        /// </summary>
        /// <param name="statistics"></param>
        public void TakeSample(IList<Statistic> statistics)
        {
            List<StatisticSample> collectedSamples = new List<StatisticSample>();
            Dictionary<Guid, Statistic> processedValueIds = new Dictionary<Guid, Statistic>();

            foreach (Statistic statistic in statistics)
            {
                // Only the first statistic with a given value id is sampled; later duplicates are
                // ignored.
                if (!processedValueIds.ContainsKey(statistic.ValueId))
                {
                    // The extra parameters hold the semicolon-separated setting names, trimmed; a
                    // null value is passed on as null.
                    collectedSamples.Add(this.TakeStatisticSample(statistic.Name, statistic.ValueId, statistic.ExtraParameters == null ? null : statistic.ExtraParameters.Trim()));
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            this.StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Take the list of core settings values
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        /// <param name="coreSettingNames"></param>
        /// <returns></returns>
        private StatisticSample TakeStatisticSample(string statisticName, Guid valueId, string coreSettingNames)
        {
            StatisticSample sample = new StatisticSample { ValueId = valueId, Timestamp = DateTime.Now };

            try
            {
                // No setting names means there is nothing to read, so the sample is Unavailable
                // and StoreSamples records the unavailable marker for it.
                if (string.IsNullOrEmpty(coreSettingNames))
                {
                    sample.Status = ValueStatus.Unavailable;
                    return sample;
                }

                sample.InstancesValues = new List<NamedValue>();
                // Names are not trimmed individually: "A; B" yields "A" and " B", and a trailing
                // semicolon yields an empty name.
                string[] settignNames = coreSettingNames.Split(';');
                foreach (string settingName in settignNames)
                {
                    // Settings that return null are left out rather than recorded as empty values.
                    if (Core.Settings[settingName] != null)
                    {
                        sample.InstancesValues.Add(new NamedValue { Name = settingName, Value = Core.Settings[settingName].ToString() });
                    }
                }

                // If none of the names resolved, for example because all are unknown, the sample
                // is Unavailable rather than Available with no rows.
                sample.Status = sample.InstancesValues.Count > 0 ? ValueStatus.Available : ValueStatus.Unavailable;

                return sample;
            }
            catch (Exception ex)
            {
                Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);
            
                Logger.Report(
                    "Core setting value for statistic '" + statisticName + "' caused an exception",
                    ex);
            }

            // Reached only when an exception was caught above; the sample becomes an Error marker
            // with no instance values.
            sample.Status = ValueStatus.Error;
            sample.InstancesValues = null;
            return sample;
        }
    }
}
