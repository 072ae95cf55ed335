using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// A protected package repository and the account to read it with.
    /// </summary>
    [Serializable]
    public class Repository
    {
        public Repository()
        {
        }

        public Repository(string path, Credentials credentials)
        {
            Path = path;
            Credentials = credentials;
        }

        [XmlElement("path")]
        public string Path { get; set; }

        [XmlElement("credentials")]
        public Credentials Credentials { get; set; }
    }
}
