namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.Net;
    using System.Net.Cache;
    using System.Text;

    /// <summary>
    /// Represents the connector that posts JSON requests to telemetry server.
    /// </summary>
    internal class MinetiaTelemetryServerConnector : TelemetryServerConnector
    {
        /// <summary>
        /// Name of the request header that carries the client id.
        /// </summary>
        internal const string ClientIdHeader = "X-Client-Id";

        /// <summary>
        /// Gets or sets the id of the client (the first license serial) sent with every request.
        /// </summary>
        internal string ClientId { get; set; }

        /// <summary>
        /// Posts the given JSON data to telemetry server using the given URL.
        /// </summary>
        /// <param name="url">A telemetry server URL to send data to.</param>
        /// <param name="postData">The JSON data to post.</param>
        /// <param name="transferred">A number of bytes transferred during this operation.</param>
        internal override void TransferData(string url, string postData, out int transferred)
        {
            transferred = 0;
            try
            {
                var request = WebRequest.Create(url);
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                request.Proxy = Brareza.NS.Configuration.Core.GetDefaultProxy();
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                if (!string.IsNullOrEmpty(ClientId))
                {
                    request.Headers[ClientIdHeader] = ClientId;
                }

                // write JSON data to request's stream
                using (var dataStream = request.GetRequestStream())
                {
                    var dataBytes = Encoding.UTF8.GetBytes(postData ?? string.Empty);
                    dataStream.Write(dataBytes, 0, dataBytes.Length);
                    transferred += dataBytes.Length;
                }

                // read response from web server
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    do
                    {
                        // read whole response, we're no interested in servers responses
                    } while (stream.Read(ResponseBuffer, 0, ResponseBuffer.Length) > 0);
                }
            }
            catch (Exception e)
            {
                Logger.Report("Data transfer to telemetry server failed:", e);
                throw;
            }
        }
    }
}
