using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Logging;
using System.Net;
using System.IO.Compression;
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
                    var resp = req.GetResponse() as HttpWebResponse;
                    LogActivity.ReportInfo(string.Format("HttpWebRequest Response status = {0}", resp.StatusCode.ToString()));
                    // Only a 200 counts; WebRequest throws for most other status codes, and those
                    // land in the catch and give false.
                    return resp.StatusCode == HttpStatusCode.OK;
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
        public void AddUpdateStatisticValue(string key, StatisticValue statisticValue, bool overWrite)
        {
           
        }
        public void ReadExistingFileAndUpload()
        {
           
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
        }
        private static object lockObject = new object();
    }
}
