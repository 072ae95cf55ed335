using System;
using System.Threading;
using System.Runtime.CompilerServices;

#pragma warning disable 1591 //no XML comments

// ReSharper disable once RedundantNameQualifier
namespace Alvovio.Telemetry.Items
{
	#region DummyDisposable
	/// <summary>
	/// Dummy object, that does nothing.<br/>
	/// Used as a return value instead of null, to avoid null checks.<br/>
	/// Repeated instances are discarded.
	/// </summary>
	public sealed class DummyDisposableTm
	{
#pragma warning disable 1591//no XML for public
		/// <summary>
		/// One shared instance is returned instead of null so callers can dispose the result
		/// without checking it first.
		/// </summary>
		public static readonly IDisposable Instance = new Entry();
#pragma warning restore 1591//no XML for public

		/// <summary>
		/// is that object the shared instance
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Runtime.TargetedPatchingOptOut("Performance critical")]
		public static bool IsDummy(IDisposable me)
		{
			return object.ReferenceEquals(Instance, me);
		}


		/// <summary>
		/// Mute.
		/// </summary>
		private sealed class Entry : IDisposable
		{

			void IDisposable.Dispose() { }
		}
	}
	#endregion

	#region DisposableMutexLocker
	/// <summary>
	/// Helper class for windows' mutex objects.<br/>
	/// Allows enters into mutex that release when it disposes.<br/>
	/// </summary>
	public static class DisposableMutexLockerTm
	{

		/// <summary>
		/// Returns an IDisposable that releases the mutex when disposed. On timeout it returns
		/// null, or the dummy instance if returnDummyOnTimeout is set.
		/// </summary>
		public static IDisposable Enter(
			 Mutex mutex,
			 int maxWaitTime = Timeout.Infinite,
			 bool returnDummyOnTimeout = false)
		{

			bool entered = false;

			try
			{
				entered = mutex.WaitOne(maxWaitTime, false);
			}
			catch (AbandonedMutexException)//most often thrown, no error
			{
				entered = true;
			}
			catch //other errors
			{
				entered = false;
			}

			if (entered == false)
			{
				return
					returnDummyOnTimeout
						? DummyDisposableTm.Instance
						: null;
			}

			IDisposable entry = new Entry(mutex);

			return entry;
		}

		private sealed class Entry : IDisposable
		{
			private readonly Mutex _mutex;


			[MethodImpl(MethodImplOptions.AggressiveInlining)]//method call penalty is removed for functions that are short samples of code
			[System.Runtime.TargetedPatchingOptOut("Performance critical")]
			public Entry(Mutex mutex)
			{
				_mutex = mutex;
			}

			/// <summary>
			/// Releases the mutex.<br/>
			/// GC suppressed if not called from finalizer.
			/// </summary>
			/// <param name="dispose">true when not called from the finalizer</param>
			private void Dispose(bool dispose)
			{
				// ReleaseMutex throws if called from a thread that does not own the mutex, which
				// happens when the finalizer runs it. That error is swallowed.
				try
				{
					_mutex.ReleaseMutex();
				}
				catch
				{
				}
				finally
				{
					if (dispose)
					{
						GC.SuppressFinalize(this);
					}
				}
			}

			/// <summary>
			/// releases the mutex and suppresses finalization
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
			}

			/// <summary>
			/// The finalizer runs on the finalizer thread, so the release there normally fails and
			/// is silently ignored.
			/// </summary>
			~Entry()
			{
				Dispose(false);
			}
		}

	}
	#endregion

	#region DisposableLocker extensions

	public static class DisposableLockersExtensionsTm
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]//method call penalty is removed for functions that are short samples of code
		[System.Runtime.TargetedPatchingOptOut("Performance critical")]
		public static IDisposable EnterDisposableLockTm(
			this Mutex mutex,
			int maxWaitTime = Timeout.Infinite,
			bool returnDummyOnTimeout = false)
		{
			return DisposableMutexLockerTm.Enter(mutex, maxWaitTime, returnDummyOnTimeout);
		}
	}
	#endregion
}
#pragma warning restore 1591 //no XML comments
