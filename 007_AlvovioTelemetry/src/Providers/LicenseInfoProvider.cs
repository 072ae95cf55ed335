namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using Brareza.NS;
    using Brareza.NS.Licensing;
    using Brareza.NS.ItemManagement;
    using Interfaces;

    /// <summary>
    /// Class for obtaining license statistics
    /// </summary>
    [System.Runtime.InteropServices.Guid("5ef839dd-fbcf-48ce-94cc-1bd3137d9431")]
    public class LicenseInfoProvider : SimpleStatisticsProvider, IStatisticsSampler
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
        /// Take the samples of the installed licenses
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
                    // This provider can add many samples per statistic, one per qualifying
                    // licence, so it appends to the shared list.
                    TakeStatisticSamples(statistic.Name, statistic.ValueId, collectedSamples);
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Take the license information samples for all installed products
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        private void TakeStatisticSamples(string statisticName, Guid valueId, List<StatisticSample> samples)
        {
            try
            {
                // The outer catch covers enumeration of products and policies; a failure there
                // drops all remaining samples for this statistic without adding an error sample.
                foreach (Guid productId in ProductManager.InstalledProducts)
                {
                    // GetInstancesByProduct will only return policies for installed licenses
                    ILicensingPolicy[] policies = LicensingPolicy.GetInstancesByProduct(productId);
                    foreach (ILicensingPolicy policy in policies)
                    {
                        // Only report real licenses for known products
                        if (policy.License.Count != -2)
                        {
                            // Each licence gets its own sample, and all instance names share a
                            // fresh prefix so the fields of one licence stay grouped apart from
                            // those of other licences.
                            StatisticSample sample = new StatisticSample { ValueId = valueId, Timestamp = DateTime.Now };
                            // Dynamic telemetry groups need to start with a letter
                            string telemetryGroup = "telemetryGroup" + Guid.NewGuid().ToString("N");

                            try
                            {
                                sample.InstancesValues = new List<NamedValue>();

                                // determine the termination date for the license.
                                DateTime termDate = License.NoTerminationDate;
                                if (policy.License.TerminationDate != License.NoTerminationDate)
                                    termDate = policy.License.TerminationDate;

                                // Check if the license if a TRIAL license (base trial build, or expiration time has been modified).
                                bool isTrialLicense = (policy.License.LicenseType == LicenseType.Trial) || (policy.License.LicenseType == LicenseType.ModifiableTrial) || policy.License.Trial;

                                // Fetch the number of licenses currently being used for the product license
                                int iLicenseInUseCount = LicenseInUseCountManager.Instance.GetLicenseInUseCount(policy.LicenseGuid);


                                // get the product name from the license.  If empty, leave empty.
                               string productName =policy.License.ProductName;
                               // The name ends up as "<licence name> (<product>)", or "License
                               // for: (<product>)" when the licence has no name.
                               if (string.IsNullOrEmpty(productName))
                               {
                                   productName = "License for: (";
                               }
                               else
                               {
                                   productName += " (";
                               }

                               // get product item associated with the license.
                               Brareza.NS.StandardItems.Product.Product prod = Item.GetItem<Brareza.NS.StandardItems.Product.Product>(productId);
                               // Falls back to the product guid in "N" form when no product item
                               // is found.
                               if (prod != null)
                                   productName += prod.Name + ")";
                               else
                                   productName += productId.ToString("N") + ")";


                                // get the license information (product name, expiration, license used, license count…)

                                // Add the license product name statistic
                                sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_name"), Value = productName });
                                
                                //license sku description
                                sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_sku_desc"), Value = ((isTrialLicense) ? "Trial " : "") + "License for product '" + productName + "'" });
                                
                                // Licences without a termination date report the date formatted
                                // from License.NoTerminationDate.
                                sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_expires"), Value = termDate.ToString("yyyy-MM-dd") });
                                sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_count"), Value = policy.License.Count.ToString() });
                                sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_usage"), Value = iLicenseInUseCount.ToString() });

                                // Get the serial number from the license instance
                                bool foundSerialNumber = false;
                                foreach(LicenseInstance instance in LicenseInstance.InstalledLicenses)
                                {
                                    // Only serial numbers of the online SLIC type count; a licence
                                    // with several matching instances adds one serial row each.
                                    if (instance.LicenseGuid == policy.License.Guid && instance.InstanceType == LicenseInstanceType.OnlineLicensingSlicSerialNumber)
                                    {
                                        sample.InstancesValues.Add(new NamedValue { Name = (telemetryGroup + "license_serial"), Value = instance.SerialNumber });
                                        foundSerialNumber = true;
                                    }
                                }
                                
                                // Skip license if no serial key was found
                                if(foundSerialNumber == false)
                                {
                                    Logger.Trace(string.Format("Failed to find slic serial for license '{0}'.", policy.License.Guid));
                                    // Leaves the licence without adding its sample, so licences
                                    // lacking a SLIC serial are not reported at all.
                                    continue;
                                }

                                sample.Status = sample.InstancesValues.Count > 0 ? ValueStatus.Available : ValueStatus.Unavailable;
                            }
                            catch (Exception ex)
                            {
                                // Any failure for one licence is recorded as an error sample for
                                // it and the loop moves on to the next.
                                Logger.Report(string.Format("Failed to collect license information for product '{0}'.", productId), ex);
                                sample.Status = ValueStatus.Error;
                                sample.InstancesValues = null;
                            }

                            samples.Add(sample);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);

                Logger.Report(
                    "Core setting value for statistic '" + statisticName + "' caused an exception",
                    ex);
            }
        }
    }
}
