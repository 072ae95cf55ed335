/*
 * Shows the Analysis Server configuration page when the ITA configuration manager says its pages
 * apply, and otherwise lets the manager move straight on. The view is built on first use and
 * reused on later visits.
 */
using System;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    /// <summary>
    /// In ITA Configuration mode, 
    /// The object represent the Analysis server configuration user control.
    /// </summary>
    [WizardStepAttribute()]
    internal class ShowAnalysisServerConfigurationView : WizardUIStep
    {

        AnalysisServerConfigurationView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            try
            {
                if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.ShowITAConfigurationPages() == false )
                {
                    Manager.Navigate(this, e); return;
                }

                if (view == null)
                {
                    view = new AnalysisServerConfigurationView();
                    // The handler is attached only when the view is created, so reuse never adds a
                    // second one.
                    view.WizardNavigate += Manager.Navigate;
                }

                Form.SwitchView(view);
            }

            catch(Exception ex)
            {
                // Errors are only logged, so after a failure the step neither switches view nor
                // navigates.
                LogActivity.ReportException("Failed to Switch Analysis Server Configuration View.", ex);

            }
        }
    }
}
