using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The platform version ConfigureNS builds its task list for.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The version of the installed platform (installedPlatform), or of the platform among the
        /// components being installed, else, with includeInstalled, of the installed one.
        /// SmpUnknownVersion when there is none.
        /// </summary>
        public static Version GetPlatformVersion(bool installedPlatform, bool includeInstalled)
        {
            if (installedPlatform)
                return GetInstalledPlatformVersion(true) ?? SmpUnknownVersion;
            return SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, includeInstalled);
        }
    }
}
