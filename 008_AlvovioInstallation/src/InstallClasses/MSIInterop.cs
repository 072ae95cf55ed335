using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Description of MSI.
    /// </summary>
    public static class MSIInterop
    {
        /// <summary>
        /// Bit flags passed to MsiSetExternalUI and MsiEnableLog; several names share a bit, so
        /// combine them by value, not by name.
        /// </summary>
        [Flags]
        public enum MsiInstallLogMode : uint
        {
            /// <summary>
            /// Zero selects no message types; combining it with other flags changes nothing.
            /// </summary>
            None = 0,
            FatalExit = (1 << 0),
            Error = (1 << 1),
            Warning = (1 << 2),
            User = (1 << 3),
            Info = (1 << 4),
            ResolveSource = (1 << 6),
            OutOfDiskSpace = (1 << 7),
            ActionStart = (1 << 8),
            ActionData = (1 << 9),
            /// <summary>
            /// CommonData is bit 11, placed out of order ahead of Progress at bit 10.
            /// </summary>
            CommonData = (1 << 11),
            /// <summary>
            /// <b>INTERNAL USE ONLY</b>: Informs the User-interface component to
            /// broadcast the current progress.
            /// </summary>
            Progress = (1 << 10),
            /// <summary>
            /// <b>INTERNAL USE ONLY</b>: Informs the User-interface component
            /// that the installation engine has started.
            /// </summary>
            Initialize = (1 << 12),
            /// <summary>
            /// <b>INTERNAL USE ONLY</b>: Informs the User-interface component
            /// that the installation engine has terminated.
            /// </summary>
            Terminate = (1 << 13),
            /// <summary>
            /// <b>INTERNAL USE ONLY</b>: Informs the User-interface component
            /// that a dialog has been displayed.
            /// </summary>
            ShowDialog = (1 << 14),
            /// <summary>
            /// Same bit as Progress; when passed to MsiEnableLog it requests a property dump rather
            /// than progress messages.
            /// </summary>
            PropertyDump = (1 << 10),
            /// <summary>
            /// Same bit as Initialize; the meaning depends on whether the value goes to logging or
            /// to the external UI filter.
            /// </summary>
            Verbose = (1 << 12),
            /// <summary>
            /// Same bit as Terminate, so the two cannot be told apart inside one combined value.
            /// </summary>
            ExtraDebug = (1 << 13),
            /// <summary>
            /// External UI message levels
            /// </summary>
            ExternalUI = FatalExit|Error|Warning|User
                |ActionStart|ActionData|Progress|CommonData
                |ShowDialog
        }

        /// <summary>
        /// A message type sits in the high byte, so 0x0A000000 is Progress; the handler's
        /// messageType may also carry flags in its lower bits, so mask before comparing.
        /// </summary>
        public enum MsiInstallMessage : long
        {
            /// <summary>
            /// FatalExit is zero, so an unmasked message type with any extra bits set never
            /// compares equal to it.
            /// </summary>
            FatalExit = (0x00000000L), // prefix is V6
            Error = (0x01000000L), // prefix is E
            Warning = (0x02000000L), // prefix is W
            User = (0x03000000L), // prefix is U
            Info = (0x04000000L), // prefix is I
            FilesInUse = (0x05000000L), // prefix is C
            ResolveSource = (0x06000000L), // prefix is R
            OutOfDiskSpace = (0x07000000L), // prefix is O
            ActionStart = (0x08000000L), // prefix is Action
            ActionData = (0x09000000L), // prefix is Action data
            Progress = (0x0A000000L), // prefix is Progress
            CommonData = (0x0B000000L), // prefix is empty
            Initialize = (0x0C000000L), // prefix is Ready
            Terminate = (0x0D000000L), // prefix is empty
            ShowDialog = (0x0E000000L)
        }

        /// Specifies the level of installation.
        public enum MsiInstallLevel : int
        {
            /// <summary>
            /// Zero asks for the product's default install level.
            /// </summary>
            InstallLevelDefault = 0,
            InstallLevelMinimum = 1,
            /// <summary>
            /// 0xFFFF selects the highest level, so every feature is included.
            /// </summary>
            InstallLevelMaximum = 0xFFFF
        }

        /// Specifies the set of installation states.
        public enum MsiInstallState : int
        {
            /// <summary>
            /// Values are passed straight to msi.dll, so they must stay as numbered.
            /// </summary>
            InstallStateAdvertised = 1,
            InstallStateAbsent = 2,
            InstallStateLocal = 3,
            InstallStateSource = 4,
            InstallStateDefault = 5
        }
        

        /// Specifies the UI level with MsiSetInternalUI().
        ///
        /// The UILevel defines the level of user UI to be displayed on the
        /// client connection.
        public enum MsiInstallUILevel : uint
        {
            /// <summary>
            /// The low values 0 to 5 are exclusive levels; the values from 0x20 upward are modifier
            /// bits meant to be OR'd onto one of them.
            /// </summary>
            NoChange = 0,
            Default = 1,
            None = 2,
            Basic = 3,
            Reduced = 4,
            Full = 5,
            /// <summary>
            /// Modifier bit, for example Basic | EndDialog = 3 | 0x80 = 0x83.
            /// </summary>
            EndDialog = 0x00000080,
            ProgressOnly = 0x00000040,
            HideCancel = 0x00000020,
            SourceResOnly = 0x00000100
        }

        /// <summary>
        /// Passed as the third argument to MsiEnableLog; the values are bits that may be combined.
        /// </summary>
        public enum MsiLogAttribute
        {
            Append = 1,
            /// <summary>
            /// Flushing after every line keeps the log complete if the process dies, at the cost of
            /// speed.
            /// </summary>
            FlushEachLine = 2,
        }

        /// <summary>
        /// Bit flags for MsiReinstallProduct; combine one file rule with the data and shortcut
        /// bits, for example FileOlderVersion | MachineData | UserData | Shortcut = 0x4 | 0x80 |
        /// 0x100 | 0x200 = 0x384.
        /// </summary>
        [Flags]
        public enum MsiReinstallMode : uint
        {
            /// <summary>
            /// Reserved repair flag.
            /// </summary>
            Repair = 1 << 0,  // REINSTALLMODE_REPAIR

            /// <summary>
            /// Reinstall only if file is missing.
            /// </summary>
            FileMissing = 1 << 1, // REINSTALLMODE_FILEMISSING

            /// <summary>
            /// Reinstall if file is missing or an older version is installed.
            /// </summary>
            FileOlderVersion = 1 << 2, // REINSTALLMODE_FILEOLDERVERSION

            /// <summary>
            /// Reinstall if file is missing or an equal or older version is installed.
            /// </summary>
            FileEqualVersion = 1 << 3, // REINSTALLMODE_FILEEQUALVERSION

            /// <summary>
            /// Reinstall if file is missing or not an exact version match.
            /// </summary>
            FileExact = 1 << 4, // REINSTALLMODE_FILEEXACT

            /// <summary>
            /// Verify the checksum of files and reinstall if missing or corrupt.
            /// </summary>
            FileVerify = 1 << 5, // REINSTALLMODE_FILEVERIFY,

            /// <summary>
            /// Reinstall all files regardless of version.
            /// </summary>
            FileReplace = 1 << 6, // REINSTALLMODE_FILEREPLACE,

            /// <summary>
            /// Reinstall all HKLM registry data that belongs to the application.
            /// </summary>
            MachineData = 1 << 7, // REINSTALLMODE_MACHINEDATA

            /// <summary>
            /// Reinstall all HKCU registry data that belongs to the application.
            /// </summary>
            UserData = 1 << 8, //  REINSTALLMODE_USERDATA

            /// <summary>
            /// Validate and correct application short cuts.
            /// </summary>
            Shortcut = 1 << 9, // REINSTALLMODE_SHORTCUT

            /// <summary>
            /// Force all files to the installed package.
            /// </summary>
            Package = 1 << 10, //REINSTALLMODE_PACKAGE
        }

        /// Error codes returned by the WindowsInstaller msi and msihnd dlls
        /// and their interaction with this library. Also provides mapping
        /// to standard win32 errors where the is a direct corralation.
        public enum WindowsInstallerError : uint
        {
            /// <summary>
            /// NoError and Success share 0, so a switch over this enum can list only one of them.
            /// </summary>
            NoError = 0,

            /// <summary>
            /// The error code returned on success is 0 (ERROR_SUCCESS).
            /// </summary>
            Success = 0,

            /// <summary>
            /// Values 1 to 1006 match the general Win32 error codes of the same name.
            /// </summary>
            FileNotFound = 2, // ERROR_FILE_NOT_FOUND
            AccessDenied = 5, // ERROR_ACCESS_DENIED
            InvalidHandle = 6, // ERROR_INVALID_HANDLE
            NotEnoughMemory = 8, // ERROR_NOT_ENOUGH_MEMORY
            InvalidData = 13, // ERROR_INVALID_DATA
            OutOfMemory = 14, // ERROR_OUTOFMEMORY
            InvalidParameter = 87, // ERROR_INVALID_PARAMETER
            OpenFailed = 110, // ERROR_OPEN_FAILED
            DiskFull = 112, // ERROR_DISK_FULL
            CallNotImplemented = 120, // ERROR_CALL_NOT_IMPLEMENTED
            BadPathName = 161, // ERROR_BAD_PATHNAME
            NoData = 232, // ERROR_NO_DATA
            MoreData = 234, // ERROR_MORE_DATA
            NoMoreItems = 259, // ERROR_NO_MORE_ITEMS
            Directory = 267, // ERROR_DIRECTORY
            FileInvalid = 1006, // ERROR_FILE_INVALID

            /// <summary>
            /// A restart is required to complete the installation.
            /// </summary>
            SucessRebootRequired = 3010, // ERROR_SUCCESS_REBOOT_REQUIRED
            /// <summary>
            ///  This error can be returned if the user selects the
            ///  Cancel button in a modal dialog box,
            ///  if a required file cannot be located, 
            ///  or if the installation is suspended, leaving the machine
            ///  in an intermediate state. This message is indicated by the
            ///  Return value IDABORT.
            /// </summary>
            E_Fail = 0x80004005,
            /// <summary>
            /// E_Fail is an HRESULT; the uint base type is what lets 0x80004005 fit in this enum.
            /// </summary>
            AppHelpBlock = 1259, // ERROR_APPHELP_BLOCK
            InvalidDataType = 1804, //ERROR_INVALID_DATATYPE

            /// <summary>
            /// Values that are not listed can still come back from msi.dll; casting them keeps the
            /// number, but Enum.IsDefined returns false.
            /// </summary>
            BadUserName = 2202, // ERROR_BAD_USERNAME

            /// <summary>
            /// The Windows Installer service could not be accessed.
            /// </summary>
            InstallServiceFailure = 1601, // ERROR_INSTALL_SERVICE_FAILURE

            /// <summary>
            /// Return value IDCANCEL
            /// The action was cancelled by the user.
            /// </summary>
            InstallUserExit = 1602, // ERROR_INSTALL_USEREXIT
            /// <summary>
            /// Return value IDABORT
            /// An installation error has occured that requires the installation process to be stopped.
            /// </summary>
            InstallFailure = 1603, // ERROR_INSTALL_FAILURE

            /// <summary>
            /// Return value IDIGNORE
            /// A required file cannot be located to continue the installation process.
            /// </summary>
            InstallSuspend = 1604, // ERROR_INSTALL_SUSPEND

            /// <summary>
            /// Codes 1605 to 1644 are Windows Installer specific and sit in a contiguous block,
            /// except that 1617 is not listed.
            /// </summary>
            UnknownProduct = 1605, // ERROR_UNKNOWN_PRODUCT

            UnknownFeature = 1606, // ERROR_UNKNOWN_FEATURE

            UnknownComponent = 1607, // ERROR_UNKNOWN_COMPONENT

            UnknownProperty = 1608, // ERROR_UNKNOWN_PROPERTY

            InvalidHandleState = 1609, // ERROR_INVALID_HANDLE_STATE

            BadConfiguration = 1610, // ERROR_BAD_CONFIGURATION

            IndexAbsent = 1611, // ERROR_INDEX_ABSENT

            InstallSourceAbsent = 1612, // ERROR_INSTALL_SOURCE_ABSENT

            InstallPackageVersion = 1613, // ERROR_INSTALL_PACKAGE_VERSION

            ProductUninstalled = 1614, // ERROR_PRODUCT_UNINSTALLED

            BadQuerySyntax = 1615, // ERROR_BAD_QUERY_SYNTAX

            InvalidField = 1616, // ERROR_INVALID_FIELD

            /// <summary>
            /// An installation package for the product is already running.
            /// </summary>
            InstallAlreadyRunning = 1618, // ERROR_INSTALL_ALREADY_RUNNING

            InstallPackageOpenFailed = 1619, // ERROR_INSTALL_PACKAGE_OPEN_FAILED

            /// <summary>
            /// The database package could not be opened. Check that the database file 
            /// exists and is not corrupt.
            /// </summary>
            InstallPackageInvalid = 1620, // ERROR_INSTALL_PACKAGE_INVALID

            InstallUIFailure = 1621, // ERROR_INSTALL_UI_FAILURE

            InstallLogFailure = 1622, // ERROR_INSTALL_LOG_FAILURE

            InstallLanguageUnsupported = 1623, // ERROR_INSTALL_LANGUAGE_UNSUPPORTED

            InstallTransformFailure = 1624, // ERROR_INSTALL_TRANSFORM_FAILURE

            InstallPackageRejected = 1625, // ERROR_INSTALL_PACKAGE_REJECTED

            FunctionNotCalled = 1626, // ERROR_FUNCTION_NOT_CALLED

            FunctionFailed = 1627, // ERROR_FUNCTION_FAILED

            InvalidTable = 1628, // ERROR_INVALID_TABLE

            /// <summary>
            /// A data required data was not supplied.
            /// </summary>
            DatatypeMismatch = 1629, // ERROR_DATATYPE_MISMATCH

            UnsupportedType = 1630, // ERROR_UNSUPPORTED_TYPE

            CreateFailed = 1631, // ERROR_CREATE_FAILED

            InstallTempUnwritable = 1632, // ERROR_INSTALL_TEMP_UNWRITABLE

            InstallPlatformUnsupported = 1633, // ERROR_INSTALL_PLATFORM_UNSUPPORTED

            InstallNotUsed = 1634, // ERROR_INSTALL_NOTUSED

            PatchPackageOpenFailed = 1635, // ERROR_PATCH_PACKAGE_OPEN_FAILED

            PatchPackageInvalid = 1636, // ERROR_PATCH_PACKAGE_INVALID

            PatchPackageUnsupported = 1637, // ERROR_PATCH_PACKAGE_UNSUPPORTED

            ProductVersion = 1638, // ERROR_PRODUCT_VERSION

            /// <summary>
            /// The command line is unsupported.
            /// </summary>
            InvalidCommandLine = 1639, // ERROR_INVALID_COMMAND_LINE

            InstallRemoteDisallowed = 1640, // ERROR_INSTALL_REMOTE_DISALLOWED

            /// <summary>
            /// A success code: installation finished and a restart has already started, so callers
            /// must not treat it as a failure.
            /// </summary>
            SuccessRebootInitiated = 1641, // ERROR_SUCCESS_REBOOT_INITIATED

            PatchTargetNotFound = 1642, // ERROR_PATCH_TARGET_NOT_FOUND

            InstallTransformRejected = 1643, // ERROR_INSTALL_TRANSFORM_REJECTED

            InstallRemoteProhibited = 1644, // ERROR_INSTALL_REMOTE_PROHIBITED
        }

        /// Installs or configures a product.
        /// <param name="packagePath">(in) </param>
        /// <param name="commandLine">(in) </param>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern WindowsInstallerError MsiInstallProduct(string packagePath, string commandLine);

        /// Configures a product installed on a system.
        /// <param name="productGuid">(in)The product code of the package</param>
        /// <param name="installLevel">(in)</param>
        /// <param name="installState">(in)</param>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern WindowsInstallerError MsiConfigureProduct(string productGuid,
            MsiInstallLevel installLevel, MsiInstallState installState);


        /// Configures a product with additional property settings, installing or configuring a product.
        /// <param name="productGuid">(in)The product code of the package</param>
        /// <param name="installLevel">(in)</param>
        /// <param name="installState">(in)</param>
        /// <param name="commandLine">(in) </param>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern WindowsInstallerError MsiConfigureProductEx(string productGuid,
            MsiInstallLevel installLevel, MsiInstallState installState, string commandLine);

        /// <summary>
        /// Sets the external user-interface handler for an installation package. The external UI handler is called to display
        /// messages to the user during an installation session.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MsiSetExternalUI(
            [MarshalAs(UnmanagedType.FunctionPtr)] MsiInstallUIHandler handler,
            MsiInstallLogMode filter, IntPtr context);

        /// <summary>
        /// This overload takes a raw pointer, so IntPtr.Zero can be passed to remove the handler;
        /// the delegate overload cannot express that.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MsiSetExternalUI(
            IntPtr handler,
            MsiInstallLogMode filter, IntPtr context);

        






        /// Delegate that defines the signature for a call back function. Windows will call the function
        /// whenever it wants to send a message to the external UI. If that external UI has been set.
        /// <remarks>
        /// If you want to write your own UI logic you will need to <b>Registor</b>
        /// a delegate function using the signiture and calling convensions detailed below.
        /// </remarks>
        public delegate int MsiInstallUIHandler(IntPtr context,
            uint messageType, [MarshalAs(UnmanagedType.LPTStr)] string message);

        /// <summary>
        /// Sets the user-interface level for the installation.
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern MsiInstallUILevel MsiSetInternalUI(
            MsiInstallUILevel level, ref IntPtr parentWindow);





        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/aa369266(VS.85).aspx
        /// </summary>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern WindowsInstallerError MsiEnableLog(
            MsiInstallLogMode logMode, string logFile, MsiLogAttribute logAttributes);



        /// <summary>
        /// The MsiReinstallProduct function reinstalls a product.
        /// </summary>
        /// <param name="product">
        /// [in]  StringSpecifies the product code of the package to be reinstalled.
        /// </param>
        /// <param name="mode">
        /// [in]  Specifies the reinstall mode. One or more of the following values
        /// </param>
        /// <returns>
        ///    If the function succeeds, the return value is ERROR_SUCCESS.
        /// 
        ///    If the function fails, the return value is one of the following error codes: 
        ///    ERROR_BAD_CONFIGURATION, ERROR_INVALID_PARAMETER, ERROR_INSTALL_USEREXIT, ERROR_FUNCTION_FAILED, 
        ///    ERROR_INVALID_HANDLE, ERROR_INSTALL_PACKAGE_INVALID, ERROR_INSTALL_FAILURE, ERROR_FILE_NOT_FOUND,
        ///    or ERROR_ACCESS_DENIED.
        /// 
        ///    If the reinstall mode is set to REINSTALLMODE_USERDATA, the function can also return 
        ///    ERROR_INVALID_VARIABLE, ERROR_UNKNOWN_PROPERTY, or ERROR_CALL_NOT_IMPLEMENTED.
        /// 
        ///    Use the function MsiGetLastErrorRecord to retrieve additional error information.
        ///    Use MsiCloseHandle to close the handle to the error record when it is no longer needed.
        /// 
        ///    Any callback functions registered by MsiSetExternalUI will be called with message type INSTALLMESSAGE_FATALEXIT if the return value is ERROR_INSTALL_FAILURE.
        /// </returns>
        /// <remarks>
        /// 
        ///  Executes a reinstallation based on the property values stored in the system registry.
        ///    Properties associated with the package are retrieved from the MSI registry information and
        ///    the reinstallation takes place with an elevated level of privilege.
        /// 
        ///    The MsiReinstallProduct function requires that all updates have already been applied to the
        ///    initial package deployment. This is done using the MsiApplyPatch function, but updates done
        ///    with Microsoft Installer 2.0 can also be applied as advertised patches with minor changes to the
        ///    update (MSP package) itself. For more information, see "Advertising a Patch" in the Platform SDK.
        /// 
        /// 
        /// 
        /// FileEqualVersion              REINSTALLMODE_FILEEQUALVERSION    0x00000008   
        /// FileExact                     REINSTALLMODE_FILEEXACT           0x00000010   
        /// FileMissing                   REINSTALLMODE_FILEMISSING         0x00000002   
        /// FileOlderVersion              REINSTALLMODE_FILEOLDERVERSION    0x00000004   
        /// FileReplace                   REINSTALLMODE_FILEREPLACE         0x00000040   
        /// Strictly Verify all the files 
        /// regardless of version, including
        /// key path
        /// 
        /// MachineData                   REINSTALLMODE_MACHINEDATA         0x00000080   
        /// Package                       REINSTALLMODE_PACKAGE             0x00000400   
        /// Recompute the costs and 
        /// reinstall and reregister
        /// all the files
        /// 
        /// Repair                        REINSTALLMODE_REPAIR              0x00000001   
        /// FileVerify                    REINSTALLMODE_FILEVERIFY          0x00000020   
        /// Reinstall if file is 
        /// missing,or corrupt or
        /// version check fails
        /// or checksum mismatch
        /// 
        /// Shortcut                      REINSTALLMODE_SHORTCUT            0x00000200   
        /// UserData                      REINSTALLMODE_USERDATA            0x00000100   
        /// </remarks>
        [DllImport("msi.dll", CharSet = CharSet.Auto)]
        public static extern WindowsInstallerError MsiReinstallProduct(string product, MsiReinstallMode mode);
    }

    /// <summary>
    /// Unknown is pinned to 0 and SQLServer2000 to 1; the later members number on from 1, so
    /// inserting one shifts every stored value after it.
    /// </summary>
    public enum SqlServerType
    {
        Unknown = 0,
        SQLServer2000 = 1,
        SQLServer2005Express,
        SQLServer2005,
        SQLServer2008Express,
        SQLServer2008,
        SQLServer2012,
        SQLServer2012Express,
        SQLServer2014,
        SQLServer2014Express,
        SQLServer2016,
        SQLServer2016Express,
        SQLServer2017,
        SQLServer2017Express,
        SQLServer2019,
        SQLServer2019Express,
        SQLServer2022,
        SQLServer2022Express,
    }

    #region enum Setting Configuration Mode
    /// <summary>
    /// Implicit values 0 to 2; reordering the members changes any stored or compared number.
    /// </summary>
    public enum NSSettingsConfigurationMode
    {
        kDatabaseConfig,
        kSettingsConfig,
        kSettingsRepair
    }
    #endregion

    #region enum Repair Selection Mode
    /// <summary>
    /// The two BackupRecovery_ members refine kBackupRecovery and are separate values, not flags.
    /// </summary>
    public enum RepairSelectionMode
    {
        kFullRepair,
        kReconfigure,
        kMSIRepair,
        kBackupRecovery,
        kBackupRecovery_Backup,
        kBackupRecovery_Recovery,
        kKMS,
        kInvalid,
        kClean = kFullRepair,
        kBackup = kBackupRecovery_Backup
    }
    #endregion
}
