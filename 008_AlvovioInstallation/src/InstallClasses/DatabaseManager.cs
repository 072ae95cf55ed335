/*
 * Builds a connection from server, catalog and login, opens it and hands it to the caller, who
 * then owns it. CloseConnection is the matching release and accepts null.
 */
using System;
using System.Data.SqlClient;
using System.Security;
using System.Threading;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses
{
	/// <summary>
	/// Opens and closes the connections DatabaseContext holds. A connection that still fails after the
	/// requested retries (one second apart) ends in DatabaseNotAccessibleException; without retries the
	/// SqlException itself is thrown.
	/// </summary>
	internal static class DatabaseManager
	{
		public static SqlConnection CreateConnection(string serverName, string catalog, string loginUserName, SecureString loginPassword, bool useIntegratedSecurity, int retries)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = serverName;
			// A null catalog becomes empty, which leaves the login's default database in use.
			builder.InitialCatalog = catalog ?? string.Empty;
			builder.IntegratedSecurity = useIntegratedSecurity;
			SqlCredential credential = null;
			// The password goes through SqlCredential rather than the connection string. It is
			// copied and made read-only as SqlCredential requires, so the caller's SecureString
			// stays usable.
			if (!useIntegratedSecurity && !string.IsNullOrEmpty(loginUserName))
			{
				SecureString password = loginPassword != null ? loginPassword.Copy() : new SecureString();
				password.MakeReadOnly();
				credential = new SqlCredential(loginUserName, password);
			}

			// With retries 3, attempts 0 to 2 each fail, log and wait one second, and a failure at
			// attempt 3 throws, so there are four tries in all.
			for (int attempt = 0; ; attempt++)
			{
				SqlConnection connection = new SqlConnection(builder.ConnectionString, credential);
				try
				{
					connection.Open();
					return connection;
				}
				catch (SqlException ex)
				{
					connection.Dispose();
					if (retries <= 0)
					{
						throw;
					}
					if (attempt >= retries)
					{
						throw new DatabaseNotAccessibleException(serverName, catalog, ex);
					}
					LogActivity.ReportWarning(string.Format("Connection to database {0} on {1} failed, retrying ({2}/{3}): {4}", catalog, serverName, attempt + 1, retries, ex.Message));
					Thread.Sleep(1000);
				}
			}
		}

		public static void CloseConnection(SqlConnection connection)
		{
			if (connection != null)
			{
				connection.Dispose();
			}
		}
	}
}
