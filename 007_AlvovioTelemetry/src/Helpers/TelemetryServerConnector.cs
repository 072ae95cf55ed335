namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.Threading;

    /// <summary>
    /// Represents a connector for telemetry server.
    /// </summary>
    internal abstract class TelemetryServerConnector
    {
        /// <summary>
        /// Gets or sets the number of attempts to submit the data
        /// </summary>
        internal int Attempts { get; set; } = 3;

        /// <summary>
        /// Gets or sets the delay betweenn attempts to submit
        /// </summary>
        internal int RetryDelay { get; set; } = 10000;

        /// <summary>
        /// Receives a response from Telemetry server
        /// </summary>
        protected byte[] ResponseBuffer = new byte[2048];

        /// <summary>
        /// Sends the given data to telemetry server using the given URL.
        /// URL may contain all other sent data or only the URL to call (empty POST data).
        /// </summary>
        /// <param name="url">A telemetry server URL to send data to.</param>
        /// <param name="postData">A data to post. If POST data is empty only the URL will be called.</param>
        /// <param name="transferred">A number of bytes transferred during this operation.</param>
        internal abstract void TransferData(string url, string postData, out int transferred);

        internal virtual void Connect(string url)
        {            
        }
        internal bool SendData(string url, string postData, out int transferred)
        {
            // Makes at least one attempt even when Attempts is zero or negative.
            int attemptsCount = Math.Max(1, Attempts);
            bool result;
            int attempts = 0;
            transferred = 0;
            do
            {
                if (attempts > 0)
                {
                    // A RetryDelay of -1 means retry without waiting.
                    Thread.Sleep(RetryDelay == -1 ? 0 : RetryDelay);
                }
                try
                {
                    // Connect runs on every attempt, before TransferData.
                    Connect(url);
                    TransferData(url, postData, out transferred);
                    result = true;

                }
                catch (Exception e)
                {
                    Logger.Trace("An error has occurred when sending URL request to telemetry server.");
                    Logger.Report("Sending URL request to telemetry server:", e);
                    result = false;
                }
            } while (!result && ++attempts < attemptsCount);


            if (!result)
            {
                Logger.Trace("Sending request using URL {0} failed after {1} attempt(s)", url, attemptsCount);
            }

            // attempts counts the earlier failures, so this is logged only after two or more
            // failed attempts.
            if (result && attempts > 1)
            {
                Logger.Trace("Successfully sent request using URL {0} on attempt #{1}", url, attempts);
            }

            return result;
        }
    }
}
