using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The product listing a session uses: its path or URL and the account to read it with.
    /// </summary>
    [Serializable]
    public class ProductListing
    {
        [XmlCommentAttribute("The path or URL of the product listing (required)")]
        [XmlElement("path")]
        public string Path { get; set; }

        [XmlCommentAttribute("The credentials to read the product listing with (optional)")]
        [XmlElement("credentials")]
        public Credentials Credentials { get; set; }
    }
}
