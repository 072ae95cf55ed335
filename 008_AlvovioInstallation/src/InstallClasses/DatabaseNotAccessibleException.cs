using System;

namespace Alvovio.Installation.InstallClasses
{
	/// <summary>
	/// The database could not be reached after every retry DatabaseManager was asked for.
	/// </summary>
	[Serializable]
	public class DatabaseNotAccessibleException : Exception
	{
		public DatabaseNotAccessibleException(string serverName, string catalog, Exception innerException)
			: base(string.Format("Database {0} on server {1} is not accessible.", catalog, serverName), innerException)
		{
		}
	}
}
