/*
 * Declares trash-file cleanup for one product located through its registry path and returns two
 * exact file entries, rebuilt on each call. Empty-folder cleanup is not declared here.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.Model;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class SoftwareManagementSolutionProductRemover : ProductRemover
    {
        #region Const Definition
        /// <summary>
        /// A fixed identifier, parsed once when the type is initialized.
        /// </summary>
        public static Guid ProducGuid = new Guid("AD3F5980-D9E9-11D3-A318-0008C7A09198");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.SoftwareManagementSolutionProductRemover";
        public static string PackageNameFraction = "brareza_softwaremanagementsolution_";
        #endregion

        public SoftwareManagementSolutionProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\SoftwareManagementSolution";
            // Empty-folder cleanup is not among the flags, unlike most of the removers here that
            // declare trash-file cleanup.
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup;
        }

        #region Trash files cleanup
        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return new List<TrashFileDefinition>()
                       {
                           new TrashFileDefinition()
                               {
                                   // Each entry names one file in a folder under the product root,
                                   // with no wildcard: a stylesheet in SoftwarePortal\Web2\app and
                                   // a web.config in web\include.
                                   RootPath = "SoftwarePortal\\Web2\\app",
                                   DeletePath ="brand.css",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                           new TrashFileDefinition()
                           {
                                RootPath = "web\\include",
                                DeletePath ="web.config",
                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                            }
                       };
        }
        #endregion
    }
}
