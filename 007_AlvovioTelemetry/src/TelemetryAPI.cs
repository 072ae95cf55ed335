using Alvovio.Telemetry.Constants;
using Brareza.NS.ItemManagement;
using System;
using Alvovio.Telemetry.Helpers;
using Alvovio.Telemetry.Items;

namespace Alvovio.Telemetry
{
    /// <summary>
    /// TelemetryAPI class provides various methods responsible for
    /// - enabling/disabling of collection and reporting of telemetry metrics
    /// - managing customer unique ID
    /// </summary>
    public static class TelemetryAPI
    {
        /// <summary>
        /// Enables/disables collection and reporting of telemetry statistics.
        /// </summary>
        /// <param name="enable">Instructs the method whether to enable or disable telemetry flow</param>
        /// <returns>Indication of success or failure of actually turning on/off this feature</returns>
        public static bool EnableTelemetryCollection(bool enable)
        {
            String action = enable ? "enable" : "disable";
            Logger.Trace("Trying to {0} telemetry collection/reporting ...", action);

            try
            {
                // The item is loaded writeable because its schedule flag may be saved.
                StatUploader statUploader = Item.GetItem<StatUploader>(Guids.StatisticsUploaderItemGuid, ItemLoadFlags.Writeable);
                // When the flag already has the requested value nothing is saved or deleted, and
                // the call still reports success.
                if (statUploader.ScheduleEnabled != enable)
                {
                    statUploader.ScheduleEnabled = enable;
                    statUploader.Save();
                    Logger.Trace("Telemetry uploader item successfully updated");
                    if (!enable)
                    {
                        // Samples are cleared only after a successful save, so a failed disable
                        // keeps existing data. A failing delete is still reported as overall
                        // failure even though the schedule change is already saved.
                        StatUploaderHelper.DeleteAllStatisticsSamples();
                    }
                }
                Logger.Information("Telemetry collection/reporting is successfully {0}d", action);
                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("An error has occurred while trying to {0} telemetry collection/reporting", action);
                Logger.Report("Updating ScheduleEnabled property of telemetry uploader:", e);
            }
            return false;
        }

        /// <summary>
        /// Gets the boolean indicator specifying whether telemetry collection/reporting is enabled or disabled
        /// </summary>
        /// <param name="enabled">Outputs whether telemetry collection/reporting is enabled or disabled. It's valid only if the return value is true.</param>
        /// <returns>Boolean indicating whether read-of-value was successful</returns>
        public static bool GetTelemetryCollectionEnabled(out Boolean enabled)
        {
            try
            {
                // This is a read-only load, with no writeable flag.
                StatUploader statUploader = Item.GetItem<StatUploader>(Guids.StatisticsUploaderItemGuid);
                enabled = statUploader.ScheduleEnabled;
                return true;
            }
            catch (Exception e)
            {
                Logger.Trace("An error has occurred while trying to retrieve telemetry collection/reporting status");
                Logger.Report("Retrieving telemetry uploader item:", e);
            }
            // On failure the out value is false, but callers must check the return value, as false
            // here does not mean disabled.
            enabled = false;
            return false;
        }

        /// <summary>
        /// Formerly set the unique customer ID that identified the customer with telemetry service.
        /// The ID is no longer used; the method does nothing.
        /// </summary>
        /// <param name="customerId">Unique customer ID</param>
        /// <returns>Always true</returns>
        [Obsolete("The method is obsolete. Please don't use the method as customer ID is no longer used by telemetry framework.")]
        public static bool SetUniqueCustomerId(Guid customerId)
        {
            return true;
        }
    }
}
