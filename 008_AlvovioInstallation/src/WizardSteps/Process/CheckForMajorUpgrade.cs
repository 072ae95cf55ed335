/*
 * Passes straight through: no check is made and the step navigates on with the arguments it
 * received.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
    class CheckForMajorUpgrade : WizardStep
    {

        public override void ExecuteStep(WizardStepEventArgs e)
        {
                Manager.Navigate(this, e);
        }
    }
}
