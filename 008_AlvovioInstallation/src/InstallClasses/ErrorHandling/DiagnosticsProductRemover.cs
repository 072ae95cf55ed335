/*
 * Declares trash-file and empty-folder cleanup for one platform product. It returns a fixed
 * two-entry list of settings files that sit directly in the product root. The list lives in an
 * instance field, and GetTrashFilesList returns that same object each time.
 */
using System.Collections.Generic;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class DiagnosticsProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.DiagnosticsProductRemover";
        public static string PackageNameFraction = "brareza_diagnostics_";
        #endregion

        #region Members
        /// <summary>
        /// There are two entries: an exact file name and a pattern that adds anything after a
        /// further dot. Together they cover logview_settings.xml and copies such as
        /// logview_settings.xml.bak in the same folder.
        /// </summary>
        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                                {
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            // No RootPath is set, so this entry points at the
                                                                            // product root itself rather than a subfolder.
                                                                            DeletePath ="logview_settings.xml",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                                        },
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            DeletePath ="logview_settings.xml.*",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                                        },
                                                                };
        #endregion    

        public DiagnosticsProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\Diagnostics";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the field itself, not a copy.
            return _trashFiles;
        }
    }
}
