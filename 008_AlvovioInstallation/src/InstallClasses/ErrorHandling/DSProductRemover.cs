/*
 * Lists the leftovers to clear for one product built on ProductRemover rather than
 * PlatformProductRemover: two registry keys under HKLM\SOFTWARE and three groups of files under
 * the product root. The constructor sets the registry path used to locate the product and declares
 * trash-file and registry cleanup. Both overrides return a freshly built list on each call, so
 * changes a caller makes to one list do not carry over to the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Xml;
using Microsoft.Win32;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    class DSProductRemover : ProductRemover
    {
        #region Const Definition
        /// <summary>
        /// This fixed identifier is parsed from the literal once, when the type is initialized. An
        /// edited literal that is not a valid GUID would make type initialization fail with
        /// FormatException.
        /// </summary>
        public static Guid ProducGuid = new Guid("2C9A27A0-A5B4-4D9E-9D5B-B2E0A3FA99E5");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.DSProductRemover";
        public static string PackageNameFraction = "alvovio_deploymentsolution_";
        #endregion

        public DSProductRemover()
        {
            // The same key appears as the second entry in GetRegistryToDeleteList, so the location
            // key itself is listed for deletion by the registry cleanup.
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\Deployment";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kRegistryCleanup;
        }

        #region Registry Keys/value cleanup
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   // Each entry names a parent Path and a child key Name. The two
                                   // entries share the parent and differ only in Name.
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "BDC"
                               },
                           new RegistryDefinition()
                               {
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "Deployment"
                               }
                       };
        }
        #endregion

        #region Uninstallation files cleanup
        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return new List<TrashFileDefinition>()
                       {
                           new TrashFileDefinition()
                               {
                                   // Every dll in Agent\Bin is deleted, not only brareza ones.
                                   RootPath ="Agent\\Bin",
                                   DeletePath ="*.dll",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath ="Imaging\\Mac\\universal",
                                   DeletePath ="asctool",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath ="Imaging\\Mac\\universal",
                                   DeletePath ="symDeploMac",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               }
                       };
        }
        #endregion
    }
}
