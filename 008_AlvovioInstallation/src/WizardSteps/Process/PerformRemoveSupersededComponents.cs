using System.ServiceProcess;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
    /// <summary>
    /// Superseded components step; passes on to the next step
    /// </summary>
    internal class PerformRemoveSupersededComponents : WizardStep
    {
        /// <summary>
        /// Run step
        /// </summary>
        /// <param name="e">Step event arguments</param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // Does no removal; it only forwards the same navigation action.
            this.Manager.Navigate(this, e);
        }
    }

}
