/*
 * Declares trash-file and empty-folder cleanup for one product found through its registry path. It
 * returns one wildcard entry, rebuilt on each call, for XML files in Web\UIData under the product
 * root.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class RTCIProductRemover : ProductRemover
    {
        #region Const Definition
        public static Guid ProducGuid = new Guid("7C25898D-7983-4F0A-8233-8B6D96B82B9D");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.RTCIProductRemover";
        public static string PackageNameFraction = "brareza_rtci_";
        #endregion

        public RTCIProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\RTCI";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        #region Trash files cleanup
        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return new List<TrashFileDefinition>()
                       {
                           new TrashFileDefinition()
                               {
                                   // RTSMProductRemover targets the same folder name with *.bak,
                                   // each against its own product root. For example,
                                   // Web\UIData\a.xml matches here and Web\UIData\a.bak does not.
                                   RootPath = "Web\\UIData",
                                   DeletePath ="*.xml",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                       };
        }
        #endregion
    }
}
