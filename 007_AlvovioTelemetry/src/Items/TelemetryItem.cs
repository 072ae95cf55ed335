/*
 * Abstract base for telemetry items that supplies one named mutex, created lazily through a
 * Singleton, and EnterSchedule, which enters that mutex with a timeout so that schedule runs
 * guarded by it do not overlap.
 */
using System;
using Brareza.Common.Singletons;
using Brareza.NS.ItemManagement;
using Alvovio.Telemetry.Helpers;
using Alvovio.Telemetry.Interfaces;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alvovio.Telemetry.Items
{
    [Guid("00ec8ef3-a073-4b81-b236-38725e5aa05a")]
    public abstract class TelemetryItem : Item, IItemScheduling
    {
        #region Synchronization objects

        /// <summary>
        /// Full control is granted to the world SID so processes under other accounts can open and
        /// wait on the same named mutex; the "Global\\" prefix puts the name in the namespace
        /// shared across sessions.
        /// </summary>
        protected static readonly Singleton<System.Threading.Mutex> ScheduleMutex = new Singleton<System.Threading.Mutex>(true, () =>
        {
	        //Without these access rights Telemetry fails to collect the UpdateLastScanResults statistic on the Telemetry robustness feature.
	        System.Security.AccessControl.MutexSecurity securitySettings = new System.Security.AccessControl.MutexSecurity();
	        securitySettings.SetAccessRule(
		        new System.Security.AccessControl.MutexAccessRule(
			        new System.Security.Principal.SecurityIdentifier(
				        System.Security.Principal.WellKnownSidType.WorldSid, null),
			        System.Security.AccessControl.MutexRights.FullControl,
			        System.Security.AccessControl.AccessControlType.Allow));

	        bool createdNew;
	        // The mutex is created without initial ownership, so merely creating it never blocks
	        // other waiters.
	        return new System.Threading.Mutex(false, "Global\\Telemetry_CollectorUploaderSchedule", out createdNew, securitySettings);
        });

		#endregion

		[MethodImpl(MethodImplOptions.AggressiveInlining)]//method call penalty is removed for functions that are short samples of code
		[System.Runtime.TargetedPatchingOptOut("Performance critical")]
		internal static IDisposable EnterSchedule(int maxWaitTime = 30000)
		{
			// A disposable that releases the mutex is returned when it is entered, an abandoned
			// mutex counting as entered; on timeout or any other wait error the result is null,
			// since no dummy is requested.
			return ScheduleMutex.Value.EnterDisposableLockTm(maxWaitTime);
		}
	}
}
