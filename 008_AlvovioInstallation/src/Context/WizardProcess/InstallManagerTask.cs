namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The task of the install manager.
    /// </summary>
    public enum InstallManagerTask
    {
        ExecuteInstallSessions
    }
}
