/*
 * Checks and prepares a SQL Server Analysis Services instance from stored server name, user name
 * and password. Each public operation clears ErrorMessage, opens its own ADOMD connection through
 * OpenConnection, and closes it again when the work finishes normally. VerifyConnection records
 * the server's version, edition and database names. DatabaseExists queries the server's metadata,
 * and CreateDatabase builds XMLA commands from templates and runs each one on a fresh connection.
 * Helpers log their own exceptions and write their text into the shared _errorMessage field rather
 * than rethrowing, so a true result can still leave a message behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Xml;
using Microsoft.AnalysisServices.AdomdClient;
using Alvovio.Installation.Logging;
using System.Security;
using Alvovio.Installation.InstallClasses.Utils;

namespace Alvovio.Installation.ITAConfiguration
{
    public class AnalysisServerConfiguration
    {
        #region Variables

        /// <summary>
        /// Stored HTML-encoded by the constructor, and used in that form in the connection string
        /// and in error messages.
        /// </summary>
        private string _analysisServerName = string.Empty;
        /// <summary>
        /// Stored HTML-encoded, so CreateDatabase puts it into XMLA without encoding it again, and
        /// the connection string gets the encoded form too.
        /// </summary>
        private string _analysisServerUsername = string.Empty;
        private SecureString _analysisServerPassword;
        private string _analysisServerVersion = string.Empty;
        private string _analysisServerEdition = string.Empty;
        /// <summary>
        /// Set to true only by a successful VerifyConnection and never set back to false, so it
        /// stays true after later failures.
        /// </summary>
        private bool _isAnalysisServerExist = false;
        /// <summary>
        /// Shared by every method, which clear it, overwrite it or read it. It holds the text of
        /// the most recent failure.
        /// </summary>
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Stays null until VerifyConnection opens a connection, so AnalysisDatabasesList returns
        /// null before then.
        /// </summary>
        private List<string> _analysisDatabaseList;

        #endregion Variables

        #region Properties

        public bool IsAnalysisServerExist
        {
            get { return _isAnalysisServerExist; }
        }

        public string AnalysisServerName
        {
            get { return _analysisServerName; }
        }

        public string AnalysisServerVersion
        {
            get { return _analysisServerVersion; }
        }

        public string AnalysisServerEdition
        {
            get { return _analysisServerEdition; }
        }

        public List<string> AnalysisDatabasesList
        {
            get { return _analysisDatabaseList; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AnalysisServerConfiguration class.
        /// </summary>
        /// <param name="AnalysisServerName">Name of the server on which Analysis Service is running.</param>
        /// <param name="AnalysisServerUsername">Username of the Account for making the Analysis server connection.</param>
        /// <param name="AnalysisServerPassword">Password of the Account for making the Analysis server connection.</param>
        public AnalysisServerConfiguration(string AnalysisServerName, string AnalysisServerUsername, SecureString AnalysisServerPassword)
        {
            // Each value is trimmed only for this check, so whitespace-only input counts as blank
            // while the untrimmed value is what gets stored. The password is checked through the
            // text that Utils.GetPassword returns for it.
            if (string.IsNullOrEmpty(AnalysisServerName.Trim()))
            {
                throw new ArgumentNullException("AnalysisServerName", "Analysis Server Name cannot be blank");
            }
            else if (string.IsNullOrEmpty(AnalysisServerUsername.Trim()))
            {
                throw new ArgumentNullException("AnalysisServerUsername", "Analysis Server Username cannot be blank");
            }
            else if (string.IsNullOrEmpty(Utils.GetPassword(AnalysisServerPassword).Trim()))
            {
                throw new ArgumentNullException("AnalysisServerPassword", "Analysis Server Password cannot be blank");
            }
            else
            {
                this._analysisServerName = HttpUtility.HtmlEncode(AnalysisServerName);
                this._analysisServerUsername = HttpUtility.HtmlEncode(AnalysisServerUsername);
                // The SecureString itself is kept, and its text is fetched again each time a
                // connection string or XMLA command is built.
                this._analysisServerPassword = AnalysisServerPassword;
            }
        }

        #endregion Constructor

        #region Method

        /// <summary>
        /// Verifies the Analysis Server connection.
        /// </summary>
        /// <returns>True if Analysis server connection exist else false.</returns>
        public bool VerifyConnection()
        {
            // Cleared first so that ErrorMessage reflects only this call, because OpenConnection
            // and the Get helpers write into it.
            _errorMessage = string.Empty;

            bool retValue = false;
            try
            {
                // OpenConnection assigns the connection before calling Open, so a failed Open
                // still returns a non-null, closed object. The State check below is what tells
                // that case apart.
                AdomdConnection adomdConnection = OpenConnection();
                if (adomdConnection != null)
                {
                    if (adomdConnection.State.Equals(ConnectionState.Open))
                    {
                        retValue = true;
                        this._isAnalysisServerExist = true;
                        // The three lookups share this one open connection and swallow their own
                        // errors. A failure in one leaves an empty value or list and a message in
                        // _errorMessage, but the result stays true.
                        this._analysisServerVersion = GetASServerVersion(adomdConnection);
                        this._analysisServerEdition = GetASServerEdition(adomdConnection);
                        this._analysisDatabaseList = GetASDatabases(adomdConnection);
                        CloseConnection(adomdConnection);
                    }
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                LogActivity.ReportException("Error in Verifying Analysis Server Connection", ex);
                _errorMessage = ex.Message;
            }
            return retValue;
        }

        /// <summary>
        /// Verifies the Analysis database exist in Analysis server.
        /// </summary>
        /// <param name="databaseName">Analysis database name.</param>
        /// <returns>True if Analysis database exist else falses.</returns>
        public bool DatabaseExists(string databaseName)
        {
            _errorMessage = string.Empty;

            bool retValue = false;
            try
            {
                // A null or empty name returns false without connecting, the same result as a
                // missing database.
                if (!string.IsNullOrEmpty(databaseName))
                {
                    AdomdConnection adomdConnection = OpenConnection();

                    if (adomdConnection != null)
                    {
                        if (adomdConnection.State.Equals(ConnectionState.Open))
                        {
                            AdomdRestrictionCollection restrictions = new AdomdRestrictionCollection();
                            // With a DatabaseID restriction, DISCOVER_XML_METADATA returns rows
                            // only for a database with that ID. Zero rows in the first table is
                            // taken to mean the database is absent.
                            restrictions.Add("DatabaseID", HttpUtility.HtmlEncode(databaseName));
                            restrictions.Add("ObjectExpansion", "ExpandObject");

                            if (adomdConnection.GetSchemaDataSet("DISCOVER_XML_METADATA", restrictions).Tables[0].Rows.Count == 0)
                            {
                                retValue = false;
                            }
                            else
                            {
                                retValue = true;
                            }

                            CloseConnection(adomdConnection);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                LogActivity.ReportException("Error in opening AdoMD Connection, while checking the existence of Database.", ex);
                _errorMessage = ex.Message;
            }

            return retValue;
        }

        /// <summary>
        /// Creates the Analysis database in Analysis server.
        /// </summary>
        /// <param name="databaseName">Analysis database name.</param>
        /// <returns>True if Analysis database is created successfully else false.</returns>
        public bool CreateDatabase(string databaseName)
        {
            _errorMessage = string.Empty;
            bool retValue = false;
            try
            {
                // Goes ahead only when DatabaseExists answers false. That answer is also false
                // when DatabaseExists could not connect. In that case ExecXMLQuery then throws
                // InvalidOperationException with OpenConnection's message, and the catch below
                // returns false.
                if (!string.IsNullOrEmpty(databaseName) && !DatabaseExists(databaseName))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    string xmlString = @"
			<Create xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
					<ObjectDefinition>
					<Database xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"">
					<ID>%ASDatabase%</ID>
					<Name>%ASDatabase%</Name>
					<DataSourceImpersonationInfo>
					<ImpersonationMode>ImpersonateAccount</ImpersonationMode>
					<Account>%UserAccount%</Account>
					<Password>%Password%</Password>
					</DataSourceImpersonationInfo>
					</Database>
					</ObjectDefinition>
					</Create>";

                    // Loading and re-reading OuterXml checks that the template is well-formed and
                    // drops its layout whitespace. The placeholders are then replaced as plain
                    // text in the serialized string.
                    xmlDoc.LoadXml(xmlString);
                    string createDBQuery = xmlDoc.OuterXml
                                            .Replace("%ASDatabase%", HttpUtility.HtmlEncode(databaseName))
                                            .Replace("%UserAccount%", this._analysisServerUsername)
                                            .Replace("%Password%", HttpUtility.HtmlEncode(Utils.GetPassword(this._analysisServerPassword)));
                    // Creating the database, creating the role and granting permission each open
                    // and close their own connection. If a later step throws, the earlier objects
                    // remain on the server and the method returns false.
                    ExecXMLQuery(createDBQuery);

                    // The same fixed GUID is passed to both calls, so the permission's RoleID
                    // matches the role that CreateRole just made.
                    Guid roleId = new Guid("7091a13c-55c3-4e51-b164-8955ee25e1c2");
                    CreateRole(databaseName, "IT Analytics Users", roleId);
                    GrantRoleDBPermission(roleId.ToString(), databaseName);
                    retValue = true;
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                // Only logs here. ErrorMessage keeps whatever DatabaseExists or OpenConnection
                // last wrote.
                LogActivity.ReportException("Error in opening AdoMD Connection.", ex);
            }

            return retValue;
        }

        #endregion Method

        #region Private Method

        /// <summary>
        /// Maps the leading major-version number of ServerVersion to a year label. For example,
        /// "11.0.2100.60" becomes "2012", while "13.0.1601.5" matches no prefix and is returned
        /// unchanged. A closed connection or an error gives an empty string.
        /// </summary>
        private String GetASServerVersion(AdomdConnection adomdConnection)
        {
            string asServerVersion = string.Empty;

            try
            {
                if (adomdConnection.State.Equals(ConnectionState.Open))
                {
                    // Each prefix includes the dot, so "10." is not mistaken for the "1" of some
                    // other major number, and "9." cannot match "19.".
                    if (adomdConnection.ServerVersion.StartsWith("9.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        asServerVersion = "2005";
                    }
                    else if (adomdConnection.ServerVersion.StartsWith("10.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        asServerVersion = "2008";
                    }
                    else if (adomdConnection.ServerVersion.StartsWith("11.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        asServerVersion = "2012";
                    }
                    else if (adomdConnection.ServerVersion.StartsWith("12.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        asServerVersion = "2014";
                    }
                    else
                    {
                        asServerVersion = adomdConnection.ServerVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in getting Analysis Server Version.", ex);
                _errorMessage = ex.Message;
            }

            return asServerVersion;
        }

        /// <summary>
        /// Reads server properties as one XML document from the first cell of the first row of
        /// DISCOVER_XML_METADATA. It then scans only the root's direct children for the first
        /// Edition node.
        /// </summary>
        private String GetASServerEdition(AdomdConnection adomdConnection)
        {
            string asServerEdition = string.Empty;
            try
            {
                if (adomdConnection.State.Equals(ConnectionState.Open))
                {
                    DataSet ds = new DataSet();

                    AdomdRestrictionCollection restrictions = new AdomdRestrictionCollection();
                    restrictions.Add("ObjectExpansion", "ObjectProperties");

                    // Replaces the empty DataSet created above. If the result holds no table or
                    // row, the indexing below throws, and the catch returns an empty edition.
                    ds = adomdConnection.GetSchemaDataSet("DISCOVER_XML_METADATA", restrictions);
                    if (ds != null)
                    {
                        //Load XML             
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(ds.Tables[0].Rows[0].ItemArray[0].ToString());

                        foreach (XmlNode xmlNode in xmlDoc.DocumentElement.ChildNodes)
                        {
                            // "Edition" is the expected xml node tag name  
                            if (xmlNode.Name.Equals("Edition", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Reduces known editions to a bare name by prefix. For example,
                                // "Enterprise64" gives "Enterprise". An unknown value such as
                                // "Developer64" is returned as written. The break stops at the
                                // first Edition node in every branch.
                                if (xmlNode.InnerXml.ToString().StartsWith("Enterprise", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    asServerEdition = "Enterprise";
                                    break;
                                }
                                else if (xmlNode.InnerXml.ToString().StartsWith("Standard", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    asServerEdition = "Standard";
                                    break;
                                }
                                else if (xmlNode.InnerXml.ToString().StartsWith("Evaluation", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    asServerEdition = "Evaluation";
                                    break;
                                }
                                else
                                {
                                    asServerEdition = xmlNode.InnerXml.ToString();
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in getting Analysis Server Edition.", ex);
                _errorMessage = ex.Message;
            }

            return asServerEdition;
        }

        /// <summary>
        /// Collects the first column of every row in every table that DBSCHEMA_CATALOGS returns,
        /// with no restrictions applied. If reading fails partway, the names gathered so far are
        /// still returned.
        /// </summary>
        private List<string> GetASDatabases(AdomdConnection adomdConnection)
        {
            List<string> asDatabaseList = new List<string>();
            try
            {
                if (adomdConnection.State.Equals(ConnectionState.Open))
                {
                    AdomdRestrictionCollection restrictions = new AdomdRestrictionCollection();
                    DataSet DbList = adomdConnection.GetSchemaDataSet("DBSCHEMA_CATALOGS", restrictions);
                    if (DbList != null)
                    {
                        foreach (DataTable dataTable in DbList.Tables)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                asDatabaseList.Add(dataRow[0].ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in opening AdoMD Connection.", ex);
                _errorMessage = ex.Message;
            }

            return asDatabaseList;
        }

        /// <summary>
        /// A null or closed connection makes this throw without running the command, so callers
        /// above can tell that the command did not run.
        /// </summary>
        private void ExecXMLQuery(string xmlQuery)
        {
            // An empty or null query returns without connecting and without signalling anything.
            if (!string.IsNullOrEmpty(xmlQuery))
            {
                AdomdConnection adomdconn = OpenConnection();

                if (adomdconn == null || !adomdconn.State.Equals(ConnectionState.Open))
                {
                    // Uses the message OpenConnection stored, so CreateDatabase's catch receives
                    // the same user-facing text.
                    throw new InvalidOperationException(_errorMessage);
                }
                if (adomdconn != null)
                {
                    if (adomdconn.State.Equals(ConnectionState.Open))
                    {
                        //Executing the XMLA query
                        using (AdomdCommand cmd = adomdconn.CreateCommand())
                        {
                            // A CommandTimeout of 0 removes the time limit, so a slow create or
                            // alter waits for the server instead of failing.
                            cmd.CommandTimeout = 0;
                            cmd.CommandText = xmlQuery;
                            cmd.ExecuteNonQuery();
                        }
                        CloseConnection(adomdconn);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when any argument is empty, including Guid.Empty, and gives no error in
        /// that case.
        /// </summary>
        private void CreateRole(string databaseName, string roleName, Guid roleGuid)
        {
            if (!string.IsNullOrEmpty(databaseName) && !string.IsNullOrEmpty(roleName) && roleGuid != Guid.Empty)
            {
                XmlDocument xmlDoc = new XmlDocument();
                string xmlString = @"
		<Alter AllowCreate=""true"" ObjectExpansion=""ObjectProperties"" xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
		<Object>
		<DatabaseID>%ASDatabase%</DatabaseID>
		<RoleID>%ASRoleID%</RoleID>
		</Object>
		<ObjectDefinition>
		<Role xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"">
		<ID>%ASRoleID%</ID>
		<Name>%ASRoleName%</Name>
		<Description />
		</Role>
		</ObjectDefinition>
		</Alter>";

                xmlDoc.LoadXml(xmlString);
                string createRoleQuery = xmlDoc.OuterXml
                                            .Replace("%ASDatabase%", HttpUtility.HtmlEncode(databaseName))
                                            .Replace("%ASRoleName%", HttpUtility.HtmlEncode(roleName))
                                            .Replace("%ASRoleID%", HttpUtility.HtmlEncode(roleGuid.ToString()));
                // The role's ID is the GUID text and its Name is the role name. Both are
                // HTML-encoded so they can sit inside XML elements.
                ExecXMLQuery(createRoleQuery);
            }
        }

        private void GrantRoleDBPermission(string roleId, string databaseName)
        {
            if (!string.IsNullOrEmpty(roleId) && !string.IsNullOrEmpty(databaseName))
            {
                XmlDocument xmlDoc = new XmlDocument();
                string xmlString = @"
		<Alter AllowCreate=""true"" ObjectExpansion=""ObjectProperties"" xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
		<Object>
		<DatabaseID>%ASDatabase%</DatabaseID>
		<DatabasePermissionID>DatabasePermission %ASRoleID%</DatabasePermissionID>
		</Object>
		<ObjectDefinition>
		<DatabasePermission xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"">
		<ID>DatabasePermission %ASRoleID%</ID>
		<Name>DatabasePermission %ASRoleID%</Name>
		<RoleID>%ASRoleID%</RoleID>
		<Read>Allowed</Read>
		</DatabasePermission>
		</ObjectDefinition>
		</Alter>";

                xmlDoc.LoadXml(xmlString);
                string roleDBQuery = xmlDoc.OuterXml
                                            .Replace("%ASDatabase%", HttpUtility.HtmlEncode(databaseName))
                                            .Replace("%ASRoleID%", HttpUtility.HtmlEncode(roleId));
                ExecXMLQuery(roleDBQuery);
            }
        }

        private String GetConnectionString()
        {
            // The password is placed as plain text in the connection string, wrapped in double
            // quotes so characters such as ';' or '=' stay part of the value.
            return string.Format("Data Source = {0}; User ID = {1}; Password = {2}", this._analysisServerName, this._analysisServerUsername, QuoteConnectionValue(Utils.GetPassword(this._analysisServerPassword)));
        }

        /// <summary>
        /// Doubles every embedded double quote and then wraps the whole value in quotes. For
        /// example, the text a"b;c becomes "a""b;c". A null value throws at Replace.
        /// </summary>
        private static string QuoteConnectionValue(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Returns the connection whether or not Open succeeded. It returns null only if creating
        /// the object or setting the connection string throws. Each failure is logged, and
        /// _errorMessage gets a UIStrings text formatted with the server name.
        /// </summary>
        private AdomdConnection OpenConnection()
        {
            AdomdConnection adomdConnection = null;
            try
            {
                adomdConnection = new AdomdConnection();
                adomdConnection.ConnectionString = GetConnectionString();
                adomdConnection.Open();
            }
            catch (AdomdConnectionException aCEx)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", aCEx);
                _errorMessage = string.Format(UIStrings.AdomdConnectionExceptionMsg, _analysisServerName);
            }
            catch (AdomdCacheExpiredException aCExEx)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", aCExEx);
                _errorMessage = string.Format(UIStrings.AdomdCacheExpiredExceptionMsg, _analysisServerName);
            }
            catch (AdomdErrorResponseException aERpEx)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", aERpEx);
                _errorMessage = string.Format(UIStrings.AdomdErrorResponseExceptionMsg, _analysisServerName);
            }
            catch (AdomdUnknownResponseException aUREx)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", aUREx);
                _errorMessage = string.Format(UIStrings.AdomdErrorResponseExceptionMsg, _analysisServerName);
            }
            catch (AdomdException ex)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", ex);
                _errorMessage = string.Format(UIStrings.AdomdExceptionMsg, _analysisServerName);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in opening Analysis Server Connection", ex);
                _errorMessage = string.Format(UIStrings.AdomdConnectionExceptionMsg, _analysisServerName);
            }

            return adomdConnection;
        }

        /// <summary>
        /// Closes only an open connection, so it can be called on a failed or already closed
        /// connection without effect. Errors are logged and stored rather than thrown.
        /// </summary>
        private void CloseConnection(AdomdConnection adomdConnection)
        {
            try
            {
                if (adomdConnection != null)
                {
                    if (adomdConnection.State.Equals(ConnectionState.Open))
                    {
                        adomdConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Error in closing Analysis Server Connection", ex);
                _errorMessage = ex.Message;
            }
        }

        #endregion Private Method
    }
}
