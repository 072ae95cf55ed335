/*
 * Gives the proxy server, port and optional credentials as XmlSerializer elements; a missing port
 * leaves Port at 0, and missing credentials leave null.
 */
using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The proxy server to download through.
    /// </summary>
    [Serializable]
    public class ProxyConfig
    {
        [XmlCommentAttribute("The proxy server name (required for proxyConfig)")]
        [XmlElement("server")]
        public string Server { get; set; }

        [XmlCommentAttribute("The proxy server port (required for proxyConfig)")]
        [XmlElement("port")]
        public int Port { get; set; }

        [XmlCommentAttribute("The proxy credentials (optional)")]
        [XmlElement("credentials")]
        public Credentials Credentials { get; set; }
    }
}
