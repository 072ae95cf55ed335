namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The task of the wizard manager.
    /// </summary>
    public enum WizardManagerTask
    {
        ManageWizardNavigation
    }
}
