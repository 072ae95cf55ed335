using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brareza.NS;
using Brareza.NS.DataAccessLayer;
using Alvovio.Telemetry.DAL;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Telemetry.Providers
{
    /// <summary>
    /// Base statistic provider generic functionality for derived classes
    /// </summary>
    [System.Runtime.InteropServices.Guid("a3b7bc8e-d157-4cd1-a228-3b5578537788")]
    public abstract class BaseStatisticsProvider
    {
        /// <summary>
        /// Check if the id is valid for the providers concerned
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public abstract bool IsValidValueId(Guid id);

        /// <summary>
        /// Returns the distinct list of value ids for the statistics
        /// </summary>
        /// <param name="statistics"></param>
        /// <returns></returns>
        protected static List<Guid> GetStatisticsDistinctValuesIds(IList<Statistic> statistics)
        {
            // Duplicate ids are collapsed, so the data layer is queried once per id.
            return new List<Guid>(statistics.Select(s => s.ValueId).Distinct());
        }

        /// <summary>
        /// Utility to add a statistic sample item to our updatable list
        /// </summary>
        /// <param name="values"></param>
        /// <param name="localTimestamp"></param>
        /// <param name="valueId"></param>
        /// <param name="instanceValue"></param>
        /// <param name="instanceName"></param>
        private void AddSampleInstanceValueToList(List<string> values, DateTime localTimestamp, Guid valueId, string instanceValue, string instanceName)
        {
            // Timestamps are stored in UTC with invariant formatting, so rows read the same
            // whatever the server's locale or time zone.
            values.Add(Convert.ToString(localTimestamp.ToUniversalTime(), CultureInfo.InvariantCulture));
            values.Add(Convert.ToString(valueId));
            values.Add(instanceValue);
            // A null instance name is stored as an empty string.
            values.Add(instanceName ?? string.Empty);
        }

        /// <summary>
        /// Verifies if the statistic being considered has been collected during the given time range
        /// </summary>
        /// <param name="statistics"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public bool IsStatisticCollected(IList<Statistic> statistics, DateTime startTime, DateTime endTime)
        {
            bool returnValue = false;
            List<Guid> statisticsValueIds = GetStatisticsDistinctValuesIds(statistics);

            // Both range bounds are converted to UTC to match how StoreSamples writes timestamps.
            List<StatisticSampleRow> receivedSamplesRows = DataAccessLayer<StatisticsSamples>.Instance.Get(statisticsValueIds, startTime.ToUniversalTime(), endTime.ToUniversalTime());


            // Any stored row in the range counts, including error and unavailable markers.
            if(receivedSamplesRows.Count>0)
            {
                returnValue = true;
            }

            return returnValue;
        }

        #region Sampling Storage and Reporting functions

        /// <summary>
        /// Create as many rows as instance names in the sample and store them in the database
        /// </summary>
        /// <param name="samples"></param>
        protected void StoreSamples(List<StatisticSample> samples)
        {
            List<string> values = new List<string>();

            foreach (var sample in samples)
            {
                // Error and unavailable samples each become exactly one row whose value is the
                // matching marker constant and whose instance name is empty; their InstancesValues
                // is not read, so it may be null.
                if (sample.Status == ValueStatus.Error || sample.Status == ValueStatus.Unavailable)
                {
                    AddSampleInstanceValueToList(values, sample.Timestamp, sample.ValueId, sample.Status == ValueStatus.Error ? StatisticSample.VALUE_ERROR : StatisticSample.VALUE_UNAVAILABLE, string.Empty);
                }
                else
                {
                    // An available sample with no instance values produces no rows, so that
                    // reading leaves no trace in the store.
                    foreach (var instanceValue in sample.InstancesValues)
                    {
                        AddSampleInstanceValueToList(values, sample.Timestamp, sample.ValueId, instanceValue.Value, instanceValue.Name);
                    }
                }
            }
            
            // Rows are passed as a flat list in groups of four: timestamp, value id, value,
            // instance name.
            DataAccessLayer<StatisticsSamples>.Instance.Store(values);
        }

        /// <summary>
        /// Retrieves the recorded sample values for the given id and time range
        /// </summary>
        /// <param name="statisticsValuesIds"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        protected List<StatisticSample> GetStoredSamples(List<Guid> statisticsValuesIds, DateTime startTime, DateTime endTime)
        {
            List<StatisticSample> samples = new List<StatisticSample>();

            List<StatisticSampleRow> samplesRows = DataAccessLayer<StatisticsSamples>.Instance.Get(statisticsValuesIds, startTime.ToUniversalTime(), endTime.ToUniversalTime());
            foreach (var valueIdSamples in samplesRows.GroupBy(r => r.ValueId))
            {
                // Rows with the same value id and timestamp are rebuilt into one sample, since
                // StoreSamples writes every instance of a sample with the same timestamp.
                foreach (var timeSamples in valueIdSamples.GroupBy(r => r.Timestamp))
                {
                    var sample = new StatisticSample { ValueId = valueIdSamples.Key, Timestamp = timeSamples.Key.ToLocalTime() };

                    var instancesValues = new List<NamedValue>();
                    foreach (var sampleRow in timeSamples)
                    {
                        instancesValues.Add(new NamedValue
                                                {
                                                    Name = sampleRow.Instance,
                                                    Value = sampleRow.Value
                                                }
                            );
                    }                    
                    // A single row holding a marker value is read back as that status; the marker
                    // is recognised only when it is the sole row of its sample.
                    if(instancesValues.Count == 1 && instancesValues[0].Value == StatisticSample.VALUE_ERROR) 
                    {
                        sample.Status = ValueStatus.Error;
                    }
                    else if (instancesValues.Count == 1 && instancesValues[0].Value == StatisticSample.VALUE_UNAVAILABLE)
                    {
                        sample.Status = ValueStatus.Unavailable;
                    }
                    else
                    {
                        // InstancesValues is set only for available samples; error and unavailable
                        // samples come back with it null.
                        sample.Status = ValueStatus.Available;
                        sample.InstancesValues = instancesValues;
                    }

                    samples.Add(sample);
                }
            }
            return samples;
        }

        /// <summary>
        /// Delete the samples relative to the given ids and time range
        /// </summary>
        /// <param name="statisticsValuesIds"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        protected void DeleteStoredSamples(List<Guid> statisticsValuesIds, DateTime startTime, DateTime endTime)
        {
            // Bounds are converted to UTC as in GetStoredSamples, so the same local range selects
            // the same rows.
            DataAccessLayer<StatisticsSamples>.Instance.Delete(statisticsValuesIds, startTime.ToUniversalTime(), endTime.ToUniversalTime());
        }
        #endregion
    }
}
