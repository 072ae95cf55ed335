/*
 * Samples the names and versions of assemblies for each distinct statistic value id and hands the
 * batch to the inherited StoreSamples. TakeSample walks the requested statistics, takes one sample
 * per value id, and stores all samples in one call after the loop. Each sample lists either the
 * assemblies loaded in the current application domain or those referenced by the executing
 * assembly, chosen by the statistic's extra parameters. A failure while sampling marks that sample
 * as Error instead of throwing, so the other statistics are still stored.
 */
namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Brareza.NS;
    using Helpers;
    using Interfaces;
    using Brareza.NS.Licensing;

    /// <summary>
    /// The assemblies statistics provider
    /// </summary>
    [System.Runtime.InteropServices.Guid("9D79D85F-3858-4286-8596-CD9B0CD460F4")]
    class AssemblyProvider : SimpleStatisticsProvider, IStatisticsSampler
    {
        /// <summary>
        /// Check if id is valid for this provider
        /// </summary>
        /// <param name="valueId"></param>
        /// <returns></returns>
        public override bool IsValidValueId(Guid valueId)
        {
            // Accepts every id; this provider places no restriction on which value ids it samples.
            return true;
        }


        /// <summary>
        /// Take the samples of the assemblies
        /// </summary>
        /// <param name="statistics"></param>
        void IStatisticsSampler.TakeSample(IList<Statistic> statistics)
        {
            List<StatisticSample> collectedSamples = new List<StatisticSample>();
            // Tracks value ids already sampled so duplicates are skipped: for ids A, A, B, only
            // the first A and B produce samples, giving two samples.
            Dictionary<Guid, Statistic> processedValueIds = new Dictionary<Guid, Statistic>();

            foreach (Statistic statistic in statistics)
            {
                if (!processedValueIds.ContainsKey(statistic.ValueId))
                {
                    collectedSamples.Add(this.TakeStatisticSample(statistic.Name, statistic.ValueId, statistic.ExtraParameters == null ? null : statistic.ExtraParameters.Trim()));
                    processedValueIds[statistic.ValueId] = statistic;
                }
            }

            // Called once after the loop so all samples reach the data access layer in a single
            // Store call.
            this.StoreSamples(collectedSamples);
        }

        /// <summary>
        /// Take the list of referenced assemblies
        /// </summary>
        /// <param name="statisticName"></param>
        /// <param name="valueId"></param>
        /// <param name="whichAssemblies"></param>
        /// <returns></returns>
        private StatisticSample TakeStatisticSample(string statisticName, Guid valueId, string whichAssemblies)
        {
            StatisticSample sample = new StatisticSample();
            sample.ValueId = valueId;
            // Local time; StoreSamples converts it to UTC when it writes the rows.
            sample.Timestamp = DateTime.Now;

            try
            {
                foreach (Guid productId in ProductManager.InstalledProducts)
                {
                    Logger.Trace("Found installed product {0}", productId.ToString());
                }         

                sample.InstancesValues = new List<NamedValue>();

                // Case-insensitive match, so "Loaded" also selects loaded assemblies. Any other
                // value falls through to referenced assemblies, while a null value throws here and
                // ends in the Error path below.
                if (whichAssemblies.ToLower() == "loaded")
                {
                    // Get all assemblies that are loaded (could get too many)
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        var anm = asm.GetName();
                        sample.InstancesValues.Add(new NamedValue { Name = anm.Name, Value = anm.Version.ToString() });
                    }
                }
                else
                {
                    // Get the assemblies references by this one (default)
                    var assembly = Assembly.GetExecutingAssembly();                
                	foreach (var ans in   assembly.GetReferencedAssemblies())
                	{
                    	sample.InstancesValues.Add(new NamedValue { Name = ans.Name, Value = ans.Version.ToString() });
                	}
	            }

                sample.Status = ValueStatus.Available;
                return sample;
            }
            catch (Exception ex)
            {
                Logger.Trace("Statistic '{0}' is not available (error retrieving)", statisticName);
                Logger.Report(
                    String.Format(
                        "Assembly statement execution for statistic '{0}' threw an exception",
                        statisticName),
                    ex);
            }

            // Reached only after an exception. Nulling the instance values makes StoreSamples
            // write a single error marker row for this sample instead of iterating instances.
            sample.Status = ValueStatus.Error;
            sample.InstancesValues = null;
            return sample;
        }
    }
}
