/*
 * Names the web site, host, SSL flag and port as XmlSerializer elements; absent elements leave the
 * strings null, webSiteSsl false and webSitePort 0.
 */
using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The web site the NS is set up on.
    /// </summary>
    [Serializable]
    public class WebConfig
    {
        [XmlElement("webSite")]
        public string WebSite { get; set; }

        [XmlElement("webSiteSsl")]
        public bool WebSiteSsl { get; set; }

        [XmlElement("webSiteHost")]
        public string WebSiteHost { get; set; }

        [XmlElement("webSiteCustomHost")]
        public string WebSiteCustomHost { get; set; }

        [XmlElement("webSitePort")]
        public int WebSitePort { get; set; }
    }
}
