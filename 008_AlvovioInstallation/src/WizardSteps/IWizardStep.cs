using System;
using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps
{
    /// <summary>
    /// A single step executed by the wizard manager.
    /// </summary>
    public interface IWizardStep
    {
        /// <summary>
        /// Executes the step.
        /// </summary>
        void ExecuteStep(WizardStepEventArgs e);

        /// <summary>
        /// The wizard manager that owns the step.
        /// </summary>
        WizardManager Manager { get; set; }

        /// <summary>
        /// Raised when the status of the step changes.
        /// </summary>
        event EventHandler<WizardStepStatusEventArgs> WizardStepStatusEvent;
    }

    /// <summary>
    /// Steps operating on controls shall implement this.
    /// </summary>
    public interface IWizardUIStep : IWizardStep
    {
        /// <summary>
        /// Get the window (form). 
        /// </summary>
        WizardForm Form { get; set; }      
    }


    /// <summary>
    /// Defines the status of the wizard step
    /// </summary>
    public enum WizardStepStatus
    {
        /// <summary>
        /// The wizard step has not yet been executed
        /// </summary>
        Unknown,

        /// <summary>
        /// The wizard step has determined that the user cannot continue
        /// with the wizard.
        /// </summary>
        CannotContinue
    }
}
