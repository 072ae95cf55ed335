/*
 * Keeps one machine-wide GUID for each IdType under HKEY_LOCAL_MACHINE at REGISTRY_PATH. Each id
 * is stored in a value named after the enum member plus 'Id', for example InstallationId.
 * GetUniqueId reads the stored string, or generates and writes a new GUID when none exists. Any
 * failure is logged, and Guid.Empty is returned.
 */
using System;
using Microsoft.Win32;

namespace Alvovio.Telemetry.Helpers
{
    /// <summary>
    /// Provides access to product-specific indentificators
    /// </summary>
    public static class UniqueIdHelper
    {
        internal const string REGISTRY_PATH = @"SOFTWARE\Brareza\Telemetry\IDs";

        public enum IdType
        {
            Installation
        }

        /// <summary>
        /// Returns unique identifier of the product
        /// Creates new ID if it wasn't generated before
        /// </summary>
        public static Guid GetUniqueId(IdType id)
        {
            string valueName = string.Format("{0}Id", id.ToString("g"));
            try
            {
                string storedId = GetStoredId(valueName);

                // A stored value that is not a valid GUID string throws here and falls to the
                // catch. The caller then gets Guid.Empty, and the stored value is left as it is.
                return storedId != null ?
                    new Guid(storedId) : StoreId(Guid.NewGuid(), valueName, id);
            }
            catch(Exception ex )
            {
                Logger.Trace("An error has occurred when retrieving or storing {0} ID.", id.ToString("g"));
                Logger.Report("Error when retrieving/storing ID:", ex);
            }
            return Guid.Empty;
        }

        private static string GetStoredId(string valueName)
        {
            // A missing key or value yields null, which makes GetUniqueId create and store a new
            // id. A stored value that is not a string throws on the cast.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_PATH,false))
            {
                if (key != null)
                    return (string)key.GetValue(valueName);
            }
            return null;
        }

        private static Guid StoreId(Guid newId, string valueName, IdType id)
        {
            // Opens the key for writing and creates the key path if it is absent. Without
            // permission to write under HKEY_LOCAL_MACHINE, the exception reaches GetUniqueId's
            // catch.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_PATH, true);
            if (key == null)
            {
                key = Registry.LocalMachine.CreateSubKey(REGISTRY_PATH);
            }
            using (key)
            {
                key.SetValue(valueName, newId.ToString());
                Logger.Information("New {0} ID {1} has been successfully generated", id.ToString().ToLower(), newId.ToString());
            }
            return newId;
        }
    }
}
