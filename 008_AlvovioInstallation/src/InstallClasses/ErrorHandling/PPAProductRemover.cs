/*
 * Supplies a six-entry trash-file list for one platform product located through a registry path,
 * with trash-file and empty-folder cleanup declared. Entries reach into the product root and,
 * through ..\ paths, into sibling folders beside it. The list is built afresh on each call.
 */
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class PPAProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.PPAProductRemover";
        public static string PackageNameFraction = "brareza_ppaagentsolution_";
        #endregion

        public PPAProductRemover()
        {
            // Relative entries in GetTrashFilesList, including those that climb with ..\, start
            // from the product root. For example, with a root of D:\App\Main, ..\Pluggable
            // Protocols Agent means D:\App\Pluggable Protocols Agent.
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\PpaAgentSolution";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // In order, the list holds a config wildcard, a full-content folder, three exact files
            // in ..\Setup Files\CMClient, and finally a ..\Setup Files entry. That last entry has
            // no DeletePath and the plain relative type, and the parent folder comes after the
            // files inside it.
            return new List<TrashFileDefinition>()
                       {   // needed for ppafilteragent.exe version update
                           new TrashFileDefinition()
                               {
                                   // Matches files in Config whose names start with ppa and end in
                                   // .config, for example ppafilteragent.exe.config.
                                   RootPath = "Config",
                                   DeletePath ="ppa*.config",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath = @"..\Pluggable Protocols Agent",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelativeFullContent
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath = @"..\Setup Files\CMClient",
                                   DeletePath = "CMClientInstallHelper.exe", 
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath = @"..\Setup Files\CMClient",
                                   DeletePath = "InstallCM.bat",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath = @"..\Setup Files\CMClient",
                                   DeletePath = "RedistInstallScript.vbs",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                               {
                                   RootPath = @"..\Setup Files",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                       };
        }
    }
}
