using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Xml;
using Brareza.NS.Configuration;
using Brareza.NS.ItemManagement;
using Alvovio.Telemetry.Helpers;
using Alvovio.Telemetry.Interfaces;

namespace Alvovio.Telemetry.Items
{
    /// <summary>
    /// Defines the item that uploads the statistics of all statistics collections to the telemetry
    /// server on its schedule
    /// </summary>
    [Guid("f51ab0e4-7ce1-47b4-94da-44e0f06115c9")]
    public class StatUploader : TelemetryItem
    {
        /// <summary>
        /// Core setting naming the telemetry server URL the statistics are uploaded to.
        /// </summary>
        internal const string TelemetryServerUrlSetting = "TelemetryServerUrl";
        private const string DefaultTelemetryServerUrl = "https://telemetry.example/mdmtel";

        /// <summary>
        /// Uploads failing this many times in a row suspend the collection of statistics.
        /// </summary>
        private const int MaxConsecutiveFailures = 3;

        private const string XML_SCHEDULE_ENABLED = "scheduleEnabled";
        private const string XML_CONSECUTIVE_FAILURES = "consecutiveFailures";
        private const string XML_LAST_UPLOAD_TIME = "lastUploadTime";

        /// <summary>
        /// Gets or sets whether statistics are collected and uploaded
        /// </summary>
        public bool ScheduleEnabled { get; set; }

        /// <summary>
        /// Gets the number of uploads that failed since the last successful one
        /// </summary>
        public int ConsecutiveFailuresCount { get; private set; }

        /// <summary>
        /// Gets whether collection is suspended because the most recent uploads failed
        /// </summary>
        public bool StatisticsCollectionSuspended
        {
            get { return ConsecutiveFailuresCount >= MaxConsecutiveFailures; }
        }

        /// <summary>
        /// Gets the end of the period uploaded last (UTC); the next upload starts there
        /// </summary>
        public DateTime LastUploadTime { get; private set; } = SqlDateTime.MinValue.Value;

        /// <summary>
        /// Gets the URL of the telemetry server
        /// </summary>
        public string TelemetryServerUrl
        {
            get { return Core.Settings.GetString(TelemetryServerUrlSetting, DefaultTelemetryServerUrl); }
        }

        protected override void OnFromXml(XmlNode itemNode)
        {
            base.OnFromXml(itemNode);
            XmlNode node = itemNode.SelectSingleNode(XML_SCHEDULE_ENABLED);
            ScheduleEnabled = node != null && XmlConvert.ToBoolean(node.InnerText);
            node = itemNode.SelectSingleNode(XML_CONSECUTIVE_FAILURES);
            ConsecutiveFailuresCount = node != null ? XmlConvert.ToInt32(node.InnerText) : 0;
            node = itemNode.SelectSingleNode(XML_LAST_UPLOAD_TIME);
            if (node != null)
            {
                LastUploadTime = XmlConvert.ToDateTime(node.InnerText, XmlDateTimeSerializationMode.Utc);
            }
        }

        protected override void OnToXml(XmlTextWriter xmlBuilder)
        {
            base.OnToXml(xmlBuilder);
            xmlBuilder.WriteElementString(XML_SCHEDULE_ENABLED, XmlConvert.ToString(ScheduleEnabled));
            xmlBuilder.WriteElementString(XML_CONSECUTIVE_FAILURES, XmlConvert.ToString(ConsecutiveFailuresCount));
            xmlBuilder.WriteElementString(XML_LAST_UPLOAD_TIME, XmlConvert.ToString(LastUploadTime, XmlDateTimeSerializationMode.Utc));
        }

        public override void OnSchedule(string identifier)
        {
            base.OnSchedule(identifier);

            using (var locker = EnterSchedule())
            {
                if (locker == null)
                {
                    Logger.Trace("Detected another schedule instance running. Will quit for now.");
                    return;
                }

                if (!ScheduleEnabled)
                {
                    Logger.Trace("Statistics collection/reporting is disabled. Statistics are not uploaded.");
                    return;
                }

                using (ThreadPriorityHelper.RunInLowerPriority())
                {
                    DateTime startTime = DateTime.SpecifyKind(LastUploadTime, DateTimeKind.Utc).ToLocalTime();
                    DateTime endTime = DateTime.Now;

                    if (UploadStatistics(startTime, endTime))
                    {
                        ConsecutiveFailuresCount = 0;
                        LastUploadTime = endTime.ToUniversalTime();
                        Logger.Information("Reporting statistics completed successfully.");
                    }
                    else
                    {
                        ConsecutiveFailuresCount++;
                        Logger.Information("Reporting statistics failed ({0} consecutive failure(s)).", ConsecutiveFailuresCount);
                    }
                    Save();
                }
            }
        }

        /// <summary>
        /// Uploads the statistics of every collection for the period and, once uploaded, forgets them
        /// </summary>
        private bool UploadStatistics(DateTime startTime, DateTime endTime)
        {
            try
            {
                IList<StatCollector> collectors = ItemHelper.GetItemsByClass<StatCollector>();
                List<IStatisticValue> values = new List<IStatisticValue>();
                foreach (StatCollector collector in collectors)
                {
                    values.AddRange(collector.GetStatistics(startTime, endTime));
                }
                Logger.Trace("Collected {0} statistics value(s).", values.Count);

                int traffic;
                if (!StatUploaderHelper.ReportToTelemetryServer(TelemetryServerUrl, endTime.ToUniversalTime(),
                    UniqueIdHelper.GetUniqueId(UniqueIdHelper.IdType.Installation), values,
                    StatUploaderHelper.ReportingOptions.ReportAllValues, out traffic))
                {
                    return false;
                }
                Logger.Trace("Statistics values traffic: {0} byte(s)", traffic);

                foreach (StatCollector collector in collectors)
                {
                    collector.ForgetStatistics(startTime, endTime);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("An error has occurred while reporting statistics.");
                Logger.Report("Reporting statistics to telemetry server:", e);
            }
            return false;
        }
    }
}
