using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// Guarded operations: work whose failure is only reported, and a crash dump of the process.
    /// </summary>
    public static class UtilsOps
    {
        private const int MiniDumpWithFullMemory = 2;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeFileHandle hFile, int dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Runs the operation and returns its result; an exception goes to onError and gives the
        /// default value. onFinally (if any) runs in every case.
        /// </summary>
        public static T SafeOperation<T>(Func<T> operation, Action onFinally, Action<Exception> onError)
        {
            try
            {
                return operation();
            }
            catch (Exception ex)
            {
                if (onError != null)
                    onError(ex);
                return default(T);
            }
            finally
            {
                if (onFinally != null)
                    onFinally();
            }
        }

        /// <summary>
        /// Writes a full memory dump of this process next to the installer's log. A dump that
        /// cannot be written is only logged.
        /// </summary>
        public static void CreateCrashDump()
        {
            try
            {
                string file = Path.Combine(Path.GetDirectoryName(LogActivity.LogFile),
                    "SIM_crash_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".dmp");
                bool written;
                using (Process process = Process.GetCurrentProcess())
                using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.Write))
                {
                    try
                    {
                        written = MiniDumpWriteDump(process.Handle, process.Id, stream.SafeFileHandle, MiniDumpWithFullMemory, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                        if (!written)
                            LogActivity.ReportWarning("Crash dump failed with error " + Marshal.GetLastWin32Error());
                    }
                    catch (DllNotFoundException ex)
                    {
                        written = false;
                        LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Crash dumps need dbghelp.dll", ex);
                    }
                }
                if (written)
                    LogActivity.ReportInfo("Crash dump written to " + file);
                else
                    File.Delete(file);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Crash dump could not be written", ex);
            }
        }
    }
}
