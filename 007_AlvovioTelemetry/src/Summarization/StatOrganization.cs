/*
 * Prepares samples for summarization. GroupSampleSnapshots buckets samples by value ID, newest
 * first. GetInstanceSamples turns one bucket into a series of values per instance. An instance
 * here is a name together with its occurrence number inside a sample, so a sample that lists the
 * same name twice yields two series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Telemetry.Providers;

namespace Alvovio.Telemetry.Summarization
{
    static class StatOrganization
    {
        public static Dictionary<Guid, List<StatisticSample>> GroupSampleSnapshots(IList<Statistic> stats, IList<StatisticSample> samples)
        {
            var dictionary = new Dictionary<Guid, List<StatisticSample>>();
            if (stats == null || samples == null)
                throw new ArgumentNullException();

            // Every distinct value ID gets an entry even when it has no samples, so a lookup by a
            // statistic's value ID always succeeds. Samples whose value ID matches no statistic
            // are dropped.
            var statIds = stats.Select(s => s.ValueId).Distinct();
            foreach (var metricGuid in statIds)
            {
                List<StatisticSample> snapGroup = new List<StatisticSample>(samples.Where(s => s.ValueId == metricGuid).OrderByDescending(s => s.Timestamp));
                dictionary.Add(metricGuid, snapGroup);
            }
            return dictionary;
        }

        /// <summary>
        /// Defines no equality of its own, so as a dictionary key it compares by reference; callers
        /// find an existing key with IsMatch instead.
        /// </summary>
        public class InstanceMatch
        {
            public NamedValue Instance
            {
                get;
                set;
            }

            public int Match
            {
                get;
                set;
            }

            public bool IsMatch(String instance, int match)
            {
                return String.Equals(this.Instance.Name, instance) && match == this.Match;
            }
        }

        public static InstanceMatch GetMatchedInstanceOrDefault(this StatisticSample sample, String name, int match)
        {
            InstanceMatch result = null;
            if (sample.InstancesValues != null)
            {
                // match is 1-based: for values [A=1, B=2, A=3], name A and match 2 give A=3. Too
                // few occurrences give null.
                var nameValueList = new List<NamedValue>(sample.InstancesValues.Where(s => String.Equals(s.Name, name)));
                if (nameValueList.Count >= match)
                {
                    result = new InstanceMatch { Instance = nameValueList[match - 1], Match = match };
                }
            }
            return result;
        }

        public static Dictionary<InstanceMatch, List<String>> GetInstanceSamples(List<StatisticSample> samples)
        {
            Dictionary<InstanceMatch, List<String>> result = new Dictionary<InstanceMatch, List<string>>();
            var localNames  = new List<String>();
            for (int i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                if (sample.InstancesValues == null || sample.InstancesValues.Count == 0)
                {
                    continue;
                }
                localNames.Clear();
                for (int j = 0; j < sample.InstancesValues.Count; j++)
                {
                    var nameValue = sample.InstancesValues[j];
                    localNames.Add(nameValue.Name);
                    // Counts this name in the current sample including the entry itself, so the
                    // second A in a sample gets match number 2.
                    var matchNumber = localNames.Count(n => string.Equals(n, nameValue.Name));
                    var matches = result.Keys.Any(k => k.IsMatch(nameValue.Name, matchNumber));
                    if (!matches)
                    {
                        var key = new InstanceMatch { Instance = nameValue, Match = matchNumber };
                        result.Add(key, new List<string>());
                        result[key].Add(nameValue.Value);
                        // A new key collects values from sample i onward; earlier samples lacked
                        // this name and number, or the key would already exist. Example: [A=5,
                        // A=7] followed by [A=6] gives A#1 [5, 6] and A#2 [7].
                        for (int k = i + 1; k < samples.Count; k++)
                        {
                            var futureSample = samples[k];
                            var matchedInstance = GetMatchedInstanceOrDefault(futureSample, nameValue.Name, matchNumber);
                            if (matchedInstance != null)
                            {
                                result[key].Add(matchedInstance.Instance.Value);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
