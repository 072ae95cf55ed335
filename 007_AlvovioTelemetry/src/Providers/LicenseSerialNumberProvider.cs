/*
 * Reports the distinct serial numbers of installed licenses, one sample per distinct statistic
 * value id, and stores them through the inherited StoreSamples. Each statistic's trimmed extra
 * parameters are passed to Utils.GetRegistryValue, and the string it returns becomes the instance
 * name of every serial number value in that sample. The sample is Unavailable when that name is
 * empty or no serial is found, and Error when an exception occurs.
 */
namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using Brareza.NS.Licensing;
    using Interfaces;
    using Helpers;
    
    /// <summary>
    /// The provider reports the serial number of all installed licenses
    /// </summary>
    [System.Runtime.InteropServices.Guid("551758bc-f9a4-488c-98ac-da068505f61c")]
    public class LicenseSerialNumberProvider : SimpleStatisticsProvider, IStatisticsSampler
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
        /// Take the samples of the license serial numbers
        /// </summary>
        /// <param name="statistics"></param>
        public void TakeSample(IList<Statistic> statistics)
        {
            List<StatisticSample> collectedSamples = new List<StatisticSample>();
            Dictionary<Guid, Statistic> processedValueIds = new Dictionary<Guid, Statistic>();

            foreach (Statistic statistic in statistics)
            {
                // Duplicate value ids are sampled once; the first statistic supplies the extra
                // parameters.
                if (!processedValueIds.ContainsKey(statistic.ValueId))
                {
                    collectedSamples.Add(this.TakeStatisticSample(statistic.Name, statistic.ValueId, statistic.ExtraParameters == null ? null : statistic.ExtraParameters.Trim()));
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            // All samples, including Unavailable and Error ones, are stored together after the
            // loop.
            this.StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Take slic serial numbers for all installed licenses
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        private StatisticSample TakeStatisticSample(string statisticName, Guid valueId, string registryValuePath)
        {
            StatisticSample sample = new StatisticSample { ValueId = valueId, Timestamp = DateTime.Now };
            try
            {
                sample.InstancesValues = new List<NamedValue>();
                List<string> processedSerialNumbers = new List<string>();

                // Get registry key name to use for serial number
                string instanceName = Utils.GetRegistryValue(registryValuePath);
                // Without an instance name no rows can be labelled, so sampling stops before any
                // licenses are read.
                if(string.IsNullOrEmpty(instanceName))
                {
                    sample.Status = ValueStatus.Unavailable;
                    return sample;
                }

                // Get all installed license serial numbers
                foreach(LicenseInstance instance in LicenseInstance.InstalledLicenses)
                {
                    // Don't report duplicates
                    if(string.IsNullOrEmpty(instance.SerialNumber) == false)
                    {
                        // Serials X, X, empty and Y give two values, X then Y, all under the same
                        // instance name.
                        if(processedSerialNumbers.Contains(instance.SerialNumber) == false)
                        {
                            processedSerialNumbers.Add(instance.SerialNumber);
                            sample.InstancesValues.Add(new NamedValue{ Name = instanceName, Value = instance.SerialNumber});
                        }
                    }
                }                

                // An empty result after filtering out empty and repeated serials is Unavailable.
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

            // Only reached after a caught exception; the null instance values make StoreSamples
            // write a single error marker row.
            sample.Status = ValueStatus.Error;
            sample.InstancesValues = null;
            return sample;
        }
    }
}
