using System;
using System.Collections.Generic;

namespace Alvovio.Telemetry
{
    /// <summary>
    /// UsageStatisticValues holds a statistic name with its per-instance values.
    /// </summary>
    public class UsageStatisticValues
    {
        public string Name { get; set; }
        public List<NamedValue> Values { get; set; }
    }

    /// <summary>
    /// NamedValue pairs an instance name with its value as a string; numeric values are parsed only
    /// during summarization.
    /// </summary>
    public class NamedValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A statistic that will be collected and uploaded.
    /// </summary>
    public class Statistic
    {
        /// <summary>
        /// Both properties start as empty strings, because the Name setter rejects null.
        /// </summary>
        public Statistic()
        {
            Name = String.Empty;
            ExtraParameters = String.Empty;
        }

        /// <summary>
        /// Full unique statistic names are joined with this separator, so user-supplied names may
        /// not contain it.
        /// </summary>
        internal static readonly string NAME_SEPARATOR = "__"; // '__' is a special string used internally to build full unique statistic names

        string _Name;

        /// <summary>
        /// The name that identifies this statistic
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                // strip NAME_SEPARATOR string from statistic name
                if (_Name != null)
                {
                    // Every occurrence is removed, e.g. "Disk__Free" becomes "DiskFree". A name
                    // made only of separators ends up empty and is later rejected by
                    // ReadStatistics.
                    _Name = _Name.Replace(NAME_SEPARATOR, String.Empty);
                    if (_Name.Length != value.Length)
                    {
                        Logger.Trace("Statistic '{0}' uses special string '{1}' and has been renamed to '{2}'", value, NAME_SEPARATOR, _Name);
                    }
                }
                else
                {
                    // The string passed here is used as the parameter name, not the message.
                    throw new ArgumentNullException("Name cannot be null");
                }
            }
        }

        /// <summary>
        /// The value type of the statistic sample
        /// </summary>
        public StatisticValueType ValueType { get; set; }

        /// <summary>
        /// Metric type. Used to identifiy what kind of metric to be looked at.
        /// </summary>
        public Alvovio.Telemetry.Helpers.TypedMetric MetricType { get; set; }

        /// <summary>
        /// The ID of the provider that can identify this statistic
        /// </summary>
        public Guid ProviderId { get; set; }

        /// <summary>
        /// The ID of the value that identifies this statistic
        /// </summary>
        public Guid ValueId { get; set; }

        /// <summary>
        /// The summarization method to apply to this statistic over the reporting period
        /// </summary>
        public StatisticSummarization Summarization { get; set; }

        /// <summary>
        /// The instance that identifies this statistic if it is an instance of ValueID.
        /// Used for performance counter values only.
        /// </summary>
        public string Instance { get; set; }

        /// <summary>
        /// The name of the product to upload this matric on behalf of.
        /// If not specified, will upload to Supportability product.
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// The ID of the collector that is gathering this type of statistic
        /// </summary>
        public Guid Collector { get; set; }

        /// <summary>
        /// If additional data are required by the individual statistic, then it is stored here.
        /// This is specific by each Provider.  See each Provider definition for additional information on what is needed.
        /// </summary>
        public string ExtraParameters { get; set; }
    }

}
