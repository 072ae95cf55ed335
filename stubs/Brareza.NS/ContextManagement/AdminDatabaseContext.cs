// Stands in for Brareza.NS.ContextManagement.AdminDatabaseContext, the NS platform's context for
// its admin database (classes, items, package SQL), with its deadlock-retrying runners.
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Threading;

namespace Brareza.NS.ContextManagement
{
	public class AdminDatabaseContext : DatabaseContext
	{
		/// <summary>
		/// SQL Server's error number for a transaction chosen as deadlock victim.
		/// </summary>
		private const int DeadlockVictim = 1205;
		private const int MaxAttempts = 5;

		/// <summary>
		/// Runs the action in a transaction of its own and commits it.
		/// </summary>
		public static void PerformTransactedDeadlockRetry(Action<AdminDatabaseContext> action, string message, string category)
		{
			Perform(context => { action(context); return true; }, true, message, category);
		}

		public static T PerformWithDeadlockRetry<T>(Func<AdminDatabaseContext, T> func, string message, string category)
		{
			return Perform(func, false, message, category);
		}

		/// <summary>
		/// A deadlock victim is run again, up to five attempts, waiting 100 ms more each time; not
		/// inside a transaction begun outside, which the deadlock has rolled back as a whole.
		/// </summary>
		private static T Perform<T>(Func<AdminDatabaseContext, T> func, bool transacted, string message, string category)
		{
			for (int attempt = 1; ; attempt++)
			{
				bool joined = InTransaction;
				try
				{
					using (AdminDatabaseContext context = new AdminDatabaseContext())
					{
						context.Open(transacted);
						T result = func(context);
						context.Commit();
						return result;
					}
				}
				catch (SqlException e) when (e.Number == DeadlockVictim && !joined && attempt < MaxAttempts)
				{
					Trace.WriteLine(category + ": deadlock, attempt " + attempt + " of " + MaxAttempts + ": " + message);
					Thread.Sleep(attempt * 100);
				}
			}
		}
	}
}
