namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Individual existing statistic values should be bound to properties of the class object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class BoundStatisticValueAttribute : Attribute
    {
        /// <summary>
        /// boundValues is required; maxSize of -1 means no size limit.
        /// </summary>
        public BoundStatisticValueAttribute(string[] boundValues, int maxSize = -1, bool critical = false)
        {
            ExpectedValueNames.AddRange(boundValues);
            MaxSize = maxSize;
            IsCritical = critical;
        }

        /// <summary>
        /// Gets expected statistic value name.
        ///
        /// If multiple values are in list,
        /// first value represents name of value that will be stored by StatLib.
        /// Others represent name that can be understand by server, so they should be expanded to first one.
        /// </summary>
        public List<string> ExpectedValueNames { get; } = new List<string>();

        /// <summary>
        /// Maximum length for the bound value; -1 means unlimited.
        /// </summary>
        public int MaxSize { get; set; }

        /// <summary>
        /// Marks a value that is required.
        /// </summary>
        public bool IsCritical { get; set; }
    }
}
