/*
 * Connects to a network share when constructed and disconnects it on Dispose. The constructor
 * makes the only connection attempt and keeps the Windows error code in Result. Dispose cancels
 * the connection only when that code was 0, so a failed attempt leaves nothing to undo. A caller
 * has to check Result before using the share.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Alvovio.Installation
{
    /// <summary>
    /// A connection to a network share (WNetAddConnection2) made with a repository's credentials
    /// and cancelled on Dispose. Result holds the Windows error code, 0 when connected.
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int CONNECT_UPDATE_PROFILE = 1;
        private const int ERROR_NOT_SUPPORTED = 50;

        /// <summary>
        /// Mirrors the Win32 NETRESOURCE layout field for field. Being a class, it is passed to
        /// WNetAddConnection2 as a pointer. Only the type and the remote name are set; the other
        /// fields stay zero or null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        private readonly string _networkName;
        private readonly int _result;

        public NetworkConnection(string networkName, string userName, SecureString password, bool persistent)
        {
            _networkName = networkName;
            NETRESOURCE resource = new NETRESOURCE { dwType = RESOURCETYPE_DISK, lpRemoteName = networkName };
            // The SecureString is copied into an unmanaged BSTR only for the duration of the call,
            // and a null password passes null to it.
            IntPtr bstr = password != null ? Marshal.SecureStringToBSTR(password) : IntPtr.Zero;
            try
            {
                // A persistent connection is requested with the update-profile flag; otherwise the
                // flags are 0.
                _result = WNetAddConnection2(resource, bstr != IntPtr.Zero ? Marshal.PtrToStringBSTR(bstr) : null, userName,
                    persistent ? CONNECT_UPDATE_PROFILE : 0);
            }
            catch (DllNotFoundException)
            {
                // No Windows networking here: the share cannot be connected.
                _result = ERROR_NOT_SUPPORTED;
            }
            finally
            {
                // The unmanaged copy of the password is zeroed and freed whether the call
                // succeeded, failed or threw.
                if (bstr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(bstr);
            }
        }

        public int Result
        {
            get { return _result; }
        }

        public void Dispose()
        {
            if (_result == 0)
            {
                // force is true, so the connection is cancelled even while files are open on it.
                WNetCancelConnection2(_networkName, 0, true);
            }
        }
    }
}
