/*
 * Describes cleanup for one platform product. The constructor names its registry location and
 * declares empty-folder and registry cleanup. GetRegistryToDeleteList returns the one key to
 * remove. The conflict override chains the inherited handling with a static platform repair. The
 * only state is the inherited configuration set in the constructor.
 */
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class CredentialManagerProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.CredentialManagerProductRemover";
        public static string PackageNameFraction = "brareza_credentialmanager_";

        #endregion
        public CredentialManagerProductRemover()
        {
            // This is the same key that GetRegistryToDeleteList removes, written there as Path
            // plus Name. Changing one without the other makes them point at different keys.
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\Credential Manager";
            this.SuportedOperations = SupportedOperations.kEmptyFoldersCleanup | SupportedOperations.kRegistryCleanup;
        }

        /// <summary>
        /// Deletes the whole Credential Manager key under HKLM\SOFTWARE\Brareza, including its
        /// subkeys and values.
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
                                   Name = "Credential Manager"
                               }
                       };
        }

        /// <summary>
        /// This method repairs broken Platform
        /// </summary>
        internal override void ResolvePackageUninstallConflicts(Package failedPackage, Product product, System.Action<Package, bool, string> packageProcessor)
        {
            base.ResolvePackageUninstallConflicts(failedPackage, product, packageProcessor);
            // Runs after the inherited conflict handling and receives the same product and
            // callback. The repair therefore starts from whatever state that handling leaves
            // behind.
            PlatformProductRemover.RepairPlatform(product, packageProcessor);
        }

    }
}
