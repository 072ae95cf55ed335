/*
 * Builds the summary text for each wizard flow: uninstall, backup or restore, repair, settings,
 * database and NS configuration, install and package creation. Each public Prepare method reads
 * the current wizard and application context and collects labelled groups of strings. It passes
 * each group to AddSummaryInfo, which appends HTML (a bold title, then a bulleted list or an
 * inline value) to a per-call builder that the method returns as a string. AddSummaryInfo also
 * appends a plain-text copy, one CRLF-led line per entry, to the caller's summaryItems builder,
 * which keeps growing across calls. Helpers flatten nested products into ordered product and
 * package lists, and SIMEncryptHtml rewrites directory separators for Japanese and Korean
 * cultures. IsAppPoolSettingsValid separately checks one IIS application pool through reflection
 * and warns the user when it is stopped or set up differently from what the platform version
 * needs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Web.Services;
using Alvovio.Installation.Context;
using Summary = Brareza.NS.StandardItems.Backup.Common.ProviderContent.Summary;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using System.Collections.Generic;
using Alvovio.Installation.Xml;
using Microsoft.Win32;
using Utils = Alvovio.Installation.InstallClasses.Utils.Utils;

namespace Alvovio.Installation.Model
{
    /// <summary>
    /// Only static members and constants, so the class holds no state between calls; all inputs
    /// come from SimWizardContext.Current and SimApplicationContext.Current at the time of each
    /// call.
    /// </summary>
    internal class SummaryManager
    {

        // Application pool settings.
        private const string classicAppPool = "Classic .NET AppPool";
        private const string smpAppPool = "SMP Server AppPool";
        /// <summary>
        /// The 35/45 constants work in pairs with the two pool names. IsAppPoolSettingsValid picks
        /// one side by comparing the platform version with 7.6, then matches each value as a
        /// substring of the pool's ManagedRuntimeVersion or ManagedPipelineMode.
        /// </summary>
        private const string netFramework35 = "v2.0";
        private const string netFramework45 = "v4.0";
        private const string managedPipeline35 = "Classic";
        private const string managedPipeline45 = "Integrated";

        #region Prepare Content
        /// <summary>
        /// Lists the products that DependencyWalker returns for the queued uninstall components
        /// under a single heading, each shown by name and version.
        /// </summary>
        internal static string PrepareContentForUninstall(ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();
            ProductsCollection componentsToUninstall;

            List<Product> uninstallProduct = DependencyWalker.BuildComponentsToUninstallList(SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Values.ToList(), out componentsToUninstall);

            AddSummaryInfo(documentText, UIStrings.Uninstall_Components, uninstallProduct.Select(p => { return p.NameAndVersion; }), ref summaryItems);
            return documentText.ToString();
        }
        /// <summary>
        /// The backup flag picks between two layouts. Backup lists every selected content
        /// description as one flat group. Restore writes one block per provider, made of a provider
        /// line, the untitled summary values and then one group per titled summary.
        /// </summary>
        internal static string PrepareContentForBackupRestore(bool backup, ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();
            if (backup)
            {
                // Descriptions from all recovery selections are merged in selection order, so the
                // backup summary has a single heading however many providers are selected.
                List<string> list = new List<string>();
                foreach (RecoveryContentSelection recoveryContentSelection in SimWizardContext.Current.InstallManager.RecoveryContent)
                {
                    list.AddRange(recoveryContentSelection.ContentList.Select(x => x.ContentData.ContentDescription));
                }
                AddSummaryInfo(documentText, UIStrings.Backup_Content, list, ref summaryItems);
            }
            else
            {
                foreach (RecoveryContentSelection recoveryContentSelection in SimWizardContext.Current.InstallManager.RecoveryContent)
                {
                    // This overload writes only to the HTML, ending with two line breaks, so the
                    // provider name does not appear in summaryItems.
                    AddSummaryInfoDelimeted(documentText, UIStrings.Restore_Content, recoveryContentSelection.ProviderName, ref summaryItems);

                    // Any() runs before [0] is read, so content with an empty ContentSummary is
                    // skipped rather than indexed. For content whose first summary is untitled,
                    // the values of all its summaries are flattened into one list.
                    var summaryItemswithoutHeader = recoveryContentSelection.ContentList.Where(x => x.ContentData.ContentSummary.Any() && String.IsNullOrEmpty(x.ContentData.ContentSummary[0].Title)).SelectMany(c => c.ContentData.ContentSummary.SelectMany(sum => sum.Values));
                    // An empty title writes an empty bold tag and no line break, so these values
                    // appear as a bare list directly under the provider line.
                    AddSummaryInfo(documentText, string.Empty, summaryItemswithoutHeader, ref summaryItems);

                    foreach (Content eachContent in recoveryContentSelection.ContentList)
                    {
                        foreach (Summary eachSummaryItem in eachContent.ContentData.ContentSummary)
                        {
                            // Only titled summaries get their own headed group here; untitled ones
                            // were already covered by the flattened list above.
                            if (!String.IsNullOrEmpty(eachSummaryItem.Title))
                            {
                                AddSummaryInfo(documentText, eachSummaryItem.Title, eachSummaryItem.Values, ref summaryItems);
                            }
                        }
                    }
                }
            }
            return documentText.ToString();
        }
        /// <summary>
        /// Repair summary with an optional database section, followed by the components being
        /// repaired under a heading that depends on the repair mode.
        /// </summary>
        internal static string PrepareContentForRepair(ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();

            // Database settings are shown only when they were changed and the mode is not a plain
            // MSI repair.
            if (SimWizardContext.Current.InstallManager.RepairParameters.DatabaseSettingsChanged && (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != RepairSelectionMode.kMSIRepair))
            {
                AddSummaryInfo(documentText, UIStrings.DB_Configuration, BuildDatabaseOptions(), ref summaryItems);
            }
            ProductsCollection componentsToRepair;
            // An MSI repair, or a switch to a new SQL server or database, rebuilds the list from
            // what is installed; otherwise the wizard's own ComponentsToRepair selection is shown.
            if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kMSIRepair || SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams))
            {
                componentsToRepair = DependencyWalker.BuildComponentSelectionFromInstalledList(false);
            }
            else
            {
                componentsToRepair = SimWizardContext.Current.InstallManager.ComponentsToRepair;
            }
            // Modes other than full and MSI repair keep this default heading.
            string componentsHeading = UIStrings.Configured_Components;
            switch (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode)
            {
                case RepairSelectionMode.kFullRepair:
                    {
                        componentsHeading = UIStrings.Repair_Configured_Components;
                    }; break;
                case RepairSelectionMode.kMSIRepair:
                    {
                        componentsHeading = UIStrings.Repair_Components;
                    }; break;
            }
            AddSummaryInfo(documentText, componentsHeading, componentsToRepair.ToList().Select(p => { return p.NameAndVersion; }), ref summaryItems);

            return documentText.ToString();
        }
        /// <summary>
        /// Settings repair shows the NS section followed by the database section. It passes false,
        /// so the list of reconfigured components is never added here.
        /// </summary>
        internal static string PrepareContentForSettingsRepair(ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();
            PrepareContentForNSConfig(documentText, ref summaryItems);
            PrepareContentForDBConfig(documentText, false, ref summaryItems);
            return documentText.ToString();
        }
        /// <summary>
        /// The reconfigured component list is added when reconfiguration is forced or when the SQL
        /// server or database is new compared with the preserved parameters.
        /// </summary>
        internal static string PrepareContentForDBConfig(ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();
            PrepareContentForDBConfig(documentText, SimWizardContext.Current.InstallManager.ConfigParams.ForceSolutionsReconfiguration || SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams), ref summaryItems);
            return documentText.ToString();
        }
        /// <summary>
        /// Writes the database group first, then the optional group of reconfigured components
        /// built from the installed list.
        /// </summary>
        private static void PrepareContentForDBConfig(StringBuilder summaryText, bool addReconfigStuff, ref StringBuilder summaryItems)
        {
            AddSummaryInfo(summaryText, UIStrings.DB_Configuration, BuildDatabaseOptions(), ref summaryItems);
            if (addReconfigStuff)
            {
                ProductsCollection reconfigList = DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig();
                AddSummaryInfo(summaryText, UIStrings.ReConfigured_Components, reconfigList.ToList().Select(p => { return p.NameAndVersion; }), ref summaryItems);
            }
        }
        internal static string PrepareContentForNSConfig(ref StringBuilder summaryItems)
        {
            StringBuilder documentText = new StringBuilder();
            PrepareContentForNSConfig(documentText, ref summaryItems);
            return documentText.ToString();
        }
        /// <summary>
        /// Writes an NS group with only the application identity, plus an email group when email
        /// configuration is on. The user names go through SIMEncryptHtml because they may contain a
        /// directory separator, as in a domain-qualified account.
        /// </summary>
        private static void PrepareContentForNSConfig(StringBuilder summaryText, ref StringBuilder summaryItems)
        {
            List<string> nsInformation = new List<string> { UIStrings.NS_App_Identity_Name + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.NsUserName)};
            // The heading template is filled with the skin's application server name.
            AddSummaryInfo(summaryText, string.Format(UIStrings.NS_Configuration, SimSkin.Current.AppServerName), nsInformation, ref summaryItems);

            if (SimWizardContext.Current.InstallManager.ConfigParams.ConfigEmail)
            {
                List<string> nsEmailInformation = new List<string> { UIStrings.NS_Email_ToAddress + " " + SimWizardContext.Current.InstallManager.ConfigParams.ToAddress, UIStrings.NS_Email_FromAddress + " " + SimWizardContext.Current.InstallManager.ConfigParams.FromAddress, UIStrings.NS_SMTP_Server + " " + SimWizardContext.Current.InstallManager.ConfigParams.SmtpServer };
                // The SMTP credentials line is added only when a user name was given, so anonymous
                // SMTP shows three email lines instead of four.
                if (SimWizardContext.Current.InstallManager.ConfigParams.SmtpUserName != string.Empty)
                {
                    nsEmailInformation.Add(UIStrings.NS_SMTP_Credentials + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.SmtpUserName));
                }
                AddSummaryInfo(summaryText, UIStrings.NS_Email_Configuration, nsEmailInformation, ref summaryItems);
            }
        }
        /// <summary>
        /// Install summary. It lists either products or packages, optionally sorted, then adds NS,
        /// email and database sections for a first platform install, ITA sections when those pages
        /// were shown, the install path and an upgrade notice.
        /// </summary>
        internal static string PrepareContentForInstall(bool showPackages, bool sortAlphabeticalOrder, ref StringBuilder summaryItems)
        {
            string packageCount;
            string productCount;
            List<Product> productList;
            List<Package> packageList;
            // Fills both lists and their count captions, even though only one list is displayed.
            InitializeProductsAndPackages(out productList, out packageList, out packageCount, out productCount);

            StringBuilder documentText = new StringBuilder();

            if (!showPackages)
            {
                if (sortAlphabeticalOrder)
                {
                    // OrderBy uses the default culture-sensitive string comparer; without sorting,
                    // the order is the depth-first walk from GetOrderedProdutsList.
                    productList = productList.OrderBy(x => x.NameAndVersion).ToList();
                }
                AddSummaryInfo(documentText, string.Format(UIStrings.Products_To_Be_Installed, productCount), productList.Select(p =>
                    {
                        string alreadyInstalled = string.Empty;
                        // UI-type products never get the marker. The marker markup becomes part of
                        // the item string, so it also goes into the plain-text summaryItems.
                        if (p.InstalledAndConfigured && p.ProductType != ProductType.UI)
                            alreadyInstalled = "<span style=\"color:blue\"> (" + UIStrings.Already_Installed + ")</span>";

                        return p.NameAndVersion + alreadyInstalled;
                    }), ref summaryItems);
            }
            else
            {
                if (sortAlphabeticalOrder)
                {
                    packageList = packageList.OrderBy(x => x.FileName).ToList();
                }
                AddSummaryInfo(documentText, string.Format(UIStrings.Install_Packages_For_Install, packageCount), packageList.Select(p =>
                    {
                        string alreadyInstalled = string.Empty;
                        // Any install state other than kNotInstalled counts as already installed.
                        if (SimApplicationContext.Current.ProductListingManager.PackageInstalled(p, null, false) != InstallState.kNotInstalled)
                            alreadyInstalled = "<span style=\"color:blue\"> (" + UIStrings.Already_Installed + ")</span>";

                        return p.FileName + alreadyInstalled;
                    }), ref summaryItems);
            }

            // Platform settings are shown only when the platform is not yet installed and
            // configured and the selection contains NS. Upgrades or installs without NS skip the
            // NS, email and database groups.
            if (!SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured && SimWizardContext.Current.InstallManager.ComponentsToInstall.ContainsNS)
            {
                // Unlike the NS-config summary, a first install also lists the website, host name
                // and SSL choice.
                List<string> nsInformation = new List<string> { 
                   UIStrings.NS_App_Identity_Name + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.NsUserName), 
                   UIStrings.NS_Website + " " + SimWizardContext.Current.InstallManager.ConfigParams.NsWebSite, 
                   UIStrings.NS_Fully_Qualified_Domain_Name + " " + SimWizardContext.Current.InstallManager.ConfigParams.NsWebSiteHost, 
                   UIStrings.Using_SSL + " " + (SimWizardContext.Current.InstallManager.ConfigParams.NsWebSiteSSL ? UIStrings.Yes : UIStrings.Answer_No)
                  };
                AddSummaryInfo(documentText, string.Format(UIStrings.NS_Configuration, SimSkin.Current.AppServerName), nsInformation, ref summaryItems);

                if (SimWizardContext.Current.InstallManager.ConfigParams.ConfigEmail)
                {
                    List<string> nsEmailInformation = new List<string> { UIStrings.NS_Email_ToAddress + " " + SimWizardContext.Current.InstallManager.ConfigParams.ToAddress, UIStrings.NS_Email_FromAddress + " " + SimWizardContext.Current.InstallManager.ConfigParams.FromAddress, UIStrings.NS_SMTP_Server + " " + SimWizardContext.Current.InstallManager.ConfigParams.SmtpServer };
                    if (SimWizardContext.Current.InstallManager.ConfigParams.SmtpUserName != string.Empty)
                    {
                        nsEmailInformation.Add(UIStrings.NS_SMTP_Credentials + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.SmtpUserName));
                    }
                    AddSummaryInfo(documentText, UIStrings.NS_Email_Configuration, nsEmailInformation, ref summaryItems);
                }

                AddSummaryInfo(documentText, UIStrings.DB_Configuration, BuildDatabaseOptions(), ref summaryItems);
            }

            // ITA Related changes
            if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped == false &&
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ShowITAConfigurationPages())
            {
                // ITA Related changes - ITA Analysis Server related configuration data
                List<string> itaAnalysisServerInformation = new List<string> { string.Format("{0}: {1}", UIStrings.ITAAnalysisServerName,  SimWizardContext.Current.InstallManager.ITAConfigParams.ITAAnalysisServerName) };

                // The existing-or-new choice is appended in parentheses, for example "Name: DbName
                // (use existing text)".
                string dbTextITAAnalysisServerDB = SimWizardContext.Current.InstallManager.ITAConfigParams.UseExistingITAAnalysisServerDatabase ? UIStrings.DB_Use_Existing : UIStrings.DB_Creating_New;
                itaAnalysisServerInformation.Add(string.Format("{0}: {1} ({2})",UIStrings.ITAAnalysisServerDBName,SimWizardContext.Current.InstallManager.ITAConfigParams.ITAAnalysisServerDatabaseName, dbTextITAAnalysisServerDB));

                AddSummaryInfo(documentText, string.Format("{0}:", UIStrings.ITAAnalysisServerConfiguration), itaAnalysisServerInformation, ref summaryItems);
                // ITA Related changes - ITA Report Server related configuration data
                List<string> itaReportServerInformation = new List<string> { string.Format("{0}: {1}", UIStrings.ITAReportServerURL, SimWizardContext.Current.InstallManager.ITAConfigParams.ITAReportServerName) };

                // The folder reuses the database existing/new strings for its wording.
                string folderText = SimWizardContext.Current.InstallManager.ITAConfigParams.UseExistingITAReportServerFolder ? UIStrings.DB_Use_Existing : UIStrings.DB_Creating_New;
                itaReportServerInformation.Add(string.Format("{0}: {1} ({2})", UIStrings.ITAReportFolderName, SimWizardContext.Current.InstallManager.ITAConfigParams.ITAReportFolderName, folderText));
                
                // Shows Windows authentication or stored credentials, depending on the report
                // server setting.
                string authText = SimWizardContext.Current.InstallManager.ITAConfigParams.ITAReportServerUseWindowsAuthentication ? UIStrings.UseWindowsAuthentication : UIStrings.UseStoredCredentials;
                itaReportServerInformation.Add(string.Format("{0}: {1}", UIStrings.ITAReportServerAuthenticationType, authText)); 

                string localizedText = SimWizardContext.Current.InstallManager.ITAConfigParams.LocalizeReportParamters ? UIStrings.Yes : UIStrings.Answer_No;
                itaReportServerInformation.Add(string.Format("{0}: {1}", UIStrings.ITALocalizeReportParameters, localizedText));
                AddSummaryInfo(documentText, string.Format("{0}:", UIStrings.ITAReportServerConfiguration), itaReportServerInformation, ref summaryItems);
            }

            // The string overload writes the title and the path inline, with no list and no
            // trailing break.
            AddSummaryInfo(documentText, UIStrings.Install_Destination, SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.InstallPath), ref summaryItems);
            
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CriticalSIMUpdate || SimWizardContext.Current.CurrentWizardMode == WizardMode.UpgradeSIM)
            {
                // An empty title and an empty list add an empty bold tag and an empty list to the
                // HTML, and one bare CRLF to the plain text, which spaces out the upgrade notice.
                AddSummaryInfo(documentText, string.Empty, new List<string>(), ref summaryItems);
                // The upgrade notice is a bold title with an empty value, filled with the skin's
                // application name.
                AddSummaryInfo(documentText, string.Format(UIStrings.Upgrade_AIM, SimSkin.Current.AppName), string.Empty, ref summaryItems);
            }

            return documentText.ToString();
        }
        /// <summary>
        /// Package-creation summary: products or packages, licenses when any are loaded, and the
        /// output path.
        /// </summary>
        internal static string PrepareContentForCreatePackage(bool showPackages, ref StringBuilder summaryItems)
        {
            string packageCount;
            string productCount;
            List<Product> productList;
            List<Package> packageList;
            InitializeProductsAndPackages(out productList, out packageList, out packageCount, out productCount);

            StringBuilder documentText = new StringBuilder();

            if (!showPackages)
            {
                AddSummaryInfo(documentText, string.Format(UIStrings.Products_Included_In_Package, productCount), productList.Select(p => { return p.NameAndVersion; }), ref summaryItems);
            }
            else
            {
                // Packages are shown here by NameAndVersion, while the install summary shows them
                // by FileName.
                AddSummaryInfo(documentText, string.Format(UIStrings.Install_Packages_For_Package, packageCount), packageList.Select(p => { return p.NameAndVersion; }), ref summaryItems);
            }

            // License groups appear only when at least one license is loaded. The file-name group
            // also needs the temp folder to exist and to contain license files, while effective
            // licensing is listed whenever the count is above zero.
            if (LicenseManager.Instance.Licenses.Count > 0)
            {
                if (Directory.Exists(LicenseManager.Instance.LocalLicenseTempPath))
                {
                    string[] licenseFiles = LicenseManager.GetLicenseFiles(LicenseManager.Instance.LocalLicenseTempPath);
                    if (licenseFiles.Length > 0)
                    {
                        // Path.GetFileName removes the folder part, so only bare file names are
                        // listed.
                        AddSummaryInfo(documentText, UIStrings.Licenses_Included_In_Package, licenseFiles.Select(Path.GetFileName), ref summaryItems);
                    }
                }
                AddSummaryInfo(documentText, UIStrings.Effective_Licensing_For_Products_In_Package, LicenseManager.Instance.Licenses.Values.Select(pl => { return pl.ToLocalizedString(true); }), ref summaryItems);
            }

            // Output
            AddSummaryInfo(documentText, UIStrings.Package_Output, SimWizardContext.Current.PackageBuildManager.PackagePath + SimWizardContext.Current.PackageBuildManager.PackageFilename, ref summaryItems);
            // The output line joins PackagePath and PackageFilename directly, so any separator
            // between them must already be part of PackagePath.
            return documentText.ToString();
        }
        #endregion

        #region Install Helper Methods
        /// <summary>
        /// Always returns four lines in this order: server name, authentication, database name with
        /// existing/new status, and timeout.
        /// </summary>
        private static IEnumerable<string> BuildDatabaseOptions()
        {
            List<string> dbInformtion = new List<string> { UIStrings.DB_Server_Name + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.SqlServerName) };

            // With Windows authentication no user name is shown; SQL login shows both the label
            // and the user name, each passed through SIMEncryptHtml.
            string dbAuthText = SimWizardContext.Current.InstallManager.ConfigParams.UseWindowsAuthentication ? UIStrings.DB_WindowsAuth : SIMEncryptHtml(UIStrings.DB_SQLServerLogin) + ", " + UIStrings.User_Name + " " + SIMEncryptHtml(SimWizardContext.Current.InstallManager.ConfigParams.SqlUserName);
            dbInformtion.Add(UIStrings.DB_Authentication_Type + " " + dbAuthText);

            string dbText = SimWizardContext.Current.InstallManager.ConfigParams.UseExisting ? UIStrings.DB_Use_Existing : UIStrings.DB_Creating_New;
            dbInformtion.Add(UIStrings.DB_Name + " " + SimWizardContext.Current.InstallManager.ConfigParams.DatabaseName + " (" + dbText + ")");

            // The timeout value is placed into the Seconds template, so units are worded by the
            // localized string.
            dbInformtion.Add(UIStrings.DB_Timeout + " " + string.Format(UIStrings.Seconds, SimWizardContext.Current.InstallManager.ConfigParams.DatabaseTimeout));
            return dbInformtion;
        }
        /// <summary>
        /// Both lists start empty and are filled from the same ComponentsToInstall collection, so
        /// the product and package counts describe the same selection.
        /// </summary>
        private static void InitializeProductsAndPackages(out List<Product> productList, out List<Package> packageList, out string packageCount, out string productCount)
        {
            ProductsCollection allComponentsToInstall = SimWizardContext.Current.InstallManager.ComponentsToInstall;

            productList = new List<Product>();
            packageList = new List<Package>();

            GetOrderedProdutsList(allComponentsToInstall, ref productList);
            GetOrderedPackageList(allComponentsToInstall, ref packageList);

            // The caption includes its own leading space and parentheses, for example "
            // (One_Package)" for 1 or " (Many_Packages with 3)" for 3, so heading templates can
            // append it directly.
            packageCount = String.Format(" ({0})", packageList.Count == 1 ? UIStrings.One_Package : string.Format(UIStrings.Many_Packages, packageList.Count));
            productCount = String.Format(" ({0})", productList.Count == 1 ? UIStrings.One_Product : string.Format(UIStrings.Many_Products, productList.Count));
        }
        /// <summary>
        /// Depth-first pre-order walk: each product is added before its nested product components.
        /// Example: A containing B, and B containing C, gives A, B, C. A product already in the
        /// list is not added again, but its children are still walked.
        /// </summary>
        private static void GetOrderedProdutsList(IEnumerable<Product> allCompsToInstall, ref List<Product> productList)
        {
            foreach (Product eachProduct in allCompsToInstall)
            {
                // Null entries, whether top-level or returned by GetEntity, are skipped without
                // stopping the loop.
                if (eachProduct != null)
                {
                    Product product = eachProduct as Product;
                    if (!productList.Contains(product))
                    {
                        productList.Add(product);
                    }
                    // Products
                    GetOrderedProdutsList(product.ProductComponents.OfType<ProductComponentProduct>().Select(pc => pc.GetEntity()), ref productList);
                }
            }
        }
        /// <summary>
        /// Adds each package not yet listed whose PLArchitecture flags overlap PlatformFilter. A
        /// package sharing no bit with the filter gives 0 from the AND and is left out.
        /// </summary>
        private static void GetOrderedPackageList(IEnumerable<Package> allCompsToInstall, ref List<Package> packageList)
        {
            foreach (Package eachPackage in allCompsToInstall)
            {
                if (!packageList.Contains(eachPackage))
                {
                    if ((SimApplicationContext.Current.ProductListingManager.PlatformFilter & eachPackage.PLArchitecture) != 0)
                    {
                        packageList.Add(eachPackage);
                    }
                }
            }
        }
        /// <summary>
        /// For each product, nested product components are walked first and the product's own
        /// packages come after. Example: A containing product B (package b1) and package a1 gives
        /// b1, a1.
        /// </summary>
        private static void GetOrderedPackageList(IEnumerable<Product> allCompsToInstall, ref List<Package> packageList)
        {
            foreach (Product eachProduct in allCompsToInstall)
            {
                // Products
                GetOrderedPackageList(eachProduct.ProductComponents.OfType<ProductComponentProduct>().Select(pc => pc.GetEntity()), ref packageList);
                // Packages
                GetOrderedPackageList(eachProduct.ProductComponents.OfType<ProductComponentPackage>().Select(pc => pc.GetEntity()), ref packageList);
            }
        }
        #endregion

        #region Html Helper Methods
        /// <summary>
        /// Only the neutral cultures "ja" and "ko" are changed, each replacing every directory
        /// separator with its own HTML numeric character reference. For example, under "ja",
        /// "C:\Apps" becomes "C:&amp;#165Apps". Other cultures get the value back unchanged.
        /// </summary>
        private static string SIMEncryptHtml(string value)
        {
            string newValue = value;
            if (EnvironmentInfo.CurrentNeutralCultureCode == "ja")
            {
                newValue = newValue.Replace(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), "&#165");
            }
            else if (EnvironmentInfo.CurrentNeutralCultureCode == "ko")
            {
                newValue = newValue.Replace(Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture), "&#8361");
            }
            return newValue;
        }
        /// <summary>
        /// Inline form. The plain text gets "\r\n" + title + " " + value, and the HTML gets the
        /// bold title, a space and the value, with no list and no break after it.
        /// </summary>
        private static void AddSummaryInfo(StringBuilder documentText, string title, string value, ref StringBuilder summaryItems)
        {
            summaryItems.Append("\r\n" + title + " " + value);
            documentText.Append("<b>");
            documentText.Append(title);
            documentText.Append("</b> ");
            documentText.Append(value);
        }
        /// <summary>
        /// Used for restore provider lines. It writes only HTML, with two line breaks after it, and
        /// leaves summaryItems as it is.
        /// </summary>
        private static void AddSummaryInfoDelimeted(StringBuilder documentText, string title, string value, ref StringBuilder summaryItems)
        {
            documentText.Append("<b>");
            documentText.Append(title);
            documentText.Append("</b> ");
            documentText.Append(value);
            documentText.Append("<br/><br/>");
        }
        /// <summary>
        /// List form. The title is always written to both outputs, even when empty; in the plain
        /// text an empty title gives just a line break.
        /// </summary>
        private static void AddSummaryInfo(StringBuilder documentText, string title, IEnumerable<string> objects, ref StringBuilder summaryItems)
        {
            summaryItems.Append("\r\n" + title);
            documentText.Append("<b>");
            documentText.Append(title);
            documentText.Append("</b>");
            // The break after the title is written only when the title is non-empty, so an
            // untitled group's list starts right after the empty bold tag.
            if (!string.IsNullOrEmpty(title))
            {
                documentText.Append("<br/><br/>");
            }
            documentText.Append("<ul>");
            // An empty or null entry is never output itself; it marks the next non-empty entry as
            // a bold subheading. Example: ["A", "", "B", "C"] gives A, bold B, then C. Repeated
            // empties keep the mark, and a trailing empty has no effect.
            bool subheading = false;
            foreach (string eachValue in objects)
            {
                if (!string.IsNullOrEmpty(eachValue))
                {
                    // The plain text gets every non-empty entry on its own CRLF-led line, without
                    // the bold marking.
                    summaryItems.Append("\r\n" + eachValue);
                    documentText.Append(subheading ? "<li><b>" : "<li>");
                    documentText.Append(eachValue);
                    documentText.Append(subheading ? "</b></li>" : "</li>");
                    subheading = false;
                }
                else
                {
                    subheading = true;
                }
            }
            documentText.Append("</ul>");
        }
        /// <summary>
        /// Returns false only when the required pool is found and is either stopped or has a
        /// mismatched runtime or pipeline, after showing an error dialog. An unknown version, a
        /// missing pool or any exception returns true.
        /// </summary>
        internal static bool IsAppPoolSettingsValid()
        {
            try
            {
                LogActivity.ReportInfo("Checking for app pool Settings");

                Version platformVersion;
                // For an installed platform the version comes from the registry, and a missing or
                // empty value ends the check as valid. A malformed string makes the Version
                // constructor throw, and the catch below returns true.
                if (SimApplicationContext.Current.ProductListingManager.PlatformInstalled)
                {
                    string version;
                    if (Utils.GetRegistryValue<string>(RegistryHive.LocalMachine, "SOFTWARE\\Brareza\\eXpress\\Notification Server\\", "Version", RegistryValueKind.String, out version) && !string.IsNullOrEmpty(version))
                        platformVersion = new Version(version);
                    else
                        return true;
                }
                else
                {
                    // When the platform is not installed yet, the version is taken from the
                    // components selected for install.
                    platformVersion = SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false);
                }

                if (platformVersion == null)
                    return true;

                // Version lower than 7.6, Classic .NET AppPool should be used. If equal or higher, the NS AppPool should be used.
                Version version76 = new Version(7, 6, 0);
                // Example: 7.5.2 is below 7.6.0, which selects the classic pool, v2.0 and Classic;
                // 7.6.0 or 8.0 selects the SMP pool, v4.0 and Integrated. A two-part string such
                // as "7.6" parses with an undefined build of -1 and so compares below 7.6.0.
                string appPool = platformVersion < version76 ? classicAppPool : smpAppPool;
                string registryFrameWorkValue = platformVersion < version76 ? netFramework35 : netFramework45;
                string registryManagedPipelineModel = platformVersion < version76 ? managedPipeline35 : managedPipeline45;

                // The IIS administration assembly is loaded by path from the system folder's
                // inetsrv directory, and every member is reached by reflection. If the file is
                // missing or cannot be loaded, the exception leads to the catch and a true result.
                object serverManager = Activator.CreateInstance(Assembly.LoadFrom(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\inetsrv\Microsoft.Web.Administration.dll").GetType("Microsoft.Web.Administration.ServerManager"));
                foreach (var property in serverManager.GetType().GetProperties())
                {
                    if (property.Name.Equals("ApplicationPools"))
                    {
                        // Pools are matched by exact name, and the first match decides the result.
                        foreach (var appPoolCollection in (IEnumerable<object>)property.GetGetMethod().Invoke(serverManager, null))
                        {
                            if (appPoolCollection.GetType().GetProperty("Name").GetValue(appPoolCollection, null).ToString() == appPool)
                            {
                                // Convert.ToString turns the State value into its text, so a
                                // stopped pool fails here before the runtime and pipeline are
                                // checked.
                                if (Convert.ToString(appPoolCollection.GetType().GetProperty("State").GetValue(appPoolCollection, null)).Contains("Stopped"))
                                {
                                    string description = string.Format(UIStrings.AppPoolStopped, appPool);
                                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(description, SimSkin.Current.AppName,
                                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error),
                                            System.Windows.Forms.DialogResult.OK);
                                    return false;
                                }
                                // Both settings must contain the expected substrings, for example
                                // "v4.0" and "Integrated" for 7.6 and later; a mismatch in either
                                // one falls through to the error below.
                                if (Convert.ToString(appPoolCollection.GetType().GetProperty("ManagedRuntimeVersion").GetValue(appPoolCollection, null)).Contains(registryFrameWorkValue) &&
                                    Convert.ToString(appPoolCollection.GetType().GetProperty("ManagedPipelineMode").GetValue(appPoolCollection, null)).Contains(registryManagedPipelineModel))
                                {
                                    return true;
                                }

                                // The message lists the pool name with the runtime and pipeline
                                // mode it needs, so the user can correct the settings in IIS.
                                string text = string.Format(UIStrings.InvalidAppPool, appPool, registryFrameWorkValue, registryManagedPipelineModel);
                                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(text, SimSkin.Current.AppName,
                                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error),
                                        System.Windows.Forms.DialogResult.OK);
                                return false;
                            }
                        }
                    }
                }
                // Reached when no pool has the required name; a missing pool does not block the
                // wizard.
                return true;
            }
            catch (Exception e)
            {
                // Any failure during the check is only logged as a warning, and the method still
                // reports the settings as valid.
                LogActivity.ReportWarning("Failed to check app pool settings: " + e);
            }
            return true;
        }
        #endregion
    }
}
