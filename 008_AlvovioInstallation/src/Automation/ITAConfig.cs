/*
 * Holds the analysis and reporting set-up read and written by XmlSerializer, which builds the
 * object through the parameterless constructor and then sets only the elements present.
 */
using System;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// The IT Analytics set-up: the Analysis Services database and the Reporting Services folder.
    /// </summary>
    [Serializable]
    public class ITAConfig
    {
        public ITAConfig()
        {
            // Because the constructor sets this first, a file that omits useWindowsAuthentication
            // keeps Windows authentication on.
            UseWindowsAuthentication = true;
        }

        /// <summary>
        /// XML element names, not property names, define the file format, so these strings must
        /// stay as they are for existing files to load.
        /// </summary>
        [XmlElement("analysisServerName")]
        public string AnalysisServerName { get; set; }

        [XmlElement("analysisServerDBName")]
        public string AnalysisServerDBName { get; set; }

        [XmlElement("sqlServerDBVersion")]
        public string SQLServerDBVersion { get; set; }

        [XmlElement("reportServerName")]
        public string ReportServerName { get; set; }

        [XmlElement("reportFolderName")]
        public string ReportFolderName { get; set; }

        [XmlElement("localizeReportParameters")]
        public bool LocalizeReportParameters { get; set; }

        [XmlElement("useExistingAnalysisDatabase")]
        public bool UseExistingAnlysisDatabase { get; set; }

        [XmlElement("useExistingReportServerFolder")]
        public bool UseExistingReportServerFolder { get; set; }

        [XmlElement("useWindowsAuthentication")]
        public bool UseWindowsAuthentication { get; set; }

        [XmlElement("itaRSBrowserRole")]
        public string ITARSBrowserRole { get; set; }

        [XmlCommentAttribute("The report server credentials, used when useWindowsAuthentication is false")]
        [XmlElement("reportServerCredentials")]
        public Credentials ReportServerCredentials { get; set; }
    }
}
