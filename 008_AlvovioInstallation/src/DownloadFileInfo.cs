using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// A package file to download: where from, where to, its size and the hash from the product
    /// listing, and how its validation went.
    /// </summary>
    public class DownloadFileInfo
    {
        public Uri Source { get; set; }

        public Uri Destination { get; set; }

        public long FileSize { get; set; }

        public string Hash { get; set; }

        public bool Validated { get; set; }

        public int ValidationFailureCount { get; set; }
    }
}
