/*
 * Locates and starts an external upgrade wizard, and prepares the caller's product selection for
 * it. LaunchUpgradeWizard builds the wizard path from the InstallDir value of a registry key under
 * HKLM, starts the wizard with the given command line and tries to bring it to the front.
 * SaveSelectedProductsThenReplaceWithUpgradeProduct saves the non-upgrade products to a context
 * execution file, then empties the passed collection in place and leaves at most the latest
 * migration product in it.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xaml;
using System.Globalization;
using Microsoft.Win32;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Context;

namespace Alvovio.Installation
{
    internal class MajorUpgrade
    {
        /// <summary>
        /// Returns the started process. It returns null, after only logging an error, when the
        /// registry key or its InstallDir value is missing. A start failure is logged, shown in a
        /// dialog and rethrown.
        /// </summary>
        public static Process LaunchUpgradeWizard(string commandLine)
        {
            RegistryKey hklmSubkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Brareza\\NS Upgrade");
            if (hklmSubkey != null)
            {
                object value = hklmSubkey.GetValue("InstallDir");
                if (value != null)
                {
                    string wizardPath = value.ToString();
                    // Adds a separator only when it is missing, so both "C:\Tools" and "C:\Tools\"
                    // give "C:\Tools\NSUpgradeWizard.exe".
                    if (!wizardPath.EndsWith(@"\"))
                        wizardPath += @"\";
                    wizardPath += "NSUpgradeWizard.exe";

                    LogActivity.ReportInfo (String.Format ("Launching migration wizard: {0} {1}", wizardPath, commandLine));

                    Process toReturn;
                    try
                    {
                        toReturn = Process.Start(wizardPath, commandLine);
                        //bring the wizard to the front
                        NativeMethods.SetForegroundWindow(toReturn.Handle);
                    }
                    catch (Exception e)
                    {
                        LogActivity.ReportException("Cannot run the Migration Wizard; upgrade cannot continue.", e);
                        InstallClasses.Utils.Utils.ShowErrorDialog(String.Format(CultureInfo.CurrentCulture, UIStrings.Exception_Running_Upgrade_Wizard, e.Message), e.ToString(), null);
                        // Rethrowing keeps the original stack trace, so callers still see the
                        // failure after the user has seen the dialog.
                        throw;
                    }

                    return toReturn;
                }
                else
                    LogActivity.ReportError ("Unable to find the expected InstallDir value in reg key HKLM\\software\\brareza\\ns upgrade. Cannot launch the migration wizard.");
            }
            else
                LogActivity.ReportError("Unable to find or open reg key HKLM software\\brareza\\ns upgrade. Cannot launch the migration wizard.");
            return null;
        }

        /// <summary>
        /// Saves all selected products except upgrade products, then replaces
        /// the list with the latest migration product.
        /// </summary>
        /// <param name="componentsList"></param>
        public static void SaveSelectedProductsThenReplaceWithUpgradeProduct(ProductsCollection componentsList)
        {

            ProductsCollection noUpgradeProductsList = new ProductsCollection(ProductsTree.ReturnMode.Normal);
            foreach (Alvovio.Installation.Xml.Product p in componentsList)
            {
                if (p.ProductType != Xml.ProductType.UpgradeProduct)
                    noUpgradeProductsList.Add(p);
            }
            // Saved first, because the caller's collection is emptied in place below and the
            // selection would otherwise be lost.
            SimContextExecution.CreateContextExecFile(noUpgradeProductsList);

            componentsList.Clear();           

            //add the appropriate Upgrade product to wizard for completion of upgrade
            Alvovio.Installation.Xml.Product migrationProd = SimApplicationContext.Current.ProductListingManager.GetLatestMigrationProduct();
            // When no migration product is found, the caller's collection is left empty.
            if (migrationProd != null)
                componentsList.Add(migrationProd);

        }
    }

}
