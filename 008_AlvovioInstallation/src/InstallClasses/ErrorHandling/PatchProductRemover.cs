/*
 * Declares registry cleanup as the only supported operation for one product built on
 * ProductRemover. It returns a single key entry, rebuilt on each call, for removal. No product
 * location path or file list is set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class PatchProductRemover : ProductRemover
    {
        #region Const Definition
        public static Guid ProducGuid = new Guid("C6D19F78-1434-49AC-BEC8-D18255E99F57");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.PatchProductRemover";
        public static string PackageNameFraction = "brareza_patchmanagement_";
        #endregion

        public PatchProductRemover()
        {
            this.SuportedOperations = SupportedOperations.kRegistryCleanup;
        }

        #region Registry Keys/value cleanup
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   // Path is the parent key and Name the child key removed under
                                   // it. A key name containing a space is valid for the registry
                                   // as written.
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "Patch Management"
                               }
                       };
        }
        #endregion
    }
}
