/*
 * Shows the licensing page during an upgrade only when licences are required, the wizard is not in
 * error, and no loaded licence allows the product upgrade. In every other case the step moves
 * straight on through the manager.
 */
using System.Linq;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF.View;
using Alvovio.Installation.Model;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WizardSteps;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    /// <summary>
    /// Shows the Brareza Product Licensing dialog.
    /// </summary>
    [WizardStepAttribute()]
    internal class ShowUpgradeLicensingView : WizardUIStep
    {
        private WpfLicensingView _view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            if (SimWizardContext.Current.WizardStatus != WizardStatus.Error &&
                SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireLicenses)
            {
                LicensingViewModelType uiMode = LicensingViewModelType.Upgrade;
                string wizardHelpText = UIStrings.Evaluate_Or_Install_LicensesForInstalled;

                // A licence counts only if its Count is above zero, it is applicable and it allows
                // product upgrade; one such licence is enough to skip the page.
                if(Alvovio.Installation.Model.LicenseManager.Instance.Licenses
                    .Values
                        .Where(l => l.Count > 0 && l.IsApplicable)
                        .ToList()
                        .Where(x => x.AllowProductUpgrade)
                        .Any())
                {
                    // Licensing in place to allow upgrade.
                    Manager.Navigate(this, e);
                }
                else
                {
                    // The view is built once; later visits reuse it with the Upgrade mode and help
                    // text it was first given.
                    if (_view == null)
                    {
                        _view = new WpfLicensingView(uiMode, wizardHelpText, UIStrings.Brareza_Product_Licensing);
                        _view.WizardNavigate += Manager.Navigate;
                    }

                    Form.SwitchView(_view);
                }
                return;
            }

            Manager.Navigate(this, e);
            return;
        }
    }
}
