using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF.View.RepairSelectionView;
using Alvovio.Installation.ViewModel;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
	/// <summary>
	/// This step shows the page for choosing how to repair the installed products.
	/// </summary>
    [WizardStepAttribute()]
    internal class ShowRepairSelectionView : WizardUIStep 
	{
        private WpfRepairSelectionView view;

		/// <summary>
		/// Always shown once reached; the repair choice made on this page drives later steps that
		/// read SelectedRepairMode.
		/// </summary>
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
            if (view == null)
			{
				// WPF version
				string s = UIStrings.Repair_Products_Description;
                view = new WpfRepairSelectionView(RepairSelectionViewModelType.Default, s, UIStrings.Repair_Products);
				view.WizardNavigate    += Manager.Navigate;
			}	
			Form.SwitchView(view);
		}
	}
}
