/*
 * Declares trash-file and empty-folder cleanup for one platform product. It supplies one entry,
 * kept in an instance field and returned as-is by GetTrashFilesList, that targets a whole folder
 * under the product root instead of a file pattern.
 */
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class MibImportTasksProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.MibImportTasksProductRemover";
        public static string PackageNameFraction = "brareza_mibimporttask_";
        #endregion

        #region Members
        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                                {
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            // No DeletePath is set. The entry relies on its
                                                                            // full-content type, not a file pattern, to select
                                                                            // what is removed from snmp\persist\mib_indexes.
                                                                            RootPath = @"snmp\persist\mib_indexes",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelativeFullContent
                                                                        }, 
                                                                };
        #endregion    

        public MibImportTasksProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\MibImportTask";
            // Registry cleanup is not declared, so the key at ProductLocationRegistryPath is not
            // listed for deletion.
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the field itself, not a copy.
            return _trashFiles;
        }

    }
}
