using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The folder with the licenses to apply.
    /// </summary>
    [Serializable]
    public class LicensingConfig
    {
        [XmlElement("path")]
        public string Path { get; set; }
    }
}
