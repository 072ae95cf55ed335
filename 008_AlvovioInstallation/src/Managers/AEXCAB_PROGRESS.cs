using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Alvovio.Installation.Managers
{
    /// <summary>
    /// Pack = 1 with sequential layout: the 8-byte fields start at offset 12 with no padding, so
    /// the native struct is 44 bytes and must match exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct AEXCAB_PROGRESS
    {
        /// <summary>
        /// AEX_PROGRESS structure size (This member must be filled so that it can be
        /// as a version number as future versions of it may expand structure size)
        /// </summary>
        internal int dwSize;

        /// <summary>
        /// Total number of files
        /// </summary>
        internal int dwTotalFiles;

        /// <summary>
        /// index of file being processed
        /// </summary>
        internal int dwFile;

        /// <summary>
        /// Total bytes read
        /// </summary>
        internal UInt64 ldwReadBytes;

        /// <summary>
        /// Total bytes written
        /// </summary>
        internal UInt64 ldwWrittenBytes;

        /// <summary>
        /// Total bytes read for current file.
        /// </summary>
        internal UInt64 ldwFileReadBytes;

        /// <summary>
        /// Total bytes written to current file
        /// </summary>
        internal UInt64 ldwFileSizeBytes;
    } ;
}
