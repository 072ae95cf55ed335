// Stands in for Brareza.NS.Exceptions.AeXInvalidOperationException, raised when a call does not
// fit the object's state.
using System;

namespace Brareza.NS.Exceptions
{
	/// <summary>
	/// A call that is not valid in the object's current state.
	/// </summary>
	[Serializable]
	public class AeXInvalidOperationException : AeXException
	{
		public AeXInvalidOperationException(string message)
			: base(message)
		{
		}
	}
}
