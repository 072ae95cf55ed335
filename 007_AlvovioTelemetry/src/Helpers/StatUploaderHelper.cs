namespace Alvovio.Telemetry.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Net.Cache;
    using System.Text;
    using System.Threading;

    using Microsoft.Win32;

    using Brareza.NS;
    using Brareza.NS.DataAccessLayer;
    using Brareza.NS.ItemManagement;
    using Brareza.Diagnostics.Logging;

    using Telemetry.DAL;
    using Telemetry.Items;
    using Telemetry.Summarization;
    using Telemetry.Interfaces;

    /// <summary>
    /// Some helping functions for statistics upload.
    /// </summary>
    internal static class StatUploaderHelper
    {
        #region Send Over Wire Registry values
        /// <summary>
        /// Path to Registry subkey.
        /// </summary>
        public const string SendOverWireRegistryValuePath = "Software\\Brareza\\Telemetry";

        /// <summary>
        /// Name of the registry value that determines whether statistics are sent over the wire.
        /// 0 (zero) - Not enabled.
        /// any non-zero value - enabled.
        /// </summary>
        public const string SendOverWireRegistryValueName = "LockdownBySetup";
        #endregion


        /// <summary>
        /// Format of report we can send.
        /// </summary>
        internal enum ReportingFormat
        {
            /// <summary>
            /// Send report as URLs using HTTP POST.
            /// </summary>
            ReportFormatUrl = 0x01,

            /// <summary>
            /// Send report as files with XMLs inside.
            /// </summary>
            ReportFormatZippedXml = 0x02
        }

        /// <summary>
        /// Flag values that can be combined; ReportAllValues is 0x07.
        /// </summary>
        [Flags]
        internal enum ReportingOptions
        {
            ReportErrorValues = 0x01,
            ReportUnavailableValues = 0x02,
            ReportAvailableValues = 0x04,

            ReportAllValues = ReportErrorValues | ReportUnavailableValues | ReportAvailableValues
        }

        internal static void DeleteAllStatisticsSamples()
        {
            // make sure that all statistics have sampled already, no statistics will be allowed to start sampling (locked)
            StatCollector.WaitUntilNoStatistcsCollectionsAreInSampling();

            // now delete all statistics samples from database
            DataAccessLayer<StatisticsSamples>.Instance.DeleteAll();

            Logger.Trace("All statistics samples are deleted");
        }

        #region Sending formatted requests and files to a given URL (URL/File)

        #region Sending Url requests
        /// <summary>
        /// Sends the url request and swallow response.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="postData">The postData.</param>
        /// <param name="attemptsCount">Maximum number of attempts.</param>
        /// <param name="delayBetweenRetriesMs">Number of milliseconds to wait between two attempts.</param>
        /// <param name="buffer">Buffer to store response to</param>
        /// <param name="incurredTrafficBytes">Receives the amount of bytes transferred to server</param>
        /// <returns></returns>
        private static bool SendUrlRequestAndSwallowResponse(string url, string postData, int attemptsCount, int delayBetweenRetriesMs, byte[] buffer, out int incurredTrafficBytes)
        {
            // Makes at least one attempt even when the count is zero or negative.
            attemptsCount = Math.Max(1, attemptsCount);
            bool result;
            int attempts = 0;
            incurredTrafficBytes = 0;
            do
            {
                if (attempts > 0)
                {
                    // Waits only before a retry, never before the first attempt. A delay of -1
                    // means no wait.
                    Thread.Sleep(delayBetweenRetriesMs == -1 ? 0 : delayBetweenRetriesMs);
                }
                try
                {
                    var request = WebRequest.Create(url);
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                    request.Proxy = Brareza.NS.Configuration.Core.GetDefaultProxy();

                    if (!string.IsNullOrEmpty(postData))
                    {
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";

                        // write POST data to request's stream
                        using (var dataStream = request.GetRequestStream())
                        {
                            var dataBytes = Encoding.UTF8.GetBytes(postData);
                            dataStream.Write(dataBytes, 0, dataBytes.Length);
                            // Counts only the body bytes, and the count keeps adding up across
                            // retries.
                            incurredTrafficBytes += dataBytes.Length;
                        }
                    }

                    // read response from web server
                    using (var stream = request.GetResponse().GetResponseStream())
                    {
                        do
                        {
                            // read whole response, we're no interested in servers responses
                        } while (stream.Read(buffer, 0, buffer.Length) > 0);
                    }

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

            // Since attempts counts earlier failures, this message is logged only when at least
            // two attempts failed first, and the attempt number it prints is one less than the
            // attempt that succeeded.
            if (result && attempts > 1)
            {
                Logger.Trace("Successfully sent request using URL {0} on attempt #{1}", url, attempts);
            }

            return result;
        }

        /// <summary>
        /// Sends the url request to telemetry server and set response to return value.
        /// URL may contain all other sent data or only the URL to call (empty POST data).
        /// </summary>
        /// <param name="telemetryServerUrl">A telemetry server URL to send data to.</param>
        /// <param name="utcTimestamp">A Universal time stamp for which the report is uploaded.</param>
        /// <param name="installationId">Installation id of product that reports statistics.</param>
        /// <param name="values">Values to be send. Null value defines end of transmission.</param>
        /// <param name="options">A reporting options. These options define what can be sent to USER.</param>
        /// <param name="incurredTrafficBytes">Amount of bytes submitted to telemetry server.</param>
        /// <returns>True when data were successfully sent. Otherwise returns false.</returns>
        internal static bool ReportToTelemetryServer(string telemetryServerUrl, DateTime utcTimestamp, Guid installationId, List<IStatisticValue> values, ReportingOptions options, out int incurredTrafficBytes)
        {
            if (values == null) { throw new ArgumentNullException("values"); }
            incurredTrafficBytes = 0;
            // An empty list counts as a success, and nothing is sent.
            if (values.Count == 0)
            {
                return true;
            }

            // Any failed request makes the whole report fail, even if later requests succeed.
            bool result = false;
            bool anyFailed = false;
            var requestBuilder = new TelemetryServerJsonRequestBuilder(telemetryServerUrl, new TypedMetricManager(values));

            for (int i = 0; i < values.Count; i++)
            {
                var value = values[i];

                // Null entries are skipped. If the last entry is null, the last real value is
                // never marked as last.
                if (value == null)
                {
                    continue;
                }
                if (requestBuilder.Product != value.Product)
                {
                    requestBuilder.Product = value.Product;
                }

                // A rejected value is offered again on the next pass. AddStatisticValue only
                // rejects when it has made the request ready, so this cannot loop without sending
                // in between.
                if (!requestBuilder.AddStatisticValue(value, i == values.Count - 1))
                {
                    i--;
                }

                if (requestBuilder.IsUrlReady)
                {
                    string url, urlPostData;
                    url = requestBuilder.GetUrl(out urlPostData);

                    // The whole payload is written to the event log at verbose level.
                    EventLog.ReportVerbose("Sending telemetry data: " + urlPostData);

                    int transferred;
                    result = requestBuilder.TelemetryConnector.SendData(url, urlPostData, out transferred);
                    anyFailed |= !result;
                    incurredTrafficBytes += transferred;
                    requestBuilder.Reset();
                }
            }

            return result && !anyFailed;

        }

        /// <summary>
        /// Determines if Report to telemetry server option is enabled.
        /// </summary>
        /// <returns><c>true</c> if it is enabled; otherwise <c>false</c></returns>
        private static bool IsTransmissionEnabled()
        {
            bool result = false;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SendOverWireRegistryValuePath, false))
                {
                    if (key != null)
                    {
                        // The cast assumes the value is a DWORD; any other type throws and is
                        // handled below as "not enabled".
                        result = (int) key.GetValue(SendOverWireRegistryValueName, 0) != 0;
                    }
                }
            }
            catch (Exception e)
            {
                EventLog.ReportException(EventLog.SEVERITY_WARNING, "Exception when trying to determine if data needs to be reported to telemetry server (reading registry value '" + SendOverWireRegistryValuePath + '\\' + SendOverWireRegistryValueName + "'): ", e);
            }

            return result;
        }
        #endregion

        #region Sending file uploads
        /// <summary>
        /// Compresses the specified file.
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="incurredTrafficBytes">Receives the amount of bytes transferred to server</param>
        /// <returns></returns>
        public static string Compress(FileInfo fi, out int incurredTrafficBytes)
        {
            // Writes the archive next to the source file, overwriting any existing ".gz" file
            // there.
            var compFilePath = fi.FullName + ".gz";
            // Get the stream of the source file.
            using (FileStream inpFileStream = fi.OpenRead())
            {
                using (FileStream outFileStream = File.Create(compFilePath))
                {
                    // leaveOpen is true, so outFileStream can still be measured after the gzip
                    // stream is disposed and its final block flushed.
                    using (var compressStream = new GZipStream(outFileStream, CompressionMode.Compress, true))
                    {
                        inpFileStream.CopyTo(compressStream);
                    }
                    // Reports the compressed size, which is the number of bytes that gets
                    // uploaded. A file over 2 GB would overflow this cast.
                    incurredTrafficBytes = (int)outFileStream.Length;
                }
            }
            return compFilePath;
        }

        /// <summary>
        /// Sends the url request to telemetry server and set response to return value.
        /// URL may contain all other sent data or only the URL to call (empty POST data).
        /// </summary>
        /// <param name="telemetryServerUrl">A telemetry server URL to send data to.</param>
        /// <param name="fileName">A full file name to store report into.</param>
        /// <param name="incurredTrafficBytes">Receives the amount of bytes transferred to server</param>
        /// <returns>True when data were successfully sent. Otherwise returns false.</returns>
        internal static bool ReportFileToTelemetryServer(string telemetryServerUrl, string fileName, out int incurredTrafficBytes)
        {
            // Three attempts, ten seconds apart, with both values fixed here.
            int retries = 3;
            int retryDelay = 10000;
            var result = false;
            int attempts = 0;

            // In the environment recognised by this check, the upload is skipped and the method
            // returns false.
            if (Utils.CheckDomin())
            {
                Logger.Information("Its a test environment, no statistics will report to server.");
                incurredTrafficBytes = 0;
                return result;
            }

            do
            {
                if (attempts > 0)
                {
                    Thread.Sleep(retryDelay == -1 ? 0 : retryDelay);
                }
                try
                {
                    FileInfo fileInfo = new FileInfo(fileName);
                    // The file is compressed again on every attempt.
                    var zipFileName = Compress(fileInfo, out incurredTrafficBytes);
                    var Client = new WebClient();
                    byte[] reply = Client.UploadFile(telemetryServerUrl, zipFileName);
                    string s = System.Text.Encoding.ASCII.GetString(reply);
                    EventLog.ReportInfo("Telemetry data reported to telemetry server. Response: " + s);
                    result = true;

                }
                catch (Exception e)
                {
                    Logger.Trace("An error has occurred when sending URL request to telemetry server.");
                    Logger.Report("Sending URL request to telemetry server:", e);
                    incurredTrafficBytes = 0;
                }
                attempts++;
            } while (attempts < retries && result == false);


            if (!result)
            {
                Logger.Trace("Sending request using URL {0} failed after {1} attempt(s)", telemetryServerUrl, retries);
            }

            if (result && attempts > 1)
            {
                Logger.Trace("Successfully sent request using URL {0} on attempt #{1}", telemetryServerUrl, attempts);
            }

            return result;
        }
        #endregion

        #endregion
    }
}
