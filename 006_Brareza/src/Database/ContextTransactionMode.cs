#pragma warning disable 1591
namespace Brareza.Database
{
	/// <summary>
	/// Chooses whether a context takes part in transactions.
	/// </summary>
	public enum ContextTransactionMode
	{
		None,			// Completely ignore transactions
		Normal,			// Normal behavior
	}
}
#pragma warning restore 1591
