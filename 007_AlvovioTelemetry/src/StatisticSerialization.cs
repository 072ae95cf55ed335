/*
 * Converts statistic definitions between the XML of a statistics collection item and Statistic
 * objects. ReadStatistics walks each statistic child element and fills a Statistic attribute by
 * attribute. It drops, with a logged reason, any element whose required attributes are missing or
 * unparsable. The remaining statistics pass through IsValidStatistic, which compares each with
 * those already accepted from the same item, so the first of two clashing definitions is the one
 * kept. WriteStatistics emits the same element and attribute names and lowercases enum names,
 * which GetEnumValue reads back ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Alvovio.Telemetry
{
    /// <summary>
    /// Responsible for serializing lists of statistic collection items
    /// </summary>
    static class StatisticSerialization
    {
        /// <summary>
        /// Element and attribute names shared by the reader and the writer; changing one changes
        /// both the schema that is accepted and the one that is produced.
        /// </summary>
        const string XML_STATISTIC = "statistic";
        const string XML_NAME = "name";
        const string XML_VALUEID = "value";
        const string XML_TYPE = "type";
        const string XML_PROVIDER = "provider";
        const string XML_INSTANCE = "instance";
        const string XML_PRODUCT = "product";
        const string XML_SUMMARIZATION = "summarization";
        const string XML_TYPEDMETRIC = "typedMetric";

        /// <summary>
        /// Reads the statistics according to the statistics collection item schema
        /// </summary>
        public static List<Statistic> ReadStatistics(XmlNode itemNode, Guid collectorGuid)
        {
            List<Statistic> statistics = new List<Statistic>();

            // SelectNodes with a bare name matches only direct child elements named statistic, and
            // an item with none yields an empty result.
            XmlNodeList statisticNodes = itemNode.SelectNodes(XML_STATISTIC);
            foreach (XmlNode statisticNode in statisticNodes)
            {
                Statistic statistic = new Statistic();
                statistic.Collector = collectorGuid;

                // read Name attribute
                try
                {
                    // When the attribute is absent the indexer returns null, so .Value throws and
                    // the catch skips the element. The Name setter strips every "__", so
                    // "cpu__load" is stored as "cpuload".
                    statistic.Name = statisticNode.Attributes[XML_NAME].Value;
                }
                catch
                {
                    Logger.Trace("Required attribute '{0}' is missing for a statistic in statistics collection {1}. The statistic will not be collected/reported.", XML_NAME, collectorGuid);
                    Logger.Trace("Required attribute '{0}' is missing for a statistic in statistics collection {1}. XML node: {2}", XML_NAME, collectorGuid, statisticNode.OuterXml);
                    continue;
                }

                // validate the name is valid value
                if (String.IsNullOrEmpty(statistic.Name))
                {
                    // Reached for an empty name attribute, or one made only of "__" pairs such as
                    // "____", which the setter reduces to an empty string.
                    Logger.Trace("Name is not defined for a statistic in statistics collection {0}. The statistic will not be collected/reported.", collectorGuid);
                    Logger.Trace("Name is not defined for a statistic in statistics collection {0}. XML node: {1}", collectorGuid, statisticNode.OuterXml);
                    continue;
                }

                // type, provider, value and summarization are required. A missing one throws
                // NullReferenceException, a malformed GUID throws FormatException, and an unknown
                // enum name throws from GetEnumValue. Each of these is caught below and the
                // element is skipped. instance and product are optional and stay null when absent.
                try
                {
                    // read other attributes
                    statistic.ValueType = GetEnumValue<StatisticValueType>(statisticNode.Attributes[XML_TYPE].Value);
                    statistic.ProviderId = new Guid(statisticNode.Attributes[XML_PROVIDER].Value);
                    statistic.ValueId = new Guid(statisticNode.Attributes[XML_VALUEID].Value);
                    statistic.Instance = (statisticNode.Attributes[XML_INSTANCE] != null) ? statisticNode.Attributes[XML_INSTANCE].Value : null;
                    statistic.Product = (statisticNode.Attributes[XML_PRODUCT] != null) ? statisticNode.Attributes[XML_PRODUCT].Value : null;
                    statistic.Summarization = GetEnumValue<StatisticSummarization>(statisticNode.Attributes[XML_SUMMARIZATION].Value);
                    // Keeps the element's text content, including the text of any nested elements,
                    // as the provider-specific parameters.
                    statistic.ExtraParameters = statisticNode.InnerText;

                    // typedMetric is optional and parsed ignoring case; when it is absent, the
                    // cast of 0 gives the TypedMetric member whose value is 0.
                    statistic.MetricType = (Helpers.TypedMetric)((statisticNode.Attributes[XML_TYPEDMETRIC]!= null)
                        ? (Enum.Parse(typeof(Helpers.TypedMetric), statisticNode.Attributes[XML_TYPEDMETRIC].Value, true)) : 0);
                }
                catch (Exception e)
                {
                    Logger.Trace("Statistic '{0}' in statistics collection {1} is incorrectly defined. The statisitc will not be collected/reported.", statistic.Name, collectorGuid);
                    Logger.Report(e);
                    continue;
                }

                // Only statistics that parsed cleanly reach these checks, and they are compared
                // only with the statistics already added from this item.
                if (IsValidStatistic(statistic, statistics, collectorGuid))
                {
                    statistics.Add(statistic);
                }
            }

            return statistics;
        }

        /// <summary>
        /// Writes the statistics according to the statistics collection item schema
        /// </summary>
        public static void WriteStatistics(XmlTextWriter xmlBuilder, List<Statistic> statistics)
        {
            // The caller owns the writer and the enclosing element; an empty list writes nothing.
            foreach (Statistic statistic in statistics)
            {
                xmlBuilder.WriteStartElement(XML_STATISTIC);
                xmlBuilder.WriteAttributeString(XML_NAME, statistic.Name);
                // ToString("G") gives the member name, lowercased here, so Numeric is written as
                // "numeric"; ReadStatistics accepts this through the case-insensitive
                // GetEnumValue.
                xmlBuilder.WriteAttributeString(XML_TYPE, statistic.ValueType.ToString("G").ToLower());
                xmlBuilder.WriteAttributeString(XML_PROVIDER, statistic.ProviderId.ToString());
                xmlBuilder.WriteAttributeString(XML_VALUEID, statistic.ValueId.ToString());
                if (statistic.Instance != null)
                {
                    xmlBuilder.WriteAttributeString(XML_INSTANCE, statistic.Instance);
                }

                if (statistic.Product != null)
                {
                    xmlBuilder.WriteAttributeString(XML_PRODUCT, statistic.Product);
                }

                xmlBuilder.WriteAttributeString(XML_SUMMARIZATION, statistic.Summarization.ToString("G").ToLower());
                // Written with the member's own casing; the reader parses it ignoring case, so
                // either form reads back.
                xmlBuilder.WriteAttributeString(XML_TYPEDMETRIC, statistic.MetricType.ToString("G"));

                // write the extra XML parameters as the element's Inner Text
                xmlBuilder.WriteValue(statistic.ExtraParameters);

                xmlBuilder.WriteEndElement();
            }
        }

        /// <summary>
        /// Generic replacement for Enum.Parse() that will do case insensitive parsing
        /// </summary>
        private static T GetEnumValue<T>(string value)
        {
            // Compares each member name with value ignoring case, then parses the exactly cased
            // name, so "NUMERIC" becomes StatisticValueType.Numeric.
            foreach (string name in Enum.GetNames(typeof(T)))
            {
                if (String.Compare(name, value, true) == 0)
                {
                    return (T)Enum.Parse(typeof(T), name);
                }
            }

            // Otherwise revert to standard Parse to throw exception
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// Used to check if newly read statistic from statistics collection item is valid
        /// </summary>
        static private bool IsValidStatistic(Statistic stat, List<Statistic> stats, Guid itemGuid)
        {
            // Rejects, in this order: an unknown provider, a value ID that provider does not know,
            // a string statistic with any summarization but Latest, a name already used (ignoring
            // case), and a value ID already used with another value type. Each failure is logged
            // and returns false.
            if (!Items.StatCollector.StatisticsProviders.IsValidId(stat.ProviderId))
            {
                Logger.Trace("Invalid provider ID ({0}) specified for statistic '{1}' in statistics collection {2}. The statistic will not be collected/reported.", stat.ProviderId, stat.Name, itemGuid);
                return false; // invalid provider
            }

            if (!Items.StatCollector.StatisticsProviders.IsValidValueId(stat.ProviderId, stat.ValueId))
            {
                Logger.Trace("Invalid value ID ({0}) specified for statistic '{1}' in statistics collection {2}. The statistic will not be collected/reported.", stat.ValueId, stat.Name, itemGuid);
                return false; // invalid provider value ID
            }

            // string based stats don't support averaging - or worse yet the results seem underterministic
            if (stat.ValueType == StatisticValueType.String &&
                stat.Summarization != StatisticSummarization.Latest)
            {
                Logger.Trace("Summarization '{0}' specified for statistic '{1}' in statistics collection {2} is not supported. The statistic will not be collected/reported.", stat.Summarization.ToString("G").ToLower(), stat.Name, itemGuid);
                return false;
            }

            // check whether it's previously defined statistic
            foreach (Statistic existingStat in stats)
            {
                // Names compare ignoring case, so once "CpuLoad" is accepted, a later "cpuload" is
                // rejected.
                if (String.Compare(existingStat.Name, stat.Name, true/*ignore case*/) == 0)
                {
                    Logger.Trace("Statistic with name '{0}' is already defined in statistics collection {1}. The duplicated statistic(s) will not be collected/reported.", stat.Name, itemGuid);
                    return false;
                }

                // Statistics that share a value ID read the same group of samples during
                // summarization, so they must agree on value type; the newer definition is the one
                // dropped.
                if (existingStat.ValueId == stat.ValueId && existingStat.ValueType != stat.ValueType)
                {
                    Logger.Trace("Conflicting value types are defined by statistic '{0}' and '{1}' in statistics collection {2}. The statistic '{0}' causing the conflict will not be collected/reported.", existingStat.Name, stat.Name, itemGuid);
                    return false;
                }
            }

            return true;
        }
    }
}
