namespace Alvovio.Installation
{
    /// <summary>
    /// How a product configuration was queued: a first install, an update of the installed
    /// version, or an upgrade to a new one.
    /// </summary>
    public enum ConfigurationType
    {
        Install,
        Update,
        Upgrade
    }
}
