/*
 * Describes cleanup for the task-management package, which the factory selects by the
 * "brareza_taskmanagement" prefix. The cleanup covers eight product-root-relative files and one
 * registry key, with no services. When uninstalling a package fails, it adds two repairs after the
 * base conflict handling.
 */
using System;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using Xml = Alvovio.Installation.Xml;
using Microsoft.Win32;
using System.IO;
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class TSProductRemover : PlatformProductRemover
    {
        /// <summary>
        /// The factory resolves this with Type.GetType, so it must stay equal to this class's
        /// namespace-qualified name.
        /// </summary>
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.TSProductRemover";
        public static string PackageNameFraction = "brareza_taskmanagement";

        /// <summary>
        /// These entries set no RootPath, only a file name relative to the product root.
        /// </summary>
        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
            {                
                new TrashFileDefinition() { DeletePath="Atrs.Host.config", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="AtrsHost.InstallLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="AtrsHost.InstallUtilLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="CTDataLoad.InstallLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="CTDataLoad.InstallUtilLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="ctdataloader.InstallUtilLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="a.log", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition() { DeletePath="TaskServer.config", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
            };

        /// <summary>
        /// Unlike CoreProductRemover, this sets no ProductLocationRegistryValue and leaves
        /// kServicesCleanup out of the flags.
        /// </summary>
        public TSProductRemover()
        {
            //Default settings
            ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\TaskManagement";
            SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup
                                | SupportedOperations.kRegistryCleanup;
        }

        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
            {
                new RegistryDefinition() 
                { 
                    // Deletes the whole TaskManagement key under SOFTWARE\Brareza, including any
                    // values and subkeys it holds.
                    Hive = RegistryHive.LocalMachine, 
                    RegType = RegistryDefinition.Type.kKey, 
                    Path=@"SOFTWARE\Brareza", Name="TaskManagement" 
                }
            };
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the field itself, not a copy.
            return _trashFiles;
        }

        /// <summary>
        /// Runs the base handling first, then repairs the product's first "brareza_ns_" package,
        /// then the failed package. Both repairs log and swallow their own errors, so the second
        /// repair runs even if the first fails, and neither throws back to the caller.
        /// </summary>
        internal override void ResolvePackageUninstallConflicts(Xml.Package failedPackage, Xml.Product product, Action<Xml.Package, bool, string> packageProcessor)
        {
            base.ResolvePackageUninstallConflicts(failedPackage, product, packageProcessor);

            RepairPlatform(product, packageProcessor);
            RepairPackage(failedPackage, packageProcessor);
        }
    }
}
