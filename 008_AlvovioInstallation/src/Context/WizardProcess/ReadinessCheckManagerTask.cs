namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The task of the readiness check manager.
    /// </summary>
    public enum ReadinessCheckManagerTask
    {
        PerformInstallReadinessCheck
    }
}
