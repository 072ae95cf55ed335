/*
 * Declares trash-file and empty-folder cleanup for one platform product located through its
 * registry path. It hands the inherited logic a single wildcard entry kept in an instance field.
 * GetTrashFilesList returns that same list object on every call, so changes made through the
 * returned reference persist for this instance.
 */
using System.Collections.Generic;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class DataConnectorProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.DataConnectorProductRemover";
        public static string PackageNameFraction = "brareza_dataconnector_";
        #endregion

        #region Members
        /// <summary>
        /// The field initializer builds this list once per instance, before the constructor body
        /// runs. The field is protected, so subclasses can read it and change it.
        /// </summary>
        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                                {
                                                                    new TrashFileDefinition()
                                                                        {
                                                                            // The wildcard matches every dll whose name starts
                                                                            // with brareza in this subfolder only, for example
                                                                            // brareza.data.dll.
                                                                            RootPath = "DataProcessingAssembly",
                                                                            DeletePath ="brareza*.dll",
                                                                            Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                                        },        
                                                                };
        #endregion    

        public DataConnectorProductRemover()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\DataConnector";
            // Registry cleanup is not among the declared flags, and GetRegistryToDeleteList is not
            // overridden in this class.
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup;
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Hands out the field itself rather than a copy.
            return _trashFiles;
        }

    }
}
