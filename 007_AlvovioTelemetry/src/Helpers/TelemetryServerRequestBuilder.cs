/*
 * Builds the URL-encoded POST body for the telemetry server on top of the RequestBuilder base.
 * StartNewDataSet writes the header fields. AppendStatistic returns one '&name=value' fragment per
 * statistic, filtered by the ReportingOptions flags. Unavailable and error values are replaced by
 * fixed marker text, held in two lazily created static lists shared by all instances. The
 * constructor stores the installation id, timestamp, URL and options, and it assigns a
 * LegacyTelemetryServerConnector.
 */
using Brareza.NS;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Alvovio.Telemetry.Helpers
{
    /// <summary>
    /// TelemetryServerRequestBuilder is a RequestBuilder that prepares POST headers
    /// compliant with Telemetry Server expectations.
    /// </summary>
    internal class TelemetryServerRequestBuilder : RequestBuilder
    {
        private const string VALUE_UNAVAILABLE = "<NA>";
        private const string VALUE_ERROR = "<ERR>";

        private DateTime m_utcTimestamp;
        /// <summary>
        /// Both lists are built on first use and shared by all instances. Each holds a single
        /// unnamed entry, so AppendStatistic writes just '&amp;Name=&lt;NA&gt;' or
        /// '&amp;Name=&lt;ERR&gt;'.
        /// </summary>
        private static System.Collections.Generic.List<NamedValue> valueUnavailable;
        private static System.Collections.Generic.List<NamedValue> valueError;

        public TelemetryServerRequestBuilder(Guid installationId, DateTime utcTimestamp, string telemetryServerUrl, StatUploaderHelper.ReportingOptions options)
        {
            if (string.IsNullOrEmpty(telemetryServerUrl))
            {
                // A null or empty URL is rejected before any field is set.
                throw new ArgumentException("telemetryServerUrl");
            }
            this.InstallationId = installationId;

            m_utcTimestamp = utcTimestamp;
            this.TelemetryServerUrl = telemetryServerUrl;
            this.ReportingOptions = options;
            this.TelemetryConnector = new LegacyTelemetryServerConnector();
        }

        protected override string AppendStatistic(Interfaces.IStatisticValue value)
        {
            System.Collections.Generic.List<NamedValue> namedValues;
            if (value.Status == Interfaces.ValueStatus.Unavailable)
            {
                // A status whose ReportingOptions flag is cleared is dropped as an empty fragment.
                // The same test is repeated for error and available values with their own flags.
                if ((ReportingOptions & StatUploaderHelper.ReportingOptions.ReportUnavailableValues) == 0)
                {
                    return string.Empty;
                }

                if (valueUnavailable == null)
                {
                    valueUnavailable = new List<NamedValue>();
                    valueUnavailable.Add(new NamedValue { Name = string.Empty, Value = VALUE_UNAVAILABLE });
                }

                namedValues = valueUnavailable;
            }

            else if (value.Status == Interfaces.ValueStatus.Error)
            {
                if ((ReportingOptions & StatUploaderHelper.ReportingOptions.ReportErrorValues) == 0)
                {
                    return string.Empty;
                }

                if (valueError == null)
                {
                    valueError = new List<NamedValue>();
                    valueError.Add(new NamedValue { Name = string.Empty, Value = VALUE_ERROR });                
                }

                namedValues = valueError;
            }
            else
            {
                if ((ReportingOptions & StatUploaderHelper.ReportingOptions.ReportAvailableValues) == 0)
                {
                    return string.Empty;
                }
                // A null NamedValues list is treated as empty. It then takes the multi-value
                // branch below, which loops zero times and yields an empty string.
                namedValues = value.NamedValues ?? new List<NamedValue>();
            }

            string resultString = string.Empty;
            // A single entry is written as '&Name=Value', and the entry's own name is ignored.
            // With several entries, each becomes '&Name' + NAME_SEPARATOR + entryName + '=value'.
            // For example, statistic 'Os' with one value 'Win' gives '&Os=Win', and with entries
            // a=1 and b=2 it gives two fragments, one per entry. Null names and values are written
            // as empty text.
            if (namedValues.Count == 1)
            {
                resultString = resultString + "&" + System.Web.HttpUtility.UrlEncode(value.Name) + "=" + System.Web.HttpUtility.UrlEncode(namedValues[0].Value ?? string.Empty);
            }
            else
            {
                foreach (NamedValue namedValue in namedValues)
                {
                    resultString = resultString + "&" + System.Web.HttpUtility.UrlEncode(value.Name) + Statistic.NAME_SEPARATOR + System.Web.HttpUtility.UrlEncode(namedValue.Name ?? string.Empty) + "=" + System.Web.HttpUtility.UrlEncode(namedValue.Value ?? string.Empty);
                }
            }

            return resultString;
        }

        protected override void StartNewDataSet()
        {
            // Product must be set before a data set starts, because the header below needs it.
            if (string.IsNullOrEmpty(this.Product))
            {
                throw new Brareza.NS.Exceptions.AeXInvalidOperationException("Product property is not set to valid value (should be non-empty string)");
            }

            // Version defaults to 'test'. It is replaced by the version of a referenced assembly
            // named Alvovio.MobileManagement when one is found. Any reflection failure is
            // swallowed and leaves the default.
            string version = "test";
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyName[] references = assembly.GetReferencedAssemblies();

                foreach (AssemblyName name in references)
                {
                    if (name.Name.Equals("Alvovio.MobileManagement"))
                    {
                        version = name.Version.ToString();
                    }
                }
            }
            catch
            {
            }
            
            // The header holds product, version, the lowercase installation id, error fixed at 0,
            // a bare 'ping' flag and the timestamp in the sortable 's' format
            // (yyyy-MM-ddTHH:mm:ss). Fragments from AppendStatistic start with '&', so they append
            // directly after this text.
            this.PostData.AppendFormat(
                "product={0}&version={1}&module={2}&error={3}&ping&time={4}", 
                this.Product,
                version,
                this.InstallationId.ToString().ToLower(),
                "0",
                this.m_utcTimestamp.ToString("s"));
        }

    }
}
