using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF.View.ConfigSelectionView;
using Alvovio.Installation.ViewModel;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
	/// <summary>
	/// This step shows the page for choosing how to reconfigure the existing settings.
	/// </summary>
    [WizardStepAttribute()]
    internal class ShowConfigSelectionView : WizardUIStep 
	{
        private WpfConfigSelectionView view;

		/// <summary>
		/// Shown in every mode the wizard routes here, with no skip path, and the view is built
		/// only on the first visit.
		/// </summary>
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
            if (view == null)
			{
				// WPF version
				string s = UIStrings.Reconfigure_NS_Description;
                view = new WpfConfigSelectionView(ConfigSelectionViewModelType.Default, s, UIStrings.ReconfigureNS);
				view.WizardNavigate    += Manager.Navigate;
			}	
			Form.SwitchView(view);
		}
	}
}
