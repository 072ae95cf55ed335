namespace Alvovio.Installation.Context
{
    /// <summary>
    /// How the installer runs: Normal with its windows, Silent or Unattended from an automation
    /// file without asking the user.
    /// </summary>
    public enum InteractivityMode
    {
        Normal,
        Silent,
        silent = Silent,
        Unattended
    }
}
