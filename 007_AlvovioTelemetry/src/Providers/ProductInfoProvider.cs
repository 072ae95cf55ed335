namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using Brareza.NS.Licensing;
    using Helpers;
    using Interfaces;
    using Brareza.NS;
    using Brareza.NS.Configuration;

    /// <summary>
    /// Provide product information similar to what is reported by the ITU
    /// </summary>
    [System.Runtime.InteropServices.Guid("84caa716-ea3c-46bb-aaec-dc3b8a2d64c7")]
    public class ProductInfoProvider : SimpleStatisticsProvider, IStatisticsSampler
    {
        /// <summary>
        /// Check if id is valid for this provider
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override bool IsValidValueId(Guid id)
        {
            // Accepts every value id.
            return true;
        }

        /// <summary>
        /// Take the samples of the product information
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
                    collectedSamples.Add(this.TakeStatisticSample(statistic.Name, statistic.ValueId, statistic.ExtraParameters == null ? null : statistic.ExtraParameters.Trim()));
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            this.StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Collect usability and common product information
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        private StatisticSample TakeStatisticSample(string statisticName, Guid valueId, string registryParams)
        {
            StatisticSample sample = new StatisticSample { ValueId = valueId, Timestamp = DateTime.Now };
            try
            {
                // Give default collection period of 2 weeks in cass anything goes wrong getting last collection time
                int iPeriodDays = 14;
                sample.InstancesValues = new List<NamedValue>();

                // Calculate the collection period.
                ConfigurationSettings coreSet = Core.Settings;
                // If the setting is missing, the default is today's UTC date, giving a period of 0
                // days, which is raised to 1 below.
                string utcLastCollectionDateString = coreSet.GetString("TelemetryLastCollectionTime", DateTime.UtcNow.ToString("MM/dd/yyyy"));
                DateTime utcLastCollectionDate;
                // If parsing fails, the 14-day default is kept. Days counts whole days only, e.g.
                // 13 days 20 hours gives 13.
                if (DateTime.TryParse(utcLastCollectionDateString, out utcLastCollectionDate))
                {
                    TimeSpan utcTimeDiff = DateTime.UtcNow - utcLastCollectionDate;
                    iPeriodDays = utcTimeDiff.Days;
                }

                // Parse input paramerters.
                // Contains registry values for product and site information.
                var usabilitiesData = Utils.LoadIndexedRegistryData(registryParams);
                string productInstanceId = usabilitiesData.GetValue("instance_id");
                string productSiteId = usabilitiesData.GetValue("site_id");
                string productChargebackId = usabilitiesData.GetValue("chargeback_id");
                // Override reported product version is registry value specified
                string productVersion = usabilitiesData.GetValue("product_version");

                // Exit successfully if no instance id is available 
                //  Strange state, but we don't want to prevent the upload returning success.
                //  Product id information will only be empty under rare conditions.
                if (string.IsNullOrEmpty(productInstanceId))
                {
                    sample.Status = ValueStatus.Unavailable;
                    return sample;
                }

                // set product instance id.
                sample.InstancesValues.Add(new NamedValue { Name = "product", Value = "ITMS" });
                sample.InstancesValues.Add(new NamedValue { Name = "instance_id", Value = productInstanceId });
                sample.InstancesValues.Add(new NamedValue { Name = "domain_name", Value = Server.HostDomain });
                sample.InstancesValues.Add(new NamedValue { Name = "date_collected", Value = DateTime.UtcNow.ToString("yyyy-MM-dd") });
                // The period is never reported below 1; a last collection date in the future gives
                // a negative value, which becomes 1.
                sample.InstancesValues.Add(new NamedValue { Name = "period_days", Value = Math.Max(1, iPeriodDays).ToString() });
                
                // Use default version if none is matched from registry
                sample.InstancesValues.Add(new NamedValue { Name = "product_version", Value = productVersion ?? Utils.GetMainProductVersion() });

                // Server may be considered a member of multiple sites.
                //  there could potentially be multiple site_id instances.
                // Null/empty string will be empty if the server doesn't run standalone.
                if (!string.IsNullOrEmpty(productSiteId))
                    sample.InstancesValues.Add(new NamedValue { Name = "site_id", Value = productSiteId });

                // Server may be considered a member of multiple chargebacks
                //  there could potentially be multiple chargeback_id instances.
                // Null/empty string will be empty if the server doesn't run standalone.
                if (!string.IsNullOrEmpty(productChargebackId))
                    sample.InstancesValues.Add(new NamedValue { Name = "chargeback_id", Value = productChargebackId });

                // Always available at this point, since at least six values were added above.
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

            sample.Status = ValueStatus.Error;
            sample.InstancesValues = null;
            return sample;
        }
    }
}
