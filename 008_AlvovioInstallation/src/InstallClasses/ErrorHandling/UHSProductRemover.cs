/*
 * Handles leftovers of a help product installed in a folder beside the main install directory. It
 * removes three whole content folders, log files, a zip archive and one registry key, and after
 * uninstall it repairs an installed documentation package. GetInstallationPath derives the product
 * root from the InstallDir setting instead of a registry path. CompletePackageUninstall searches
 * installed platform products for a package whose file name starts with
 * DocumentationProductInstaller's prefix. If it finds one, it deletes the index pages reachable
 * from the product root, repairs that package, and then runs the inherited completion step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Alvovio.Installation.Model;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// The two file lists are kept apart because only _trashFiles goes to the inherited cleanup
    /// through GetTrashFilesList. _delFiles is used only inside CompletePackageUninstall, and only
    /// when a documentation package is found.
    /// </summary>
    internal class UHSProductRemover : PlatformProductRemover
    {
        #region Const Definition

        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.UHSProductRemover";
        /// <summary>
        /// A lowercase prefix ending in an underscore, in the same form as the documentation prefix
        /// tested in CompletePackageUninstall.
        /// </summary>
        public static string PackageNameFraction = "alvovio_unifiedhelpsystem_";
        /// <summary>
        /// Parsed once when the type is initialized. This class declares no ProducGuid field of its
        /// own.
        /// </summary>
        public static Guid AlternateProducGuid = new Guid("11e7e748-bd28-47a9-8ad0-8a8f68513c65");
        #endregion

        #region Members

        /// <summary>
        /// readonly fixes only the reference. GetTrashFilesList returns this same list, so changes
        /// made through it persist for the instance.
        /// </summary>
        protected readonly List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
                                                    {
                                                        new TrashFileDefinition()
                                                            {
                                                                // Three entries take whole Content subfolders
                                                                // through the full-content type with no DeletePath.
                                                                // The *.log entry without RootPath covers the
                                                                // product root itself, and a second *.log entry
                                                                // covers logs. The lowercase content entry reaches
                                                                // the same folder as Content on a case-insensitive
                                                                // file system such as NTFS by default.
                                                                RootPath =@"Content\ITMS8.0",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelativeFullContent
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Content\ITMS8.1",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelativeFullContent
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"Content\xslt",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelativeFullContent
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                DeletePath = "*.log",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath = "logs",
                                                                DeletePath = "*.log",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                          new TrashFileDefinition()
                                                            {
                                                                RootPath = "content",
                                                                DeletePath = "xslt.zip",
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                    };
        /// <summary>
        /// Each entry climbs one level out of the product root into a sibling Documentation\Web
        /// folder. The eleven language folders and the file name mirror
        /// DocumentationProductInstaller._delFiles, so a folder added to one list is not picked up
        /// by the other.
        /// </summary>
        protected readonly List<TrashFileDefinition> _delFiles = new List<TrashFileDefinition>()
                                                    {
                                                        new TrashFileDefinition()
                                                            {
                                                                // With a product root of D:\App\SMPHelp, this entry
                                                                // resolves to D:\App\Documentation\Web\de\index.htm.
                                                                RootPath =@"..\Documentation\Web\de",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\en",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\es",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\fr",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\it",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\ja",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\ko",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\pt",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\ru",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\zh-CHS",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                        new TrashFileDefinition()
                                                            {
                                                                RootPath =@"..\Documentation\Web\zh-Hant",
                                                                DeletePath ="index.htm", 
                                                                Type = TrashFileDefinition.FilePathType.kProductRootRelative
                                                            },
                                                    };
    
    #endregion    

        public UHSProductRemover()
        {
            // No ProductLocationRegistryPath is set; the location comes from the
            // GetInstallationPath override instead. This is the only remover here that declares
            // trash-file, empty-folder and registry cleanup together.
            this.SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup | SupportedOperations.kRegistryCleanup;
        }

        #region Registry Keys/value cleanup
        /// <summary>
        /// Deletes the UHSPort key, which holds the help system's port setting, under
        /// HKLM\SOFTWARE\Brareza.
        /// </summary>
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   // Path is the parent and Name the child. Because RegType is
                                   // kKey, the entry names the UHSPort key itself rather than a
                                   // value inside it.
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = @"UHSPort"
                               }
                       };
        }
        #endregion

        #region Uninstallation files cleanup

        /// <summary>
        /// Resolves to the SMPHelp folder that sits beside the main install directory. For example,
        /// InstallDir C:\P\Brareza\Main gives C:\P\Brareza\SMPHelp. GetFullPath collapses the ..\
        /// segment.
        /// </summary>
        protected override string GetInstallationPath()
        {
            // If the InstallDir setting is null, Path.Combine throws ArgumentNullException, and a
            // value of another type makes the string cast throw InvalidCastException. A relative
            // InstallDir is resolved by GetFullPath against the process's current directory.
            return Path.GetFullPath(Path.Combine((string)SimRegistry.GetSimSetting(SimSetting.InstallDir), @"..\SMPHelp"));
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the readonly field itself.
            return _trashFiles;
        }

        /// <summary>
        /// Remove special product's files leftovers after uninstallation
        /// </summary>
        internal override void CompletePackageUninstall(Product product, System.Action<Package, bool, string> packageProcessor)
        {
            //check whether an installed documentation package exists
            ProductFilter installedProductsFilter = ProductSelectionManager.CreateFilterForInstalledProducts(false, InstallState.kInstalled);
            // Stays null unless a matching package is found. The null check after the loops
            // decides whether any documentation work is done.
            Package thePackage = null;
            // Every product from the filter is visited, and each one is also checked for
            // IsPlatform and kInstalled inside the loop.
            foreach (Product p in installedProductsFilter.AfterAllFilters.Values)
            {
                //look for installed platform product
                if (p.IsPlatform && p.InstallState == InstallState.kInstalled)
                {
                    //looks for package there
                    foreach (IProductComponentBase pc in p.ProductComponents)
                    {
                        // Components that are not ProductComponentPackage give null from the as
                        // cast and are skipped.
                        ProductComponentPackage pcp = pc as ProductComponentPackage;
                        // ToLowerInvariant makes the prefix test ignore the file name's letter
                        // case. The literal equals
                        // DocumentationProductInstaller.PackageNameFraction.
                        if (pcp != null && pcp.GetEntity().FileName.ToLowerInvariant().StartsWith("brareza_documentation_"))
                        {
                            thePackage = pcp.GetEntity();
                            // Leaves only the component loop; the product loop goes on. If several
                            // installed platform products carry such a package, the one found last
                            // is kept.
                            break;
                        }
                    }
                }
            }
            //if documentation package is installed - repair it to restore its files removed by uninstall
            if (thePackage!=null)
            {
                // Without a ProductPath the relative entries have no root to resolve against.
                // Deletion is skipped, but the repair below still runs.
                if (!string.IsNullOrEmpty(ProductPath))
                {
                    // Deleting first means the index pages exist afterwards only if RepairPackage
                    // writes them back.
                    DeleteFiles(_delFiles);
                }
                // Passes the caller's packageProcessor on unchanged.
                RepairPackage(thePackage, packageProcessor);
            }
            // The inherited completion runs whether or not a package was found, after any repair.
            // It receives the product being uninstalled, not the documentation product.
            base.CompletePackageUninstall(product, packageProcessor);
        }

        #endregion
    }
}
