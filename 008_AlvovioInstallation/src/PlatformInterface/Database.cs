using System.Data.SqlClient;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The platform's database as the installer reaches it: PreconfigureDatabase sets the server, catalog
	/// and logon once, and Open gives connections to it.
	/// </summary>
	public static class Database
	{
		private static string _connectionString;

		public static void PreconfigureDatabase(string serverName, string databaseName, DbUserType userType, string userName, string password, int timeout)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder.DataSource = serverName;
			builder.InitialCatalog = databaseName;
			builder.IntegratedSecurity = userType == DbUserType.Windows;
			if (userType == DbUserType.SQL)
			{
				builder.UserID = userName ?? string.Empty;
				builder.Password = password ?? string.Empty;
			}
			_connectionString = builder.ConnectionString;
		}

		public static bool IsConfigured
		{
			get { return !string.IsNullOrEmpty(_connectionString); }
		}

		public static SqlConnection Open()
		{
			SqlConnection connection = new SqlConnection(_connectionString);
			connection.Open();
			return connection;
		}
	}
}
