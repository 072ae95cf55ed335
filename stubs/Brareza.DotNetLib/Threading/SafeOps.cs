// Stands in for Brareza.DotNetLib.Threading.SafeOps of the vendor's .NET platform library: waits, signals
// and thread stops that tolerate shutdown.
using System;
using System.Threading;
using Brareza.DotNetLib.Exceptions;

namespace Brareza.DotNetLib.Threading
{
	public static class SafeOps
	{
		/// <summary>
		/// Waits up to <paramref name="ms"/> for the handle or for the orderly shutdown (AtrsPerformance);
		/// true when either came. When the runtime itself is going down, throws a ShutdownException if
		/// <paramref name="throwOnShutdown"/> is set.
		/// </summary>
		public static bool WaitOne(WaitHandle handle, int ms, bool throwOnShutdown)
		{
			int index = WaitHandle.WaitAny(new[] {handle, AtrsPerformance.ShutdownEvent}, ms);
			if(throwOnShutdown && (Environment.HasShutdownStarted || AppDomain.CurrentDomain.IsFinalizingForUnload()))
			{
				throw new ShutdownException();
			}
			return index != WaitHandle.WaitTimeout;
		}

		public static void Set(ManualResetEvent handle)
		{
			try
			{
				handle.Set();
			}
			catch(ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Waits up to <paramref name="ms"/> for the thread to end, aborts it past that, and clears the reference.
		/// </summary>
		public static void Shutdown(ref Thread thread, int ms)
		{
			Thread current = Interlocked.Exchange(ref thread, null);
			if(current != null && !current.Join(ms))
			{
				current.Abort();
			}
		}
	}
}
