/*
 * Packs a list of files into a self-extracting package by running an external packager executable,
 * and reports its progress as events. Callers add files with AddFile, set PackageName and any
 * optional properties, then call GeneratePackage. GeneratePackage writes the collected list to a
 * temporary file and starts the packager on it. While the packager runs, WaitForPackageCreation
 * polls a named shared-memory block guarded by a named mutex, copies out a progress record and the
 * current file name, and raises DataProcessed. A nonzero packager exit code ends in an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Managers
{
    /// <summary>
    /// Snapshot of one progress poll: the raw record read from shared memory plus values taken from
    /// it. A new instance is built on every poll.
    /// </summary>
    internal class SfxProgress
    {
        internal AEXCAB_PROGRESS ProgressData { get; set; }
        internal string CurrentFileName { get; set; }
        internal ulong TotalBytes { get; set; }
        internal ulong CurrentFileBytes { get; set; }
        internal ulong TotalCurrentFileBytes { get; set; }
    }

    internal class SfxProgressEventArgs : EventArgs
    {
        private readonly SfxProgress _sfxProgress;

        internal SfxProgressEventArgs(SfxProgress progress)
        {
            _sfxProgress = progress;
        }

        internal string File { get { return _sfxProgress.CurrentFileName; } }
        internal ulong ReadBytes { get { return _sfxProgress.ProgressData.ldwReadBytes; } }
        internal ulong WrittenBytes { get { return _sfxProgress.ProgressData.ldwWrittenBytes; } }
        internal ulong TotalBytes { get { return _sfxProgress.TotalBytes; } }
        /// <summary>
        /// Already one-based here, because WaitForPackageCreation adds one and caps the value at
        /// the number of added files.
        /// </summary>
        internal int FileIndex { get { return _sfxProgress.ProgressData.dwFile; } }
        internal int TotalFiles { get { return _sfxProgress.ProgressData.dwTotalFiles; } }

        /// <summary>
        /// Percent of the current file read. For example, 50 of 200 bytes gives 25. Math.Max turns
        /// a zero file size into 1, so the result is 0 rather than a divide by zero.
        /// </summary>
        internal int GetFileProgress()
        {
            return (int)(_sfxProgress.CurrentFileBytes * 100 / Math.Max(_sfxProgress.TotalCurrentFileBytes, 1));
        }

        /// <summary>
        /// Percent of files reached. For example, file 3 of 12 gives 25. Because the index is
        /// one-based, the last file reports 100; a zero total is treated as 1.
        /// </summary>
        internal int GetTotalProgress()
        {
            return FileIndex * 100 / Math.Max(TotalFiles, 1);
        }
    }


    internal class SfxBuilder
    {
        private const int kMutexWaitTimeout = 5000;
        /// <summary>
        /// The view spans this whole block, so the progress struct plus the 260-character UTF-16
        /// name that follows it must fit inside.
        /// </summary>
        private const int kSharedMemorySize = 4096;
        private const int _MAX_PATH = 260;
        /// <summary>
        /// Passed to the packager through -ppn, and used here to open the same shared block.
        /// </summary>
        private const string ProgressMappingName = "SimSfxBuilderProgress";
        private const string ProgressMutexName = "SimSfxBuilderProgress_Mutex";
        private const int ERROR_DISK_FULL = 112;
        private const int ERROR_DISK_FULL_ALT = 82;

        /// <summary>
        /// One line per file: the source path, a tab, the in-archive name, then CRLF. This text
        /// becomes the packager's input list.
        /// </summary>
        private readonly StringBuilder _filesInPackage = new StringBuilder();

        private ulong _addedDataSize;
        private int _addedFiles;

        internal string ProductName { get; set; }
        internal string PackageName { get; set; }
        internal string SfxCmd { get; set; }
        internal string LaunchApp { get; set; }
        internal string LaunchAppCmd { get; set; }
        internal string Version { get; set; }

        /// <summary>
        /// The file's length is read immediately, so the source file has to exist at the time it is
        /// added. Both paths are trimmed before they are written.
        /// </summary>
        internal void AddFile(string sFile, string sFileInArchive)
        {
            FileInfo fInfo = new FileInfo(sFile);
            
            _addedDataSize += (ulong)fInfo.Length;
            
            _addedFiles++;
            
            _filesInPackage.Append(sFile.Trim());
            _filesInPackage.Append("\t");
            _filesInPackage.Append(sFileInArchive.Trim());
            _filesInPackage.Append("\r\n");
        }

        /// <summary>
        /// PackageName is the only required property; each optional property adds its switch only
        /// when non-empty.
        /// </summary>
        internal void GeneratePackage()
        {
            if (String.IsNullOrEmpty(PackageName))
            {
                throw new ArgumentException("PackageName");
            }

            string fileListPath = Utils.GetTempFileName();
            try
            {
                File.WriteAllText(fileListPath, _filesInPackage.ToString());

                string packagerPath = (string)SimRegistry.GetSimSetting(SimSetting.InstallDir) + @"\Data\SMAPackager.exe";

                string arguments = String.Format("-compress -cm:none -4GB -in:\"{0}\" -ppn:{1}", fileListPath, ProgressMappingName);
                arguments += String.Format(" -out:\"{0}\"", PackageName);
                if (!String.IsNullOrEmpty(SfxCmd))
                {
                    // SfxCmd is appended verbatim, so it can carry several switches of its own.
                    arguments = arguments + " " + SfxCmd;
                }
                if (!String.IsNullOrEmpty(ProductName))
                {
                    arguments += String.Format(" -pn:\"{0}\"", ProductName);
                }
                if (!String.IsNullOrEmpty(LaunchApp))
                {
                    arguments = arguments + " -se:" + LaunchApp;
                }
                if (!String.IsNullOrEmpty(LaunchAppCmd))
                {
                    // Unlike -pn, the value is wrapped in backslash-escaped quotes.
                    arguments += String.Format(" -sa:\\\"{0}\\\"", LaunchAppCmd);
                }
                if (!String.IsNullOrEmpty(Version))
                {
                    arguments = arguments + " -pv:" + Version;
                }

                var startInfo = new ProcessStartInfo(packagerPath, arguments)
                                    {
                                        WorkingDirectory = (string)SimRegistry.GetSimSetting(SimSetting.InstallDir),
                                        CreateNoWindow = true,
                                        UseShellExecute = false
                                    };


                // The mutex and the shared block are opened before the process starts and disposed
                // only after it has exited.
                using (var sfxProcess = new Process())
                using (var progressMutex = new Mutex(false, ProgressMutexName))
                using (var progressMapping = MemoryMappedFile.CreateOrOpen(ProgressMappingName, kSharedMemorySize))
                {
                    sfxProcess.StartInfo = startInfo;
                    sfxProcess.Start();
                    WaitForPackageCreation(sfxProcess, progressMutex, progressMapping);
                }
            }
            finally
            {
                File.Delete(fileListPath);
            }
        }

        /// <summary>
        /// Blocks until the packager exits, checking once a second. Each poll holds the mutex only
        /// while copying the shared block, and releases it before raising DataProcessed.
        /// </summary>
        private unsafe void WaitForPackageCreation(Process sfxProcess, Mutex progressMutex, MemoryMappedFile progressMapping)
        {
            bool notifyProgress = true;
            int structSize = sizeof(AEXCAB_PROGRESS);

            while (!sfxProcess.WaitForExit(1000))
            {
                bool mutexSuccess = false;
                try
                {
                    // Once progress is disabled, no more mutex waits happen and the loop only
                    // waits for exit.
                    if (notifyProgress)
                        mutexSuccess = progressMutex.WaitOne(kMutexWaitTimeout);
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is still owned by this thread after the exception, so it
                    // is read and released like a normal acquisition.
                    mutexSuccess = true;
                }
                catch (Exception e)
                {
                    LogActivity.ReportException("Failed to wait for package progress, progress update disabled.", e);
                    notifyProgress = false;
                }

                if (mutexSuccess)
                {
                    SfxProgress progress = new SfxProgress { TotalBytes = _addedDataSize };

                    using (MemoryMappedViewAccessor va = progressMapping.CreateViewAccessor(0, kSharedMemorySize, MemoryMappedFileAccess.Read))
                    {
                        try
                        {
                            AEXCAB_PROGRESS progData;
                            va.Read(0, out progData);
                            // For example, raw index 4 with 5 files added becomes 5, and any
                            // larger value is capped at 5.
                            progData.dwFile = Math.Min(progData.dwFile + 1, _addedFiles); // SmaPackager's AexCab library uses zero-based indexing
                            progress.ProgressData = progData;

                            char[] fileNameBytes = new char[_MAX_PATH];
                            // Reads 260 chars (520 bytes of UTF-16) starting right after the
                            // struct.
                            va.ReadArray(structSize, fileNameBytes, 0, _MAX_PATH);
                            progress.CurrentFileName = new string(fileNameBytes);

                            int stringTerminatorPosition = progress.CurrentFileName.IndexOf('\0'); // To make sure that only a string is copyed and not 260 chars
                            if (stringTerminatorPosition != -1)
                            {
                                progress.CurrentFileName = progress.CurrentFileName.Substring(0, stringTerminatorPosition);
                            }

                            progress.CurrentFileName = Path.GetFileName(progress.CurrentFileName);               
                            progress.CurrentFileBytes = progress.ProgressData.ldwFileReadBytes;
                            progress.TotalCurrentFileBytes = progress.ProgressData.ldwFileSizeBytes;


                        }
                        catch (Exception e)
                        {
                            LogActivity.ReportException("Failed to obtain progress information. Progress updates will be disabled.", e);
                            // Make us stop and empty the mutex
                            notifyProgress = false;
                        }
                    }

                    // Released on every path that acquired it, even when the read failed, so the
                    // mutex is never held between polls.
                    progressMutex.ReleaseMutex();

                    // Skipped when a read failure in this same poll has just disabled progress.
                    if (DataProcessed != null && notifyProgress)
                        DataProcessed(this, new SfxProgressEventArgs(progress));
                }
            }

            // Progress failures never fail the build, but a nonzero exit code always throws. Both
            // disk-full codes map to one message; any other code is formatted into the generic
            // build error.
            if (sfxProcess.ExitCode != 0)
            {
                LogActivity.ReportError("Package generation failed with error:" + sfxProcess.ExitCode);
                string errorMsg;
                switch(sfxProcess.ExitCode)
                {
                    case ERROR_DISK_FULL: // Fall through
                    case ERROR_DISK_FULL_ALT:
                            errorMsg = UIStrings.DiskFull_FileError_Message;
                            break;
                    default:
                            errorMsg = string.Format(UIStrings.Package_Build_Errror_Message, sfxProcess.ExitCode);
                            break;
                }
                throw new Exception(errorMsg);
            }
        }

        internal event EventHandler<SfxProgressEventArgs> DataProcessed;

    }
}
