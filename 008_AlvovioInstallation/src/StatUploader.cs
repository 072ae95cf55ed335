/*
 * Builds, writes and uploads telemetry statistics reports, and tracks how many uploads in a row
 * have failed. UploadStatistics runs at lowered thread priority, passes the values to
 * ReportChangedStatisticsValues, and updates ConsecutiveFailuresCount from the result, which
 * StatisticsCollectionSuspended reads. In the default zipped-XML format, a report file in the root
 * directory named after an installation id is uploaded; when an older id is still stored in the
 * registry, the file named after that id is sent instead, and the registry value is deleted after
 * a successful upload. WriteStatisticsToFile produces the XML file, and CheckUploadRegKey reads or
 * initialises the registry option that decides whether a test attribute is added.
 */
using System;
using System.IO;
using System.Xml;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using System.Diagnostics;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Alvovio.Installation.Win32Registry;
using Alvovio.Installation.Helpers;
using Alvovio.Telemetry.Interfaces;
using Alvovio.Telemetry.Helpers;

namespace Alvovio.Installation
{
    public class StatUploader
    {
        /// <summary>
        /// Values of the registry upload option; CheckUploadRegKey rewrites a missing value, or one
        /// above UPLOAD_WITH_GUID, to UPLOAD.
        /// </summary>
        private enum UPLOAD_OPTION : int
        {
            UPLOAD = 0,
            NO_UPLOAD = 1,
            /// <summary>
            /// Only this value makes WriteStatisticsToFile add the test attribute to the root
            /// statistics element.
            /// </summary>
            UPLOAD_WITH_GUID = 2
        }

        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE that holds the Option value read and repaired by
        /// CheckUploadRegKey.
        /// </summary>
        private const string UPLOAD_REGISTRY_PATH = "SOFTWARE\\Brareza\\AIM\\TelemetryIDs\\UploadOption";
        private const string UPLOAD_REGISTRY_VALUE = "Option";
        /// <summary>
        /// Written as the version attribute of the statistics root element.
        /// </summary>
        private const string XML_VERSION = "1.1";
        private static readonly StatUploaderHelper.ReportingOptions DEFAULT_STATISTICSREPORTINGOPTIONS = StatUploaderHelper.ReportingOptions.ReportAllValues;
        private static readonly StatUploaderHelper.ReportingFormat DEFAULT_STATISTICSREPORTINGFORMAT = StatUploaderHelper.ReportingFormat.ReportFormatZippedXml;

        /// <summary>
        /// Written as the test attribute of the root element when the upload option is
        /// UPLOAD_WITH_GUID.
        /// </summary>
        private static readonly Guid TELEMETRY_TEST_EVN_GUID = new Guid("348D3D9B-E939-4516-93E2-8DA0823D1669");

        /// <summary>
        /// Passed only to the URL-format upload; the zipped-XML upload call does not take a proxy.
        /// </summary>
        private ProxySettings _overrideproxycreds = null;
        private StatUploaderHelper.ReportingOptions m_StatisticsReportingOptions;
        private StatUploaderHelper.ReportingFormat m_StatisticsReportingFormat;

        private string m_TelemetryServerURL;
        private int m_UploadOption = (int)UPLOAD_OPTION.UPLOAD;

        public bool StatisticsCollectionSuspended
        {
            get
            {
                // Becomes true after three failed reports in a row: counts 0, 1 and 2 leave it
                // false and 3 turns it true, until a success resets the count to 0.
                return ConsecutiveFailuresCount >= 3;
            }
        }

        public ProxySettings OverrideProxySettings
        {
            get
            {
                return _overrideproxycreds;
            }
            set
            {
                _overrideproxycreds = value;
            }
        }


        /// <summary>
        /// Incremented by UploadStatistics on each report that returns false and reset to zero on
        /// success; an exception caught there returns false without changing it.
        /// </summary>
        public int ConsecutiveFailuresCount
        {
            get;
            private set;
        }

        public string TelemetryServerURL
        {
            get
            {
                return m_TelemetryServerURL;
            }
            set
            {
                m_TelemetryServerURL = value;
            }
        }

        public StatUploader()
        {
            SetDefaults();
        }

        /// <summary>
        /// Initializes default settings.
        /// </summary>
        private void SetDefaults()
        {
            // Starts the failure streak at zero, so collection is not suspended for a new
            // instance.
            ConsecutiveFailuresCount = 0;
            // don't call internal property setter in .ctor in order to avoid call stack with already fully initialized objects
            m_StatisticsReportingOptions = DEFAULT_STATISTICSREPORTINGOPTIONS;
            m_StatisticsReportingFormat = DEFAULT_STATISTICSREPORTINGFORMAT;
            m_TelemetryServerURL = "Typr URL Here";
            m_UploadOption = (int)UPLOAD_OPTION.UPLOAD;
        }
    

        /// <summary>
        /// Reports statistics to the specified telemetry server with current settings.
        /// When a bulk of new statistic values becomes available this method is being called.
        /// </summary>
        /// <param name="statsValues">new statistics values to be reported.</param>
        /// <returns>'true' if the bulk of values is processed successfully, otherwise 'false'.</returns>
        public bool UploadStatistics(List<IStatisticValue> statsValues)
        {
            // The lowered priority lasts until the using block is disposed, which covers the early
            // return and the catch as well.
            using (ThreadPriorityHelper.RunInLowerPriority())
            {
                // When the telemetry manager's URL equals this fixed address, ignoring case,
                // nothing is reported and false is returned without touching
                // ConsecutiveFailuresCount.
                if (SimApplicationContext.Current.SIMTelemetryManager.TelemetryServerURL.Equals("https://Test.alvovio.example/Testtel", StringComparison.OrdinalIgnoreCase) == true)
                {
                    LogActivity.ReportInfo("Registry setting is set to Debug mode, no statistics are registered for reporting.");
                    return false;
                }
                try
                {
                    DateTime reportingStarted = DateTime.Now;
                    LogActivity.ReportInfo(string.Format("Collected {0} statistics value(s).", statsValues.Count));
                    // Only the URL format uses this time, converted to UTC; the zipped-XML format
                    // uploads an existing file.
                    DateTime collectionTime = DateTime.Now;
                    bool uploadedOK = ReportChangedStatisticsValues(collectionTime, statsValues);
                    if (!uploadedOK)
                    {
                        ConsecutiveFailuresCount++;
                        LogActivity.ReportInfo("Reporting statistics failed.");
                    }
                    else
                    {
                        ConsecutiveFailuresCount = 0;
                        LogActivity.ReportInfo("Reporting statistics Completed successfully.");
                    }
                    // Convert.ToInt32 rounds the duration to whole seconds, so 2.6 s is logged as
                    // 3.
                    LogActivity.ReportInfo(string.Format("Reporting statistics Completed.Took approx. {0} second(s)", Convert.ToInt32((DateTime.Now - reportingStarted).TotalSeconds)));
                    return uploadedOK;
                }
                catch (Exception ex)
                {
                    // Exceptions from the reporting path end here, so the failure counter keeps
                    // its previous value.
                    LogActivity.ReportException("Unexpected error has occurred while trying to report statistics. This may indicate invalid configuration or CMDB unavailability.", ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// This method sorts current statistics list and reports it to the telemetry server.
        /// </summary>
        /// <param name="currentStatsValues">current statistics values list</param>
        /// <returns>'true' if reporting statistics went OK, otherwise 'false'</returns>
        private bool ReportChangedStatisticsValues(DateTime collectionTime, List<IStatisticValue> currentStatsValues)
        {
            // Builds a new list ordered by collector GUID and then by name, so values of one
            // collector become adjacent; null entries sort as Guid.Empty with an empty name, and
            // null names sort as "Undefined".
            List<IStatisticValue> statsSorted = (from v in currentStatsValues select v).OrderBy(s => ((s != null) ? s.Collector : Guid.Empty)).ThenBy(s2 => (s2 == null) ? string.Empty : (s2.Name ?? "Undefined")).ToList();

            foreach (IStatisticValue statVal in statsSorted)
            {
                if (statVal.NamedValues != null)
                {
                    // Sorts each value's own NamedValues list in place, so the caller's objects
                    // are reordered too; string.Compare places a null name before any other name.
                    statVal.NamedValues.Sort((NamedValue x, NamedValue y) => { return string.Compare(x.Name, y.Name); });
                }
            }

            bool reported = false;
            int reportSize = 0;

            // Only the two formats below are handled; any other format skips the upload and
            // reaches the traffic log with size 0.
            switch (m_StatisticsReportingFormat)
            {
                case StatUploaderHelper.ReportingFormat.ReportFormatUrl:
                    // Sends the sorted values together with the installation id, the UTC
                    // collection time and any override proxy; reportSize receives the traffic size
                    // for the log below.
                    reported = StatUploaderHelper.ReportToTelemetryServer(m_TelemetryServerURL, collectionTime.ToUniversalTime(), UniqueIdHelper.GetUniqueId(UniqueIdHelper.IdType.Installation),
                        statsSorted, m_StatisticsReportingOptions, out reportSize,OverrideProxySettings);
                    break;

                case StatUploaderHelper.ReportingFormat.ReportFormatZippedXml:

                    // A path built from the older registry id is used whenever that registry value
                    // exists; otherwise the path named after the current installation id is used.
                    string telemetryReportFile = GetTelemetryReportFileWithOlderGuid();
                    // Case: Telemetry Upload Report with old GUID is not present, so take new one to upload
                    if (string.IsNullOrEmpty(telemetryReportFile))
                    {
                        telemetryReportFile = GetTelemetryReportFile();
                    }

                    // Uploads the file written earlier, not statsSorted, so the file must already
                    // exist at this path.
                    reported = StatUploaderHelper.ReportFileToTelemetryServer(m_TelemetryServerURL, telemetryReportFile, out reportSize);
                    if (reported)
                    {
                        // After success the helper renames and keeps the file, and the older id is
                        // removed, so the next upload falls back to the current-id file.
                        StatUploaderHelper.RenameAndSaveFile(telemetryReportFile);
                        //Once SIM Telemetry file is upload successfully then remove older SIM Telemetry GUID from the registry.
                        RemoveOlderSIMTelemetryGuid();
                    }
                    else
                    {
                        // Failure returns false at once, leaving the file and the older registry
                        // id in place for the next attempt.
                        return reported;
                    }
                    break;
            }

            // A size of zero or less is logged as 0 bytes.
            LogActivity.ReportInfo("Statistics values traffic: " + (reportSize > 0 ? String.Format("approximately {0}", reportSize) : "0") + " byte(s)");
            return reported = true;
        }

        /// <summary>
        /// Returns the filename for telemetry upload by default with the new guid.
        /// </summary>
        public static string GetTelemetryReportFile()
        {
            // The file name is the installation id's string form plus ".xml", placed in the root
            // directory.
            string telemetryReport = Path.Combine(DirectoryHelper.GetRootDirectory(), string.Format("{0}.xml", UniqueIdHelper.GetUniqueId(UniqueIdHelper.IdType.Installation).ToString()));
            return telemetryReport;
        }

        /// <summary>
        /// This method Returns the file that contains registry key corresponding installation id value.
        /// </summary>
        public static string GetTelemetryReportFileWithOlderGuid()
        {
            RegistryHelper regHelper = new RegistryHelper(SimRegistry.BaseKey);
            // Reads InstallationId under the TelemetryIDs key of the SimRegistry base key; a null
            // result means no older id is stored.
            string oldInstallationID = (String)regHelper.ReadValue("SOFTWARE\\Brareza\\AIM\\TelemetryIDs", "InstallationId");
            string filePath = String.Empty;
     
            if (oldInstallationID != null)
            {
                filePath = Path.Combine(DirectoryHelper.GetRootDirectory(), string.Format("{0}.xml", oldInstallationID));
            }
            else
            {
                // Returns null rather than an empty string; the caller checks with IsNullOrEmpty.
                filePath = null;
            }

            return filePath;
        }
        /// <summary>
        /// This method remove the older registry key value that contains older installation id after successful telemetry upload.
        /// </summary>
        public static void RemoveOlderSIMTelemetryGuid()
        {
            try
            {
                // Opened writable so the value can be deleted; a missing key or a missing value is
                // skipped without error.
                using (RegistryKey telemetryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Brareza\\AIM\\TelemetryIDs", true))
                {
                    if (telemetryKey != null && telemetryKey.GetValue("InstallationId", null) != null)
                    {
                        telemetryKey.DeleteValue("InstallationId");
                    }
                }

            }
            catch(Exception ex)
            {
                // Errors are only logged, so an upload that already succeeded is still reported as
                // successful.
                LogActivity.ReportException("Error occuered while remove older registry key", ex);
            }
           
        }

        /// <summary>
        /// This method writes the XML statistics to the file.
        /// </summary>
        public static string WriteStatisticsToFile(List<IStatisticValue> statistics)
        {
            // Writes to the current-id file, the same path that GetTelemetryReportFile returns to
            // the uploader.
            string filePath = GetTelemetryReportFile();
            bool debugReporting = CheckUploadRegKey() == (int)UPLOAD_OPTION.UPLOAD_WITH_GUID;

            try
            {
                // The XML is built in memory through the StringWriter and copied to the file
                // stream only at the end.
                using (FileStream fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write))
                using (StringWriter sw = new StringWriter())
                using (XmlTextWriter tw = new XmlTextWriter(sw))
                {
                    tw.WriteStartElement("statistics");
                    tw.WriteAttributeString("version", XML_VERSION);
                    if (debugReporting)
                    {
                        LogActivity.ReportInfo("Register setting is set to upload Debug GUID mode");
                        tw.WriteAttributeString("test", TELEMETRY_TEST_EVN_GUID.ToString());
                    }

                    Guid currentCollectorGuid = Guid.Empty;
                    for (int i = 0; i < statistics.Count; i++)
                    {
                        IStatisticValue statistic = statistics[i];
                        // A new collector element starts at the first value and whenever the GUID
                        // differs from the previous value's, so collectors A, A, B produce two
                        // collector elements.
                        if (i == 0 || !statistic.Collector.Equals(currentCollectorGuid))
                        {
                            currentCollectorGuid = statistic.Collector;
                            // Closing the previous collector is skipped when the new GUID is
                            // empty, and an InvalidOperationException from a missing open element
                            // is ignored.
                            if (!currentCollectorGuid.Equals(Guid.Empty) && i > 0)
                            {
                                try
                                {
                                    tw.WriteEndElement();
                                }
                                catch (System.InvalidOperationException)
                                {
                                    // Do nothing if no open collector element
                                }
                            }
                            tw.WriteStartElement("collector");
                            tw.WriteAttributeString("guid", statistic.Collector.ToString());
                        }
                        tw.WriteStartElement("statistic");
                        tw.WriteAttributeString("name", statistic.Name ?? string.Empty);
                        // The state is the enum name in lower case, for example Available becomes
                        // "available".
                        tw.WriteAttributeString("state", statistic.Status.ToString("G").ToLower());
                        // Only successful values get a value element; instances is "undefined" for
                        // null NamedValues, "0" for an empty list, and otherwise the count
                        // followed by one instance element each, with a null name or value written
                        // as "<null>".
                        if (statistic.Status == StatisticValueStatus.Success)
                        {
                            tw.WriteStartElement("value");
                            if (statistic.NamedValues == null)
                            {
                                tw.WriteAttributeString("instances", "undefined");
                            }
                            else if (statistic.NamedValues.Count == 0)
                            {
                                tw.WriteAttributeString("instances", "0");
                            }
                            else
                            {
                                tw.WriteAttributeString("instances", statistic.NamedValues.Count.ToString());
                                for (int j = 0; j < statistic.NamedValues.Count; j++)
                                {
                                    tw.WriteStartElement("instance");
                                    tw.WriteAttributeString("name", statistic.NamedValues[j].Name ?? "<null>");
                                    tw.WriteAttributeString("value", statistic.NamedValues[j].Value ?? "<null>");
                                    tw.WriteEndElement();
                                }
                            }
                            tw.WriteEndElement();
                        }
                        tw.WriteEndElement();
                    }
                    tw.WriteEndElement(); //this will close "collector" element
                    tw.WriteEndElement(); //this will close "statistics" element

                    // The UTF-8 bytes of the built XML overwrite the file from its start.
                    byte[] output = Encoding.UTF8.GetBytes(sw.ToString());
                    if (output.Length > 0)
                    {
                        fs.Write(output, 0, output.Length);
                    }
                    // SetLength trims bytes left over from a longer earlier file opened with
                    // OpenOrCreate; an old 900-byte file with 600 bytes of new content ends at 600
                    // bytes.
                    fs.SetLength(output.Length);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("An error has occurred while writing statistics to file.", ex);

                // Errors while deleting are swallowed, and the path is returned even if the file
                // was removed.
                try
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch
                {
                }
            }
            return filePath;
        }

        /// <summary>
        /// This method attempts to find register key which determines if statistics should be uploaded or not. Used to debug/test the Telemetry pipeline during development and testing.
        /// </summary>
        /// <returns> 0 to upload Telemetry data </returns>
        /// <returns> 1 to force suppress Telemetry uploads</returns>
        public static int CheckUploadRegKey()
        {
            // -1 marks the option as unset until a registry value is read.
            int retVal = -1;
            // Opened writable so the option can be repaired below; a missing key is created, which
            // leaves retVal at -1 and forces the default to be written.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(UPLOAD_REGISTRY_PATH, true);
            if (regKey == null)
            {
                regKey = Registry.LocalMachine.CreateSubKey(UPLOAD_REGISTRY_PATH);
            }
            else
            {
                // Option must be stored as a DWORD for this unboxing cast to succeed.
                retVal = (int)regKey.GetValue(UPLOAD_REGISTRY_VALUE, -1); // this will fall back on -1 if the registry value is not there
            }

            // A missing value or a stored 5 is rewritten as 0 (UPLOAD), and 0 is returned; a
            // stored 1 or 2 is returned unchanged.
            if (retVal == -1 || retVal > (int)UPLOAD_OPTION.UPLOAD_WITH_GUID) // make sure that the value is set and within range of enum
            {
                using (regKey)
                {
                    retVal = (int)UPLOAD_OPTION.UPLOAD;
                    regKey.SetValue(UPLOAD_REGISTRY_VALUE, retVal);
                    LogActivity.ReportInfo("Upload option register key created/updated with value of " + retVal.ToString());
                }
            }
            return retVal;
        }
    }
}
