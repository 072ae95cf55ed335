using System;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The member of Utils that the IT Analytics configuration check uses.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Called just before an AppDomain of the installer is unloaded: collects garbage and waits
        /// for pending finalizers, so no finalizer still holds a proxy into that domain while it goes.
        /// </summary>
        public static void BeforeAppDomainUnload()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
