/*
 * Static readonly GUIDs are shared so that every part of the program uses the same identifiers.
 * They are grouped into product, install and MSI codes; statistics provider identifiers for each
 * kind of source; one internal item identifier; and one class identifier. Each string is parsed
 * once, when the class is first used. Other code compares against these values or registers with
 * them, so changing a literal changes which existing data or provider it matches.
 */
using System;

namespace Alvovio.Telemetry.Constants
{
    /// <summary>
    /// A class that holds known GUIDs
    /// </summary>
    public class Guids
    {
        // Provider GUIDs
        public static readonly Guid Product = new Guid("a5f6fc32-6659-4d67-b2cf-1f64f74640c7");
        public static readonly Guid ProductInstall = new Guid("15a62587-66d0-40cf-9a15-37d77f2171af");
        public static readonly Guid MsiProductCode = new Guid("a5acf7a0-b6db-4033-ac00-5a93c3f687f7");
        public static readonly Guid StatisticsProviderSQL = new Guid("710f2ed1-ee20-4fcd-bedb-74d53f0920bd");
        public static readonly Guid StatisticsProviderRegistry = new Guid("63bd59ff-f856-4787-843f-1c8bdbec8c0d");
        /// <summary>
        /// Upper- and lowercase hex digits parse to equal Guid values, so the mixed casing in this
        /// list has no effect on comparisons.
        /// </summary>
        public static readonly Guid StatisticsProviderAssembly = new Guid("9D79D85F-3858-4286-8596-CD9B0CD460F4");
        public static readonly Guid StatisticsProviderIA = new Guid("c9a22ded-b48e-42c7-b7fe-c287e261740a");
        public static readonly Guid StatisticsProviderMonitor = new Guid("594FC86B-5D8A-8cc5-633c-d112d126ccca");
        public static readonly Guid UsageStatisticsProvider = new Guid("8D1CD554-811C-4BAC-AC56-8DAC89A92B93");

        // Item GUIDs
        internal static readonly Guid StatisticsUploaderItemGuid = new Guid("da80aca6-8d2c-434e-838d-f17ae642a9eb");

        // Class GUIDs
        public static readonly Guid UsageStatisticClass = new Guid("D6B21494-B8BC-4087-B839-DDE9193A6399");
    }
}
