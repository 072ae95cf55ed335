/*
 * Turns collected samples into one uploadable value per statistic. Samples are first grouped by
 * value ID, newest first. A statistic whose samples include an error, or whose summarization
 * throws, gets an error value with null values, and one with no usable samples gets an empty
 * value. Latest copies the newest sample's instance values, while other summarizations reduce each
 * instance's series to one string. CreateStatValue then filters to the requested instance, renames
 * values to the statistic name where needed and replaces null or empty results with placeholders.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Alvovio.Telemetry.Providers;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Telemetry.Summarization
{
    /// <summary>
    /// Provides sample summarization
    /// </summary>
    public static class StatSummarizer
    {
        #region properties
        /// <summary>
        /// Placeholders that FormatResult substitutes for null and empty results.
        /// </summary>
        static readonly String RESULT_NULL = "NULL";
        static readonly String RESULT_EMPTY = "EMPTY";
        static readonly int NUMERIC_PRECISION = 2; // # of decimals
        #endregion

        #region static methods : public

        /// <summary>
        /// Summarizes values in the statistic samples and creates IStatisticValue entities to be uploaded
        /// </summary>
        public static List<IStatisticValue> SummarizeAllStatistics(IList<Statistic> stats, List<StatisticSample> samples)
        {
            if (stats == null)
                throw new ArgumentNullException("stats");

            if (samples == null)
                throw new ArgumentNullException("samples");

            var sampleGroup = StatOrganization.GroupSampleSnapshots(stats, samples);
            return SummarizeAllStatistics(stats, sampleGroup);
        }

        static List<IStatisticValue> SummarizeAllStatistics(IList<Statistic> stats, Dictionary<Guid, List<StatisticSample>> sampleGroup)
        {
            List<IStatisticValue> statisticValues = new List<IStatisticValue>();
            // The output holds exactly one value per statistic, in input order. statVal starts as
            // an error value, so an exception leaves it that way.
            foreach (Statistic currStat in stats)
            {
                IStatisticValue statVal = StatisticValue.CreateErrorValue(currStat);
                try
                {
                    // GroupSampleSnapshots made a key for every statistic's value ID, so this
                    // lookup finds a list, possibly an empty one.
                    List<StatisticSample> sampleValues = sampleGroup[currStat.ValueId];
                    // A single Error sample leaves the error value in place, without logging.
                    if (sampleValues.All(s => s.Status != ValueStatus.Error))
                    {
                        // An empty value holds an empty list, which StatisticValue reports as
                        // Unavailable. Error and empty values get the default product rather than
                        // stat.Product.
                        if (sampleValues.Count == 0 || sampleValues.All(s => s.Status == ValueStatus.Unavailable))
                        {
                            statVal = StatisticValue.CreateEmptyValue(currStat);
                        }
                        else
                        {
                            if (currStat.Summarization == StatisticSummarization.Latest)
                            {
                                // Latest takes the newest sample; if its InstancesValues is null,
                                // Select throws and the result is an error value. The values are
                                // copied, so the renaming in CreateStatValue does not change the
                                // sample.
                                List<NamedValue> namedValues =
                                    new List<NamedValue>(sampleValues[0].InstancesValues.Select(i => new NamedValue { Name = i.Name, Value = i.Value })); 
                                statVal = CreateStatValue(currStat, namedValues);
                            }
                            else
                            {
                                // Every other summarization is applied separately to each
                                // instance's series of values.
                                statVal = SummarizeSamples(currStat, sampleValues);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Trace("Data summarization for statistic '{0}' couldn't be successfully performed.", currStat.Name);
                    Logger.Report(String.Format("Configuration error with statistic. Name: {0}, Id: {1}", currStat.Name, currStat.ValueId), e);
                }
                statisticValues.Add(statVal);
            }
            return statisticValues;
        }
        #endregion

        #region static methods : private

        static IStatisticValue SummarizeSamples(Statistic stat, List<StatisticSample> samples)
        {
            List<NamedValue> summarizedValues = new List<NamedValue>();
            // Two occurrences of one name become two keys, so the result can hold two entries with
            // the same name. If no sample has instance values, the list is empty and the value is
            // Unavailable.
            var instances = StatOrganization.GetInstanceSamples(samples);

            foreach (var instanceName in instances.Keys)
            {
                summarizedValues.Add(new NamedValue { Name = instanceName.Instance.Name,
                    Value = PerformMathematicalSummary(stat, instances[instanceName])
                });
            }
            return CreateStatValue(stat, summarizedValues);
        }

        #region utilities

         /// <summary>
         /// Changes the given list and its NamedValue objects in place. A null list passes through
         /// unchanged and produces an error value.
         /// </summary>
         public static IStatisticValue CreateStatValue(Statistic stat, List<NamedValue> values)
        {
            if (stat == null)
                throw new ArgumentNullException("stat");

            if (values != null)
            {
                // With an instance set, only values that resolve to the statistic name are kept,
                // including a value with an empty name. For Name "DiskFree", Instance "C:" and
                // values [C:=10, D:=20], only DiskFree=10 remains.
                if (stat.Instance != null)
                {
                    int valCnt = values.Count;
                    values.RemoveAll(v => !string.Equals(GetInstanceName(stat, v.Name), stat.Name));
                    if (valCnt > 0 && values.Count == 0)
                    {
                        Logger.Trace("Monitor metric for statistic '{0}' didn't have instance named '{1}' specified in statistic. The statistic will be unavailable.", stat.Name, stat.Instance);
                    }
                }

                foreach (NamedValue val in values)
                {
                    val.Name = GetInstanceName(stat, val.Name);
                    val.Value = FormatResult(val.Value);
                }
            }
            return new StatisticValue(stat.Name, stat.Product, stat.Collector, values, stat.ValueId);
        }

        /// <summary>
        /// Returns Instance name from statistic if supplied instance is empty or it's the primary instance.
        /// Primary instance is identified by no slot number following immediately after metric name.
        /// For instance 'Server\10' ('Server' is primary instance and it's equal to statistic name,
        /// and '10' is a slot number).
        /// </summary>
        private static String GetInstanceName(Statistic stat, String instance)
        {
            // Uses ordinal comparison; when no Instance is set, a non-empty instance name is
            // returned unchanged.
            if (String.IsNullOrEmpty(instance) || stat.Instance == instance)
            {
                return stat.Name;
            }
            
            return instance;
        }

        static String FormatResult(String val)
        {
            if (val == null)
            {
                val = StatSummarizer.RESULT_NULL;
            }

            // Checked after the null case, so a null ends up as "NULL", not "EMPTY".
            if (val == String.Empty)
            {
                val = StatSummarizer.RESULT_EMPTY;
            }

            return val;
        }
        #endregion

        #region helper methods : summary

        /// <summary>
        /// Performs mathematical summarization of samples (Average or Maximum)
        /// </summary>
        static String PerformMathematicalSummary(Statistic stat, List<String> samples)
        {
            String result = null;

            // Count counts every collected value, empty strings included. Average, Max and Min go
            // to the numeric or the string path according to the value type.
            if (samples.Count > 0)
            {
                switch (stat.Summarization)
                {
                    case StatisticSummarization.Latest:
                        result = samples.First();
                        break;

                    case StatisticSummarization.Count:
                        result = samples.Count.ToString();
                        break;

                    default:
                        if (stat.ValueType == StatisticValueType.Numeric)
                            result = SummarizeNumericStat(stat.Summarization, samples);
                        else
                            result = SummarizeStringStat(stat.Summarization, samples);
                        break;
                }
            }
            return result;
        }

        static String SummarizeNumericStat(StatisticSummarization summarization, List<String> samples)
        {
            String result = null;

            // Null and empty samples are ignored, so ["2", "", "5"] averages to 3.5 and has a
            // maximum of 5. If nothing remains, the result is null.
            List<String> filteredSamples = new List<String>(samples.Where(s => !String.IsNullOrEmpty(s)));

            if (filteredSamples.Count > 0)
            {
                double d = 0.0;
                switch (summarization)
                {
                    case StatisticSummarization.Average:
                        d = filteredSamples.Average<String> (s =>  ParseNumericSampleValue(s));
                        break;

                    case StatisticSummarization.Max:
                        d = filteredSamples.Max<String>(s => ParseNumericSampleValue(s));
                        break;

                    case StatisticSummarization.Min:
                        d = filteredSamples.Min<String>(s => ParseNumericSampleValue(s));
                        break;

                }
                // A summarization not matched above leaves d at 0.0, which gives "0".
                result = WriteNumericValue(d);
            }

            return result;
        }

        static double ParseNumericSampleValue(String val)
        {
            // Parses with the current culture. A non-numeric sample throws, and
            // SummarizeAllStatistics turns that into an error value for the whole statistic.
            return Double.Parse(val);
        }

        /// <summary>
        /// Returns formatted string of given numeric value (double). null if value is null
        /// </summary>
        public static String WriteNumericValue(double? val)
        {
            if (val != null)
            {
                // Rounds to two decimals and formats with the current culture, so 3.14159 gives
                // "3.14" and 2.0 gives "2".
                return (Math.Round(val.Value, StatSummarizer.NUMERIC_PRECISION)).ToString();
            }
            return null;
        }

        static String SummarizeStringStat(StatisticSummarization summarization, List<String> samples)
        {
            // Always throws; SummarizeAllStatistics catches the exception and keeps the error
            // value. ReadStatistics rejects string statistics with any summarization but Latest.
            throw new InvalidOperationException(String.Format("Summarization type '{0}' does not support string value type.", summarization.ToString("G")));
        }
        #endregion

        #region Debug

        /// <summary>
        /// Calls compile only when DEBUG is defined. Each value is printed as name:value pairs
        /// without a trailing comma, or as a placeholder for error values whose NamedValues is
        /// null.
        /// </summary>
        [Conditional("DEBUG")]
        static void PrintStatSummary(List<IStatisticValue> stats)
        {
            Logger.Trace("Summarization for statistic complete.");
            foreach (IStatisticValue v in stats)
            {
                StringBuilder sb = new StringBuilder();
                if (v.NamedValues != null)
                {
                    for (int i = 0; i < v.NamedValues.Count; i++)
                    {
                        sb.AppendFormat("{0}:{1},", v.NamedValues[i].Name, v.NamedValues[i].Value);
                    }
                }
                else
                {
                    sb.Append("[Instance values were NULL]");
                }
                Logger.Trace("name: {0}, final value: {1}", v.Name, sb.ToString().TrimEnd(','));
            }
        }
        #endregion

        #endregion


    }
}
