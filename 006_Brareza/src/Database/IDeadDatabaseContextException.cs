namespace Brareza.Database
{
	/// <summary>
	/// Marks exceptions saying that a database context is dead and cannot be used any more.
	/// </summary>
	public interface IDeadDatabaseContextException
	{
	}
}
