using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Alvovio.Installation.Logging;
using System.Net;
using System.IO.Compression;
using Alvovio.Installation.Helpers;
namespace Alvovio.Installation.Context
{
    /// <summary>
    /// Collects statistic values keyed by name for later upload and probes whether the filter
    /// domain answers.
    /// </summary>
    public class SIMTelemetryManager
    {
        private string _telemetryServerURL = "https://telemetry.example/mdmtel";
        private string _filterDomainURL = "https://filter.example/";
        private Dictionary<string, IStatisticValue> _statisticValues = null;
        private ProxySettings _overrideproxycreds = null;
        public Dictionary<string, IStatisticValue> StatisticValues
        {
            get { return _statisticValues; }
        }

        public string TelemetryServerURL
        {
            get { return _telemetryServerURL; }
            set { _telemetryServerURL = value; }
        }

        public ProxySettings OverrideProxySettings
        {
            get { return _overrideproxycreds; }
            set { _overrideproxycreds = value; }
        }
        public SIMTelemetryManager()
        {
            // Created here and never replaced, so the null checks in CleanStatisticValues and
            // UploadStatsToServer only guard against a future change.
            _statisticValues = new Dictionary<string, IStatisticValue>();
            // The telemetry server can be named in the registry, as the other configuration settings are.
            _telemetryServerURL = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + SimRegistry.AimConfigurationKey, "TelemetryServerUrl", null) as string ?? _telemetryServerURL;
        }
        /// <summary>
        /// Detects whether the filter domain answers a HEAD request with status OK.
        /// </summary>
        public bool IsMachineInSYVENORNetwork
        {
            get
            {
                try
                {
                    var req = WebRequest.Create(new Uri(_filterDomainURL));
                    req.Method = "HEAD";
                    // Bypasses the local HTTP cache so a cached answer cannot report the site as
                    // reachable when the network no longer allows it.
                    req.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                    using (var resp = req.GetResponse() as HttpWebResponse)
                    {
                        LogActivity.ReportInfo(string.Format("HttpWebRequest Response status = {0}", resp.StatusCode.ToString()));
                        // Only a 200 counts; WebRequest throws for most other status codes, and those
                        // land in the catch and give false.
                        return resp.StatusCode == HttpStatusCode.OK;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a bad URI, DNS, proxy or timeout error, is logged and
                    // treated as not being on that network.
                    LogActivity.ReportInfo(string.Format("HttpWebRequest Response status = {0}", ex.Message));
                    return false;
                }
            }
        }
        /// <summary>
        /// Adds the value under key; an existing value is replaced when overWrite is set (or when
        /// it holds no instances list), otherwise it gets the instances it does not have yet.
        /// </summary>
        public void AddUpdateStatisticValue(string key, StatisticValue statisticValue, bool overWrite)
        {
            lock (lockObject)
            {
                IStatisticValue current;
                if (!_statisticValues.TryGetValue(key, out current) || overWrite || current.NamedValues == null || statisticValue.NamedValues == null)
                {
                    _statisticValues[key] = statisticValue;
                }
                else
                {
                    current.NamedValues.AddRange(ChangedNameValues(current.NamedValues, statisticValue.NamedValues));
                }
            }
        }
        /// <summary>
        /// Adds the statistics of a report file left by an earlier run that was not uploaded, and
        /// uploads them with the ones collected now.
        /// </summary>
        public void ReadExistingFileAndUpload()
        {
            string reportFile = StatUploader.GetTelemetryReportFileWithOlderGuid();
            if (string.IsNullOrEmpty(reportFile) || !File.Exists(reportFile))
            {
                reportFile = StatUploader.GetTelemetryReportFile();
            }
            if (File.Exists(reportFile))
            {
                bool isValid;
                foreach (IStatisticValue value in new StatXMLReader().ReadStatisticsXML(reportFile, out isValid))
                {
                    AddUpdateStatisticValue(value.Name, (StatisticValue)value, false);
                }
            }
            UploadStatsToServer();
        }
        /// <summary>
        /// delete _statisticValues
        /// </summary>
        private void CleanStatisticValues()
        {
            if (_statisticValues == null)
                return;
            _statisticValues.Clear();
        }
        /// <summary>
        /// Returns the values of requestedValue that are not in currentValue
        /// </summary>
        /// <param name="currentValue"></param>
        /// <param name="requestedValue"></param>
        /// <returns></returns>
        private List<NamedValue> ChangedNameValues(List<NamedValue> currentValue, List<NamedValue> requestedValue)
        {
            List<NamedValue> result = new List<NamedValue>();
            foreach (var nameValue in requestedValue)
            {
                // Uses NamedValue equality, so duplicates in requestedValue are all kept when
                // absent from currentValue; null lists throw.
                if (!currentValue.Contains(nameValue))
                    result.Add(nameValue);
            }
            return result;
        }
        /// <summary>
        /// Passes the collected statistic values to UploadStats.
        /// </summary>
        public void UploadStatsToServer()
        {
            // Nothing is uploaded when no values were collected.
            if (_statisticValues == null || _statisticValues.Count == 0)
                return;
            // Keys are dropped; only the values are passed on, in dictionary enumeration order.
            UploadStats(_statisticValues.Select(kvp => kvp.Value).ToList());
        }
        /// <param name="statsValues"></param>
        private void UploadStats(List<IStatisticValue> statsValues)
        {
            lock (lockObject)
            {
                // The report file is written grouped by collector, as the uploader sends it.
                StatUploader.WriteStatisticsToFile(statsValues.OrderBy(s => s.Collector).ThenBy(s => s.Name ?? "Undefined").ToList());
                StatUploader uploader = new StatUploader { TelemetryServerURL = TelemetryServerURL, OverrideProxySettings = OverrideProxySettings };
                if (uploader.UploadStatistics(statsValues))
                {
                    CleanStatisticValues();
                }
            }
        }
        private static object lockObject = new object();
    }
}
