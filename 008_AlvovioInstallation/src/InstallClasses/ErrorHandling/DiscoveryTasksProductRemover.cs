/*
 * Declares trash-file and empty-folder cleanup for one platform product. It supplies a single
 * wildcard entry, held in an instance field, which GetTrashFilesList returns unchanged on every
 * call.
 */
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class DiscoveryTasksProductRemover : PlatformProductRemover
    {
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.DiscoveryTasksProductRemover";
        public static string PackageNameFraction = "brareza_discoverytasks_";

        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                                {
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            // Matches any file in Config whose name begins with
                                                                            // DiscoveryTasks, with or without an extension, for
                                                                            // example DiscoveryTasks.config.
                                                                            RootPath = "Config", 
                                                                            DeletePath ="DiscoveryTasks*",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                                        }, 
                                                                };
        public DiscoveryTasksProductRemover()
        {
            // This path is not returned for deletion. The class declares no registry cleanup and
            // does not override GetRegistryToDeleteList.
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\DiscoveryTasks";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return _trashFiles;
        }
    }
}
