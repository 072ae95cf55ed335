/*
 * Clears the per-language index.htm pages of one documentation product before its package is
 * installed, then lets the inherited pre-install step run. The constructor points the product
 * location at a registry path and a value name. It declares no cleanup kinds, so the work happens
 * in the PerformPackagePreInstall override rather than through a GetTrashFilesList override. The
 * eleven-entry file list is a readonly instance field used by every call on the same instance.
 */
using System.Collections.Generic;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class DocumentationProductInstaller : PlatformProductRemover
    {
        #region Const Definition
        /// <summary>
        /// Equals this class's namespace-qualified name.
        /// </summary>
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.DocumentationProductInstaller";
        /// <summary>
        /// UHSProductRemover looks for an installed documentation package by testing a lowercased
        /// file name with StartsWith against this same text. A change here must be matched in that
        /// literal, or the search there stops finding the package.
        /// </summary>
        public static string PackageNameFraction = "brareza_documentation_";
        #region Members

        /// <summary>
        /// readonly fixes only the reference; entries can still be added or removed through the
        /// list. Each entry is one language folder under Web, and every entry names the same
        /// index.htm file.
        /// </summary>
        protected readonly List<TrashFileDefinition> _delFiles = new List<TrashFileDefinition>()
                                                    {
                                                        new TrashFileDefinition()
                                                            {
                                                                // Paths are relative to the product root. For
                                                                // example, with a root of D:\Docs this entry targets
                                                                // D:\Docs\Web\de\index.htm.
                                                                RootPath =@"Web\de",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\en",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\es",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\fr",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\it",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\ja",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\ko",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\pt",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\ru",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\zh-CHS",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Web\zh-Hant",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                    };
    
        #endregion    

        /// <summary>
        /// The constructor only sets inherited configuration. The file list has already been built
        /// by its field initializer when the body runs.
        /// </summary>
        public DocumentationProductInstaller()
        {
            this.ProductLocationRegistryPath = @"SOFTWARE\Brareza\Documentation";
            // Unlike the other removers listed alongside it, this one names the registry value
            // that holds the directory, and not only the key path.
            this.ProductLocationRegistryValue = "ProductInstallDir";
            // kNone leaves every cleanup kind undeclared. The deletion in PerformPackagePreInstall
            // does not depend on these flags, because it calls DeleteFiles directly.
            this.SuportedOperations = SupportedOperations.kNone;
        }

        #region Uninstallation files cleanup
        /// <summary>
        /// Runs as the package's pre-install step. Any deletion happens first, then the inherited
        /// pre-install.
        /// </summary>
        internal override void PerformPackagePreInstall()
        {
            // A null or empty ProductPath leaves no root to resolve the relative entries against.
            // In that case deletion is skipped and only the inherited pre-install runs.
            if (!string.IsNullOrEmpty(ProductPath))
            {
                // Runs before the base call, so the inherited pre-install step starts with these
                // files already gone.
                DeleteFiles(_delFiles);
            } 
            // Reached on both branches of the check above, unless DeleteFiles throws.
            base.PerformPackagePreInstall();
        }
        #endregion
    #endregion
    }
}
