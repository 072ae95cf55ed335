/*
 * Declares trash-file and empty-folder cleanup for one platform product located through its
 * registry path. It returns one entry, rebuilt on each call, for provider files under the product
 * root.
 */
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class SoftwareManagementProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.SoftwareManagementProductRemover";
        public static string PackageNameFraction = "brareza_softwaremanagement_";
        #endregion

        public SoftwareManagementProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\SoftwareManagement";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return new List<TrashFileDefinition>()
                       {
                           new TrashFileDefinition()
                               {
                                   // The folder segment is wildcards separated by four hyphens, so
                                   // it fits subfolder names with at least four hyphens, such as a
                                   // GUID-formatted name. For example,
                                   // Providers\AD3F-1-2-3-4\x.srm fits the pattern.
                                   RootPath = "Providers",
                                   DeletePath ="*-*-*-*-*\\*.srm",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                       };
        }
    }
}
