/*
 * Declares P/Invoke signatures for the Windows Service Control Manager in advapi32. They cover
 * opening the manager and individual services, locking the database, creating, changing, starting
 * and deleting services, and closing handles. The access-right enums and numeric constants are
 * passed to those calls, and one import from a native helper library reports service status.
 * Handles come back as IntPtr, with IntPtr.Zero on failure. SetLastError lets
 * Marshal.GetLastWin32Error read the cause, and each opened handle must be released with
 * CloseServiceHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace Alvovio.Installation
{
   public class ServiceApiWrapper
    {
        
        /// <summary>
        /// These are manager-level rights for OpenSCManager and CreateService. AllAccess works out
        /// to 0xF0000 | 0x3F = 0xF003F.
        /// </summary>
        public enum ServiceControlAccessRights
        {
            StandardRightsRequired = 0xF0000,
            Connect = 0x0001,
            CreateService = 0x0002,
            EnumerateService = 0x0004,
            Lock = 0x0008,
            QueryLockStatus = 0x0010,
            ModifyBootConfig = 0x0020,
            AllAccess = (StandardRightsRequired | Connect | CreateService | EnumerateService | Lock | QueryLockStatus | ModifyBootConfig)
        }


        public enum ServiceControlType
        {
            OwnProcess = 0x00000010,
            ShareProcess = 0x00000020,
            KernelDriver = 0x00000001,
            FileSystemDriver = 0x00000002,
            InteractiveProcess = 0x00000100
        }
         
        /// <summary>
        /// A null machine name means the local machine, and a null database name means the active
        /// services database.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ServiceControlAccessRights dwDesiredAccess);

        [Flags]
        public enum ServiceRights : uint
        {
            STANDARD_RIGHTS_REQUIRED = 0xF0000,
            SERVICE_QUERY_CONFIG = 0x00001,
            SERVICE_CHANGE_CONFIG = 0x00002,
            SERVICE_QUERY_STATUS = 0x00004,
            SERVICE_ENUMERATE_DEPENDENTS = 0x00008,
            SERVICE_START = 0x00010,
            SERVICE_STOP = 0x00020,
            SERVICE_PAUSE_CONTINUE = 0x00040,
            SERVICE_INTERROGATE = 0x00080,
            SERVICE_USER_DEFINED_CONTROL = 0x00100,
            /// <summary>
            /// This equals STANDARD_RIGHTS_REQUIRED combined with all nine specific bits above
            /// (0x1FF).
            /// </summary>
            SERVICE_ALL_ACCESS = 0xF01FF
        }

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceRights dwDesiredAccess);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LockServiceDatabase(IntPtr hSCManager);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool UnlockServiceDatabase(IntPtr ScLock);

        /// <summary>
        /// Passing ServiceNoChange for an int argument, or null for a string, leaves that setting
        /// unchanged.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ChangeServiceConfig(IntPtr hService, int dwServiceType, int dwStartType, int dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        /// <summary>
        /// The return type is int rather than bool; nonzero means success.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int CloseServiceHandle(IntPtr hSCObject);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceControlAccessRights dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DeleteService(IntPtr hService);

        /// <summary>
        /// For a service that takes no arguments, pass 0 and null.
        /// </summary>
        [DllImport("Advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool StartService(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors);

        public const Int32 SERVICE_ERROR_IGNORE = 0;
        /// <summary>
        /// As an unsigned 32-bit value, -1 is 0xFFFFFFFF, the "no change" marker for
        /// ChangeServiceConfig.
        /// </summary>
        public const Int32 ServiceNoChange = -1;
        public const Int32 SERVICE_AUTO_START = 0x00000002;
        /// <summary>
        /// The type values can be combined: own process plus interactive gives 0x110.
        /// </summary>
        public const Int32 SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        public const Int32 SERVICE_INTERACTIVE_PROCESS = 0x00000100;
        public const Int32 SERVICE_CONTROL_STOP = 0x00000001;
        /// <summary>
        /// This is the HRESULT form 0x80070424 of Win32 error 1060, as carried by interop
        /// exceptions, not the raw code that GetLastWin32Error returns.
        /// </summary>
        public const Int32 ERROR_SERVICE_DOES_NOT_EXIST = -2147023836;




        /// <summary>
        /// With PreserveSig false, the runtime treats the native return as an HRESULT and throws on
        /// failure. The managed int result maps to a trailing out parameter of the native function.
        /// </summary>
        [DllImport("BrarezaNativeHelper.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall, PreserveSig = false)]
        public static extern int SetTheServiceStatus(string lpszServiceName, int dwCurrentState, int dwWin32ExitCode, int dwCheckPoint, int dwWaitHint);

        //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/services/services/service_control_manager.asp
        public const Int32 SERVICE_CONTROL_STOPPING = 0x00000003;
    }
}
