/*
 * Shows the summary view, built once with the default type and with branding from
 * SummaryViewModel. The view's WizardNavigate event drives navigation.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View.SummaryView;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowSummaryView : WizardUIStep
	{
		private WpfSummaryView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (this.view == null)
			{
				// Branding is read only when the view is first created; later visits reuse it.
				SummaryViewModel.SummaryViewBranding branding = SummaryViewModel.GetBranding();
				this.view = new WpfSummaryView(SummaryViewModelType.Default, branding._helptext, branding._pagetitle);
				this.view.WizardNavigate += new WizardStepEventHandler(Manager.Navigate);
			}
			Form.SwitchView(this.view);
		}
	}
}
