using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;



namespace Alvovio.Installation.WizardSteps.Process
{
    class SaveNsConfigParams : WizardStep
    {
        /// <summary>
        /// Method invoked on step navigation  
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // Saved parameters are loaded only to learn whether any exist; a null result forces a
            // save even when not interactive.
            NsConfigureParameters netParams = NsConfigureParameters.Load();
            //if it interactive mode save and then go to next step or do nothing
            if (Context.SimApplicationContext.Current.InteractivityMode ==
                Context.InteractivityMode.Normal || (netParams == null))
            {
                // In non-interactive mode with existing saved parameters, the current values are
                // not written, so the stored ones are kept.
                SimWizardContext.Current.InstallManager.ConfigParams.Save();
                Manager.Navigate(this, e);
            }
            else
            {
                Manager.Navigate(this, e);
            }
        }
    }
}
