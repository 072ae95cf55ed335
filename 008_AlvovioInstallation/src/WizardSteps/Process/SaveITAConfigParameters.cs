using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;


namespace Alvovio.Installation.WizardSteps.Process
{
    class SaveITAConfigParameters : WizardStep
    {
        /// <summary>
        /// This method saves ITA configuation parameters.
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            //if it interactive mode save and then go to next step or do nothing
            if (Context.SimApplicationContext.Current.InteractivityMode ==
                Context.InteractivityMode.Normal &&
                !SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped &&
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ShowITAConfigurationPages())
            {
                //Save the register values.
                SimWizardContext.Current.InstallManager.ITAConfigParams.Save();
                // Both branches navigate identically; only the save depends on interactive mode
                // with configuration pages shown and not skipped.
                Manager.Navigate(this, e);
            }
            else
            {
                Manager.Navigate(this, e);
            }
        }
    }
}
