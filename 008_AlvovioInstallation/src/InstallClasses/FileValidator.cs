/*
 * Checks downloaded files against SHA-256 hashes and reports progress, the outcome and failure
 * telemetry. ValidateFiles walks the Files array, hashing only entries not yet marked Validated,
 * and writes each result back onto its DownloadFileInfo. Failure counts live on those entries, so
 * they build up across repeated calls and drop to zero on a pass. Progress and completion go out
 * through the two events, and a failure summary is sent to the SIM telemetry manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses
{
    internal class FileValidator
    {
        #region Events
        /// <summary>
        /// Carries a percentage from 0 to 100 of the bytes checked so far.
        /// </summary>
        public event EventHandler<FileValidationProgressEventArgs> FileValidationProgressEvent;
        public event EventHandler<FileValidationCompleteEventArgs> FileValidationCompleteEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Must be set before ValidateFiles runs, because the loops there enumerate it directly.
        /// </summary>
        private DownloadFileInfo[] files;
        public DownloadFileInfo[] Files
        {
            get { return this.files; }
            set { this.files = value; }
        }

        /// <summary>
        /// flag indicating whether all files in the Files array have been successfully validated
        /// </summary>
        private bool allFilesValidated;
        public bool AllFilesValidated
        {
            get { return this.allFilesValidated; }
            set { this.allFilesValidated = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Validate all of the files
        /// </summary>
        public bool ValidateFiles()
        {
            // Byte totals drive the progress percentage, and maxFileFailures tracks the worst
            // per-file failure count seen in this pass.
            Int64 fileSizeValidated = 0;
            Int64 fileSizeToBeValidated = 0;
            int maxFileFailures = 0;

            // Files already validated count as done from the start. With files of 100 and 300
            // bytes where the first passed earlier, progress starts at 100 of 400.
            foreach (DownloadFileInfo file in this.files)
            {
                if (file.Validated)
                {
                    fileSizeValidated += file.FileSize;
                }
                fileSizeToBeValidated += file.FileSize;
            }

            // Starts as true so that an array where every entry is already Validated yields true
            // without hashing anything.
            this.allFilesValidated = true;

            // only validate files that are not already validated
            foreach (DownloadFileInfo file in this.files)
            {
                if (!file.Validated)
                {
                    // The result is stored on the entry, so a later call skips files that passed
                    // and only retries the failures.
                    file.Validated = ValidateFile(file.Destination, file.Hash);
                    if (!file.Validated)
                    {
                        this.allFilesValidated = false;
                        // The count persists on the entry between calls. A file failing its third
                        // retry reports 3 here unless it passed in between.
                        file.ValidationFailureCount++;
                        if (file.ValidationFailureCount > maxFileFailures)
                        {
                            maxFileFailures = file.ValidationFailureCount;
                        }
                    }
                    else
                    {
                        file.ValidationFailureCount = 0;
                    }

                    // Failed files also advance progress, so a full pass reaches 100 percent
                    // whatever the outcome. In the example above, the second file moves progress
                    // from 100 to 400 of 400.
                    fileSizeValidated += file.FileSize;
                    FileValidationProgress(fileSizeValidated, fileSizeToBeValidated);
                }
            }

            // post telemetry stats
            if (maxFileFailures > 0)
            {
                // Telemetry is sent only when some file failed in this pass, and it reports the
                // highest failure count rather than how many files failed.
                List<NamedValue> args = new List<NamedValue>
                {
                    new NamedValue
                    {
                        Name = "Download Failures",
                        Value = (maxFileFailures).ToString(CultureInfo.InvariantCulture)
                    }
                };

                StatisticValue statVal = new StatisticValue(SIMStats.DownloadFailures.ToString(), null, SimApplicationContext.SIMUpgradeCode, args);
                SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(SIMStats.DownloadFailures.ToString(), statVal, true);
            }

            // Completion is raised after telemetry, carrying the same flag and count that the
            // caller receives.
            FileValidationComplete(this.allFilesValidated, maxFileFailures);

            return this.allFilesValidated;
        }

        public void FileValidationProgress(Int64 validatedBytes, Int64 totalBytesToValidate)
        {
            if (FileValidationProgressEvent != null)
            {
                // Both sizes become doubles so the division keeps its fraction. For example, 100
                // of 400 gives 25.
                FileValidationProgressEvent(this, new FileValidationProgressEventArgs(((double)validatedBytes / (double)totalBytesToValidate) * 100));
            }
        }

        public void FileValidationComplete(bool validated, int maxFileValidationFailures)
        {
            if (FileValidationCompleteEvent != null)
            {
                FileValidationCompleteEvent(this, new FileValidationCompleteEventArgs(validated, maxFileValidationFailures));
            }
        }

        /// <summary>
        /// Validate the specified file by comparing the file hash to the hashCompareString read from the manifest
        /// </summary>
        /// <param name="destinationUri"></param>
        /// <param name="hashCompareString"></param>
        private static bool ValidateFile(Uri destinationUri, string hashCompareString)
        {
            try
            {
                // A missing file is a plain failure and is not logged.
                if (File.Exists(destinationUri.LocalPath) == false)
                    return false;

                byte[] fileHash;
                // The stream is closed before the hash is formatted and compared.
                using (FileStream fileReader = new FileStream(destinationUri.LocalPath, FileMode.Open))
                {
                    // only validate SHA256 for now
                    using (SHA256CryptoServiceProvider hasher = new SHA256CryptoServiceProvider())
                        fileHash = hasher.ComputeHash(fileReader);
                }
                StringBuilder computedHashString = new StringBuilder();
                // Each byte becomes two lowercase hex digits, so 0x0A becomes "0a". A SHA-256
                // digest of 32 bytes gives 64 characters.
                foreach (byte character in fileHash)
                    computedHashString.Append(character.ToString("x2", CultureInfo.CurrentCulture.NumberFormat));
                string fileHashString = computedHashString.ToString();

                // The comparison is ordinal and case-sensitive, so the manifest hash must be
                // lowercase hex to match.
                if (hashCompareString == fileHashString)
                    return true;

                //Don't do validation check on empty hash string for backward compatibility
                try
                {
                    // An empty reference hash is accepted only when this registry value exists and
                    // is nonzero. A missing value or a non-integer type throws and is swallowed,
                    // so execution falls through to the mismatch report.
                    RegistryKey aimKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Brareza\AIM");
                    if (aimKey != null && (int)aimKey.GetValue("SkipValidationOnEmptyHash") != 0 && hashCompareString == "")
                        return true;
                }
                catch
                {
                }

                // Logs both hashes so the mismatch can be compared in the activity log.
                LogActivity.ReportError(String.Format("Failed to validate file '{0}' File hash does not match: reference hash: {1}/computed hash: {2}",
                        destinationUri.LocalPath, hashCompareString, computedHashString));
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                LogActivity.ReportException(String.Format("Failed to validate file '{0}'", destinationUri.LocalPath), ex);
            }
            catch (UriFormatException ex)
            {
                LogActivity.ReportException(String.Format("Failed to validate file '{0}'", destinationUri.LocalPath), ex);
            }
            catch (IOException ex)
            {
                LogActivity.ReportException(String.Format("Failed to validate file '{0}'", destinationUri.LocalPath), ex);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                LogActivity.ReportException(String.Format("Failed to validate file '{0}'", destinationUri.LocalPath), ex);
            }
            // Reached only after one of the caught exceptions has been logged, so every failure
            // path returns false.
            return false;
        }
        #endregion
    }
}
