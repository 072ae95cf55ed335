using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps
{
    /// <summary>
    /// Views that implement this raise WizardNavigate to ask the wizard manager to move.
    /// </summary>
    public interface IWizardView
    {
        // Events

        /// <summary>
        /// Raised when the step needs to raise an event to the surrounding manager.
        /// </summary>
        event WizardStepEventHandler WizardNavigate;
    }
}
