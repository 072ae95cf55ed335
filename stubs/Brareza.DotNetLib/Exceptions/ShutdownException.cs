// Stands in for the shutdown exception of the vendor's .NET platform library (Brareza.DotNetLib.Exceptions),
// thrown by SafeOps.WaitOne when the process goes down.
using System;

namespace Brareza.DotNetLib.Exceptions
{
	[Serializable]
	public class ShutdownException : Exception
	{
		public ShutdownException() : base("The process is shutting down.")
		{
		}
	}
}
