/*
 * Declares trash-file and empty-folder cleanup for one platform product located through its
 * registry path. It supplies a single wildcard entry from an instance field, and GetTrashFilesList
 * returns that field unchanged on every call.
 */
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class ServicesFrameworkProductRemover : PlatformProductRemover
    {
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.ServicesFrameworkProductRemover";
        public static string PackageNameFraction = "brareza_servicesframework_";

        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                                {
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            // Matches any file in Config whose name starts with
                                                                            // Service, for example ServiceHost.config. Any file
                                                                            // added to Config later with that prefix falls under
                                                                            // this entry too.
                                                                            RootPath = "Config",
                                                                            DeletePath ="Service*",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                                        }
                                                                };
    
        public ServicesFrameworkProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\ServicesFramework";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the field itself, not a copy.
            return _trashFiles;
        }
    }
}
