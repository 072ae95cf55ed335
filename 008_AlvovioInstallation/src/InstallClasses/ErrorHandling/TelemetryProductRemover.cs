/*
 * Supplies registry cleanup for one platform product. The constructor declares registry cleanup as
 * the only supported operation, and GetRegistryToDeleteList builds a new one-entry key list on
 * each call. No product location path, file list or service list is set in this class.
 */
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class TelemetryProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.TelemetryProductRemover";
        /// <summary>
        /// A lowercase prefix ending in an underscore, in the same form as the other removers'
        /// prefixes.
        /// </summary>
        public static string PackageNameFraction = "alvovio_supportability_";

        #endregion
        public TelemetryProductRemover()
        {
            // Only registry cleanup is declared and no location path is set, so the one key in
            // GetRegistryToDeleteList is all this class adds.
            this.SuportedOperations = SupportedOperations.kRegistryCleanup;
        }

        /// <summary>
        /// Deletes the whole HKLM\SOFTWARE\Brareza\Telemetry key.
        /// </summary>
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "Telemetry"
                               }
                       };
        }
    }
}
