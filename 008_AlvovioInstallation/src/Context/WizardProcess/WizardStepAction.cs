namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// What a wizard page or step asks the wizard manager to do.
    /// </summary>
    public enum WizardStepAction
    {
        Initializing,
        Next,
        Back,
        Cancel,
        Close,
        Shutdown
    }
}
