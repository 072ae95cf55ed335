using Brareza.NS.ContextManagement;

namespace Brareza.Database
{
	/// <summary>
	/// Gets a context of the kind T (which database) for this thread. Inside a context already
	/// open on the thread the new one shares its connection and transaction.
	/// </summary>
	public static class DatabaseContext<T> where T : DatabaseContext, new()
	{
		public static T GetContext()
		{
			return GetContext(false);
		}

		/// <summary>
		/// With transacted, the context's commands run in a transaction that its Commit ends;
		/// disposed without Commit, the transaction is rolled back.
		/// </summary>
		public static T GetContext(bool transacted)
		{
			T context = new T();
			context.Open(transacted);
			return context;
		}
	}
}
