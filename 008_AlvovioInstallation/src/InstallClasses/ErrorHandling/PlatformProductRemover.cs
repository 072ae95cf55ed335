/*
 * Holds repair helpers shared by removers of the platform product. RepairPlatform searches a
 * product's components for the "brareza_ns_" package and passes it to RepairPackage. RepairPackage
 * runs the caller-supplied packageProcessor with fixed Windows Installer properties and logs any
 * failure instead of rethrowing.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Alvovio.Installation.PlatformInterface;
using LogActivity = Alvovio.Installation.Logging.LogActivity;
using Xml = Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    internal abstract class PlatformProductRemover : ProductRemover
    {
        /// <summary>
        /// Key under which the factory registers the platform removers, CoreProductRemover and
        /// TSProductRemover among them.
        /// </summary>
        public static Guid ProducGuid = new Guid("D0E33520-C160-11D2-8612-00104B74A9DF");

        protected static void RepairPackage(Xml.Package package, Action<Xml.Package, bool, string> packageProcessor)
        {
            try
            {
                // REBOOT=ReallySuppress stops Windows Installer from rebooting, and
                // REINSTALLMODE=p reinstalls only files that are missing. The whole string is
                // passed to packageProcessor unchanged.
                packageProcessor.Invoke(package, true, "REBOOT=ReallySuppress REINSTALLMODE=p RUNBYAIM=1");
            }
            catch (MsiErrorException ex)
            {
                // Neither catch rethrows, so a failed repair is only logged and the caller
                // continues with its next step.
                LogActivity.ReportError(
                    string.Format("Failed to repair package {0}. msiexec.exe return code: {1}; {2}",
                    package.FileName, ex.ErrorCode, ex.Error));
            }
            catch (Exception ex)
            {
                LogActivity.ReportError(
                    string.Format("Failed to repair package {0}. Error: {1};", package.FileName, ex));
            }
        }

        /// <summary>
        /// Repairs only the first package component whose file name starts with "brareza_ns_",
        /// case-insensitively; if none exists nothing happens.
        /// </summary>
        protected static void RepairPlatform(Xml.Product product, Action<Xml.Package, bool, string> packageProcessor)
        {
            Xml.Package platformPackage = null;
            foreach (Xml.IProductComponentBase item in product.ProductComponents)
            {
                var component = item as Xml.ProductComponentPackage;
                if (component != null)
                {
                    // The literal is the same prefix as CoreProductRemover.PackageNameFraction and
                    // is already lower-case, so only the file name needs lower-casing.
                    if (component.GetEntity().FileName.ToLowerInvariant().StartsWith("brareza_ns_"))
                    {
                        platformPackage = component.GetEntity();
                        break;
                    }
                }
            }
            if (platformPackage != null)
            {
                RepairPackage(platformPackage, packageProcessor);
            }
        }
    }
}
