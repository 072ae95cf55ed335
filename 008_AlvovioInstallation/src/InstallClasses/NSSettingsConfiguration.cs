namespace Alvovio.Installation.InstallClasses
{
    /// <summary>
    /// Holds the NS reconfiguration choice made in the wizard; a new instance is a database
    /// reconfiguration (the first mode).
    /// </summary>
    internal class NSSettingsConfiguration
    {
        internal NSSettingsConfigurationMode SelectedMode
        {
            get;
            set;
        }
    }
}
