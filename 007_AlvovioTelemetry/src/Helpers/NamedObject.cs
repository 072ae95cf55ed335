/*
 * Object model that JavaScriptSerializer turns into the telemetry JSON payload. TelemetryPayload
 * carries product-level fields plus three list wrappers. The wrappers have no JSON shape of their
 * own and are written by the converters that the JSON request builder registers, which key entries
 * by name. BoundStatisticValue attributes on members record which statistic names feed each
 * member, an optional maximum size and a critical flag.
 */
namespace Alvovio.Telemetry.Helpers
{
    using System.Collections.Generic;
    using System.Web.Script.Serialization;
    using Telemetry.Interfaces;

    /// <summary>
    /// Holds feature or license sections. NamedObjectListConverter writes it as an object keyed by
    /// each section's name.
    /// </summary>
    internal class NamedObjectList
    {
        public List<NamedObject> objectList = new List<NamedObject>();
    }

    /// <summary>
    /// Holds the name/value pairs of one statistic, which StatisticValueListConverter writes as a
    /// flat object.
    /// </summary>
    internal class StatisticObjectList
    {
        public List<StatisticValueJsonObj> objectList = new List<StatisticValueJsonObj>();
    }
    /// <summary>
    /// Holds detail statistics, which StatisticValueObjectListConverter writes as one object keyed
    /// by statistic name.
    /// </summary>
    internal class StatisticValueObjectList
    {
        public List<IStatisticValue> objectList = new List<IStatisticValue>();
    }

    [System.CLSCompliant(false)]
    internal class NamedObject
    {
        /// <summary>
        /// ScriptIgnore keeps name out of the section's own JSON, because the converters already
        /// use it as the property key.
        /// </summary>
        [ScriptIgnore]
        [BoundStatisticValue(new string[] { "license_name", "**use_statistic_name" }, 25, true)]
        public string name { get; set; }
    }
    [System.CLSCompliant(false)]
    internal class StatisticValueJsonObj : NamedObject
    {
        public string value { get; set; }
    }
    [System.CLSCompliant(false)]
    internal class LicenseSection: NamedObject
    {
        [BoundStatisticValue(new string[] { "license_sku" }, 25)]
        public string sku { get; set; }

        [BoundStatisticValue(new string[] { "license_sku_desc" }, 2000)]
        public string sku_description { get; set; }

        [BoundStatisticValue(new string[] { "license_count" })]
        public int count { get; set; }

        [BoundStatisticValue(new string[] { "license_usage" })]
        public int usage { get; set; }

        [BoundStatisticValue(new string[] { "license_expires" }, 10)]
        public string expires { get; set; }

        /// <summary>
        /// Initialized here, so a section with no serials serializes as an empty array rather than
        /// null.
        /// </summary>
        [BoundStatisticValue(new string[] { "license_serial" })]
        public List<string> serials { get; set; } = new List<string>();
    }

    [System.CLSCompliant(false)]
    internal class FeatureSection : NamedObject
    {
        [BoundStatisticValue(new string[] { "enabled", "SepAgentInventoried", "CentrallyManagedSepEndpoints", "TotalNumberOfWindowsEndpointsTargeted" })]
        public int enabled { get; set; }

        [BoundStatisticValue(new string[] { "disabled", "SepNotInventoried", "SelfManagedSepEndpoints" })]
        public int disabled { get; set; }

        /// <summary>
        /// Counts that are never set keep the int default of 0 and are still serialized.
        /// </summary>
        [BoundStatisticValue(new string[] { "malfunction" })]
        public int malfunction { get; set; }
        [BoundStatisticValue(new string[] { "notinstalled" })]
        public int notinstalled { get; set; }
        [BoundStatisticValue(new string[] { "notsupported" })]
        public int notsupported { get; set; }
        [BoundStatisticValue(new string[] { "notlicensed" })]
        public int notlicensed { get; set; }
        [BoundStatisticValue(new string[] { "unknown" })]
        public int unknown { get; set; }
        [BoundStatisticValue(new string[] { "other" })]
        public int other { get; set; }
    } 

    [System.CLSCompliant(false)]
    internal class TelemetryPayload
    {
        [BoundStatisticValue(new string[] { "product" }, 32, true)]
        public string product { get; set; }

        [BoundStatisticValue(new string[] { "instance_id" }, 255)]
        public string instance_id { get; set; }

        [BoundStatisticValue(new string[] { "domain_name" }, 255)]
        public string domain_name { get; set; }

        [BoundStatisticValue(new string[] { "date_collected" }, 10)]
        public string date_collected { get; set; }

        [BoundStatisticValue(new string[] { "period_days"})]
        public int period_days { get; set; }

        [BoundStatisticValue(new string[] { "product_version" }, 255)]
        public string product_version { get; set; }

        [BoundStatisticValue(new string[] { "site_id" }, 25)]
        public string site_id { get; set; }

        [BoundStatisticValue(new string[] { "chargeback_id" }, 2000)]
        public string chargeback_id { get; set; }

        /// <summary>
        /// These three collections are getter-only and created along with the payload, so they are
        /// never null and always appear in the JSON, empty or not.
        /// </summary>
        public NamedObjectList features { get;} = new NamedObjectList();

        public NamedObjectList licenses { get; } = new NamedObjectList();

        public StatisticValueObjectList details { get; } = new StatisticValueObjectList();

    }
}
