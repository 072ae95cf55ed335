/*
 * Maps e-mail notification settings to XML through XmlSerializer, each property to the element
 * named in its XmlElement attribute, so the element names fix the file format.
 */
using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The NS e-mail notification settings.
    /// </summary>
    [Serializable]
    public class EmailConfig
    {
        [XmlElement("toAddress")]
        public string ToAddr { get; set; }

        [XmlElement("fromAddress")]
        public string FromAddr { get; set; }

        [XmlElement("smtpServer")]
        public string SmtpServer { get; set; }

        /// <summary>
        /// An absent smtpPort reads as 0, and an absent smtpCredentials reads as null.
        /// </summary>
        [XmlElement("smtpPort")]
        public int SmtpPort { get; set; }

        [XmlElement("smtpEnableSsl")]
        public bool SmtpEnableSsl { get; set; }

        [XmlCommentAttribute("The SMTP server credentials (optional)")]
        [XmlElement("smtpCredentials")]
        public Credentials SmtpCredentials { get; set; }
    }
}
