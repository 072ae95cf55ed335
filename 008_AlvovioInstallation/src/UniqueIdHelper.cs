/*
 * Keeps one GUID per IdType in the HKLM registry: GetUniqueId returns the stored value, or on
 * first use generates, stores and returns a new one. Any registry or parse failure is logged and
 * gives Guid.Empty.
 */
#region .Net Directives
using System;
using Microsoft.Win32;
#endregion
#region Alvovio Directives
using Alvovio.Installation.Logging;
#endregion

namespace Alvovio.Installation
{
    internal static class UniqueIdHelper
    {
        #region Types

        public enum IdType
        {
            Installation
        }

        #endregion

        internal const string REGISTRY_PATH = @"SOFTWARE\Brareza\Telemetry\IDs";

        public static Guid GetUniqueId(IdType id)
        {
            // For example, IdType.Installation gives the value name "InstallationId".
            string valueName = String.Format("{0}Id", id.ToString("g"));
            try
            {
                string id_string = GetStoredId(valueName);
                // A stored string that is not a GUID throws here and yields Guid.Empty without
                // being overwritten.
                return (id_string != null) ? new Guid(id_string) : StoreId(Guid.NewGuid(), valueName, id);
            }
            catch (Exception exc)
            {
                LogActivity.ReportException("An error has occurred when retrieving or storing ID." + id.ToString("g"), exc);
            }
            return Guid.Empty;
        }

        #region Private methods

        /// <summary>
        /// Returns null when the key or the value is missing.
        /// </summary>
        private static string GetStoredId(string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_PATH, false))
            {
                if (key != null)
                {
                    return (string)key.GetValue(valueName);
                }
            }

            return null;
        }

        private static Guid StoreId(Guid newId, string valueName, IdType id)
        {
            // Opens the key writable, creating it when absent.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_PATH, true);
            if (key == null)
            {
                key = Registry.LocalMachine.CreateSubKey(REGISTRY_PATH); // requres admin rights !!!
            }
            using (key)
            {
                key.SetValue(valueName, newId.ToString());

                LogActivity.ReportInfo(String.Format("New {0} ID {1} has been successfully generated",
                    id.ToString().ToLower(), newId.ToString()));
            }

            return newId;
        }

        #endregion
    }
}
