namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// How the platform's database is logged on to. Both spellings the callers use name the same values.
	/// </summary>
	public enum DbUserType
	{
		Windows,
		SQL,
		SIM_DB_USER_TYPE_WINDOWS = Windows,
		SIM_DB_USER_TYPE_SQL = SQL
	}
}
