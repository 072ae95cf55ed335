/*
 * Builds one JSON payload per request for the telemetry server, on top of RequestBuilder's
 * size-limited batching. Starting a data set requires a license serial and creates a
 * TelemetryPayload. That payload is filled with typed product, feature and license metrics plus a
 * submission id, and its JSON is written into PostData so the header counts toward the size limit.
 * Each later value is added to the payload's details, while PostData grows only by a same-length
 * run of asterisks as a size estimate. Ending the data set replaces that estimate with the real
 * serialized payload.
 */
namespace Alvovio.Telemetry.Helpers
{
    using Brareza.NS.Exceptions;
    using Brareza.Diagnostics.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Script.Serialization;
    using Telemetry.Interfaces;
    using Telemetry.Summarization;

    /// <summary>
    /// Represents the request builder.
    /// </summary>
    internal class TelemetryServerJsonRequestBuilder : RequestBuilder
    {
        private readonly TypedMetricManager _manager;

        private JavaScriptSerializer JsonSerializer { get; } = new JavaScriptSerializer();

        private TelemetryPayload PayLoad { get; set; }

        /// <summary>
        /// Registers the converters that give the list wrappers their JSON shape.
        /// </summary>
        public TelemetryServerJsonRequestBuilder(string telemetryServerUrl, TypedMetricManager manager)
        {
            _manager = manager;
            TelemetryServerUrl = telemetryServerUrl;
            TelemetryConnector = new MinetiaTelemetryServerConnector();
            JsonSerializer.RegisterConverters(new JavaScriptConverter[]{ new StatisticValueListConverter(), new NamedObjectListConverter(), new StatisticValueObjectListConverter()});
        }

        /// <summary>
        /// Returns an empty string for failed values and for values the manager already places in
        /// typed sections. Nothing is appended for them, but AddStatisticValue still reports
        /// success.
        /// </summary>
        protected override string AppendStatistic(IStatisticValue value)
        {
            if (value.Status != StatisticValueStatus.Success)
            {
                return string.Empty;
            }

            if (_manager != null && _manager.BelongsToTypedStat(value.StatisticId))
            {
                return string.Empty;
            }

            int length;
            // Only the length is used here; the returned dictionary is discarded.
            JsonConverterHelper.SerializeValue(value, out length);

            // The value joins details only while the estimate stays below MaxRequestLength, which
            // is 0x7fff unless overridden.
            if (PostData.Length + length < MaxRequestLength)
            {
                PayLoad.details.objectList.Add(value);
            }
            var o = "";

            // The value will be added later for the JSON format, here we forward the interface to
            // get the length. This will be added later
            o = new string('*',length);
            return o;
        }

        protected override void EndNewDataSet()
        {
            // Swaps the header JSON and asterisk placeholders for the final serialized payload
            // that GetUrl returns.
            PostData.Clear();

            PostData.Append(JsonSerializer.Serialize(PayLoad));
        }

        protected override void StartNewDataSet()
        {
            AppendStandardHeader();
        }

        /// <summary>
        /// Creates one target per value through instantiate and lets
        /// TypedMetricManager.InitializeObject fill it. All stops at the first value that fails and
        /// returns false, while an empty collection counts as success.
        /// </summary>
        private static bool FillPayloadSection(List<List<IStatisticValue>> collection, Func<object> instantiate)
        {
            if (!collection.Any())
            {
                return true;
            }

            return
                collection.SelectMany(dataSet => dataSet)
                .All(value => TypedMetricManager.InitializeObject(instantiate.Invoke(), value));
        }

        private void AppendStandardHeader()
        {

            //Get the serials, make sure we are licensed.

            var licensed = false;
            String serial;

            if (_manager != null)
            {
                var licenseSerials = _manager.GetLicenseSerials();

                if (licenseSerials.Any())
                {
                    foreach (var metric in licenseSerials.Where(metric => metric.NamedValues.Any()))
                    {
                        // Takes the first named value whose name ends with license_serial and uses
                        // it as the connector's client id. The cast holds because the constructor
                        // sets a MinetiaTelemetryServerConnector.
                        var firstSerialValue = metric.NamedValues.FirstOrDefault(x => x.Name.EndsWith("license_serial"));

                        if (firstSerialValue != null)
                        {
                            licensed = true;
                            serial = firstSerialValue.Value;
                            ((MinetiaTelemetryServerConnector)TelemetryConnector).ClientId = serial;
                            break;
                        }
                    }
                }
            }
            // This check is also reached when the manager is null, which keeps the later _manager
            // calls from running on null.
            if (!licensed) throw new InvalidOperationException("Product is not licensed. Telemetry upload is blocked.");

            PayLoad = new TelemetryPayload();

            // Only the first product data set is used, and instantiate returns the same PayLoad
            // each time, so all product values fill the top-level fields. Indexing [0] throws if
            // no product data set exists.
            if (!FillPayloadSection(new List<List<IStatisticValue>>() { _manager.GetTypedDataSets(TypedMetric.Product)[0] }, () => PayLoad))
            {
                throw new AeXInvalidOperationException("Product information can't be located in metrics.");
            }

            // Each feature value gets its own FeatureSection, which is added to the list before it
            // is filled.
            if (!FillPayloadSection(_manager.GetTypedDataSets(TypedMetric.Feature), () => { var n = new FeatureSection(); PayLoad.features.objectList.Add(n); return n; }))
            {
                throw new AeXInvalidOperationException("Features information can't be located in metrics.");
            }


            if (!FillPayloadSection(_manager.GetTypedDataSets(TypedMetric.License), () => { var n = new LicenseSection(); PayLoad.licenses.objectList.Add(n); return n; }))
            {
                throw new AeXInvalidOperationException("License information can't be located in metrics.");
            }

            // Every payload from this builder carries the same submission id, BuilderSessionId
            // written as 32 hex digits without hyphens, so all requests of one report share it.
            PayLoad.details.objectList.Add(
                new Summarization.StatisticValue(
                    SubmissionId,
                    Product,
                    Guid.Empty,
                    new List<NamedValue>() {
                        new NamedValue () 
                        {
                            Name = SubmissionId,
                            Value = BuilderSessionId.ToString("N")
                        }
                    },
                Guid.Empty
            ));

            // Written now so that AddStatisticValue's length check includes the header size.
            var PostString = JsonSerializer.Serialize(PayLoad);
            PostData.Append(PostString);
            return;
        }
    }
}
