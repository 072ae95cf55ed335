/*
 * Describes the database server and database for XmlSerializer, which constructs the object before
 * applying the elements present.
 */
using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The SQL Server and database of the NS.
    /// </summary>
    [Serializable]
    public class SqlServerConfig
    {
        public SqlServerConfig()
        {
            // Windows authentication stays on unless the file sets useWindowsAuthentication to
            // false.
            UseWindowsAuthentication = true;
        }

        [XmlElement("serverName")]
        public string ServerName { get; set; }

        [XmlElement("databaseName")]
        public string DatabaseName { get; set; }

        [XmlCommentAttribute("Set useWindowsAuthentication to false to log on with sqlServerCredentials")]
        [XmlElement("useWindowsAuthentication")]
        public bool UseWindowsAuthentication { get; set; }

        [XmlElement("sqlServerCredentials")]
        public Credentials SqlServerCredentials { get; set; }

        /// <summary>
        /// TimeoutValue is 0 when timeout is absent.
        /// </summary>
        [XmlCommentAttribute("The database timeout in seconds")]
        [XmlElement("timeout")]
        public int TimeoutValue { get; set; }
    }
}
