/*
 * Supplies registry cleanup for one platform product. The constructor declares registry cleanup as
 * the only supported operation, and GetRegistryToDeleteList builds a new one-entry key list on
 * each call. No location path or file list is set.
 */
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class UnixAgentProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.UnixAgentProductRemover";
        public static string PackageNameFraction = "brareza_unixagent_";
        #endregion
        public UnixAgentProductRemover()
        {
            this.SuportedOperations = SupportedOperations.kRegistryCleanup;
        }

        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   // Path is the parent key and Name the child key removed under
                                   // it. A key name with spaces and commas is valid as written,
                                   // because only a backslash is barred in a registry key name.
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "Agent for UNIX, Linux and Mac"
                               }
                       };
        }
    }
}
