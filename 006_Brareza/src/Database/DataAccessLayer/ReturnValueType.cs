namespace Brareza.Database.DataAccessLayer
{
	/// <summary>
	/// What a data access method returns, when it returns no rows.
	/// </summary>
	public enum ReturnValueType
	{
		/// <summary>
		/// The number of rows the procedure changed.
		/// </summary>
		RecordsAffected
	}
}
