using System;
using System.Collections.Generic;
using System.Text;

namespace Brareza.NS.Installation
{
	/// <summary>
	/// Names an install operation under way on this thread from creation to Dispose, so that
	/// errors can tell what was being installed. Operations nest.
	/// </summary>
	public class InstallOperationContext : IDisposable
	{
		[ThreadStatic]
		private static List<string> _operations;

		private bool _open;

		public InstallOperationContext(string operation)
		{
			if (_operations == null)
				_operations = new List<string>(4);
			_operations.Add(operation);
			_open = true;
		}

		/// <summary>
		/// The operations under way, outermost first, each after the separator; empty when none
		/// is.
		/// </summary>
		public static string CurrentOperations(string separator)
		{
			if (_operations == null || _operations.Count == 0)
				return String.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (string operation in _operations)
				sb.Append(separator).Append(operation);
			return sb.ToString();
		}

		public void Dispose()
		{
			if (!_open)
				return;
			_open = false;
			_operations.RemoveAt(_operations.Count - 1);
		}
	}
}
