/*
 * Shows the Report Server configuration page unless the ITA configuration page was skipped or the
 * ITA pages do not apply, in which case the manager moves on. The view is created once and reused.
 */
using System;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    /// <summary>
    /// In ITA Configuration mode, object represents the Report server configuration user control.
    /// </summary>
    [WizardStepAttribute()]
    internal class ShowReportServerConfigurationView : WizardUIStep
    {
        ReportServerConfigurationView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            try
            {
                // The || short-circuits, so ShowITAConfigurationPages is not called when the page
                // is already marked as skipped.
                if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped ||
                    SimWizardContext.Current.InstallManager.ITAConfigurationManager.ShowITAConfigurationPages() == false)
                {
                    Manager.Navigate(this, e); return;
                }

                if (view == null)
                {
                    view = new ReportServerConfigurationView();
                    view.WizardNavigate += Manager.Navigate;
                }

                Form.SwitchView(view);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so no view switch or navigation
                // follows it.
                LogActivity.ReportException("Exception while switching to Report server Configuration View", ex);
            }
        }
    }
}
