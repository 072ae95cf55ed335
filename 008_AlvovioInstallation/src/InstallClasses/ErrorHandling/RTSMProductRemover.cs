/*
 * Declares trash-file and empty-folder cleanup for one product found through its registry path. It
 * returns one wildcard entry, rebuilt on each call, for backup files in Web\UIData under the
 * product root.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class RTSMProductRemover : ProductRemover
    {
        #region Const Definition
        public static Guid ProducGuid = new Guid("B2CF75A5-C442-4945-A979-1EAFDD182A76");
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.RTSMProductRemover";
        public static string PackageNameFraction = "brareza_rtsm_";
        #endregion

        public RTSMProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\RTSM";
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        #region Trash files cleanup
        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            return new List<TrashFileDefinition>()
                       {
                           new TrashFileDefinition()
                               {
                                   // Uses the same folder name as RTCIProductRemover but with
                                   // *.bak. For example, Web\UIData\a.bak matches here and
                                   // Web\UIData\a.xml is left to the other remover's pattern.
                                   RootPath = "Web\\UIData",
                                   DeletePath ="*.bak",
                                   Type = TrashFileDefinition.FilePathType.kProductRootRelative
                               },
                       };
        }
        #endregion
    }
}
