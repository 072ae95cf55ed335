namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.Text;
    using Brareza.NS;
    using Brareza.NS.Exceptions;
    using Telemetry.Interfaces;

    /// <summary>
    /// Represents the request builder.
    /// </summary>
    internal abstract class RequestBuilder
    {
        /// <summary>
        /// Name of a statistic that must be appended to URL for telemetry server.
        /// It identifies the session for which the data are send.
        /// </summary>
        protected const string SubmissionId = "submission_id";

        /// <summary>
        /// Storage for where values are accumulated into one URL.
        /// </summary>
        protected StringBuilder PostData { get; } = new StringBuilder();

        /// <summary>
        /// Gets the telemetry server connector.
        /// </summary>
        /// <value>
        /// The telemetry connector.
        /// </value>
        public TelemetryServerConnector TelemetryConnector { get; protected set; }

        /// <summary>
        /// Gets a session id of current <code>RequestBuilder</code>.
        /// </summary>
        public Guid BuilderSessionId { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets the new maximum request length.
        /// </summary>
        protected virtual int MaxRequestLength => 0x7fff;

        /// <summary>
        /// Gets or sets the a reporting options that defines what data will be reported to USER.
        /// </summary>
        protected StatUploaderHelper.ReportingOptions ReportingOptions { get; set; }
            = StatUploaderHelper.ReportingOptions.ReportAllValues;

        /// <summary>
        /// Gets number of lines added into currently built URL.
        /// </summary>
        protected int AddedLinesCnt { get; set; }

        /// <summary>
        /// Gets a product name for which the URL is built
        /// </summary>
        private string _product;
        /// <summary>
        /// Gets an URL to telemetry server.
        /// </summary>
        protected string TelemetryServerUrl { get; set; }

        /// <summary>
        /// Gets an installation id for which the telemetry server URL is built.
        /// </summary>
        protected Guid InstallationId { get; set; }

        /// <summary>
        /// Gets a desired product for which the URL is build.
        /// Setting different product in an ongoing session returns False if any value of previous product was appended.
        /// </summary>
        public string Product
        {
            get { return _product; }
            set
            {
                // Changing the product while data is pending closes the current request, so one
                // request never mixes data from two products.
                if (_product != value && PostData.Length > 0)
                {
                    IsUrlReady = true;
                    EndNewDataSet();
                }
                _product = value;
            }
        }

        /// <summary>
        /// Returns telemetry server url to which all appended statistic values are uploaded.
        /// </summary>
        /// <returns>URL to which all appended statistic values should be sent.</returns>
        public virtual string GetUrl(out string postData)
        {
            // Returns null for both the URL and the post data until the request has been marked
            // ready.
            if(IsUrlReady)
            {
                postData = PostData.ToString();
                return TelemetryServerUrl;
            }

            postData = null;
            return null;
        }

        /// <summary>
        /// Adds the statistic value into current URL.
        /// </summary>
        /// <param name="value">Statistic to add.</param>
        /// <param name="lastValue">if set to <c>true</c> [last value].</param>
        /// <returns>Boolean value defining if item is added into URL.</returns>
        /// <exception cref="AeXInvalidOperationException">Is thrown if first value in URL is longer than maximum URL length</exception>
        public bool AddStatisticValue(IStatisticValue value, bool lastValue)
        {
            // Returns false once the request is ready, so the caller must send and Reset before
            // adding more values.
            if (value == null || IsUrlReady)
            {
                return false;
            }

            var isPostEmpty = PostData.Length == 0;

            // start new section
            if (isPostEmpty)
            {
                AddedLinesCnt = 0;
                // Every request begins with the header section supplied by the derived class.
                StartNewDataSet();
            }

            var statisticToSend = AppendStatistic(value);

            // A value that does not fit closes the current request and returns false, so the
            // caller offers the same value again after Reset. The check runs after the header is
            // written, so it counts the header's length too.
            if (PostData.Length + statisticToSend.Length > MaxRequestLength)
            {
                if (isPostEmpty)
                {
                    // The request was empty before this value, so the value can never fit, and
                    // retrying it would loop forever.
                    throw new AeXInvalidOperationException("Value '" + value.Name + "' causes too long URL");
                }
                IsUrlReady = true;
                EndNewDataSet();
                return false;
            }

            if (!string.IsNullOrEmpty(statisticToSend))
            {
                AppendLine(statisticToSend);
            }

            if (lastValue)
            {
                IsUrlReady = true;
                EndNewDataSet();
            }

            return true;
        }

        protected abstract string AppendStatistic(IStatisticValue value);

        protected abstract void StartNewDataSet();

        protected virtual void EndNewDataSet()
        {
        }

        protected virtual void AppendLine(string line)
        {
            PostData.Append(line);
            AddedLinesCnt++;
        }

        /// <summary>
        /// Enforce the URL to be ready.
        /// </summary>
        public bool IsUrlReady { get; protected set; } = false;

        /// <summary>
        /// Clears the ready flag and the buffered data. Product is kept as it is.
        /// </summary>
        internal void Reset()
        {
            IsUrlReady = false;
            if (PostData.Length > 0)
            {
                PostData.Remove(0, PostData.Length);
            }
        }
    }
}
