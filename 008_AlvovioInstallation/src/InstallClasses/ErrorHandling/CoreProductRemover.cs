/*
 * Describes the cleanup left behind by the core platform package. The factory picks this remover
 * when a package name starts with "brareza_ns_" and creates it from RemoverType by reflection. The
 * constructor sets the registry location and the cleanup kinds that are enabled. The three
 * overrides then supply the actual trash files, registry keys and services, all built from inline
 * data.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class CoreProductRemover : PlatformProductRemover
    {
        /// <summary>
        /// Must equal the full namespace-qualified name of this class, because the factory resolves
        /// it with Type.GetType. If the class is renamed or moved to another namespace and this
        /// string is not updated, the lookup returns null and no remover is created.
        /// </summary>
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.CoreProductRemover";
        /// <summary>
        /// Lower-case prefix that the factory compares against the lower-cased package name, so a
        /// package named like "Brareza_NS_Core.msi" selects this remover.
        /// </summary>
        public static string PackageNameFraction = "brareza_ns_";

        /// <summary>
        /// The first four entries use absolute roots written with the %PROGRAMDATA% variable plus
        /// wildcard patterns. Two of those patterns ("brareza*\\brareza*" and "alvovio*\\alvovio*")
        /// also put a wildcard in the folder part. The remaining entries are named files under
        /// folders such as "bin", "web" and "web\\includes", given relative to the product root.
        /// </summary>
        protected List<TrashFileDefinition> _trashFiles = new List<TrashFileDefinition>()
            {                
                new TrashFileDefinition() 
                { 
                    RootPath ="%PROGRAMDATA%\\Alvovio\\SMP\\KMS", DeletePath="*.kms",  
                    Type=TrashFileDefinition.FilePathType.kAbsolute 
                },
                new TrashFileDefinition() 
                { 
                    RootPath ="%PROGRAMDATA%\\Alvovio\\SMP\\settings", DeletePath="coresettings*",  
                    Type=TrashFileDefinition.FilePathType.kAbsolute 
                },
                new TrashFileDefinition() 
                { 
                    RootPath ="%PROGRAMDATA%\\Alvovio\\SMP\\dal",
                    DeletePath="brareza*\\brareza*",  
                    Type=TrashFileDefinition.FilePathType.kAbsolute 
                },
                new TrashFileDefinition() 
                { 
                    RootPath ="%PROGRAMDATA%\\Alvovio\\SMP\\dal",
                    DeletePath="alvovio*\\alvovio*",  
                    Type=TrashFileDefinition.FilePathType.kAbsolute 
                },
                new TrashFileDefinition() 
                { 
                    RootPath = "bin", DeletePath="drivers.manifest.txt", Type=TrashFileDefinition.FilePathType.kProductRootRelative 
                },
                new TrashFileDefinition()
                { 
                    RootPath="bin", DeletePath="AeXSVC.InstallLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative },
                new TrashFileDefinition()
                { 
                    RootPath="bin", DeletePath="Brareza.NS.Setup.InstallLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative 
                },
                new TrashFileDefinition() 
                { 
                    RootPath="bin", DeletePath="BrarezaSupportService.InstallLog", Type=TrashFileDefinition.FilePathType.kProductRootRelative 
                },
                new TrashFileDefinition() 
                { 
                    RootPath="web", DeletePath="AIM_Temp_Web.config", Type=TrashFileDefinition.FilePathType.kProductRootRelative 
                },
                new TrashFileDefinition() 
                { 
                    RootPath="web\\includes", DeletePath="web.config", 
                    Type=TrashFileDefinition.FilePathType.kProductRootRelative 
                }
            };

        public CoreProductRemover()
        {
            //Default settings
            ProductLocationRegistryPath = @"SOFTWARE\Brareza\eXpress\Notification Server";
            ProductLocationRegistryValue = "InstallPath";
            // The four flags are combined bitwise. Unlike TSProductRemover, this set includes
            // kServicesCleanup, which goes with the services list this class overrides.
            SuportedOperations = SupportedOperations.kTrashFilesCleanup | SupportedOperations.kEmptyFoldersCleanup
                                | SupportedOperations.kRegistryCleanup | SupportedOperations.kServicesCleanup;
        }

        /// <summary>
        /// Each entry removes a whole key under HKLM\SOFTWARE\Brareza.
        /// </summary>
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            // A new list is built on every call, so a caller can change the result without
            // affecting later calls.
            return new List<RegistryDefinition>()
            {
                new RegistryDefinition() 
                { 
                    Hive = RegistryHive.LocalMachine, 
                    RegType = RegistryDefinition.Type.kKey, 
                    Path=@"SOFTWARE\Brareza", Name="Agent for UNIX, Linux and Mac" 
                },
                 new RegistryDefinition() 
                { 
                    Hive = RegistryHive.LocalMachine, 
                    RegType = RegistryDefinition.Type.kKey, 
                    Path=@"SOFTWARE\Brareza", Name="NS Agent Site" 
                },  
                new RegistryDefinition() 
                { 
                    Hive = RegistryHive.LocalMachine, 
                    RegType = RegistryDefinition.Type.kKey, 
                    Path=@"SOFTWARE\Brareza", Name="Group Communications" 
                }  
            };
        }

        protected override IEnumerable<string> GetServicesToDeleteList()
        {
            return new List<string>()
            {
                "AeXIRMSvc"
            };
        }

        protected override IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Returns the instance field itself rather than a copy, so any change a caller makes
            // to the list stays on this remover.
            return _trashFiles;
        }
    }
}
