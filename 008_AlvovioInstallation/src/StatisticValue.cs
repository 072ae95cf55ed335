/*
 * Holds one collected statistic, with its name, product, collector and list of instance values,
 * and a status derived from that list rather than stored. A null list means Error, an empty list
 * Unavailable and any entries Available, which decides whether the uploader sends a placeholder or
 * the real values. A null product is replaced by the default "Supportability".
 */
#region Directives
#region .NetFramework Directives

using System;
using System.Collections.Generic;
using Alvovio.Telemetry.Interfaces;

#endregion
#endregion

namespace Alvovio.Installation
{
    public class StatisticValue: IStatisticValue
    {
        private static readonly string PRODUCT_DEFAULT = "Supportability";
        /// <summary>
        /// Status
        /// </summary>
        public ValueStatus Status
        {
            get
            {
                if (NamedValues == null)
                {
                    return ValueStatus.Error;
                }
                if (NamedValues.Count == 0)
                {
                    return ValueStatus.Unavailable;
                }

                return ValueStatus.Available;
            }
        }
        
        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Product
        /// </summary>
        public string Product
        {
            get;
            private set;
        }

        public System.Guid Collector
        {
            get;
            private set;
        }

        /// <summary>
        /// Values
        /// </summary>
        public List<NamedValue> NamedValues
        {
            get;
            // Settable after construction, so the derived status changes with it.
            set;
        }

        /// <summary>
        /// The product takes the default and the collector is Guid.Empty.
        /// </summary>
        public StatisticValue(string name, List<NamedValue> values)
            : this(name, null, System.Guid.Empty, values)
        {
        }

        public StatisticValue(string name, string product, System.Guid collector, List<NamedValue> values)
        {
            Name = name;
            Product = product ?? PRODUCT_DEFAULT;
            Collector = collector;
            NamedValues = values;
        }

        /// <summary>
        /// An empty list, so the status reads Unavailable.
        /// </summary>
        public static StatisticValue CreateEmptyValue(Statistic stat)
        {
            return new StatisticValue(stat.Name,null,stat.Collector,new List<NamedValue>());
        }

        /// <summary>
        /// A null list, so the status reads Error.
        /// </summary>
        public static StatisticValue CreateErrorValue(Statistic stat)
        {
            return new StatisticValue(stat.Name, null,stat.Collector, null);
        }
    }
}
