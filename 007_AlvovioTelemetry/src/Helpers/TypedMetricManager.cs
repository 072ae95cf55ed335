/*
 * Turns a list of collected statistic values into typed-metric data sets. All StatCollector items
 * are loaded once through ItemHelper and cached. Their typed or license-serial statistic
 * definitions are queried, and values from the constructor's list are picked by matching
 * StatisticId to ValueId. GetTypedDataSets also records the ids it finds, so BelongsToTypedStat
 * only reflects metric types already requested. SplitGroups breaks one value into per-group values
 * by name prefix. InitializeObject fills an object's attributed properties from a value's named
 * entries through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using
    
    
    System.Web;

using
    
    Brareza.NS.ItemManagement;
using
    
    Alvovio.Telemetry.Items;
using
    
    Alvovio.Telemetry.Constants;
using System.Reflection;
using Alvovio.Telemetry.Interfaces;
using Alvovio.Telemetry.Summarization;

namespace
    
    Alvovio.Telemetry.Helpers
{
    internal class TypedMetricManager
    {
        #region Constants
        /// <summary>
        /// Header to signalize that following data should be splitted into groups
        /// </summary>
        internal const string ValuesGroupHeader = "telemetryGroup";
        #endregion

        #region Fields
        /// <summary>
        /// Null until the first GetLicenseSerials or GetTypedDataSets call loads every
        /// StatCollector item; after that, both methods reuse the same list.
        /// </summary>
        IList<StatCollector> _statCollectors = null;
        Guid LicenseSerialsProviderGuid = new Guid("5ef839dd-fbcf-48ce-94cc-1bd3137d9431");

        /// <summary>
        /// Contains ID's of statistics, which belong to any declared typed metric
        /// </summary>
        System.Collections.Generic.List<Guid> _typedStatistics = new System.Collections.Generic.List<Guid>();

        /// <summary>
        /// Supplied by the caller. GetTypedDataSets returns an empty result when this is null.
        /// </summary>
        System.Collections.Generic.List<IStatisticValue> _values;
        #endregion

        #region Constructor
        public TypedMetricManager(System.Collections.Generic.List<IStatisticValue> values)
        {
            _values = values;
        }
        #endregion

        #region Manager methods
        /// <summary>
        /// Only finds ids added by earlier GetTypedDataSets calls. Before any call, it returns
        /// false for every id.
        /// </summary>
        internal bool BelongsToTypedStat(Guid statisticId)
        {
            return _typedStatistics.Contains(statisticId);
        }

        /// <summary>
        /// A name that starts with the group header carries a 32-character group id right after it,
        /// which is parsed with the Guid string constructor. The rest of the name becomes the entry
        /// name, so 'telemetryGroup' + 32 hex digits + 'count' lands in that group as 'count'.
        /// Names without the header are collected under Guid.Empty. Each group becomes a new
        /// StatisticValue that copies the original's name, product, collector and id.
        /// </summary>
        private static System.Collections.Generic.List<IStatisticValue> SplitGroups(IStatisticValue value)
        {
            Dictionary<Guid /*Group Guid*/, IStatisticValue> collectedGroups = new Dictionary<Guid, IStatisticValue>();

            foreach (NamedValue nv in value.NamedValues)
            {
                if (!nv.Name.StartsWith(ValuesGroupHeader))
                {
                    // Zero GUID is group for all values, declared outside the group similar to ones
                    if (!collectedGroups.ContainsKey(Guid.Empty))
                    {
                        collectedGroups.Add(Guid.Empty, new StatisticValue(
                                value.Name,
                                value.Product,
                                value.Collector,
                                new System.Collections.Generic.List<NamedValue>(),
                                value.StatisticId));
                    }
                    // Add value to an object
                    collectedGroups[Guid.Empty].NamedValues.Add(new NamedValue
                    {
                        Name = nv.Name,
                        Value = nv.Value,
                    });
                }
                else
                {
                    // A name shorter than the header plus 32 characters, or with non-hex
                    // characters in that span, throws from Substring or the Guid constructor, and
                    // nothing here catches it.
                    Guid groupId = new Guid(nv.Name.Substring(ValuesGroupHeader.Length, 32));
                    if (!collectedGroups.ContainsKey(groupId))
                    {
                        collectedGroups.Add(groupId, new StatisticValue(
                                value.Name,
                                value.Product,
                                value.Collector,
                                new System.Collections.Generic.List<NamedValue>(),
                                value.StatisticId));
                    }
                    collectedGroups[groupId].NamedValues.Add(new NamedValue
                    {
                        Name = nv.Name.Substring(ValuesGroupHeader.Length + 32),
                        Value = nv.Value,
                    });
                }
            }
            return collectedGroups.Values.ToList();
        }
        #endregion

        #region Internal data preparation
        /// <summary>
        /// Parse license information into license serial statistic values
        /// </summary>
        internal System.Collections.Generic.List<IStatisticValue> GetLicenseSerials()
        {
            if (_statCollectors == null)
            {
                // We need all collectors here
                _statCollectors = ItemHelper.GetItemsByClass<StatCollector>();
            }
            List<Statistic> licenseSerials = new List<Statistic>();
            foreach (StatCollector collector in _statCollectors)
            {
                // Every collector is asked for statistics of the provider identified by
                // LicenseSerialsProviderGuid.
                licenseSerials.AddRange(collector.GetProviderStats(LicenseSerialsProviderGuid));
            }

            // Each license statistic contributes every value whose StatisticId equals its ValueId,
            // so duplicates in either list repeat in the result.
            return licenseSerials.SelectMany(stat => (from x in _values
                                                      where x.StatisticId == stat.ValueId
                                                      select x)).ToList();
        }

        /// <summary>
        /// Used to prepare collection of typed statistics of requested metric
        /// </summary>
        internal System.Collections.Generic.List<System.Collections.Generic.List<IStatisticValue>> GetTypedDataSets(TypedMetric type)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<IStatisticValue>> result = new System.Collections.Generic.List<System.Collections.Generic.List<IStatisticValue>>();

            if (_values == null)
            {
                return result;
            }

            if (_statCollectors == null)
            {
                // No items were cached - corrsponding flavors were not dumped
                // Collect TypedModel stats only
                _statCollectors = ItemHelper.GetItemsByClass<StatCollector>();
            }
            foreach (StatCollector c in _statCollectors)
            {
                System.Collections.Generic.List<Statistic> typedStats = c.GetTypedStats(type);
                // Ids are added only when the first typed stat's id is not recorded yet. This
                // keeps repeated calls for the same type from adding that collector's ids again.
                if (typedStats.Any() && !_typedStatistics.Contains(typedStats[0].ValueId))
                {
                    _typedStatistics.AddRange(typedStats.Select(x => x.ValueId));
                }

                // Values are matched to stats by StatisticId equal to ValueId. Each matched value
                // is split by group and added to the result as its own inner list.
                System.Collections.Generic.List<IStatisticValue> values = typedStats.SelectMany(stat =>
                    (from x in _values
                     where x.StatisticId == stat.ValueId
                     select x)).ToList();
                foreach (IStatisticValue value in values)
                {
                    // Hack: Split one SBFW statistic with multiple fields belonging to multiple groups into a collection of statistics
                    result.Add(SplitGroups(value));
                }
            }
            return result;
        }

        /// <summary>
        /// Tries the names in order and returns the value of the first entry whose name matches
        /// exactly, case-sensitively. For the StatisticName marker with no entry of that name, it
        /// returns the statistic's own name instead. It returns an empty string when nothing
        /// matches, so a missing field and an empty field look the same to callers.
        /// </summary>
        internal static string GetValueByName(IStatisticValue value, System.Collections.Generic.List<string> names)
        {
            foreach (string name in names)
            {
                NamedValue namedValue = value.NamedValues.FirstOrDefault(x => x.Name.Equals(name));
                if (namedValue != null)
                {
                    return namedValue.Value;
                }
                if (name.Equals(TypedMetricFields.StatisticName))
                {
                    return value.Name ?? string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Initializes object
        /// </summary>
        /// <param name="value">Pointer to the object which should be initialized</param>
        /// <param name="statValue">Statistic posessing all known data serialized as key-value pairs</param>
        /// <returns>false if valid data for critical field not found</returns>
        internal static bool InitializeObject(object value, IStatisticValue statValue)
        {
            // Only public instance properties carrying BoundStatisticValueAttribute are filled,
            // and the first such attribute on a property is used.
            foreach (PropertyInfo proper in value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only if property has corresponding attribute...
                object[] attributes = proper.GetCustomAttributes(typeof(BoundStatisticValueAttribute), false);
                if (attributes.Length > 0)
                {
                    BoundStatisticValueAttribute statAttr = (BoundStatisticValueAttribute)attributes[0];

                    string v = GetValueByName(statValue, statAttr.ExpectedValueNames);
                    // An empty or missing value for a critical property stops at once with false.
                    // Properties already set earlier in the loop keep their values.
                    if (string.IsNullOrEmpty(v) && statAttr.IsCritical)
                    {
                        // Critical field is not available
                        return false;
                    }

                    try
                    {
                        // A MaxSize of -1 means no limit. Otherwise, text longer than the limit is
                        // shortened by CutStringToLimit.
                        if (!string.IsNullOrEmpty(v) && statAttr.MaxSize != -1)
                        {
                            // Cut string if it's longer than allowed limit
                            v = Utils.CutStringToLimit(v, statAttr.MaxSize);
                        }
                        object val = v;
                        // A List<string> property must already hold a list; the value is appended
                        // to it, even when empty. If the property is null, the resulting exception
                        // is caught and logged like any other.
                        if (proper.PropertyType == typeof(System.Collections.Generic.List<string>))
                        {
                            (proper.GetValue(value) as System.Collections.Generic.List<string>).Add(v);
                        }
                        else
                        {
                            // For int and bool properties, empty text becomes 0 or false. Text
                            // that does not convert throws; the error is logged and the property
                            // is left unchanged. Properties of any other type receive the string
                            // as it is.
                            if (proper.PropertyType == typeof(int))
                            {
                                val = Convert.ToInt32(string.IsNullOrEmpty(v) ? "0" : v);
                            }
                            if (proper.PropertyType == typeof(Boolean))
                            {
                                val = Convert.ToBoolean(string.IsNullOrEmpty(v) ? "false" : v);
                            }

                            proper.SetValue(value, val);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Some problem occurred
                        Logger.Report("Unexpected error setting property: '" + proper.Name + "'.", ex);
                    }
                }
            }
            // True means every critical field had a value, even if some assignments failed and
            // were only logged.
            return true;
        }

        #endregion
    }
}
