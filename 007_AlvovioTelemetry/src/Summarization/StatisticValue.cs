using System;
using System.Collections.Generic;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Telemetry.Summarization
{
    /// <summary>
    /// Represents statistic result to be uploaded
    /// </summary>
    class StatisticValue : IStatisticValue
    {
        #region public methods
        /// <summary>
        /// An empty list produces Status Unavailable, while the null list from CreateErrorValue
        /// produces Status Error.
        /// </summary>
        public static StatisticValue CreateEmptyValue(Statistic stat)
        {
            // Passing a null product makes these values fall back to PRODUCT_DEFAULT.
            return new StatisticValue(stat.Name, null, stat.Collector, new List<NamedValue>(), stat.ValueId);
        }

        public static StatisticValue CreateErrorValue(Statistic stat)
        {
            return new StatisticValue(stat.Name, null, stat.Collector, null, stat.ValueId);
        }
        #endregion

        #region private fields
        static readonly String PRODUCT_DEFAULT = "Supportability";
        #endregion

        #region properties
        /// <summary>
        /// Graciously indicates whether if the statistic could be read successfully,
        /// empty or not readable/accessible
        /// </summary>
        public ValueStatus Status
        {
            get
            {
                // Status is derived only from NamedValues: null means Error, an empty list means
                // Unavailable, anything else means Available.
                if (this.NamedValues == null)
                    return ValueStatus.Error;
                else if (this.NamedValues.Count == 0)
                    return ValueStatus.Unavailable;
                else
                    return ValueStatus.Available;
            }
        }

        /// <summary>
        ///  The statistic name to upload
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The name of the product on behalf of which the statistic is uploaded (optional, if not specified then uses Supportability)
        /// </summary>
        public string Product { get; private set; }

        /// <summary>
        /// The statistics collector that manages collection of this statistic
        /// </summary>
        public Guid Collector { get; private set; }

        /// <summary>
        /// The unique ID of the statistic used to avoid possible duplicates
        /// </summary>
        public Guid StatisticId { get; private set; }

        /// <summary>
        /// The list of instances and their corresponding values
        /// </summary>
        public List<NamedValue> NamedValues { get; private set; }
        #endregion

        #region constructors
        public StatisticValue(String name, String product, Guid collector, List<NamedValue> values, Guid statisticId)
        {
            this.Name = name;
            // Only null falls back to the default; an empty product string is kept as is.
            this.Product = (product == null) ? PRODUCT_DEFAULT : product;
            this.Collector = collector;
            this.NamedValues = values;
            this.StatisticId = statisticId;
        }
        #endregion
    }
}
