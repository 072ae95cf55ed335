/*
 * Connects to a Reporting Services web service (the 2005 SOAP endpoint) and prepares it for
 * reporting. The constructor only stores the endpoint and credentials. VerifyConnection then
 * probes the server and fills the edition, version, root folder list and browser role name.
 * SetDataSource ensures a folder exists under the root and creates or updates an Analysis Services
 * data source in it. Each operation opens its own proxy through ReportingService, which probes the
 * root before returning it. Failures are logged and written to a shared error message, so
 * ErrorMessage reflects whichever step last wrote it.
 */
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Web;
using System.Web.Services.Protocols;

namespace Alvovio.Installation.ITAConfiguration
{
    public class ReportServerConfiguration
    {
        /// <summary>
        /// Held as given and handed to NetworkCredential each time a proxy is built, so the
        /// caller's SecureString must stay usable for the life of this object.
        /// </summary>
        private SecureString _reportServerPassword;
        /// <summary>
        /// Set to true only by a successful VerifyConnection; nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool _isReportServerExist = false;
        /// <summary>
        /// Stays null until VerifyConnection gets a working proxy, so ReportServerFolders returns
        /// null before that.
        /// </summary>
        private List<string> _reportServerFolderList;
        private string _reportServerUrl = string.Empty;
        private string _reportServerUsername = string.Empty;
        private string _reportServerEdition = string.Empty;
        private string _reportServerVersion = string.Empty;
        private string _errorMessage = string.Empty;
        /// <summary>
        /// The URL exactly as supplied, without the service page appended; error messages show this
        /// form.
        /// </summary>
        private string _originalUrl = string.Empty;
        /// <summary>
        /// Cleared at the start of each VerifyConnection and filled only if a matching role is
        /// found, so it may be empty even after a successful connection.
        /// </summary>
        private string _reportServerRole = string.Empty;

        public bool IsReportServerExist
        {
            get { return _isReportServerExist; }
        }

        public string ReportServerUrl
        {
            get { return _reportServerUrl; }
        }

        public string ReportServerVersion
        {
            get { return _reportServerVersion; }
        }

        public string ReportServerEdition
        {
            get { return _reportServerEdition; }
        }

        /// <summary>
        /// This List give list of folders available in report server.
        /// </summary>
        public List<string> ReportServerFolders
        {
            get { return _reportServerFolderList; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// RSBrowserRole is a special role that has the minimum set of permissions required to browse and search folders under the root folder of the report server 
        /// </summary>
        public string RSBrowserRole
        {
            get { return _reportServerRole; }
        }

        public ReportServerConfiguration(string ReportServerUrl, string ReportServerUsername, SecureString ReportServerPassword)
        {
            // The checks run on trimmed values, so whitespace-only arguments are rejected as
            // blank, not just empty ones.
            if (string.IsNullOrEmpty(ReportServerUrl.Trim()))
            {
                throw new ArgumentNullException("ReportServerUrl", "Report Server URL cannot be blank");
            }
            if (string.IsNullOrEmpty(ReportServerUsername.Trim()))
            {
                throw new ArgumentNullException("ReportServerUsername", "Report Server Username cannot be blank");
            }
            // Utils.GetPassword turns the SecureString into plain text only for this blank check;
            // the SecureString itself is what gets stored.
            if (string.IsNullOrEmpty(Utils.GetPassword(ReportServerPassword).Trim()))
            {
                throw new ArgumentNullException("ReportServerPassword", "Report Server Password cannot be blank");
            }

            _originalUrl = ReportServerUrl;
            _reportServerUrl = string.Format("{0}{1}", ReportServerUrl, "ReportService2005.asmx");
            _reportServerUsername = ReportServerUsername;
            _reportServerPassword = ReportServerPassword;
        }

        public bool VerifyConnection()
        {
            // Cleared so that a stale message from an earlier call is not reported for this one.
            _errorMessage = string.Empty;
            bool bReturnValue = false;
            try
            {
                _reportServerRole = string.Empty;

                // A null proxy means the root probe failed, and ReportingService has already set
                // _errorMessage, so the method returns false with that message.
                ReportingService2005 rs = ReportingService();

                if (rs != null)
                {
                    bReturnValue = true;
                    _isReportServerExist = true;

                    // Both readings use the header object attached in ReportingService, which the
                    // probe call made while building the proxy.
                    _reportServerEdition = GetReportServerEdition(rs.ServerInfoHeaderValue);

                    _reportServerVersion = GetReportServerVersion(rs.ServerInfoHeaderValue);

                    // GetFolders opens a second proxy rather than reusing rs, so the server is
                    // probed again here.
                    _reportServerFolderList = GetFolders();

                    _reportServerRole = GetBrowserRole(rs);
                }
            }
            catch (SoapException sEx)
            {
                bReturnValue = false;
                LogActivity.ReportException("Error in Verifying Report Server Connection", sEx);
                // The SOAP case and the general case set the same message; they are caught
                // separately only for logging.
                _errorMessage = string.Format(UIStrings.FailedToConnectRSServer, this._originalUrl);
            }
            catch (Exception ex)
            {
                bReturnValue = false;
                LogActivity.ReportException("Error in Verifying Report Server Connection", ex);
                _errorMessage = string.Format(UIStrings.FailedToConnectRSServer, this._originalUrl);
            }

            return bReturnValue;
        }

        public bool CreateFolder(string ReportFolder, string Parent = "/")
        {
            _errorMessage = string.Empty;
            bool bReturnValue = false;
            try
            {
                // A blank name returns false without contacting the server.
                if (!string.IsNullOrEmpty(ReportFolder.Trim()))
                {
                    ReportingService2005 rs = ReportingService();
                    // An existing folder, or a failed existence check, is not an error, but the
                    // method still returns false because nothing was created. Callers cannot tell
                    // "already there" from "failed" by the return value alone.
                    if (rs != null && !IsFolderExists(ReportFolder, Parent))
                    {
                        // The null properties argument creates the folder with no extra catalog
                        // properties.
                        rs.CreateFolder(ReportFolder, Parent, null);
                        bReturnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bReturnValue = false;
                LogActivity.ReportException("Error in Creating Report Folder", ex);
            }
            return bReturnValue;
        }

        public bool IsFolderExists(string ReportFolder, string Parent = "/")
        {
            // Clearing the message here also clears any message set earlier in the calling method,
            // such as CreateFolder.
            _errorMessage = string.Empty;
            bool bReturnValue = false;
            try
            {
                if (!string.IsNullOrEmpty(ReportFolder.Trim()))
                {
                    ReportingService2005 rs = ReportingService();

                    if (rs != null)
                    {
                        // Name of a folder
                        SearchCondition folderName = new SearchCondition();
                        folderName.Condition = ConditionEnum.Equals;
                        folderName.ConditionSpecified = true;
                        folderName.Name = "Name";
                        folderName.Value = ReportFolder;

                        // The search is rooted at Parent, and the single condition asks for an
                        // exact Name match, so the boolean operator has no effect with one
                        // condition.
                        CatalogItem[] items = rs.FindItems(Parent, BooleanOperatorEnum.Or, new SearchCondition[] { folderName });

                        foreach (CatalogItem item in items)
                        {
                            // Items with the requested name that are not folders, such as reports
                            // or data sources, do not count as a match.
                            if (item.Type == ItemTypeEnum.Folder)
                            {
                                bReturnValue = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in Creating Report Folder", ex);
                // On failure the method returns false, so CreateFolder will go on to attempt the
                // create.
                _errorMessage = ex.Message;
            }
            return bReturnValue;
        }

        /// <summary>
        /// SetDataSource does not clear _errorMessage at the start, so a message from an earlier
        /// call can remain after an early false return.
        /// </summary>
        public bool SetDataSource(string ReportFolder, bool isIntegrated, string Username, SecureString Password, string ASServer, string ASDatabase)
        {
            bool bReturnValue = false;
            try
            {
                // Early returns give false without setting _errorMessage, so a blank input shows
                // no error text.
                if (string.IsNullOrEmpty(ReportFolder.Trim()) || string.IsNullOrEmpty(ASServer.Trim()) || string.IsNullOrEmpty(ASDatabase.Trim()))
                {
                    return bReturnValue;
                }
                if (!isIntegrated)
                {
                    // The user name and password are required only for stored credentials; with
                    // integrated security they are ignored.
                    if (string.IsNullOrEmpty(Username.Trim()) || string.IsNullOrEmpty(Utils.GetPassword(Password).Trim()))
                    {
                        return bReturnValue;
                    }
                }

                // Every call targets the same data source name, so repeated calls for one folder
                // update a single data source instead of adding more.
                string strDataSourceName = "ITAnalytics";

                if (!IsFolderExists(ReportFolder))
                {
                    // The folder is always created directly under the root. The result of
                    // CreateFolder is not checked; a failed create surfaces later, when the data
                    // source call fails.
                    CreateFolder(ReportFolder);
                }
                CreateDatasource(strDataSourceName, ASServer, ASDatabase, ReportFolder, isIntegrated, Username, Password);
                // Success here means only that CreateDatasource threw nothing.
                bReturnValue = true;
            }
            catch (SoapException sEx)
            {
                bReturnValue = false;
                LogActivity.ReportException("Error in opening Report Server Connection", sEx);
                _errorMessage = sEx.Message;
            }
            catch (Exception ex)
            {
                bReturnValue = false;
                LogActivity.ReportException("Error in Creating Report Folder", ex);
                _errorMessage = ex.Message;
            }
            return bReturnValue;
        }

        
        /// <summary>
        /// This function retrieves localized Browser string roles
        /// </summary>
        /// <param name="rs">An instance of type ReportingService2005</param>
        /// <returns>Returns world equivalent of browser role localized string otherwise empty string</returns>
        private string GetBrowserRole(ReportingService2005 rs)
        {
            Role[] userRoles = rs.ListRoles(SecurityScopeEnum.All);
            string foundBrowserRoles = string.Empty;
            string[] resourceString = GetLocalizedStringsForBrowserRole(); //MUI

            //The following statement pick only the objects from the userRoles for which Name property matches from the specified list of resource strings
            // And then taking First element from the collection to return a string

            try
            {
                // The query pairs every role with every localized name and keeps the pairs whose
                // names match exactly, using the default case-sensitive ordinal comparison. It
                // then takes the first match in the server's role order. For example, if the roles
                // are [A, B] and only B equals one of the localized strings, the result is B.
                foundBrowserRoles = userRoles.SelectMany(userRole => resourceString, (userRole, localString) => new { userRole, localString }
                                                        ).Where(a => a.userRole.Name.Equals(a.localString)
                                                         ).Select(a => a.userRole.Name).First();
            }
            catch (Exception ex)
            {
                // First throws when no role matches, so this warning path is the normal result on
                // a server whose browser role name matches none of the strings. The method then
                // returns empty.
                LogActivity.ReportWarning(string.Format("RSBrowserRole not found: {0}", ex.Message));
                foundBrowserRoles = string.Empty;
            }

            return foundBrowserRoles;
        }
        /// <summary>
        /// Localize strings RSBrowserRole for available MUI languages
        /// </summary>
        /// <returns>Returns world equivalent of browser role localized string otherwise empty string</returns>
        private string[] GetLocalizedStringsForBrowserRole()
        {
            // The array holds eleven candidates: the string for the current UI culture, then the
            // same resource looked up in ten fixed cultures. Duplicates are harmless because only
            // the first match is used.
            return new string[] { UIStrings.RSBrowserRole,
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("de")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("es")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("fr")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("it")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("ja")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("ko")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("pt")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("ru")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("zh-CHS")),
                                  Resources.LocalizedString("RSBrowserRole", new System.Globalization.CultureInfo("zh-CHT"))
            };
        }

        /// <summary>
        /// Every call builds a new proxy, so each public operation and helper makes its own round
        /// trip for the probe below.
        /// </summary>
        private ReportingService2005 ReportingService()
        {
            ReportingService2005 rs = null;
            try
            {
                rs = new ReportingService2005();

                // This uses the service page URL built in the constructor, not the original base
                // URL.
                rs.Url = this.ReportServerUrl;

                rs.Credentials = new NetworkCredential(_reportServerUsername, _reportServerPassword);
                // An empty header object is attached so that VerifyConnection can read version and
                // edition from it after the probe call.
                rs.ServerInfoHeaderValue = new ServerInfoHeader();

                // The root listing checks the URL and credentials; its result is discarded. Any
                // failure here returns null instead of a proxy.
                rs.ListChildren("/", false);
            }
            catch (SoapException sEx)
            {
                rs = null;
                LogActivity.ReportException("Error in opening Report Server Connection", sEx);
                _errorMessage = string.Format(UIStrings.InfoFailedToConnectReportServer, _originalUrl);
            }
            catch (WebException wEx)
            {
                rs = null;
                LogActivity.ReportException("Error in opening Report Server Connection", wEx);
                _errorMessage = string.Format(UIStrings.WebExceptionMsg, _originalUrl);
            }
            catch (Exception ex)
            {
                rs = null;
                LogActivity.ReportException("Error in opening Report Server Connection", ex);
                _errorMessage = string.Format(UIStrings.InfoFailedToConnectReportServer, _originalUrl);
            }

            return rs;
        }

        /// <summary>
        /// Maps the server's version banner to a release year. For example, "Microsoft SQL Server
        /// Reporting Services Version 11.0..." gives "2012", and a banner matching none of the four
        /// prefixes is returned unchanged.
        /// </summary>
        private string GetReportServerVersion(ServerInfoHeader serverInfoHeader)
        {
            string strReportServerVersion = string.Empty;

            try
            {
                // A null header gives an empty string. A header whose ReportServerVersion is null
                // throws on StartsWith and is caught below, which also gives an empty string.
                if (serverInfoHeader != null)
                {
                    //Sql server 2005
                    if (serverInfoHeader.ReportServerVersion.StartsWith("Microsoft SQL Server Reporting Services Version 9", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerVersion = "2005";
                    }
                    //Sql server 2008 or Sql server 2008 R2
                    else if (serverInfoHeader.ReportServerVersion.StartsWith("Microsoft SQL Server Reporting Services Version 10", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerVersion = "2008";
                    }
                    //Sql server 2012
                    else if (serverInfoHeader.ReportServerVersion.StartsWith("Microsoft SQL Server Reporting Services Version 11", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerVersion = "2012";
                    }
                    //Sql server 2014
                    else if (serverInfoHeader.ReportServerVersion.StartsWith("Microsoft SQL Server Reporting Services Version 12", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerVersion = "2014";
                    }
                    else
                    {
                        strReportServerVersion = serverInfoHeader.ReportServerVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in getting Report Server Version.", ex);
                _errorMessage = ex.Message;
            }

            return strReportServerVersion;
        }

        /// <summary>
        /// Reduces the edition text to a short name by case-insensitive prefix. For example,
        /// "Enterprise Edition" gives "Enterprise", and any other edition text is returned as
        /// received.
        /// </summary>
        private string GetReportServerEdition(ServerInfoHeader serverInfoHeader)
        {
            string strReportServerEdition = string.Empty;

            try
            {
                if (serverInfoHeader != null)
                {
                    if (serverInfoHeader.ReportServerEdition.StartsWith("Enterprise", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerEdition = "Enterprise";
                    }
                    else if (serverInfoHeader.ReportServerEdition.StartsWith("Standard", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerEdition = "Standard";
                    }
                    else if (serverInfoHeader.ReportServerEdition.StartsWith("Evaluation", StringComparison.InvariantCultureIgnoreCase))
                    {
                        strReportServerEdition = "Evaluation";
                    }
                    else
                    {
                        strReportServerEdition = serverInfoHeader.ReportServerEdition;
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in getting Report Server Edition.", ex);
                _errorMessage = ex.Message;
            }

            return strReportServerEdition;
        }

        /// <summary>
        /// This function retrieves folder under report server's root folder.
        /// </summary>
        /// <returns>
        /// This function returns list of folders present under report server's root folder for report server instance.
        /// </returns>
        private List<string> GetFolders()
        {
            // The list is never null. On error it holds whatever folders were added before the
            // failure, which may be none.
            List<string> ReportFolder = new List<string>();
            try
            {
                ReportingService2005 rs = ReportingService();

                if (rs != null)
                {
                    // The second argument is false, so only direct children of the root are
                    // listed, not nested folders.
                    foreach (CatalogItem folder in rs.ListChildren("/", false))
                    {
                        if (folder.Type == ItemTypeEnum.Folder)
                        {
                            // Only the item name is kept, not its path, so these names can be
                            // passed straight to IsFolderExists or SetDataSource, which assume a
                            // folder under the root.
                            ReportFolder.Add(folder.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in Getting Report Folder", ex);
                _errorMessage = ex.Message;
            }
            return ReportFolder;
        }

        /// <summary>
        /// This function creates datasource for MSAS under the report folder.
        /// </summary>
        /// <param Name="DataSourceName">This is the name of the Datasource which is to be created</param>
        /// <param Name="ASServer">Report Datasource work on top of an active MSAS Server</param>
        /// <param Name="ASDatabase">This parameter defines the actual database containing be report data.</param>
        /// <param Name="ReportFolder"> This defines the folder under the root in which the Datasource is created.</param>
        private void CreateDatasource(string DataSourceName, string ASServer, string ASDatabase, string ReportFolder, bool isIntegrated, string Username,SecureString Password)
        {
            // The ":s" specifiers have no effect on string arguments, and the pieces join into,
            // for example, Data Source=srv;Initial Catalog="db", with the database name in quotes.
            string connString = string.Format("Data Source={0:s};" + "Initial Catalog=\"{1:s}\"", ASServer, ASDatabase);
            DataSourceDefinition dsd = null;
            ReportingService2005 rs = ReportingService();
            try
            {
                // The data source path is built as "/folder/name", which assumes ReportFolder is a
                // single folder name under the root.
                dsd = rs.GetDataSourceContents(@"/" + ReportFolder + @"/" + DataSourceName);
            }
            catch (Exception)
            {
                // Any failure to read the existing definition, including "not found", is treated
                // as absent, so the create branch runs.
                dsd = null;
            }
            if (dsd == null)
            {
                dsd = new DataSourceDefinition();
                // The extension name selects the server's multidimensional OLE DB data processing
                // extension, which matches the Analysis Services server and database in the
                // connection string.
                dsd.Extension = "OLEDB-MD";
                dsd.ConnectString = connString;
                if (isIntegrated)
                {
                    dsd.CredentialRetrieval = CredentialRetrievalEnum.Integrated;
                    dsd.UserName = null;
                }
                else
                {
                    // Stored credentials are saved on the server. Setting WindowsCredentials tells
                    // the server to log on as a Windows account with them, and ImpersonateUser is
                    // turned off.
                    dsd.CredentialRetrieval = CredentialRetrievalEnum.Store;
                    dsd.UserName = Username;
                    dsd.Password = Utils.GetPassword(Password);
                    dsd.WindowsCredentials = true;
                    dsd.ImpersonateUser = false;
                }

                // The "Specified" flags are needed for the SOAP serializer to send the
                // ImpersonateUser and Enabled values at all.
                dsd.ImpersonateUserSpecified = true;
                dsd.Enabled = true;
                dsd.EnabledSpecified = true;
                Property[] dsProp = new Property[2];
                dsProp[0] = new Property();
                dsProp[0].Name = "Description";
                dsProp[0].Value = null;
                dsProp[1] = new Property();
                dsProp[1].Name = "Hidden";
                dsProp[1].Value = "False";
                // The true argument allows overwriting, so an item at this path that could not be
                // read above is replaced, not duplicated.
                rs.CreateDataSource(DataSourceName, @"/" + ReportFolder, true, dsd, dsProp);
            }
            else
            {
                // In the update branch, only the connection string and credential settings are
                // changed; the extension, enabled state and properties read from the server are
                // kept as they are.
                dsd.ConnectString = connString;
                if (isIntegrated)
                {
                    dsd.CredentialRetrieval = CredentialRetrievalEnum.Integrated;
                    dsd.UserName = null;
                }
                else
                {
                    dsd.CredentialRetrieval = CredentialRetrievalEnum.Store;
                    dsd.UserName = Username;
                    dsd.Password = Utils.GetPassword(Password);
                    dsd.WindowsCredentials = true;
                    dsd.ImpersonateUser = false;
                }
                // The whole definition is written back to the same path used for the read.
                rs.SetDataSourceContents(@"/" + ReportFolder + @"/" + DataSourceName, dsd);
            }
        }
    }
}
