namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Net;
    using System.Net.Cache;

    using Brareza.NS;
    using Brareza.NS.Configuration;

    /// <summary>
    /// Represents the connector for telemetry server.
    /// </summary>
    internal class LegacyTelemetryServerConnector : TelemetryServerConnector
    {
        /// <summary>
        /// Sends the given data to telemetry server using the given URL.
        /// URL may contain all other sent data or only the URL to call (empty POST data).
        /// </summary>
        /// <param name="url">A telemetry server URL to send data to.</param>
        /// <param name="postData">A data to post. If POST data is empty only the URL will be called.</param>
        /// <param name="transferred">A number of bytes transferred during this operation.</param>
        internal override void TransferData(string url, string postData, out int transferred)
        {
            // Reports only the bytes of the request body; the response bytes are not counted.
            transferred = 0;
            try
            {
                var request = WebRequest.Create(url);
                // Bypasses caching so that every report actually reaches the server.
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                request.Proxy = Brareza.NS.Configuration.Core.GetDefaultProxy();

                // With no post data the request stays a plain call to the URL.
                if (!string.IsNullOrEmpty(postData))
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";

                    // write POST data to request's stream
                    using (var dataStream = request.GetRequestStream())
                    {
                        var dataBytes = Encoding.UTF8.GetBytes(postData);
                        dataStream.Write(dataBytes, 0, dataBytes.Length);
                        transferred += dataBytes.Length;
                    }
                }

                // read response from web server
                using (var stream = request.GetResponse().GetResponseStream())
                {
                    // The response is read to the end and thrown away, reusing the shared
                    // ResponseBuffer.
                    do
                    {
                        // read whole response, we're no interested in servers responses
                    } while (stream.Read(ResponseBuffer, 0, ResponseBuffer.Length) > 0);
                }
            }
            catch (Exception e)
            {
                Logger.Report("Data transfer to telemetry server failed:", e);
                // Rethrows so that SendData in the base class can count this as a failed attempt
                // and retry.
                throw;
            }
        }
    }
}
