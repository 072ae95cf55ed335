using System;
using System.Globalization;
using System.Threading;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Installs, repairs or removes one Windows Installer package without UI, through the msi.dll
    /// calls of MSIInterop; progress comes as MsiProgressEvent, the installer's log goes to
    /// MsiLogFilePath when set. A failed call throws MsiErrorException with the installer's code.
    /// </summary>
    public class Msi
    {
        /// <summary>
        /// The installer's UI handler and log are process-wide, so one package runs at a time.
        /// </summary>
        private static readonly object InstallerLock = new object();

        private MSIInterop.MsiInstallUIHandler _handler;
        private int _progressTotal;
        private int _progressDone;

        #region Properties
        /// <summary>
        /// Path of the package file.
        /// </summary>
        public string Package { get; set; }

        /// <summary>
        /// Product code of the package, with or without braces.
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Properties passed to the installer (NAME=value ...).
        /// </summary>
        public string Arguments { get; set; }

        public string MsiLogFilePath { get; set; }

        public event EventHandler<MsiProgressEventArgs> MsiProgressEvent;
        #endregion

        #region Methods
        /// <summary>
        /// Installs the package with Arguments.
        /// </summary>
        public bool InstallPackage()
        {
            return Run("install", () => MSIInterop.MsiInstallProduct(Package, Arguments ?? string.Empty));
        }

        /// <summary>
        /// Removes the product: by its product code when known, else through its package. False
        /// when the product is not installed.
        /// </summary>
        public bool UninstallPackage()
        {
            return Run("uninstall", () => string.IsNullOrEmpty(ProductCode)
                ? MSIInterop.MsiInstallProduct(Package, "REMOVE=ALL " + Arguments)
                : MSIInterop.MsiConfigureProductEx(BracedProductCode, MSIInterop.MsiInstallLevel.InstallLevelDefault,
                    MSIInterop.MsiInstallState.InstallStateAbsent, Arguments ?? string.Empty));
        }

        /// <summary>
        /// Repairs the installed product: from the package file (fromPackage), which also refreshes
        /// the installer's cached copy, or from what the installer has cached. commandLine replaces
        /// the default reinstall properties.
        /// </summary>
        public bool RepairProduct(bool fromPackage, string commandLine)
        {
            if (fromPackage)
            {
                string arguments = "REINSTALL=ALL " + (commandLine ?? "REINSTALLMODE=vomus REBOOT=ReallySuppress RUNBYAIM=1");
                return Run("repair", () => MSIInterop.MsiInstallProduct(Package, arguments));
            }
            return Run("repair", () => MSIInterop.MsiReinstallProduct(BracedProductCode,
                MSIInterop.MsiReinstallMode.FileOlderVersion | MSIInterop.MsiReinstallMode.MachineData
                | MSIInterop.MsiReinstallMode.UserData | MSIInterop.MsiReinstallMode.Shortcut));
        }

        /// <summary>
        /// False while another installation holds the installer's execute mutex.
        /// </summary>
        public static bool IsInstallerServiceFree()
        {
            try
            {
                Mutex mutex;
                if (Mutex.TryOpenExisting(@"Global\_MSIExecute", out mutex))
                {
                    mutex.Dispose();
                    return false;
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private string BracedProductCode
        {
            get { return ProductCode.StartsWith("{") ? ProductCode : "{" + ProductCode + "}"; }
        }

        private bool Run(string operation, Func<MSIInterop.WindowsInstallerError> call)
        {
            MSIInterop.WindowsInstallerError result;
            lock (InstallerLock)
            {
                IntPtr window = IntPtr.Zero;
                MSIInterop.MsiSetInternalUI(MSIInterop.MsiInstallUILevel.None, ref window);
                _handler = OnInstallerMessage;
                MSIInterop.MsiSetExternalUI(_handler, MSIInterop.MsiInstallLogMode.Progress | MSIInterop.MsiInstallLogMode.ActionStart, IntPtr.Zero);
                if (!string.IsNullOrEmpty(MsiLogFilePath))
                {
                    MSIInterop.MsiEnableLog(MSIInterop.MsiInstallLogMode.ExternalUI | MSIInterop.MsiInstallLogMode.Info
                        | MSIInterop.MsiInstallLogMode.Verbose, MsiLogFilePath, 0);
                }
                try
                {
                    result = call();
                }
                finally
                {
                    MSIInterop.MsiSetExternalUI(IntPtr.Zero, MSIInterop.MsiInstallLogMode.None, IntPtr.Zero);
                    if (!string.IsNullOrEmpty(MsiLogFilePath))
                    {
                        MSIInterop.MsiEnableLog(MSIInterop.MsiInstallLogMode.None, null, 0);
                    }
                }
            }

            switch (result)
            {
                case MSIInterop.WindowsInstallerError.Success:
                case MSIInterop.WindowsInstallerError.SucessRebootRequired:
                case MSIInterop.WindowsInstallerError.SuccessRebootInitiated:
                    return true;
                case MSIInterop.WindowsInstallerError.UnknownProduct:
                    if (operation == "uninstall")
                    {
                        LogActivity.ReportWarning(string.Format("Product {0} of {1} is not installed.", ProductCode, Package));
                        return false;
                    }
                    break;
            }
            throw new MsiErrorException(string.Format(CultureInfo.InvariantCulture, "Windows Installer {0} of {1} failed with return code {2} ({3}).",
                operation, Package ?? ProductCode, (uint)result, result), result);
        }

        /// <summary>
        /// Progress messages: "1: 0 2: total" starts a count, "1: 2 2: n" advances it by n.
        /// </summary>
        private int OnInstallerMessage(IntPtr context, uint messageType, string message)
        {
            if ((messageType & 0xFF000000) != (uint)MSIInterop.MsiInstallMessage.Progress || string.IsNullOrEmpty(message))
            {
                return 0;
            }
            string[] fields = message.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int type, value;
            if (fields.Length < 4 || !int.TryParse(fields[1], out type) || !int.TryParse(fields[3], out value))
            {
                return 0;
            }
            if (type == 0)
            {
                _progressTotal = value;
                _progressDone = 0;
            }
            else if (type == 2 && _progressTotal > 0)
            {
                _progressDone = Math.Min(_progressTotal, _progressDone + value);
            }
            if (MsiProgressEvent != null && _progressTotal > 0)
            {
                MsiProgressEvent(this, new MsiProgressEventArgs(_progressDone * 100.0 / _progressTotal));
            }
            return 1;
        }
        #endregion
    }
}
