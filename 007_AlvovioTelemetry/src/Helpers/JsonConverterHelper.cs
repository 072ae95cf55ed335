/*
 * Turns statistic values into shapes that JavaScriptSerializer writes as nested JSON objects, and
 * measures how long a value will be. SerializeValue builds a compact text form only to count its
 * length. SerializeValueToNamedObject wraps each value's URL-encoded name/value pairs in a
 * StatisticObjectList stored under the statistic's name. Once registered on a serializer, the
 * three converters flatten the list wrappers: a StatisticValueObjectList becomes one object keyed
 * by statistic name, and each entry is then written by StatisticValueListConverter as
 * name-to-value pairs.
 */
namespace Alvovio.Telemetry.Helpers
{
    using Brareza.Diagnostics.Logging;
    using Alvovio.Telemetry.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Script.Serialization;

    internal static class JsonConverterHelper
    {
        /// <summary>
        /// Builds "{name:value,...}" from the URL-encoded pairs and reports its length plus the
        /// statistic name and one separator. For example, name "x" with pairs (a,1) and (b,2) gives
        /// "{a:1,b:2}", so length = 1 + 9 + 1 = 11. Null names or values are encoded as empty
        /// strings. A failure while building is logged and gives length 0.
        /// </summary>
        internal static Dictionary<string, string> SerializeValue(IStatisticValue value, out int length)
        {
            length = 0;
            var result = new Dictionary<string, string>();
            try
            {
                var dictionary = "{";
                // A comma goes in front of every pair except the first.
                bool hasPrevious = false;
                foreach (var namedValue in value.NamedValues)
                {
                    if (hasPrevious)
                    {
                        dictionary += ",";
                    }
                    dictionary += HttpUtility.UrlEncode(namedValue.Name ?? string.Empty) + ":" + HttpUtility.UrlEncode(namedValue.Value ?? string.Empty);
                    hasPrevious = true;
                }
                dictionary += "}";   
                result[value.Name] = dictionary;
                length += value.Name.Length + result[value.Name].Length + 1;
            }
            catch (Exception e)
            {
                Logger.Report("Failed to calculate statistic '" + value.Name + "' length.", e);
                length = 0;
                return result;
            }

            return result;
        }
        /// <summary>
        /// Takes the same pairs as SerializeValue but keeps them as StatisticValueJsonObj items, so
        /// the serializer can write them as a nested object. The entry is stored last, so on an
        /// exception the returned dictionary lacks it and that statistic produces no output.
        /// </summary>
        internal static Dictionary<string, object> SerializeValueToNamedObject(IStatisticValue value)
        {
            var result = new Dictionary<string, object>();

            try {
                 var returnList = new StatisticObjectList();
                foreach (var namedValue in value.NamedValues)
                {
                    returnList.objectList.Add(
                        new StatisticValueJsonObj()
                        {
                            name = HttpUtility.UrlEncode(namedValue.Name ?? string.Empty) ?? "",
                            value = HttpUtility.UrlEncode(namedValue.Value ?? string.Empty) ?? ""
                        }
                    );
                }
                result[value.Name] = returnList;
            }
            catch (Exception e)
            {
                Logger.Report("Failed to serialize statistic '" + value.Name + "'." , e);
                return result; 
            }

            return result;
        }
    }

    public class StatisticValueListConverter : JavaScriptConverter
    {
        /// <summary>
        /// Routes StatisticObjectList instances to this converter, including lists nested inside
        /// other serialized objects.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get
            {
                var returnValue = new List<Type>();
                returnValue.Add(typeof(StatisticObjectList));
                return returnValue;
            }
        }

        /// <summary>
        /// Writes each item as a plain name-to-value property. The indexer overwrites, so a
        /// repeated name keeps its last value.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            var result = new Dictionary<string, object>();
            if (obj == null)
            {
                return result;
            }
            StatisticObjectList objList = (StatisticObjectList)obj;
            foreach (var v in objList.objectList)
            {
                result[v.name] = v.value;
            }
            return result;
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return null;
        }
    }
    public class NamedObjectListConverter : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes
        {
            get
            {
                var returnValue = new List<Type>();

                returnValue.Add(typeof(NamedObjectList));

                return returnValue;
            }
        }

        /// <summary>
        /// Keys each section by its name, which NamedObject hides from JSON through ScriptIgnore.
        /// The section object itself is left for the serializer to write, so features and licenses
        /// come out as {"name": {...}}.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            var result = new Dictionary<string, object>();
            if (obj == null)
            {
                return result;
            }
            NamedObjectList objList = (NamedObjectList)obj;
            foreach (var v in objList.objectList)
            {
                result[v.name] = v;
            }
            return result;
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return null;
        }
    }
    public class StatisticValueObjectListConverter : JavaScriptConverter
    {
        public override IEnumerable<Type> SupportedTypes
        {
            get
            {
                var returnValue = new List<Type>();
                returnValue.Add(typeof(StatisticValueObjectList));
                return returnValue;
            }
        }

        /// <summary>
        /// Merges the single-entry dictionaries from SerializeValueToNamedObject into one object
        /// keyed by statistic name. Add throws on a name that is already present; that statistic is
        /// then logged and skipped, while the rest continue.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            var result = new Dictionary<string, object>();
            if (obj == null)
            {
                return result;
            }
            StatisticValueObjectList objList = (StatisticValueObjectList)obj;
            foreach (var v in objList.objectList)
            {
                Dictionary<string, object> jsonDict = JsonConverterHelper.SerializeValueToNamedObject(v);
                try { 
                    jsonDict.ToList().ForEach(x => result.Add(x.Key, x.Value));
                } catch (Exception e)
                {
                    Logger.Report("Failed to serialize statistic '" + v.Name + "' to list. Duplicated statistic found.", e);
                }
            
            }

            return result;
        }

        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return null;
        }
    }
    
}
