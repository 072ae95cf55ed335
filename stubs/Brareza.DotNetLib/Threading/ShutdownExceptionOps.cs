// Stands in for the IsShutdownException extension of the vendor's .NET platform library (Brareza.DotNetLib).
using System;
using Brareza.DotNetLib.Exceptions;

namespace Brareza.DotNetLib.Threading
{
	public static class ShutdownExceptionOps
	{
		/// <summary>
		/// True for the exception a wait throws when the process goes down.
		/// </summary>
		public static bool IsShutdownException(this Exception e)
		{
			return e is ShutdownException;
		}
	}
}
