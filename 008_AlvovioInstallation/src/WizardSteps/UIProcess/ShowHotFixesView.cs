/*
 * Always shows the hot fixes page, building the view and its navigation hook on the first call and
 * reusing them afterwards.
 */
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    [WizardStepAttribute()]
    class ShowHotFixesView : WizardUIStep
    {
        HotFixesProductsView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            if (view == null)
                 {
                    view = new HotFixesProductsView();
                    view.WizardNavigate += Manager.Navigate;
                 }
            Form.SwitchView(view);
        }
     }
}
