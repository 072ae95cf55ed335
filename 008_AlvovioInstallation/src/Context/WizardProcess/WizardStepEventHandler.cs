namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Raised by wizard pages and steps to navigate (WizardManager.Navigate).
    /// </summary>
    public delegate void WizardStepEventHandler(object sender, WizardStepEventArgs e);
}
