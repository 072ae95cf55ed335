// Stands in for Brareza.NS.Exceptions.AeXItemImportException, raised when package items fail to import.
using System;

namespace Brareza.NS.Exceptions
{
	/// <summary>
	/// A failure while importing package items (classes, SQL).
	/// </summary>
	[Serializable]
	public class AeXItemImportException : AeXException
	{
		public AeXItemImportException(string message)
			: base(message)
		{
		}

		public AeXItemImportException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
