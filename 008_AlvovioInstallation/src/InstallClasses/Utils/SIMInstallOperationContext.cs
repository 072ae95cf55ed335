/*
 * Marks an install as in progress in the registry for an object's lifetime: construction sets
 * InstallInProgress to 1 and Dispose sets it to 0, so callers wrap the work in a using block.
 */
using System;

namespace Alvovio.Installation.InstallClasses.Utils
{
    public class SIMInstallOperationContext : IDisposable
    {
        #region Constructors (1)

        public SIMInstallOperationContext()
        {
            SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 1);
        }

        #endregion Constructors 

        public static IDisposable GetContext()
        {
            return new SIMInstallOperationContext();
        }

        public void Dispose()
        {
            // Always writes 0. With nested contexts, the first Dispose clears the flag while an
            // outer context is still open.
            SimRegistry.SetSimSetting(SimSetting.InstallInProgress, 0);
        }

    }
}
