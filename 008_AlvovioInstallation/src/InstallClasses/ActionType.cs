namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Flags of ProductListingManager.SetInstalledProducts named after the wizard action that
    /// ends with reading the installed products again.
    /// </summary>
    public static class ActionType
    {
        /// <summary>
        /// After a (re)configuration: the configured state is read too, as InstallManager asks
        /// with 4 while the database is accessible.
        /// </summary>
        public const int kReConfiguration = 4;
    }
}
