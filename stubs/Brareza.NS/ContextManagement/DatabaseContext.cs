// Stands in for Brareza.NS.ContextManagement.DatabaseContext, the NS platform's connection to its
// database. Here it is a SqlClient connection made from the connection string "NS" of the
// program's configuration file (default: the database NS on 127.0.0.1).
using System;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;

namespace Brareza.NS.ContextManagement
{
	/// <summary>
	/// A database context belongs to one thread. The first one opened on a thread opens the
	/// connection; the ones opened inside it use the same connection and transaction.
	/// </summary>
	public class DatabaseContext : IDisposable
	{
		private const string DefaultConnectionString = "Data Source=127.0.0.1;Initial Catalog=NS;Integrated Security=SSPI";

		[ThreadStatic]
		private static DatabaseContext _current;

		private DatabaseContext _outer;
		private SqlConnection _connection;
		private SqlTransaction _transaction;
		private bool _ownsConnection;
		private bool _ownsTransaction;
		private bool _open;

		public static DatabaseContext GetContext()
		{
			DatabaseContext context = new DatabaseContext();
			context.Open(false);
			return context;
		}

		/// <summary>
		/// True when the context open on this thread runs in a transaction.
		/// </summary>
		internal static bool InTransaction
		{
			get { return _current != null && _current._transaction != null; }
		}

		/// <summary>
		/// Makes this the thread's context until it is disposed. With transacted it starts a
		/// transaction, unless one runs already (it then takes part in that one); Commit ends the
		/// transaction it started, and disposing it uncommitted rolls that back.
		/// </summary>
		public void Open(bool transacted)
		{
			if (_open)
				throw new InvalidOperationException("The database context is open already.");

			DatabaseContext outer = _current;
			if (outer != null)
			{
				_connection = outer._connection;
				_transaction = outer._transaction;
			}
			else
			{
				ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["NS"];
				_connection = new SqlConnection(settings != null ? settings.ConnectionString : DefaultConnectionString);
				_ownsConnection = true;
				try
				{
					_connection.Open();
				}
				catch
				{
					_connection.Dispose();
					throw;
				}
			}

			if (transacted && _transaction == null)
			{
				_transaction = _connection.BeginTransaction();
				_ownsTransaction = true;
			}
			_outer = outer;
			_open = true;
			_current = this;
		}

		public DbCommand CreateCommand()
		{
			if (!_open)
				throw new ObjectDisposedException(GetType().Name);
			SqlCommand command = _connection.CreateCommand();
			command.Transaction = _transaction;
			return command;
		}

		public DbCommand CreateCommand(string commandText)
		{
			DbCommand command = CreateCommand();
			command.CommandText = commandText;
			return command;
		}

		/// <summary>
		/// Commits the transaction this context started; a context without one has nothing to
		/// commit.
		/// </summary>
		public void Commit()
		{
			if (!_ownsTransaction || _transaction == null)
				return;
			_transaction.Commit();
			_transaction.Dispose();
			_transaction = null;
		}

		public void Dispose()
		{
			if (!_open)
				return;
			_open = false;
			if (_current == this)
				_current = _outer;

			if (_ownsTransaction && _transaction != null)
			{
				try
				{
					_transaction.Rollback();
				}
				catch (InvalidOperationException)
				{
					// The server ended the transaction already (a deadlock victim, for example).
				}
				_transaction.Dispose();
				_transaction = null;
			}
			if (_ownsConnection)
				_connection.Dispose();
		}
	}
}
