/*
 * Fetches and verifies the package files needed by the selected wizard components on a background
 * thread, and reports progress and failures through events. Work starts with validation. Files
 * that fail are downloaded, and each finished download triggers validation again, so the cycle
 * repeats until the files validate or a failure path ends it. The task state for
 * DownloadAndValidateFiles ties the steps together: each step sets it to Running, the outcome sets
 * it to CompletedSuccess or CompletedFailed, and WaitForDownloadToComplete polls it. The static
 * DownloadFileInfos builds the deduplicated file list from the products to install or repair,
 * including packages of nested products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Context.WizardProcess
{
    [Serializable]
    public sealed class DownloadManager : ManagerBase<DownloadManagerTask>
    {
        /// <summary>
        /// Threshold for the highest reported validation failure count. Below it, a failed
        /// validation silently triggers another download. At or above it, the user is asked whether
        /// to retry.
        /// </summary>
        private const int RETRY_COUNT = 3;

        private ProxySettings _overrideproxycreds = null;

        private Thread fileDownloadThread;

        /// <summary>
        /// File list shared by every validation and download pass. The Unauthorized path replaces
        /// it with a freshly built list.
        /// </summary>
        private DownloadFileInfo[] _downloadFiles;
        
        private InstallManager _installMgr;

        /// <summary>
        /// Incremented on each download pass started by DownloadFiles.
        /// </summary>
        private int downloadAttempts;

        private List<RepositorySettings> _extrarepositorycreds = new List<RepositorySettings>();

        public DownloadManager(SimContext context)
            : base(context)
        {
            // Only a wizard context supplies an install manager. The subscription below depends on
            // it being set.
            if (context is SimWizardContext)
            {
                _installMgr = ((SimWizardContext)context).InstallManager;
            }
            // Any change to the selected components resets the download task. A validation that
            // completed for an earlier selection then no longer counts as done.
            _installMgr.ComponentsToInstall.CollectionChanged += installMgr_ComponentsToInstallChanged;
        }

        /// <summary>
        /// Invalidate the download and validate file state anytime the installation manager's selected component count changes
        /// </summary>
        private void installMgr_ComponentsToInstallChanged(object sender, EventArgs e)
        {
            ResetTaskState(DownloadManagerTask.DownloadAndValidateFiles);
        }

        /// <summary>
        /// Read from the application-wide product listing manager on every access. Each download
        /// pass therefore uses the proxy settings current at that moment.
        /// </summary>
        public ProxySettings OverrideProxySettings
        {
            get
            {
                return SimApplicationContext.Current.ProductListingManager.OverrideProxySettings;
            }
        }

        /// <summary>
        /// Also read from the product listing manager on every access, so later credential changes
        /// reach the next FileDownloader.
        /// </summary>
        public List<RepositorySettings> RepositoryCredentials
        {
            get
            {
                return SimApplicationContext.Current.ProductListingManager.RepositoryCredentials;
            }
        }

        public event EventHandler<FileDownloadProgressEventArgs> FileDownloadProgressEvent;

        public event EventHandler<FileDownloadStatusEventArgs> FileDownloadStatusEvent;

        public event EventHandler<FileValidationProgressEventArgs> FileValidationStartEvent;

        public event EventHandler<FileValidationProgressEventArgs> FileValidationProgressEvent;

        public event EventHandler<FileValidationCompleteEventArgs> FileValidationCompleteEvent;

        public event EventHandler<EventArgs> FileDownloadFailureEvent;

        public event EventHandler<EventArgs> FileValidationFailureEvent;

        public void BeginDownloadAndValidateFiles(DownloadFileInfo[] downloadFiles)
        {
            // The lambda captures the array, so the thread works on the list passed in here.
            fileDownloadThread = new Thread(() => DownloadAndValidateFiles(downloadFiles));
            // A background thread does not keep the process alive if the wizard exits
            // mid-download.
            fileDownloadThread.IsBackground = true;
            // The worker thread gets the application's culture, so the messages and prompts it
            // formats use the same language as the UI.
            fileDownloadThread.CurrentCulture = EnvironmentInfo.Culture;
            fileDownloadThread.CurrentUICulture = EnvironmentInfo.Culture;
            fileDownloadThread.Start();
        }

        public void DownloadAndValidateFiles(DownloadFileInfo[] downloadFiles)
        {
            // The array must be stored before validation, because validation, the download retries
            // and the affected-product search all read this field.
            _downloadFiles = downloadFiles;
            // Validation runs first, so files already present with the right contents are not
            // downloaded again. Only failures lead to DownloadFiles.
            ValidateFiles();
        }

        public bool WaitForDownloadToComplete()
        {
            // Polls the shared task state every 500 ms instead of waiting on the thread.
            if (State(DownloadManagerTask.DownloadAndValidateFiles) == ManagerTaskState.Running)
            {
                LogActivity.ReportInfo("Waiting for Download to complete.");
            }

            while (State(DownloadManagerTask.DownloadAndValidateFiles) == ManagerTaskState.Running)
            {
                Thread.Sleep(500);
            }

            // Only CompletedFailed counts as failure. Any other state left after the loop returns
            // true.
            if (State(DownloadManagerTask.DownloadAndValidateFiles) == ManagerTaskState.CompletedFailed)
            {
                LogActivity.ReportInfo("Download failed.");
                return false;
            }

            LogActivity.ReportInfo("Download complete.");
            Thread.Sleep(1000);    //  sleep another second to let the UI update progress before continuing

            return true;
        }

        private void DownloadFiles()
        {
            // Runs on the download thread each time validation fails or the user chooses Retry.
            downloadAttempts++;

            // Marked Running again so a waiting caller keeps polling while the re-download is in
            // progress.
            SetTaskState(DownloadManagerTask.DownloadAndValidateFiles, ManagerTaskState.Running);
            
            // A new downloader is created per pass, so its event subscriptions belong to this pass
            // only. Its completion hands control back to ValidateFiles through
            // FileDownloadComplete.
            FileDownloader fileDownloader = new FileDownloader(OverrideProxySettings, RepositoryCredentials, false);
            fileDownloader.FileDownloadProgressEvent += new EventHandler<FileDownloadProgressEventArgs>(FileDownloadProgress);
            fileDownloader.FileDownloadCompleteEvent += new EventHandler<FileDownloadCompleteEventArgs>(FileDownloadComplete);
            fileDownloader.FileDownloadStatusEvent += new EventHandler<FileDownloadStatusEventArgs>(FileDownloadStatus);
            fileDownloader.SetDownloadFiles(_downloadFiles);
            fileDownloader.DownloadFiles();
        }

        private void ValidateFiles()
        {
            // The state is set before the start event is raised, so listeners already see the task
            // as running.
            SetTaskState(DownloadManagerTask.DownloadAndValidateFiles, ManagerTaskState.Running);
            if (FileValidationStartEvent != null)
                FileValidationStartEvent(this, new FileValidationProgressEventArgs(0.0));

            // FileValidationComplete decides what happens next: success, another download, or a
            // prompt to the user.
            FileValidator fileValidator = new FileValidator();
            fileValidator.FileValidationProgressEvent += new EventHandler<FileValidationProgressEventArgs>(FileValidationProgress);
            fileValidator.FileValidationCompleteEvent += new EventHandler<FileValidationCompleteEventArgs>(FileValidationComplete);
            // The validator gets the same DownloadFileInfo objects. Their Validated flags are read
            // afterwards to find the failed files.
            fileValidator.Files = _downloadFiles;
            fileValidator.ValidateFiles();
        }

        private void FileValidationComplete(object sender, FileValidationCompleteEventArgs e)
        {
            // The completion is forwarded before the state changes, so listeners receive the
            // result before the task state moves on.
            if (FileValidationCompleteEvent != null)
                FileValidationCompleteEvent(sender, e);

            if (e.Validated)
            {
                SetTaskState(DownloadManagerTask.DownloadAndValidateFiles, ManagerTaskState.CompletedSuccess);
            }
            else
            {
                // With RETRY_COUNT 3, a count of 3 or more leads to the prompt. Counts 0, 1 and 2
                // go to the else branch and download again without asking.
                if (e.MaxFileValidationFailureCount > RETRY_COUNT - 1)
                {
                    // Keyed by install GUID, so a product with several failed packages is listed
                    // once.
                    Dictionary<Guid, Product> productsToDelete = new Dictionary<Guid, Product>();

                    IEnumerable<Product> products = SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values;
                    foreach (Product p in products)
                    {
                        // Only the product's direct package components are checked here. Packages
                        // of nested products are not.
                        IEnumerable<Package> pcContent = p.ProductComponents.OfType<ProductComponentPackage>().Select(pcp => pcp.GetEntity());

                        foreach (Package pc in pcContent)
                        {
                            foreach (DownloadFileInfo fileinfo in _downloadFiles)
                            {
                                string sourcepath = fileinfo.Source.ToString();
                                string[] spaths = fileinfo.Source.ToString().Split('?');
                                if (spaths.Length > 0)
                                {
                                    sourcepath = spaths[0];
                                }
                                if (!fileinfo.Validated && pc.FileName == Path.GetFileName(sourcepath))
                                {
                                    if (!productsToDelete.ContainsKey(p.ProductInstallGuid))
                                    {
                                        productsToDelete.Add(p.ProductInstallGuid, p);
                                    }
                                }
                            }
                        }
                    }

                    // Builds the list of failed sources for the message. i counts only unvalidated
                    // files. Once eleven are listed, "..." is appended and the loop stops. A null
                    // source adds an empty line.
                    string foundfiles = "";
                    int i = 0;
                    foreach (DownloadFileInfo fileinfo in _downloadFiles)
                    {
                        if (!fileinfo.Validated)
                        {
                            // A file without a source still takes a line and counts toward the
                            // eleven.
                            foundfiles += fileinfo.Source != null ? fileinfo.Source.ToString() + "\n" : "\n";
                            i++;
                        }
                        if (i > 10)
                        {
                            foundfiles += "...\n";
                            break;
                        }
                    }
                    // The same limit applies to product names: after eleven names, "..." is
                    // appended.
                    i = 0;
                    string foundproducts = "";
                    foreach (Product p in productsToDelete.Values)
                    {
                        foundproducts += p.NameAndVersion + "\n";
                        i++;
                        if (i > 10)
                        {
                            foundproducts += "...\n";
                            break;
                        }
                    }

                    // The newline character, the file list and the product list are passed as
                    // format arguments in that order.
                    string strErrorMessage = string.Format(UIStrings.FileValidationFailure, '\n', foundfiles, foundproducts);
                    LogActivity.ReportError(strErrorMessage);
                    
                    // Retry starts another download pass, and Cancel fails the task. Any other
                    // result leaves the state Running.
                    DialogResult dr = SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(strErrorMessage, SimSkin.Current.AppName, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel);
                    //  User chose to cancel file downloads
                    if (DialogResult.Cancel == dr)
                    {
                        // The failed state is set before the abort, so a waiting caller gets
                        // false.
                        FileValidationFailure(this, new EventArgs());
                        AbortRunningThreads();
                    }
                    else if (DialogResult.Retry == dr)
                    {
                        DownloadFiles();
                    }
                }
                else
                {
                    // Below the threshold, a retry happens automatically with a new download pass.
                    DownloadFiles();
                }
            }
        }

        private void FileDownloadComplete(object sender, FileDownloadCompleteEventArgs e)
        {
            // Every completed download is checked again. This closes the download-and-validate
            // loop.
            ValidateFiles();
        }

        /// <summary>
        /// Recomputed on every access from the install manager. In RepairITMS mode it uses the
        /// components to repair, otherwise the components to install.
        /// </summary>
        public static DownloadFileInfo[] DownloadFileInfos
        {
            get
            {
                Dictionary<string, DownloadFileInfo> dFiles = new Dictionary<string, DownloadFileInfo>();
                IEnumerable<Product> products = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.RepairITMS ? SimWizardContext.Current.InstallManager.ComponentsToRepair : SimWizardContext.Current.InstallManager.ComponentsToInstall;
                foreach (Product p in products)
                {
                    //  Get the absolute url here and all potential patches
                    DownloadFileInfo currentFilde;
                    IEnumerable<PackageSource> IPS = GetPacakgesUrls(p);
                    foreach (PackageSource source in IPS)
                    {
                        // The repository path is joined to the file name by plain concatenation,
                        // so it must end with its own separator for the Uri to be correct.
                        string destinationPath = SimApplicationContext.Current.ProductListingManager.PackageRepositoryPath + source.Package.FileName;
                        currentFilde = new DownloadFileInfo()
                                            {
                                                Source = source.Source,
                                                Destination = new Uri(destinationPath),
                                                FileSize = source.Package.FileSize,
                                                Hash = source.Package.FileHash
                                            };

                        // Keys are lower-cased destination URIs. Two products that share a package
                        // file produce a single download.
                        if (!dFiles.ContainsKey(currentFilde.Destination.ToString().ToLower()))
                        {
                            dFiles.Add(currentFilde.Destination.ToString().ToLower(), currentFilde);
                        }
                        else
                        {
                            DownloadFileInfo exixtingFile;
                            if (dFiles.TryGetValue(currentFilde.Destination.ToString().ToLower(), out exixtingFile))
                            {
                                //  Replace the existing package if there is no authentication token in the URI
                                //  and the new file does have an authentication token
                                if (string.IsNullOrEmpty(exixtingFile.Source.Query) && !string.IsNullOrEmpty(currentFilde.Source.Query))
                                {
                                    dFiles.Remove(exixtingFile.Destination.ToString().ToLower());
                                    dFiles.Add(currentFilde.Destination.ToString().ToLower(), currentFilde);                                    
                                }
                            }
                        }
                    }                  
                }                
                // The array is copied from the dictionary values, so the order is not guaranteed
                // to match product order.
                DownloadFileInfo[] temp = new DownloadFileInfo[dFiles.Values.Count];
                dFiles.Values.CopyTo(temp, 0);
                return temp;
            }
        }

        /// <summary>
        /// This method retrieve all package uris including nested products.
        /// </summary>
        private static IEnumerable<PackageSource> GetPacakgesUrls(Product p)
        {
            //  Get the absolute url here and all potential patches
            IEnumerable<Package> pcContent = p.ProductComponents.OfType<ProductComponentPackage>().Select(pcp => pcp.GetEntity());
            // Lazy iterator. Tokens are appended only when the caller enumerates, so each call to
            // DownloadFileInfos gets freshly tokenised URLs.
            foreach (var ps in pcContent)
            {
                var packageSource = new PackageSource(ps);
                // Only remote sources get AppendAuthToken. Other source types keep their URI
                // unchanged.
                if(packageSource.SourceType == PackageSource.Type.Remote)
                {
                    packageSource.Source = new Uri(Alvovio.Installation.EvaluationBroker.Service.AppendAuthToken(packageSource.Source.ToString()));
                }
                yield return packageSource;
            }
                
            // Nested products are visited after the product's own packages and expanded
            // recursively, depth first. Their packages join the same result stream.
            IEnumerable<Product> products = p.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            foreach (var fp in products)
            {
                foreach (var ps in GetPacakgesUrls(fp))
                {
                    yield return ps;
                }
            }            
        }

        private void FileDownloadStatus(object sender, FileDownloadStatusEventArgs e)
        {
            // The status is forwarded to listeners first, whatever the outcome.
            if (FileDownloadStatusEvent != null)
                FileDownloadStatusEvent(sender, e);

            switch (e.Status)
            {
                case FileDownloadResult.AccessDenied:
                    // Each error case records a telemetry value and then offers OK to try again
                    // from validation, or Cancel to fail the task.
                    DownloadFailureErrorState(String.Format("Access Denied error has occurred while trying to download or copy {0}", e.Source));

                    if (DialogResult.OK ==  SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.AccessDeniedError,Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        // The retry restarts at validation, not at download, so files that arrived
                        // intact in the failed pass are not fetched again.
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.Busy:
                    DownloadFailureErrorState(String.Format("A busy error has occurred while trying to download or copy {0}", e.Source));
                    
                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.BusyError, Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.Unauthorized:
                    DownloadFailureErrorState(String.Format("An unexpected error has occurred while trying to download or copy {0}", e.Source));
                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UnexpectedError, Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        //  The update listing could of been updated during this phase
                        _downloadFiles = DownloadFileInfos;
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.Failure:
                    DownloadFailureErrorState(String.Format("An unexpected error has occurred while trying to download or copy {0}", e.Source));
                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UnexpectedError, Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.FileNotFound:
                    DownloadFailureErrorState(String.Format(" A file not found error has occurred while trying to download or copy {0}", e.Source));
                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.FileNotFoundError,Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.NoNetworkConnection:
                    DownloadFailureErrorState(String.Format("A no network connection error has occurred while trying to download or copy {0}", e.Source));
                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.NetworkConnectError, Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;

                case FileDownloadResult.UserCanceled:
                    // A UserCanceled status is reported and prompted as a credential error.
                    DownloadFailureErrorState(String.Format("A credential error has occurred while trying to download or copy {0}", e.Source));

                    if (DialogResult.OK == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.NoCredentialError, Environment.NewLine, e.Source, Environment.NewLine, e.Destination, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel))
                    {
                        ValidateFiles();
                    }
                    else
                    {
                        FileDownloadFailure(sender, e);
                    }
                    break;
                // Disk-full offers no retry: the user only sees an OK message and the task always
                // ends as failed.
                case FileDownloadResult.DiskFull:
                    DownloadFailureErrorState(UIStrings.DiskFull_FileError_Message);

                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.DiskFull_FileError_Message, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1), DialogResult.Cancel);

                    FileDownloadFailure(sender, e);
                    break;
                // These statuses need no action here: the task stays Running and the downloader's
                // later events decide the outcome.
                case FileDownloadResult.RepositoryCredentials:
                case FileDownloadResult.ProxyCredentials:
                case FileDownloadResult.Retry:
                default:
                    break;
            }
        }

        private void DownloadFailureErrorState(String errMessage)
        {
            List<NamedValue> __arguments = new List<NamedValue>();
            // The message is stored as a named argument on a statistic named after
            // SIMStats.DownloadFailureError.
            __arguments.Add(new NamedValue { Name = "Download Failure Error", Value = errMessage });
            StatisticValue __value = new StatisticValue(SIMStats.DownloadFailureError.ToString(), null, SimApplicationContext.SIMUpgradeCode, __arguments);
            SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.DownloadFailureError.ToString(), __value, true);
        }

        private void FileDownloadFailure(object sender, EventArgs e)
        {
            // The failed state is set before the event is raised, so handlers and
            // WaitForDownloadToComplete see the failure consistently.
            SetTaskState(DownloadManagerTask.DownloadAndValidateFiles, ManagerTaskState.CompletedFailed);
            if (FileDownloadFailureEvent != null)
                FileDownloadFailureEvent(sender, e);
        }

        private void FileValidationFailure(object sender, EventArgs e)
        {
            // Used only on the validation-prompt Cancel path. Like a download failure, it marks
            // the shared task failed before notifying listeners.
            SetTaskState(DownloadManagerTask.DownloadAndValidateFiles, ManagerTaskState.CompletedFailed);
            if (FileValidationFailureEvent != null)
                FileValidationFailureEvent(sender, e);
        }

        private void FileDownloadProgress(object sender, FileDownloadProgressEventArgs e)
        {
            // Progress events are passed through with the downloader as sender, so listeners can
            // tell which instance raised them.
            if (FileDownloadProgressEvent != null)
                FileDownloadProgressEvent(sender, e);
        }

        private void FileValidationProgress(object sender, FileValidationProgressEventArgs e)
        {
            // Passes validator progress through unchanged. The start event raised in ValidateFiles
            // is separate.
            if (FileValidationProgressEvent != null)
                FileValidationProgressEvent(sender, e);
        }
    }
}
