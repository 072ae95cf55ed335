/*
 * Supplies registry cleanup for one platform product. The constructor declares registry cleanup as
 * the only supported operation, and GetRegistryToDeleteList builds a new one-entry key list on
 * each call for the inherited removal logic. No product location path, file list or service list
 * is set here.
 */
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal class ASDKProductRemover : PlatformProductRemover
    {
        #region Const Definition
        public static string RemoverType = "Alvovio.Installation.InstallClasses.ErrorHandling.ASDKProductRemover";
        /// <summary>
        /// The prefix is lowercase and ends in an underscore, so it reads as the start of a package
        /// file name rather than a whole name.
        /// </summary>
        public static string PackageNameFraction = "alvovio_asdkservercombine_";

        #endregion
        public ASDKProductRemover()
        {
            this.SuportedOperations = SupportedOperations.kRegistryCleanup;
        }

        /// <summary>
        /// Deletes the whole HKLM\SOFTWARE\Brareza\ASDK key together with its subkeys.
        /// </summary>
        protected override IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new List<RegistryDefinition>()
                       {
                           new RegistryDefinition()
                               {
                                   Hive = RegistryHive.LocalMachine,
                                   RegType = RegistryDefinition.Type.kKey,
                                   Path = @"SOFTWARE\Brareza",
                                   Name = "ASDK"
                               }
                       };
        }
    }
}
