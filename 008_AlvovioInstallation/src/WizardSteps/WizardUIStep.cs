using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps
{
	public abstract class WizardUIStep : WizardStep, IWizardUIStep
	{	
		#region Private date members
		private WizardForm _form = null;
		#endregion

		#region IWizardUIStep members
		public WizardForm Form
		{
			get { return _form; }
			set { _form = value; }
		}

        /// <summary>
        /// Sealed so every UI step runs on the form's thread; Form must be set before this is
        /// called or the InvokeRequired check throws.
        /// </summary>
        public sealed override void ExecuteStep(WizardStepEventArgs e)
        {
            // ensure this step executes on the UI thread of the main form,
            // or else we'll get lots of spurious threading errors
            if (Form.InvokeRequired)
            {
                // Invoke blocks the calling thread until ExecuteUIStep returns, so the step has
                // finished its synchronous work when ExecuteStep returns.
                Form.Invoke(new MethodInvoker(() => ExecuteUIStep(e)));
            }
            else
            {
                ExecuteUIStep(e);
            }
        }

        /// <summary>
        /// Called by WizardManager when the step is about to be displayed.
        /// </summary>
        /// <param name="e">Provides additional parameters sent by calling event.</param>
        protected virtual void ExecuteUIStep(WizardStepEventArgs e)
        {
        }

        #endregion
    }
}
