using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product listing as read from one listing file.
    /// </summary>
    [Serializable]
    public class PartialProductListing : ProductListing
    {
        internal PartialProductListing(string source)
        {
            Source = source;
        }

        /// <summary>
        /// The file (or, for a stream, the folder) the listing was read from.
        /// </summary>
        public string Source { get; private set; }
    }
}
