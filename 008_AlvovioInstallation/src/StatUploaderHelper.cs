/*
 * Sends collected statistic values and statistic files to a telemetry server over HTTP, but only
 * when a registry value under HKLM turns sending on. ReportToTelemetryServer feeds values one at a
 * time into the nested builder, which packs them into form-encoded POST bodies. A new body starts
 * when the product changes or the length cap would be passed. Each finished body goes through
 * SendUrlRequestAndSwallowResponse, which retries and applies proxy settings through
 * InitializeUserProxyInfo. ReportFileToTelemetryServer instead gzips a file with Compress and
 * uploads it with retries, and RenameAndSaveFile keeps a timestamped copy and removes the original
 * and its .gz. Delivery failures are logged and returned as false rather than thrown.
 */
#region Directives
#region .Net Directives
using System;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
#endregion
#region Alvovio Directives
using Alvovio.Installation.Logging;
using System.Threading;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Helpers;
using Alvovio.Telemetry.Interfaces;
#endregion
#endregion

namespace Alvovio.Installation
{
    static class StatUploaderHelper
    {
        #region Enums
        internal enum ReportingFormat
        {
            ReportFormatUrl = 0x0001,
            ReportFormatZippedXml = 0x0002,
        }

        /// <summary>
        /// Flags that choose which value statuses GetUrlParams puts into a post; a value whose
        /// status bit is clear is left out, and ReportAllValues sends all three.
        /// </summary>
        [Flags]
        internal enum ReportingOptions
        {
            ReportErrorValues = 0x0001,
            ReportUnavailableValues = 0x0002,
            ReportAvailableValues = 0x0004,
            ReportAllValues = ReportErrorValues | ReportUnavailableValues | ReportAvailableValues
        }

        #endregion

        #region Constants

        /// <summary>
        /// HKLM subkey and value read by IsTransmissionEnabled; a non-zero value turns sending on,
        /// and a missing key or value keeps it off.
        /// </summary>
        public const string SendOverWireRegistryValuePath = @"Software\Brareza\Telemetry";
        public const string SendOverWireRegistryValueName = "LockdownBySetup";

        #endregion

        #region Private Methods
        /// <summary>
        /// Sends one request and reads the whole response only to drain it, trying up to
        /// attemptsCount times. Returns true on the first attempt that completes without an
        /// exception. incurredTrafficBytes sums the POST body bytes written over all attempts, so a
        /// body written before a failed response is counted again on each retry; response bytes are
        /// not counted.
        /// </summary>
        private static bool SendUrlRequestAndSwallowResponse(string url, string postData,
            int attemptsCount, int delayBetweenRetriesMs, byte[] buffer, out int incurredTrafficBytes, ProxySettings overrideProxySettings)
        {
            // A zero or negative count still makes one attempt; for example, attemptsCount 0
            // becomes 1.
            attemptsCount = Math.Max(1, attemptsCount);
            bool success = false;
            int attempt = 0;
            incurredTrafficBytes = 0;
            do
            {
                // There is no wait before the first attempt, and a delay of -1 is treated as no
                // wait.
                if (attempt > 0)
                {
                    // delay between retries
                    Thread.Sleep(delayBetweenRetriesMs == -1 ? 0 : delayBetweenRetriesMs);
                }

                try
                {
                    // A fresh request is built for each attempt, since an HttpWebRequest cannot be
                    // sent twice; the no-cache policy keeps the local cache from serving or
                    // storing the response.
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    httpWebRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                    // Get proxy settings from WinINet
                    InitializeUserProxyInfo(ref httpWebRequest, overrideProxySettings);

                    // With no post data the request stays a GET, the default method, and no
                    // traffic is counted.
                    if (String.IsNullOrEmpty(postData) == false)
                    {
                        httpWebRequest.Method = "POST";
                        httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                        using (Stream requestStream = httpWebRequest.GetRequestStream())
                        {
                            // The count is the UTF-8 length of the form body only, not the
                            // headers.
                            byte[] requestData = Encoding.UTF8.GetBytes(postData);
                            requestStream.Write(requestData, 0, requestData.Length);
                            incurredTrafficBytes += requestData.Length;
                        }
                    }
                    using (Stream responseStream = httpWebRequest.GetResponse().GetResponseStream())
                    {
                        // The caller shares buffer across requests; its contents are overwritten
                        // and ignored, and only reading to the end matters.
                        while (responseStream.Read(buffer, 0, buffer.Length) > 0)
                        {
                            // do nothing, just swallow response
                        }
                    }

                    success = true;
                }
                catch (Exception e)
                {
                    LogActivity.ReportException("An error has occurred when sending URL request to telemetry server.", e);
                    // swallow all exceptions since failure to deliver telemetry data shouldn't
                    // be processed by the callee
                }
                // On success, break leaves the loop before the while condition increments attempt,
                // so attempt holds the zero-based index of the successful try.
                if (success)
                {
                    break;
                }
            } while (++attempt < attemptsCount);

            if (success == false)
            {
                LogActivity.ReportInfo(String.Format("Sending request using URL {0} failed after {1} attempt(s)", url, attemptsCount));
            }
            if (success && attempt > 1)
            {
                LogActivity.ReportInfo(String.Format("Successfully sent request using URL {0} on attempt #{1}", url, attempt));
            }

            return success;
        }
        #endregion

        #region Proxy Methods
        /// <summary>
        /// Sets httpWebRequest.Proxy from overrideProxySettings, or from ProxySettings.Load() when
        /// no override is given. Returns false, leaving the request's proxy untouched, when no
        /// settings load or when manual settings lack a server name; otherwise returns true.
        /// </summary>
        public static bool InitializeUserProxyInfo(ref HttpWebRequest httpWebRequest, ProxySettings overrideProxySettings)
        {
            ProxySettings settings = null;
            if (overrideProxySettings != null)
            {
                settings = overrideProxySettings;
            }
            else
            {
                settings = ProxySettings.Load();
                if (settings == null)
                {
                    return false;
                }
            }

            if (!settings.AutoDetect)
            {
                WebProxy webProxy = new WebProxy();
                string protocol = String.Empty;
                // The scheme is https whenever the request URL string contains "https" anywhere,
                // otherwise http.
                if (httpWebRequest.RequestUri.OriginalString.Contains("https"))
                {
                    protocol = "https://";
                }
                else 
                {
                    protocol = "http://";
                }
                if (String.IsNullOrEmpty(settings.ServerName))
                {
                    return false;
                }
                webProxy.Address = new Uri(protocol + settings.ServerName + ":" + settings.Port.ToString("G", System.Globalization.CultureInfo.CurrentCulture.NumberFormat));
                string user = settings.UserName;
                string domain = String.Empty;
                // user starts as the full configured name and domain as empty; Utils.ParseUserName
                // may replace both before the credential is built.
                Utils.ParseUserName(settings.UserName, ref domain, ref user);

                if (settings.Password != null)
                {
                    // The SecureString is copied into an unmanaged BSTR only long enough to build
                    // the credential, then zeroed and freed in finally even if construction
                    // throws.
                    IntPtr unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(settings.Password);
                    try
                    {
                        webProxy.Credentials = new NetworkCredential(user, System.Runtime.InteropServices.Marshal.PtrToStringUni(unmanagedString), domain);
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(unmanagedString);
                    }
                }
                else
                {
                    // Without a password, the user and domain are still set, with an empty
                    // password.
                    webProxy.Credentials = new NetworkCredential(user, String.Empty, domain);
                }

                // The proxy is assigned only when the target URI is not on its bypass list;
                // otherwise the request keeps its existing proxy.
                if (!webProxy.IsBypassed(httpWebRequest.RequestUri))
                {
                    httpWebRequest.Proxy = webProxy;
                }
            }
            else
            {
                // Auto-detect: the default web proxy is used, with credentials taken from the same
                // settings as the manual branch.
                httpWebRequest.Proxy = WebRequest.DefaultWebProxy;
                string user = settings.UserName;
                string domain = String.Empty;
                Utils.ParseUserName(settings.UserName, ref domain, ref user);
                
                if (settings.Password != null)
                {
                    IntPtr unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(settings.Password);
                    try
                    {
                        httpWebRequest.Proxy.Credentials = new NetworkCredential(user, System.Runtime.InteropServices.Marshal.PtrToStringUni(unmanagedString), domain);
                    }
                    finally
                    {
                        System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(unmanagedString);
                    }
                }
                else
                {
                    httpWebRequest.Proxy.Credentials = new NetworkCredential(user, String.Empty, domain);
                }
            }

            return true;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Splits values into form posts of at most MAX_DATA_LENGTH characters, starting a new post
        /// whenever the product changes. Returns true when there are no values or when at least one
        /// post was delivered, false when transmission is not enabled. Throws on a null list.
        /// </summary>
        internal static bool ReportToTelemetryServer(string telemetryServerUrl, DateTime utcTimestamp,
            Guid installationId, List<IStatisticValue> values, ReportingOptions options, out int incurredTrafficBytes, ProxySettings overrideProxySettings)
        {
            LogActivity.ReportInfo("ReportToTelemetryServer started");
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            // Set before the early returns, so the out value is 0 when nothing is sent.
            incurredTrafficBytes = 0;
            // get out of here if no values
            if (values.Count == 0)
            {
                return true;
            }
            // Nothing is sent unless the registry value enables it.
            if (IsTransmissionEnabled() == false)
            {
                LogActivity.ReportInfo("Telemetry data is not reported to telemetry server as non-production installation is detected.");
                return false;
            }

            bool success = false;
            // One 2048-byte buffer drains the responses of every request made in this call.
            byte[] buffer = new byte[2048];
            // create query string based upon url
            TelemetryServerRequestBuilder builder = new TelemetryServerRequestBuilder(installationId, utcTimestamp, telemetryServerUrl, options);
            // iterate through values
            for (int i = 0; i < values.Count; i++)
            {
                IStatisticValue value = values[i];
                if (value == null)
                {
                    // get out of here if value is null
                    continue;
                }
                // Changing the product on a builder that already holds data marks it ready, so the
                // next AddStatisticValue refuses the value and the pending post is sent first.
                if (builder.Product != value.Product)
                {
                    builder.Product = value.Product;
                }
                // A false return means the value was not taken; --i makes the loop offer the same
                // value again after the ready post is sent and the builder reset below. For
                // example, with A under product P and B under product Q, B switches the product
                // and is refused, the post holding A is sent, then B starts a new post under Q.
                if (builder.AddStatisticValue(value, i == values.Count - 1) == false)
                {
                    --i;
                }
                if (builder.IsUrlReady)
                {
                    
                    // build URL and send request
                    int currentRequestTraffic;
                    string postData;
                    string url = builder.GetUrl(out postData);
                   
                   LogActivity.ReportVerbose(string.Format("Sending telemetry data: {0}",postData));

                        
                    // Three attempts, 10 seconds apart; success stays true if any post was
                    // delivered, even when later posts fail.
                    if (SendUrlRequestAndSwallowResponse(url, postData, 3, 10000, buffer, out currentRequestTraffic, overrideProxySettings))
                    {
                        success = true;
                    }
                    // Adds this post's body bytes across all its attempts, whether delivered or
                    // not.
                    incurredTrafficBytes += currentRequestTraffic;

                    //reset builder
                    builder.Reset();
                }
            }

            LogActivity.ReportInfo("ReportToTelemetryServer finished");
            return success;
        }

        /// <summary>
        /// Reads the HKLM enabling value; any exception, such as a stored value that is not an
        /// integer, is logged as a warning and gives false.
        /// </summary>
        private static bool IsTransmissionEnabled()
        {
            bool requestEnabled = false;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SendOverWireRegistryValuePath, false))
                {
                    if (key != null)
                    {
                        // The default of 0 passed to GetValue means a missing value name disables
                        // sending.
                        requestEnabled = (((int)key.GetValue(SendOverWireRegistryValueName, 0)) != 0);
                    }
                }
            }
            catch (Exception exc)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, string.Format("Exception when trying to determine if data needs to be reported to telemetry server (reading registry value '{0}\\{1}'): ", 
                    SendOverWireRegistryValuePath, SendOverWireRegistryValueName), exc);
            }

            return requestEnabled;
        }

        #endregion

        // class to build URL for telemetry server request
        class TelemetryServerRequestBuilder
        {
            /// <summary>
            /// Cap, in characters, on one post body including its header; a value that would push
            /// the body past it goes into a new post.
            /// </summary>
            const int MAX_DATA_LENGTH = 32767;
            /// <summary>
            /// Placeholder sent as the value of a statistic whose status is Unavailable.
            /// </summary>
            const string VALUE_UNAVAILABLE = "<NA>";
            /// <summary>
            /// Placeholder sent as the value of a statistic whose status is Error.
            /// </summary>
            const string VALUE_ERROR = "<ERR>";

            string m_TelemetryServerUrl;
            /// <summary>
            /// Set once a post must be sent; while it is set, AddStatisticValue accepts nothing
            /// until Reset.
            /// </summary>
            bool m_isUrlReady = false;
            /// <summary>
            /// Product written into the header of the next post; changing it does not alter a
            /// header already in m_postData.
            /// </summary>
            string m_product;

            Guid m_installationId;
            DateTime m_utcTimestamp;
            ReportingOptions m_reportingOptions;

            public string Product
            {
                get { return m_product; }
                set
                {
                    // Only a change made while data is buffered ends the post; setting the first
                    // product on an empty builder does not.
                    if (m_product != value && m_postData.Length > 0)
                    {
                        m_isUrlReady = true;
                    }
                    m_product = value;
                }
            }
            
            /// <summary>
            /// A null or empty server URL throws. Product starts null and should be set before the
            /// first value, so that the header names it.
            /// </summary>
            public TelemetryServerRequestBuilder(Guid installationId, DateTime utcTimestamp, string telemetryServerUrl, ReportingOptions options)
            {
                if (String.IsNullOrEmpty(telemetryServerUrl))
                {
                    throw new ArgumentException("telemetryServerUrl");
                }
                m_installationId = installationId;
                m_utcTimestamp = utcTimestamp;
                m_TelemetryServerUrl = telemetryServerUrl;
                m_reportingOptions = options;
            }

            public bool IsUrlReady
            {
                get
                {
                    return m_isUrlReady;
                }
            }

            /// <summary>
            /// The server URL is returned unchanged, because all parameters travel in postData as
            /// the form body; both outputs are null while no post is ready.
            /// </summary>
            public string GetUrl(out string postData)
            {
                if (IsUrlReady)
                {
                    postData = m_postData.ToString();
                    return m_TelemetryServerUrl;
                }
                else
                {
                    postData = null;
                    return null;
                }
            }

            /// <summary>
            /// Single-entry lists created on first use and shared by all builders, holding the
            /// placeholder for unavailable and for error statistics.
            /// </summary>
            static List<NamedValue> valueUnavailable;
            static List<NamedValue> valueError;

            /// <summary>
            /// Turns one statistic into form parameters that begin with "&amp;", or returns an
            /// empty string when the options exclude its status. One entry gives "&amp;Name=value";
            /// several give one "&amp;Name__instance=value" per entry. For example, name "Disk"
            /// with entries C=10 and D=20 gives "&amp;Disk__C=10&amp;Disk__D=20". Names and values
            /// are URL-encoded; the separator is not.
            /// </summary>
            string GetUrlParams(IStatisticValue value)
            {
                List<NamedValue> values;
                if (value.Status == ValueStatus.Unavailable)
                {
                    if ((m_reportingOptions & ReportingOptions.ReportUnavailableValues) == 0)
                    {
                        return String.Empty;
                    }

                    if (valueUnavailable == null)
                    {
                        valueUnavailable = new List<NamedValue>();
                        valueUnavailable.Add(new NamedValue
                        {
                            Name = String.Empty,
                            Value = VALUE_UNAVAILABLE
                        });
                    }
                    values = valueUnavailable;
                }
                else if (value.Status == ValueStatus.Error)
                {
                    if ((m_reportingOptions & ReportingOptions.ReportErrorValues) == 0)
                    {
                        return String.Empty;
                    }

                    if (valueError == null)
                    {
                        valueError = new List<NamedValue>();
                        valueError.Add(new NamedValue
                        {
                            Name = String.Empty,
                            Value = VALUE_ERROR
                        });
                    }
                    values = valueError;
                }
                else // ValueStatus.Available
                {
                    if ((m_reportingOptions & ReportingOptions.ReportAvailableValues) == 0)
                    {
                        return String.Empty;
                    }

                    // A null list from another IStatisticValue implementation is treated as empty,
                    // which produces no parameters.
                    values = value.NamedValues ?? new List<NamedValue>();
                }

                string urlParams = String.Empty;
                // Unavailable and Error always take this branch through their one-entry lists; for
                // example, an unavailable "Disk" becomes "&Disk=" followed by the encoded "<NA>".
                if (values.Count == 1)
                {
                    urlParams += String.Format("&{0}={1}",
                        HttpUtility.UrlEncode(value.Name),
                        HttpUtility.UrlEncode(values[0].Value ?? String.Empty));
                }
                else // multiple named values
                {
                    foreach (var nv in values)
                    {
                        urlParams += String.Format("&{0}{1}{2}={3}",
                            HttpUtility.UrlEncode(value.Name),
                            Statistic.NAME_SEPARATOR,
                            HttpUtility.UrlEncode(nv.Name ?? String.Empty),
                            HttpUtility.UrlEncode(nv.Value ?? String.Empty));
                    }
                }

                return urlParams;
            }

            /// <summary>
            /// Form body of the post being built: the header first, then the parameters of each
            /// accepted value.
            /// </summary>
            StringBuilder m_postData = new StringBuilder();

            /// <summary>
            /// Returns false when the value was not taken and must be offered again after Reset: a
            /// null value, a post already ready, or no room left after earlier values. Returns true
            /// when the value was appended, or dropped as too large for an empty post. lastValue
            /// marks the post ready so the final values are sent.
            /// </summary>
            public bool AddStatisticValue(IStatisticValue value, bool lastValue)
            {
                if (value == null || m_isUrlReady)
                {
                    return false;
                }

                // The header is written only for the first value of each post, since Reset empties
                // the buffer.
                bool firstValue = (m_postData.Length == 0);
                if (firstValue)
                {
                    //Get EP version
                    string package_version = "test";

                    // Uses the version of the referenced assembly with that name; if it is not
                    // referenced or reflection throws, "test" is sent.
                    try
                    {
                        foreach (System.Reflection.AssemblyName an in System.Reflection.Assembly.GetExecutingAssembly().GetReferencedAssemblies())
                        {
                            if (an.Name.Equals("Alvovio.MobileManagement")) //ref assembly in EP MCXAgent
                            {
                                package_version = an.Version.ToString();
                            }
                        }
                    }
                    catch { }

                    // Header fields are the product, the version, the installation id in lower
                    // case, error=0, a bare ping flag and the timestamp in the "s" sortable
                    // pattern (yyyy-MM-ddTHH:mm:ss).
                    m_postData.AppendFormat("product={0}&version={1}&module={2}&error={3}&ping&time={4}",
                        Product, package_version, m_installationId.ToString().ToLower(), "0", m_utcTimestamp.ToString("s"));// timestamp in Atom format
                }

                string urlParams = GetUrlParams(value);
                // The header has already been appended here. A value too large for an empty
                // post is left out.
                if (m_postData.Length + urlParams.Length > MAX_DATA_LENGTH)
                {
                    // A value that does not fit after earlier values marks the post ready and
                    // returns false, so it is retried in the next post. An oversized first value
                    // is dropped, and the post is ready only if that value was the last.
                    m_isUrlReady = !firstValue || lastValue;
                    return firstValue;
                }

                m_postData.Append( urlParams );

                if (lastValue)
                {
                    m_isUrlReady = true;
                }

                return true;
            }

            /// <summary>
            /// Clears the ready flag and the buffer so the next value writes a new header; Product
            /// and the other settings are kept.
            /// </summary>
            public void Reset()
            {
                m_isUrlReady = false;
                if (m_postData.Length > 0)
                {
                    m_postData.Remove(0, m_postData.Length);
                }
            }

            
        }

        /// <summary>
        /// Gzips the file next to itself as "&lt;full name&gt;.gz", replacing any earlier one, and
        /// returns that path; incurredTrafficBytes comes from the output file's length.
        /// </summary>
        public static string Compress(FileInfo fi, out int incurredTrafficBytes)
        {
            using (FileStream inFile = fi.OpenRead())
            {
                using (FileStream outFile = File.Create(fi.FullName + ".gz"))
               {
                  using (GZipStream gz = new GZipStream(outFile, CompressionMode.Compress))
                  {
                     inFile.CopyTo(gz);
                     incurredTrafficBytes = (int)outFile.Length;
                  }
               }
            }
            return fi.FullName + ".gz";
        }

        /// <summary>
        /// Compresses the file and uploads the .gz with WebClient.UploadFile, up to 3 attempts 10
        /// seconds apart, compressing again on each attempt. Returns whether an upload succeeded.
        /// The traffic count is the compressed size after a success and 0 after a failed final
        /// attempt.
        /// </summary>
        internal static bool ReportFileToTelemetryServer(string telemetryServerUrl, string fileName, out int incurredTrafficBytes)
        {
            LogActivity.ReportInfo("ReportFileToTelemetryServer started");
            int attemptsCount = 3;
            int delayBetweenRetriesMs = 10000;

            bool success = false;
            int attempt = 0;
            incurredTrafficBytes = 0;
            do
            {
                if (attempt > 0)
                {
                    // delay between retries
                    Thread.Sleep(delayBetweenRetriesMs == -1 ? 0 : delayBetweenRetriesMs);
                }

                try
                {
                    string compressedFile = Compress(new FileInfo(fileName), out incurredTrafficBytes);
                    WebClient myWebClient = new WebClient();
                    byte[] responseArray = myWebClient.UploadFile(telemetryServerUrl, compressedFile);
                    // The response body is decoded as ASCII only so it can be logged.
                    string reponse = System.Text.Encoding.ASCII.GetString(responseArray);
                    LogActivity.ReportInfo("Telemetry data reported to telemetry server. Response: " + reponse);
                    // The while test still runs after a success, so attempt ends as the number of
                    // attempts made; for example, it is 2 when the second try succeeds.
                    success = true;
                }
                catch (Exception e)
                {
                    LogActivity.ReportException("An error has occurred when sending URL request to telemetry server.", e);
                    incurredTrafficBytes = 0;
                    // swallow all exceptions since failure to deliver telemetry data shouldn't
                    // be processed by the callee
                }
            } while (++attempt < attemptsCount && success == false);

            if (success == false)
            {
                LogActivity.ReportInfo(String.Format("Sending request using URL {0} failed after {1} attempt(s)", telemetryServerUrl, attemptsCount));
            }
            if (success && attempt > 1)
            {
                LogActivity.ReportInfo(String.Format("Successfully sent request using URL {0} on attempt #{1}", telemetryServerUrl, attempt));
            }
            LogActivity.ReportInfo("ReportFileToTelemetryServer finished");
            return success;
        }

        /// <summary>
        /// Keeps a copy of the file in the same folder, named
        /// "&lt;name&gt;_&lt;MMddyyyyHHmmss&gt;.xml" from UTC now, then deletes the original and
        /// its .gz. A null path does nothing; any failure is logged, not thrown.
        /// </summary>
        public static void RenameAndSaveFile(string currentFilePath)
        {
            if (currentFilePath == null)
            {
                return;
            }
            string fileLocalNameWithoutExtension = Path.GetFileNameWithoutExtension(currentFilePath);
            string compressedPath = currentFilePath + ".gz";
            string newFileName = string.Format(Path.GetDirectoryName(currentFilePath) + @"\{0}_{1}.xml", 
                fileLocalNameWithoutExtension,
                DateTime.UtcNow.ToString("MMddyyyyHHmmss"));
            try 
            {
                // File.Copy does not overwrite, so a second call within the same second throws
                // here and nothing is deleted.
                File.Copy(currentFilePath, newFileName);
            
                if (File.Exists(currentFilePath))
                {
                    File.Delete(currentFilePath);
                }

                if (File.Exists(compressedPath))
                {
                    File.Delete(compressedPath);
                }
            }
            catch (Exception exc)
            {
                LogActivity.ReportException("Exception in RenameAndSaveFile", exc);
            }
        }
    }
}
