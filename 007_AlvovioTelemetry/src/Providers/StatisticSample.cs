namespace Alvovio.Telemetry.Providers
{
    using System;
    using System.Collections.Generic;
    using Interfaces;

    /// <summary>
    /// A sample of a statistic value taken at a given time
    /// </summary>
    public class StatisticSample
    {
        /// <summary>
        /// Error value to use with the value for the column, if the value is not available
        /// </summary>
        public const string VALUE_ERROR = "ee8056a4-8186-48f0-8163-55aadbbebf96";

        /// <summary>
        /// Unavailable value to use with the value for the column, if the value is not available
        /// </summary>
        public const string VALUE_UNAVAILABLE = "85e0f855-18c3-4264-b9ac-c32f3569b798";

        /// <summary>
        /// Status of the sampled value
        /// </summary>
        public ValueStatus Status { get; set; }

        /// <summary>
        /// Time the sample was taken
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Id of the sampled value
        /// </summary>
        public Guid ValueId { get; set; }

        /// <summary>
        /// The named instance values of the sample
        /// </summary>
        public List<NamedValue> InstancesValues { get; set; }
    }
}
