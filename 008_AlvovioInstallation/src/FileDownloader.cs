/*
 * Downloads a set of installation files to local destinations, either by copying from file or UNC
 * shares through network connections opened with stored repository credentials, or over HTTP(S)
 * with an optional proxy and byte-range resume, running several files in parallel. Every attempt
 * goes through the retry loop in DownloadFile(Uri, Func), which acts on a FileDownloadResult: it
 * retries Retry and Busy after a pause, prompts for proxy or repository credentials when
 * interactive, and returns any other result. The Process* helpers turn IO exceptions, WNet error
 * codes and WebException statuses into those results. Workers share _canceled, which stops all of
 * them after the first failure, and _downloadedBytes, which is updated atomically; the rate fields
 * are guarded by the monitor on this instance. SetDownloadFiles must be called before
 * DownloadFiles, which enumerates _files, and Dispose closes the connections opened along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.UI;
using Alvovio.Installation.WPF.Dialog.ProxySettings;
using Utils = Alvovio.Installation.InstallClasses.Utils.Utils;

namespace Alvovio.Installation
{
    /// <summary>
    /// Owns every NetworkConnection that CreateConnection opens and keeps them open until Dispose,
    /// so the shares stay reachable while files are read.
    /// </summary>
    public class FileDownloader : IDisposable
    {
        /// <summary>
        /// Default attempt budget for DownloadFile; only Retry and Busy results use it up, while
        /// credential prompts repeat an attempt without counting it.
        /// </summary>
        private const int MaxTryCount = 10;
        /// <summary>
        /// Ring buffer of 20 rate samples in bytes per second; its mean replaces the whole-run
        /// average only once 20 samples have been taken.
        /// </summary>
        private readonly Double[] _bytesPerSecond = new Double[20];
        private readonly List<NetworkConnection> _connections = new List<NetworkConnection>();
        /// <summary>
        /// Set when the instance is constructed, not when DownloadFiles starts, and used both for
        /// the early average rate and for the total download time.
        /// </summary>
        private readonly DateTime _downloadStartTime = DateTime.UtcNow;
        private readonly ProxySettings _proxySettings;
        private readonly List<RepositorySettings> _repositoryCredentials;
        /// <summary>
        /// Lets only one worker thread at a time show the repository credentials dialog; the other
        /// threads wait on it and then retry with what was entered.
        /// </summary>
        private readonly object _syncRepoDialog = new object();
        private int _bytesPerSecondIndex;
        /// <summary>
        /// Set by the first failing or aborted worker; WriteFile checks it on every chunk and the
        /// retry loop after each attempt, so the other workers stop soon after.
        /// </summary>
        private bool _canceled;
        private DownloadFileInfo[] _files;
        /// <summary>
        /// _lastProgressBytes and _lastProgressTime hold the point of the previous rate sample;
        /// each new sample measures from there.
        /// </summary>
        private long _lastProgressBytes;
        private DateTime _lastProgressTime = DateTime.UtcNow;
        /// <summary>
        /// Counts rate samples taken so far and decides whether the ring buffer is full enough to
        /// average.
        /// </summary>
        private long _progressTicks;
        /// <summary>
        /// Bytes already present before this run: the sizes of validated files plus the lengths of
        /// partial files being resumed; adding it to DownloadedBytes gives overall progress.
        /// </summary>
        private long _startDownloadBytes;
        /// <summary>
        /// Changed only through Interlocked.Add in FileDownloadProgress, because several workers
        /// report chunks at once.
        /// </summary>
        private long _downloadedBytes;

        public FileDownloader(ProxySettings proxySettings, List<RepositorySettings> repositoryCredentials, bool silent = false)
        {
            _proxySettings = proxySettings;
            _repositoryCredentials = repositoryCredentials;
            SilentMode = silent;
            // Process-wide setting: a server certificate is accepted only when the SSL policy
            // check reports no errors; it applies to every ServicePointManager user in the
            // process, not just this instance.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, policy) => policy == SslPolicyErrors.None;
#pragma warning disable 618
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
#pragma warning restore 618
        }

        /// <summary>
        /// When true, proxy and repository credential failures are logged and returned as
        /// UserCanceled instead of showing a dialog.
        /// </summary>
        private bool SilentMode { get; set; }

        public Control ProgressUIControl { get; set; }

        /// <summary>
        /// Recomputed by DownloadFiles as the sum of FileSize over all files, validated ones
        /// included.
        /// </summary>
        public long TotalDownloadBytes { get; set; }

        /// <summary>
        /// Counts only bytes written during this run, not bytes from validated files or resumed
        /// partial files.
        /// </summary>
        public long DownloadedBytes
        {
            get { return _downloadedBytes; }
        }

        /// <summary>
        /// Each empty using block disposes one connection; connections stay open until this call.
        /// </summary>
        public void Dispose()
        {
            foreach (NetworkConnection networkConnection in _connections)
            {
                using (networkConnection)
                {
                }
            }
        }

        public event EventHandler<FileDownloadProgressEventArgs> FileDownloadProgressEvent;

        public event EventHandler<FileDownloadCompleteEventArgs> FileDownloadCompleteEvent;

        public event EventHandler<FileDownloadStatusEventArgs> FileDownloadStatusEvent;

        public DownloadFileInfo[] GetDownloadFiles()
        {
            return _files;
        }

        /// <summary>
        /// The array given here is what DownloadFiles walks, and it also serves as that method's
        /// lock object.
        /// </summary>
        public void SetDownloadFiles(DownloadFileInfo[] files)
        {
            _files = files;
        }

        /// <summary>
        /// Fetches size and timestamps through the same retry loop as downloads. The out parameters
        /// cannot be captured by the lambdas, so locals receive the values and are copied out after
        /// the loop, holding whatever the last attempt set (zero and default dates if it never
        /// reached the file).
        /// </summary>
        internal FileDownloadResult GetRemoteFileInfo(Uri fileUri, out long fileSize, out DateTime fileLastWriteDate, out DateTime fileCreationDate,
            int maxRetryCount = MaxTryCount)
        {
            long fs = 0;
            DateTime lastWriteDate = new DateTime();
            DateTime creationDate = new DateTime();
            FileDownloadResult result;

            // File and UNC sources are read through the file system; any other scheme is treated
            // as HTTP.
            if (fileUri.IsFile || fileUri.IsUnc)
            {
                result = DownloadFile(fileUri, uri => GetUncFileInfo(uri, out fs, out lastWriteDate, out creationDate), maxRetryCount);
            }
            else
            {
                result = DownloadFile(fileUri, uri => GetHttpFileInfo(uri, out fs, out lastWriteDate, out creationDate), maxRetryCount);
            }

            fileSize = fs;
            fileLastWriteDate = lastWriteDate;
            fileCreationDate = creationDate;

            return result;
        }

        /// <summary>
        /// Calls downloader until it returns a final result. tryCount grows only for Retry and
        /// Busy, so with a budget of 10 and a server that keeps answering Retry there are 10
        /// attempts with 3-second pauses, and then Busy is returned. Credential prompts loop back
        /// without using the budget, as long as the user keeps pressing OK.
        /// </summary>
        private FileDownloadResult DownloadFile(Uri source, Func<Uri, FileDownloadResult> downloader, int maxRetryCount = MaxTryCount)
        {
            for (int tryCount = 0; tryCount < maxRetryCount;)
            {
                FileDownloadResult result = downloader.Invoke(source);

                switch (result)
                {
                    case FileDownloadResult.Success:
                        // Credentials marked Persist are saved after their first success and the
                        // flag is cleared so they are saved once; the lock stops two workers that
                        // succeed on the same repository from saving at the same time.
                        RepositorySettings repositorySettings = FindRepositoryCredentials(source);
                        if (repositorySettings != null)
                        {
                            lock (repositorySettings)
                            {
                                if (repositorySettings.Persist)
                                {
                                    repositorySettings.Save();
                                    repositorySettings.Persist = false;
                                }
                            }
                        }
                        return FileDownloadResult.Success;
                    case FileDownloadResult.Retry:
                    case FileDownloadResult.Busy:
                        tryCount++;
                        // Fixed pause before the next attempt; the calling worker thread is
                        // blocked during it.
                        Thread.Sleep(3000);
                        break;
                    case FileDownloadResult.ProxyCredentials:
                        if (SilentMode)
                        {
                            LogActivity.ReportError(
                                "Failed to authenticate on proxy server,  please check proxy configuration in LorneNia.");
                            return FileDownloadResult.UserCanceled;
                        }
                        // On OK the attempt is repeated with the same try count.
                        if (ShowProxyDialog() != DialogResult.OK)
                            return FileDownloadResult.UserCanceled;
                        break;
                    case FileDownloadResult.RepositoryCredentials:
                        if (SilentMode)
                        {
                            LogActivity.ReportError(
                                "Failed to authenticate on repository,  please check access to MSI location.");
                            return FileDownloadResult.UserCanceled;
                        }
                        // The first thread to hit a credentials failure shows the dialog; any
                        // thread that finds the monitor taken goes to the else branch instead of
                        // opening a second dialog.
                        if (Monitor.TryEnter(_syncRepoDialog))
                        {
                            try
                            {
                                repositorySettings = FindRepositoryCredentials(source);
                                if (repositorySettings == null)
                                {
                                    // With no stored entry matching this source, an empty one is
                                    // created and added to the shared list, so the form fills it
                                    // in and later lookups for this source find it.
                                    repositorySettings = new RepositorySettings(source, "", "", new SecureString());
                                    _repositoryCredentials.Add(repositorySettings);
                                }

                                RepositoryCredentialsForm repositoryForm = new RepositoryCredentialsForm(repositorySettings);

                                // Anything but OK ends this file's download as UserCanceled.
                                if (DialogResult.OK != SimApplicationContext.Current.PromptUser(repositoryForm))
                                {
                                    return FileDownloadResult.UserCanceled;
                                }
                            }
                            finally
                            {
                                Monitor.Exit(_syncRepoDialog);
                            }
                        }
                        else
                        {
                            // Acquiring and at once releasing the lock just waits until the thread
                            // showing the dialog is done, after which this thread retries with the
                            // credentials it entered.
                            lock (_syncRepoDialog)
                            {
                            }
                        }
                        break;
                    default:
                        return result;
                }
                // Checked after every attempt that did not return, so a failure on another worker
                // ends this loop within one iteration.
                if (_canceled)
                {
                    return FileDownloadResult.UserCanceled;
                }
            }
            // Reached only when the Retry/Busy budget is spent.
            return FileDownloadResult.Busy;
        }

        /// <summary>
        /// Makes the source share reachable before it is read. A rooted local path to an existing
        /// file needs no connection. Otherwise the best-matching repository entry is looked up,
        /// with parent hosts allowed, and a non-persistent connection is opened with its
        /// credentials; with no matching entry the result stays Success and access runs under the
        /// current identity.
        /// </summary>
        private FileDownloadResult CreateConnection(Uri file)
        {
            FileDownloadResult result = FileDownloadResult.Success;
            if (Path.IsPathRooted(file.LocalPath) && File.Exists(file.LocalPath))
            {
                return result;
            }
            int connectionResult;
            int simulatedWNetErrorCode;
            // A nonzero code from SimRegistry stands in for the connection attempt and goes
            // through the same WNet error mapping as a real one.
            SimRegistry.SimulateUncConnectionLossError(out simulatedWNetErrorCode);
            if (simulatedWNetErrorCode != 0)
            {
                connectionResult = simulatedWNetErrorCode;
                result = ProcessWNetError(file.AbsolutePath, connectionResult);
            }
            else
            {
                RepositorySettings repositorySettings = FindRepositoryCredentials(file, true);

                if (repositorySettings != null)
                {
                    // The connection user is always Domain, a backslash and UserName, so an empty
                    // Domain gives a name that starts with a backslash.
                    string username = repositorySettings.Domain + @"\" + repositorySettings.UserName;
                    LogActivity.ReportProfile("Trying create connection, host:" + repositorySettings.Host +
                                              ", username:" + username);
                    NetworkConnection networkConnection = new NetworkConnection(repositorySettings.Host,
                        username, repositorySettings.Password, persistent: false);
                    // Added to the list before its result is checked, so Dispose closes it even
                    // when the connection failed.
                    _connections.Add(networkConnection);
                    connectionResult = networkConnection.Result;
                    result = ProcessWNetError(repositorySettings.Host, connectionResult);
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the connection first, then reads length and timestamps through FileOperation so
        /// that file system exceptions become results. The finally block assigns the out parameters
        /// on every path, including early returns and exceptions, from locals that the lambda can
        /// capture.
        /// </summary>
        private FileDownloadResult GetUncFileInfo(Uri fileUri, out long fileSize, out DateTime fileLastWriteDate, out DateTime fileCreationDate)
        {
            LogActivity.ReportInfo("Get file info from: " + fileUri.AbsolutePath);
            long fs = 0;
            DateTime lastWriteDate = new DateTime();
            DateTime creationDate = new DateTime();
            try
            {
                FileDownloadResult cr = CreateConnection(fileUri);
                if (cr != FileDownloadResult.Success)
                {
                    return cr;
                }
                return FileOperation(() =>
                                         {
                                             FileInfo file = new FileInfo(fileUri.LocalPath);
                                             fs = file.Length;
                                             lastWriteDate = file.LastWriteTime;
                                             creationDate = file.CreationTime;
                                             return FileDownloadResult.Success;
                                         });
            }
            finally
            {
                fileSize = fs;
                fileLastWriteDate = lastWriteDate;
                fileCreationDate = creationDate;
            }
        }
        /// <summary>
        /// Builds a GET request with proxy, credentials and keep-alive turned off, lets initRequest
        /// adjust it (the resume path adds a Range header), and passes the response to func.
        /// IOException becomes Retry, except in silent mode where it is rethrown, and WebException
        /// is mapped by ProcessWebException; other exceptions leave this method.
        /// </summary>
        private FileDownloadResult OpenHttpStream(Uri fileUri, Func<WebResponse, FileDownloadResult> func, Action<HttpWebRequest> initRequest = null)
        {
            try
            {
                WebExceptionStatus simulatedWEExceptionStatus;
                SimRegistry.SimulateHttpConnectionLossError(out simulatedWEExceptionStatus);
                if (simulatedWEExceptionStatus != WebExceptionStatus.Success)
                {
                    // A simulated status is thrown as a real WebException so it runs through the
                    // same catch and mapping as a network failure.
                    throw new WebException("Simulated connection error", simulatedWEExceptionStatus);
                }

                HttpWebRequest httpRequest = (HttpWebRequest) WebRequest.Create(fileUri);
                InitializeUserProxyInfo(ref httpRequest);
                httpRequest.Method = "GET";
                httpRequest.KeepAlive = false;
                RepositorySettings credentials = FindRepositoryCredentials(fileUri);
                // Uses the longest-matching stored repository credentials, or the process's
                // default network credentials when none match.
                httpRequest.Credentials = credentials != null
                    ? new NetworkCredential(credentials.UserName, credentials.Password, credentials.Domain)
                    : CredentialCache.DefaultNetworkCredentials;

                if (initRequest != null)
                {
                    initRequest(httpRequest);
                }

                using (PerformanceLogger.Start("GetHttpFileResponse"))
                {
                    using (WebResponse webResponse = httpRequest.GetResponse())
                    {
                        // Even a response that GetResponse accepted is turned back into
                        // ProxyCredentials or Retry when it carries a non-empty Proxy-Authenticate
                        // or Retry-After header, and func is not called.
                        if (webResponse.Headers[HttpResponseHeader.ProxyAuthenticate] != null &&
                            webResponse.Headers[HttpResponseHeader.ProxyAuthenticate].Length > 0)
                        {
                            return FileDownloadResult.ProxyCredentials;
                        }
                        if (webResponse.Headers[HttpResponseHeader.RetryAfter] != null &&
                            webResponse.Headers[HttpResponseHeader.RetryAfter].Length > 0)
                        {
                            return FileDownloadResult.Retry;
                        }
                        // func runs while the response is still open and the response is disposed
                        // when it returns, so the body stream must be read completely inside func.
                        return func(webResponse);
                    }
                }
            }
            catch (IOException ex)
            {
                // Silent operation (download from CENTRAL) 
                // There is no Retry for doing silent install from CENTRAL 
                if (SimApplicationContext.Current.InteractivityMode == InteractivityMode.Silent)
                {
                    // When rethrown, the exception leaves DownloadFile's retry loop instead of
                    // becoming a result.
                    throw;
                }
                LogActivity.ReportException(
                    "IO Exception while accessing[" + fileUri + "]. Retry will be performed.", ex);
                return FileDownloadResult.Retry;
            }
            catch (WebException webException)
            {
                // Concatenating with an empty string turns the Uri into its string form for the
                // log messages.
                return ProcessWebException(fileUri + "", webException);
            }
        }

        /// <summary>
        /// Reads only the response headers of a GET request; the body is never read. A missing
        /// Content-Length leaves the size at 0, while a missing or unparsable Last-Modified makes
        /// the call Failure, because a modification time is required.
        /// </summary>
        private FileDownloadResult GetHttpFileInfo(Uri fileUri, out long fileSize, out DateTime fileLastWriteDate, out DateTime fileCreationDate)
        {
            LogActivity.ReportInfo("Get file info from: " + fileUri.AbsoluteUri);
            long fs = 0;
            DateTime lastWriteDate = new DateTime();
            DateTime creationDate = new DateTime();
            try
            {
                return OpenHttpStream(fileUri, (webResponse) =>
                    {

                        if (webResponse.Headers[HttpResponseHeader.ContentLength] != null &&
                            webResponse.Headers[HttpResponseHeader.ContentLength].Length > 0)
                        {
                            // Content-Length is taken as a whole number of bytes.
                            fs = Convert.ToInt64(webResponse.Headers[HttpResponseHeader.ContentLength]);
                        }

                        if (webResponse.Headers[HttpResponseHeader.LastModified] != null &&
                            webResponse.Headers[HttpResponseHeader.LastModified].Length > 0)
                        {
                            try
                            {
                                lastWriteDate = Convert.ToDateTime(webResponse.Headers[HttpResponseHeader.LastModified]);
                                // Converting a DateTime returns the same value, so the creation
                                // date is always DateTime.MinValue when Last-Modified was parsed.
                                creationDate = Convert.ToDateTime(DateTime.MinValue);
                            }
                            catch (FormatException ex)
                            {
                                LogActivity.ReportException(
                                    "An error is occurred while parsing LastModified[" + webResponse.Headers[HttpResponseHeader.LastModified] +
                                    "] for [" + fileUri.AbsoluteUri + "].",
                                    ex);
                                return FileDownloadResult.Failure;
                            }

                        }

                        // new DateTime() is the default value, so this catches a response that had
                        // no Last-Modified header at all.
                        if (lastWriteDate == new DateTime())
                        {
                            LogActivity.ReportError("Failed to detect PL modification time in response from " +
                                                    fileUri.AbsoluteUri +
                                                    ". Download aborted.");
                            return FileDownloadResult.Failure;
                        }

                        return FileDownloadResult.Success;
                    });
            }
            finally
            {
                fileSize = fs;
                fileLastWriteDate = lastWriteDate;
                fileCreationDate = creationDate;
            }
        }

        private void InitializeUserProxyInfo(ref HttpWebRequest httpWebRequest)
        {
            ProxySettings proxySettings;
            if (_proxySettings != null)
            {
                proxySettings = _proxySettings;
            }
            else
            {
                proxySettings = ProxySettings.Load();
                if (proxySettings == null)
                {
                    return;
                }
            }

            LogActivity.ReportVerbose("Configuring proxy.");
            try
            {
                if (!proxySettings.AutoDetect)
                {
                    #region Create Proxy Object

                    WebProxy proxyObject = new WebProxy();
                    const string defaultProtocol = "http://";

                    if (string.IsNullOrEmpty(proxySettings.ServerName))
                    {
                        // We should not be here since we do not allow the user to enter empty proxy name.
                        // But in case some IT script adds it, let us just return quietly.
                        return;
                    }

                    string serverName = proxySettings.ServerName.ToLowerInvariant();
                    string protocol = defaultProtocol;
                    if (serverName.StartsWith("http:"))
                    {
                        protocol = string.Empty;
                    }
                    else if (serverName.StartsWith("https:"))
                    {
                        serverName = serverName.Replace("https://", "http://");
                        protocol = string.Empty;
                    }
                    // The port is formatted with the general format specifier and the current
                    // culture's number format.
                    string fullServerName = protocol + serverName + ":" + proxySettings.Port.ToString("G", System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                    LogActivity.ReportVerbose("Initializing proxy '" + fullServerName + "'");
                    proxyObject.Address = new Uri(fullServerName);
                    string userName = proxySettings.UserName;
                    string domain = string.Empty;
                    // domain starts empty and userName starts as the full configured name; both go
                    // by ref to Utils.ParseUserName, which may replace them before they build the
                    // proxy credentials.
                    Utils.ParseUserName(proxySettings.UserName, ref domain, ref userName);
                    proxyObject.Credentials =
                        new NetworkCredential(userName, proxySettings.Password, domain);

                    //Validating bypass for the current download request, in case we need to download from localhost 
                    if (!proxyObject.IsBypassed(httpWebRequest.RequestUri))
                    {
                        httpWebRequest.Proxy = proxyObject;
                    }
                    #endregion
                }
                else
                {
                    LogActivity.ReportVerbose("Autodetect proxy specified.");
                    // Setting Proxy to null makes the request connect directly, without any proxy.
                    httpWebRequest.Proxy = null;
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Failed to configure proxy '" +
                                            (proxySettings.ServerName ?? "auto") + "'", ex);
                // Rethrown after logging, so a bad proxy address reaches the caller as an
                // exception rather than as a FileDownloadResult.
                throw;
            }
        }

        /// <summary>
        /// Sums all file sizes into TotalDownloadBytes and the validated ones into
        /// _startDownloadBytes, then downloads the rest in parallel. Each worker runs the retry
        /// loop with CopyFile for file/UNC sources or the HTTP overload otherwise. The first result
        /// other than Success sets _canceled and stops the loop, and the complete event fires only
        /// when every iteration ran.
        /// </summary>
        internal void DownloadFiles()
        {
            TotalDownloadBytes = 0;
            foreach (DownloadFileInfo fileInfo in _files)
            {
                TotalDownloadBytes += fileInfo.FileSize;
            }

            _startDownloadBytes = 0;
            foreach (DownloadFileInfo fileInfo in _files)
            {
                if (fileInfo.Validated)
                {
                    _startDownloadBytes += fileInfo.FileSize;
                }
            }

            // Worker count is the smaller of the processor count and the SimRegistry value (8 is
            // passed as its default), but never below 1; for example 4 processors and a value of 8
            // give 4 workers.
            int numberOfCores = Math.Max(Math.Min(Environment.ProcessorCount, SimRegistry.ParallelDownloadsCount(8)), 1);
            ParallelLoopResult result = Parallel.ForEach(_files,
                new ParallelOptions
                {
                    MaxDegreeOfParallelism = numberOfCores,
                    TaskScheduler = TaskScheduler.Default
                },
                (downloadFileInfo, state) =>
                    {
                        // Validated files are skipped; their bytes are already counted in
                        // _startDownloadBytes.
                        if (downloadFileInfo.Validated)
                            return;
                        FileDownloadResult downloadResult;
                        try
                        {
                            if (downloadFileInfo.Source.IsFile || downloadFileInfo.Source.IsUnc)
                            {
                                downloadResult = DownloadFile(downloadFileInfo.Source,
                                                              (uri) =>
                                                              CopyFile(uri, downloadFileInfo.Destination,
                                                                       downloadFileInfo.FileSize),
                                                              MaxTryCount);
                            }
                            else
                            {
                                // The inner call is the three-argument HTTP overload, wrapped in
                                // the same retry loop as the file copy.
                                downloadResult = DownloadFile(downloadFileInfo.Source,
                                                              (uri) => DownloadFile(downloadFileInfo.Source,
                                                                                    downloadFileInfo.Destination,
                                                                                    downloadFileInfo.FileSize), MaxTryCount);
                                // HTTP downloads record a telemetry value named after the last
                                // path segment and holding the full URI; for example a path ending
                                // in "/pkg/setup.msi" gives the name "setup.msi".
                                var values = new List<NamedValue>
                                {
                                    new NamedValue
                                    {
                                        Name = downloadFileInfo.Source.AbsolutePath.Substring(downloadFileInfo.Source.AbsolutePath.LastIndexOf('/') + 1),
                                        Value = downloadFileInfo.Source.AbsoluteUri
                                    }
                                };

                                StatisticValue downloadLocationsSv = new StatisticValue(SIMStats.DownloadLocations.ToString(), null, SimApplicationContext.SIMUpgradeCode, values);
                                SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.DownloadLocations.ToString(), downloadLocationsSv, false);
                            }
                            // Locking on _files makes checking and setting _canceled one step, so
                            // only the first failure cancels and reports; workers that finish
                            // later return without raising a status event, even after a success.
                            lock (_files)
                            {
                                //We may already have stopped by validation of some other thread, so we may just ignore the FNF. 
                                if (_canceled)
                                {
                                    return;
                                }
                                if (downloadResult !=
                                    FileDownloadResult.Success)
                                {
                                    // Stop keeps new iterations from starting; iterations already
                                    // running notice _canceled in WriteFile or in the retry loop.
                                    state.Stop();
                                    _canceled = true;
                                }
                            }
                            // Raised outside the lock on the worker thread, so handlers may run at
                            // the same time for different files.
                            FileDownloadStatus(downloadResult, downloadFileInfo.Source, downloadFileInfo.Destination);
                        }
                        catch (ThreadAbortException)
                        {
                            state.Stop();
                            _canceled = true;
                        }
                        catch (Exception ex)
                        {
                            LogActivity.ReportWarning(@"Exception was occured during downloading[" + downloadFileInfo.Source.AbsoluteUri + @"], ex:" + ex);
                        }
                    });
            // IsCompleted is false once any worker has called Stop.
            if (result.IsCompleted)
            {
                FileDownloadComplete();
            }
        }

        /// <summary>
        /// Canonicalizes the URI and returns the stored entry with the longest host that is a
        /// prefix of the path or has the path as its prefix; on a tie in length the earlier entry
        /// wins, and null means no match. With tryParent a host that does not match is shortened by
        /// Path.GetDirectoryName until it matches or runs out, so credentials stored for a deeper
        /// folder still apply to its parent share.
        /// </summary>
        private RepositorySettings FindRepositoryCredentials(Uri repository, bool tryParent = false)
        {
            int length = 0;
            RepositorySettings result = null;
            string path = RepositorySettings.CanonicalizeRepositoryCredentialPath(repository);
            foreach (RepositorySettings repositoryCredential in _repositoryCredentials)
            {
                string host = repositoryCredential.Host;
                while (host != null)
                {
                    // Matching works both ways, so a host deeper than the requested path also
                    // matches it.
                    if (path.StartsWith(host) || host.StartsWith(path))
                    {
                        if (host.Length > length)
                        {
                            length = host.Length;
                            result = repositoryCredential;
                        }
                        break;
                    }
                    if (!tryParent)
                    {
                        break;
                    }
                    // GetDirectoryName returns null past the root, which ends the loop for this
                    // entry.
                    host = Path.GetDirectoryName(host);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs a file operation and maps its exceptions to results; other exception types
        /// propagate. FileNotFoundException is caught before IOException, its base type, so it
        /// keeps its own result. UnauthorizedAccess becomes RepositoryCredentials so the retry loop
        /// prompts for credentials, and the OperationCanceledException thrown by WriteFile becomes
        /// UserCanceled.
        /// </summary>
        private static FileDownloadResult FileOperation(Func<FileDownloadResult> action)
        {
            try
            {
                return action();
            }
            catch (UnauthorizedAccessException unauthorizedAccess)
            {
                LogActivity.ReportException("The file could not be accessed.", unauthorizedAccess);
                return FileDownloadResult.RepositoryCredentials;
            }
            catch (FileNotFoundException fileNotFound)
            {
                LogActivity.ReportException("The file could not be found.", fileNotFound);
                return FileDownloadResult.FileNotFound;
            }
            catch (IOException ioException)
            {
                LogActivity.ReportException("An IO Exception has occurred while accessing file.", ioException);
                return ProcessIOException(ioException);
            }
            catch (ThreadAbortException threadAbortException)
            {
                LogActivity.ReportException("Thread has been aborted while accessing file.", threadAbortException);
                return FileDownloadResult.UserCanceled;
            }
            catch (OperationCanceledException)
            {
                return FileDownloadResult.UserCanceled;
            }
        }

        /// <summary>
        /// Connects to the source share, then creates or truncates the destination with no sharing
        /// and copies from a source opened read-only, which other readers may share. Permissions
        /// are tightened on the destination only after both streams are closed.
        /// </summary>
        internal FileDownloadResult CopyFile(Uri sourceUri, Uri destinationUri, long fileSize)
        {
            LogActivity.ReportInfo(string.Format("Copying file from '{0}' to '{1}'", sourceUri, destinationUri));
            FileDownloadResult fileAccessCredentials = CreateConnection(sourceUri);

            if (fileAccessCredentials != FileDownloadResult.Success)
            {
                return fileAccessCredentials;
            }

            return FileOperation(() =>
                {
                    using (FileStream destinationFileStream = new FileStream(destinationUri.LocalPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (FileStream sourceFileStream =
                            new FileStream(sourceUri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            WriteFile(sourceFileStream, destinationFileStream);
                        }
                    }

                    Utils.TightenFilePermissions(destinationUri);
                    return FileDownloadResult.Success;
                });
        }

        /// <summary>
        /// Copies in 10 KB chunks and reports each chunk to FileDownloadProgress. _canceled is
        /// checked after each read and before the write, so a cancellation takes effect within one
        /// chunk.
        /// </summary>
        private void WriteFile(Stream source, Stream destination)
        {
            byte[] buffer = new byte[10240];
            int bytes;
            while ((bytes = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (_canceled)
                {
                    throw new OperationCanceledException("Write operation was canceled");
                }
                destination.Write(buffer, 0, bytes);
                FileDownloadProgress(bytes);
            }
        }

        /// <summary>
        /// Resumes a partial download when the destination already holds more than 0 and fewer than
        /// fileSize bytes. For example, with fileSize 1000 and 400 bytes on disk the file is opened
        /// for append, the request asks for bytes from offset 400, and 400 is added to
        /// _startDownloadBytes. An empty file, or one already at or above fileSize, is recreated
        /// from the start.
        /// </summary>
        internal FileDownloadResult DownloadFile(Uri sourceUri, Uri destinationUri, long fileSize)
        {
            LogActivity.ReportInfo(String.Format("DownloadFile - Downloading file from '{0}' to '{1}'", sourceUri, destinationUri));
            return FileOperation(() =>
                {
                    FileInfo dest = new FileInfo(destinationUri.LocalPath);
                    bool destExst = dest.Exists && dest.Length > 0 && dest.Length < fileSize;
                    if (destExst)
                    {
                        _startDownloadBytes += dest.Length;
                    }
                    // The destination is reopened on every retry, so a retry after a partial
                    // transfer resumes from whatever the earlier attempt appended.
                    using (FileStream destinationFileStream = destExst
                        ? new FileStream(destinationUri.LocalPath, FileMode.Append, FileAccess.Write)
                        : new FileStream(destinationUri.LocalPath, FileMode.Create, FileAccess.Write)
                        )
                    {
                        // OpenHttpStream returns HTTP failures as results rather than exceptions,
                        // and the destination stream stays open for the whole transfer.
                        FileDownloadResult result = OpenHttpStream(sourceUri, (webResponse) =>
                            {
                                using (Stream sourceStream = webResponse.GetResponseStream())
                                {
                                    WriteFile(sourceStream, destinationFileStream);
                                }

                                return FileDownloadResult.Success;
                            }, (request) =>
                                {
                                    if (destExst)
                                    {
                                        // Requests the rest of the file starting at the current
                                        // local length; the flag and length were captured before
                                        // the stream was opened.
                                        request.AddRange((int)dest.Length, (int)fileSize);
                                    }
                                });

                        // Permissions are tightened only after a complete, successful transfer.
                        if (result == FileDownloadResult.Success)
                        {
                            Utils.TightenFilePermissions(destinationUri);
                        }
                        return result;
                    }
                });
        }

        /// <summary>
        /// Always adds the chunk atomically. A rate sample is taken only when a handler is
        /// attached, the monitor is free and at least 2 seconds have passed since the last sample;
        /// TryEnter means workers never wait here. For example, with 100 MB total, 40 MB done
        /// counting _startDownloadBytes, and an average of 2 MB/s, the reported time left is 30
        /// seconds.
        /// </summary>
        public void FileDownloadProgress(int deltaBytes)
        {
            Interlocked.Add(ref _downloadedBytes, deltaBytes);
            if (FileDownloadProgressEvent != null && Monitor.TryEnter(this))
            {
                try
                {
                    TimeSpan totalProgressTimeSpan = DateTime.UtcNow - _downloadStartTime;
                    TimeSpan progressTimes = DateTime.UtcNow - _lastProgressTime;
                    long progressSize = DownloadedBytes - _lastProgressBytes;
                    // The return inside try still runs the finally block, so the monitor is
                    // released. The baseline is not moved, so the next sample covers the longer
                    // interval.
                    if (progressTimes.TotalSeconds < 2)
                        return;

                    // The rate of this sample is the bytes since the last sample divided by the
                    // seconds since then.
                    double bps = (Double)progressSize / progressTimes.TotalSeconds;

                    // Wraps the write index so the buffer always holds the 20 most recent samples.
                    if (_bytesPerSecondIndex == _bytesPerSecond.Length)
                    {
                        _bytesPerSecondIndex = 0;
                    }

                    _bytesPerSecond[_bytesPerSecondIndex] = bps;
                    _bytesPerSecondIndex++;
                    _progressTicks++;

                    Double averageBytesPerSecond = 0;

                    // calculate average upload/download rates
                    if (_progressTicks < _bytesPerSecond.Length)
                    {
                        averageBytesPerSecond = (Double)(DownloadedBytes - _startDownloadBytes) / totalProgressTimeSpan.TotalSeconds;
                    }
                    else
                    {
                        averageBytesPerSecond += _bytesPerSecond.Sum();
                        averageBytesPerSecond /= _bytesPerSecond.Length;
                    }


                    // update the remaining time left
                    if (averageBytesPerSecond > 0)
                    {
                        _lastProgressTime = DateTime.UtcNow;
                        _lastProgressBytes = DownloadedBytes;

                        if (FileDownloadProgressEvent != null)
                        {
                            // Past the total, progress is clamped to TotalDownloadBytes with zero
                            // time remaining.
                            if (DownloadedBytes + _startDownloadBytes > TotalDownloadBytes)
                            {
                                TimeSpan ts = new TimeSpan(0);
                                FileDownloadProgressEvent(this,
                                                          new FileDownloadProgressEventArgs(
                                                              TotalDownloadBytes,
                                                              TotalDownloadBytes, ts,
                                                              (long)averageBytesPerSecond));
                            }
                            else
                            {
                                TimeSpan ts =
                                    new TimeSpan((long)((TotalDownloadBytes - (DownloadedBytes + _startDownloadBytes)) /
                                                        averageBytesPerSecond * 1E+07));
                                FileDownloadProgressEvent(this,
                                                          new FileDownloadProgressEventArgs(
                                                              DownloadedBytes + _startDownloadBytes,
                                                              TotalDownloadBytes, ts,
                                                              (long)averageBytesPerSecond));
                            }

                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        /// <summary>
        /// Does nothing, not even record telemetry, when no handler is attached. Otherwise it
        /// records the time since construction as telemetry and reports DownloadedBytes for this
        /// run together with an average of TotalDownloadBytes over that time, which includes
        /// validated files that were never transferred.
        /// </summary>
        public void FileDownloadComplete()
        {
            if (FileDownloadCompleteEvent == null)
                return;
            TimeSpan downloadTime = DateTime.UtcNow - _downloadStartTime;

            List<NamedValue> values = new List<NamedValue> {
                new NamedValue {
                    Name = "Total download time",
                    Value = System.Convert.ToString(downloadTime)
                }
            };
            
            StatisticValue downloadTimesSv = new StatisticValue(SIMStats.DownloadTimes.ToString(), null, SimApplicationContext.SIMUpgradeCode, values);
            SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.DownloadTimes.ToString(), downloadTimesSv, true); 
            // The long total is divided by a double, so the result is fractional; it is truncated
            // to long for the event.
            double averageDownloadBytes = TotalDownloadBytes / downloadTime.TotalSeconds;
            if (FileDownloadCompleteEvent != null)
            {
                FileDownloadCompleteEvent(this, new FileDownloadCompleteEventArgs(DownloadedBytes, downloadTime,
                                                                                  (long)averageDownloadBytes));
            }
        }

        /// <summary>
        /// Called once per file from a worker thread, with the final result of that file's retry
        /// loop.
        /// </summary>
        public void FileDownloadStatus(FileDownloadResult fileDownloadStatus, Uri uriSource, Uri uriDestination)
        {
            if (FileDownloadStatusEvent != null)
            {
                FileDownloadStatusEvent(this,
                                        new FileDownloadStatusEventArgs(fileDownloadStatus, uriSource, uriDestination));
            }
        }

        /// <summary>
        /// Compares the exception's HResult with fixed codes; any code that does not match gives
        /// Failure.
        /// </summary>
        private static FileDownloadResult ProcessIOException(IOException ex)
        {
            if (ex.HResult == -2147024784)
            {
                return FileDownloadResult.DiskFull;
            }
            if (ex.HResult == -2147024864
                || ex.HResult == -2147024863)
            {
                return FileDownloadResult.AccessDenied;
            }

            // - 2147024843	80070035	Could not find network path
            if (ex.HResult == -2147024843)
            {
                // When the network path is not found and no network interface is available, the
                // cause is reported as a lost network rather than a missing file.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return FileDownloadResult.NoNetworkConnection;
                }
                return FileDownloadResult.FileNotFound;
            }
            if (ex.HResult == -2147023570
                || ex.HResult == -2147023500)
            {
                // These codes ask for repository credentials, which makes the retry loop prompt
                // the user.
                return FileDownloadResult.RepositoryCredentials;
            }
            return FileDownloadResult.Failure;
        }

        /// <summary>
        /// Logs the WNet code named in each message and maps it: access denied gives AccessDenied,
        /// busy gives Busy (which is retried), a bad user name or password gives
        /// RepositoryCredentials (which prompts), no network gives NoNetworkConnection, and the
        /// other named codes give Failure. Zero and any unlisted code give Success, so the file
        /// access that follows decides the outcome.
        /// </summary>
        private static FileDownloadResult ProcessWNetError(string repository, int errorCode)
        {
            switch (errorCode)
            {
                case 5:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_ACCESS_DENIED - " +
                                            "The caller does not have access to the network resource.");
                    return FileDownloadResult.AccessDenied;
                case 67:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_BAD_NET_NAME - " +
                                            "The value specified by the lpRemoteName member is not acceptable to any network resource provider, " +
                                            "either because the resource name is invalid, or because the named resource cannot be located.");
                    return FileDownloadResult.Failure;
                case 1206:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_BAD_PROFILE - " +
                                            "The user profile is in an incorrect format.");
                    return FileDownloadResult.Failure;
                case 170:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_BUSY - " +
                                            "The router or provider is busy, possibly initializing. The caller should retry.");
                    return FileDownloadResult.Busy;
                case 1223:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_CANCELLED - " +
                                            "The attempt to make the connection was canceled by a called resource.");
                    return FileDownloadResult.Failure;
                case 1205:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_CANNOT_OPEN_PROFILE - " +
                                            "The system is unable to open the user profile to process persistent connections.");
                    return FileDownloadResult.Failure;
                case 1208:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_EXTENDED_ERROR");
                    return FileDownloadResult.Failure;
                case 2202:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_BAD_USERNAME - " +
                                            "The specified username is invalid.");
                    return FileDownloadResult.RepositoryCredentials;
                case 86:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_INVALID_PASSWORD - " +
                                            "The specified password is invalid.");
                    return FileDownloadResult.RepositoryCredentials;
                case 1203:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_NO_NET_OR_BAD_PATH - " +
                                            "The operation cannot be performed because a network component is not started " +
                                            "or because a specified name cannot be used.");
                    return FileDownloadResult.NoNetworkConnection;
                case 1222:
                    LogActivity.ReportError("The repository[" + repository + "] could not be accessed. " +
                                            Environment.NewLine + "Call to WNetAddConnection returned ERROR_NO_NETWORK - " +
                                            "The network is unavailable.");
                    return FileDownloadResult.NoNetworkConnection;
                case 0:
                    LogActivity.ReportInfo("The a connection to the repository[" + repository + "] was added. " +
                                           Environment.NewLine + "Call to WNetAddConnection returned NO_ERROR.");
                    break;
                default:
                    LogActivity.ReportWarning("The repository[" + repository + "] could not be accessed. " +
                                              Environment.NewLine + "Call to WNetAddConnection returned[" + errorCode +
                                              "]");
                    break;
            }
            return FileDownloadResult.Success;
        }

        /// <summary>
        /// Only ConnectionClosed, KeepAliveFailure and Timeout give Retry. A ProtocolError is
        /// sorted by looking for the HTTP status code in parentheses in the exception message, such
        /// as "(404)" for FileNotFound, "(401)" for repository credentials and "(407)" for proxy
        /// credentials. Every other status is logged and gives Failure.
        /// </summary>
        private static FileDownloadResult ProcessWebException(string url, WebException webException)
        {
            switch (webException.Status)
            {
                case WebExceptionStatus.CacheEntryNotFound:
                    LogActivity.ReportException(
                        "Exception while accessing[" + url + "]. The specified cache entry was not found.",
                        webException);
                    break;
                case WebExceptionStatus.ConnectFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The remote service point could not be contacted at the transport level.",
                                                webException);
                    break;
                case WebExceptionStatus.ConnectionClosed:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The connection was prematurely closed.", webException);
                    return FileDownloadResult.Retry;
                case WebExceptionStatus.KeepAliveFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The connection for a request that specifies the Keep-alive header was closed unexpectedly.",
                                                webException);
                    return FileDownloadResult.Retry;
                case WebExceptionStatus.MessageLengthLimitExceeded:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. A message was received that exceeded the specified limit when sending a request or receiving a response from the server.",
                                                webException);
                    break;
                case WebExceptionStatus.NameResolutionFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. A message was received that exceeded the specified limit when sending a request or receiving a response from the server.",
                                                webException);
                    break;
                case WebExceptionStatus.Pending:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. An internal asynchronous request is pending.", webException);
                    break;
                case WebExceptionStatus.PipelineFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The request was a piplined request and the connection was closed before the response was received.",
                                                webException);
                    break;
                case WebExceptionStatus.ProtocolError:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The response received from the server was complete but indicated a protocol-level error. For example, an HTTP protocol error such as 401 Access Denied would use this status.",
                                                webException);
                    if (webException.Message.Contains("(401)"))
                        return FileDownloadResult.RepositoryCredentials;
                    if (webException.Message.Contains("(403)"))
                        return FileDownloadResult.Unauthorized;
                    if (webException.Message.Contains("(404)"))
                        return FileDownloadResult.FileNotFound;
                    if (webException.Message.Contains("(407)"))
                        return FileDownloadResult.ProxyCredentials;
                    break;
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The name resolver service could not resolve the proxy host name.",
                                                webException);
                    break;
                case WebExceptionStatus.ReceiveFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. A complete response was not received from the remote server.",
                                                webException);
                    break;
                case WebExceptionStatus.RequestCanceled:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The request was canceled, the WebRequest.Abort method was called, or an unclassifiable error occurred. This is the default value for Status. ",
                                                webException);
                    break;
                case WebExceptionStatus.RequestProhibitedByCachePolicy:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The request was not permitted by the cache policy. In general, this occurs when a request is not cacheable and the effective policy prohibits sending the request to the server. You might receive this status if a request method implies the presence of a request body, a request method requires direct interaction with the server, or a request contains a conditional header.",
                                                webException);
                    break;
                case WebExceptionStatus.RequestProhibitedByProxy:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. This request was not permitted by the proxy.", webException);
                    break;
                case WebExceptionStatus.SecureChannelFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. An error occurred while establishing a connection using SSL.", webException);
                    break;
                case WebExceptionStatus.SendFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. A complete request could not be sent to the remote server.", webException);
                    break;
                case WebExceptionStatus.ServerProtocolViolation:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. The server response was not a valid HTTP response.", webException);
                    break;
                case WebExceptionStatus.Timeout:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. No response was received during the time-out period for a request.",
                                                webException);
                    return FileDownloadResult.Retry;
                case WebExceptionStatus.TrustFailure:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. A server certificate could not be validated.", webException);
                    break;
                case WebExceptionStatus.UnknownError:
                    LogActivity.ReportException("Exception while accessing[" + url +
                                                "]. An exception of unknown type has occurred.", webException);
                    break;
                case WebExceptionStatus.Success:
                default:
                    break;
            }
            return FileDownloadResult.Failure;
        }

        /// <summary>
        /// The dialog is created and shown through Utils.LaunchDialogInSTA; its result is written
        /// to a captured local that starts as Cancel, which is returned if the delegate never
        /// assigns it.
        /// </summary>
        private static DialogResult ShowProxyDialog()
        {
            DialogResult proxyDialogResult = DialogResult.Cancel;
            Utils.LaunchDialogInSTA(() =>
            {
                ProxySettingsDlg proxyForm = new ProxySettingsDlg();
                proxyForm.Title = SimSkin.Current.AppName;
                proxyDialogResult = SimApplicationContext.Current.PromptUser(proxyForm, DialogResult.Cancel, null /*owner*/, null /*ownerWindow*/);
            });
            return proxyDialogResult;
        }
    }
}
