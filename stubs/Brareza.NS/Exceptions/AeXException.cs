// Stands in for Brareza.NS.Exceptions.AeXException, the NS platform's base exception.
using System;

namespace Brareza.NS.Exceptions
{
	/// <summary>
	/// Error raised by NS platform code.
	/// </summary>
	[Serializable]
	public class AeXException : Exception
	{
		public AeXException(string message)
			: base(message)
		{
		}

		public AeXException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
