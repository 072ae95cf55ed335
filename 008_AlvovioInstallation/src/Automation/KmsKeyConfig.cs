using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// Where the KMS keys are backed up to and restored from, with their passwords.
    /// </summary>
    [Serializable]
    public class KmsKeyConfig
    {
        [XmlElement("backupPath")]
        public string BackupPath { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        [XmlElement("restorePath")]
        public string RestorePath { get; set; }

        [XmlElement("restorePassword")]
        public string RestorePassword { get; set; }
    }
}
