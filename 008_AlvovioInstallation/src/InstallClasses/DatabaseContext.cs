using System;
using System.Security;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using Alvovio.Installation.Helpers;

namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Provides data access context for a given database, represented by a SqlConnection to the SQL server hosting the database.
    /// </summary>
    internal class DatabaseContext : IDisposable
    {
        /// <summary>
        /// Creates a database context connected to the specified database.
        /// </summary>
        /// <param name="serverName">Name of the server the database resides on.  Could be a named instance of a server</param>
        /// <param name="catalog">Database name</param>
        /// <param name="loginUserName">SQL login name for the specified server or maintenance account.</param>
        /// <param name="loginPassword">Password for the specified user login name.</param>
        /// <param name="useIntegratedSecurity">flag indicating whether to connect to the database using the current Windows user authentication.</param>
        /// <param name="retries">Number of connection retries.</param>
        public DatabaseContext(string serverName, string catalog, string loginUserName, SecureString loginPassword, bool useIntegratedSecurity, int retries = 0)
        {
            // The connection comes from DatabaseManager with the given retry count; with the
            // default of zero no retry is requested.
            Connection = DatabaseManager.CreateConnection(serverName, catalog, loginUserName, loginPassword, useIntegratedSecurity, retries);
        }

        internal string ConnectionString
        {
            get
            {
                // After Dispose the connection is null, so callers get an empty string instead of
                // an exception.
                if (this.Connection != null)
                {
                    return this.Connection.ConnectionString;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Represents an open connection to the SQL server
        /// </summary>
        public SqlConnection Connection { get; private set; }

        #region IDisposable Members

        /// <summary>
        /// Closes the local database connection.
        /// </summary>
		public void Dispose() 
		{
            // The connection is passed to CloseConnection before the property is cleared; a second
            // Dispose passes null to it.
            DatabaseManager.CloseConnection(this.Connection);
            // Clearing the property marks the context as closed for ConnectionString and any later
            // caller.
            this.Connection = null;
		}

        #endregion

    }
}
