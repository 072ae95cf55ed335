using System.Linq;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF.View;
using Alvovio.Installation.Model;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.Managers;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    /// <summary>
    /// Shows the Brareza Product Licensing dialog for disaster recovery installation.
    /// </summary>
    [WizardStepAttribute()]
    internal class ShowDRLicensingView : WizardUIStep
    {
        private WpfLicensingView _view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            // Clears disaster recovery mode when no existing database is used, so a flag left from
            // an earlier pass does not carry over.
            if (!SimWizardContext.Current.InstallManager.ConfigParams.UseExisting)
            {
                LicenseManager.Instance.DisasterRecoveryMode = false;
            }

            // Needs an existing database, no wizard error, components that require licences, and
            // at least one existing licence.
            if (SimWizardContext.Current.InstallManager.ConfigParams.UseExisting &&
                SimWizardContext.Current.WizardStatus != WizardStatus.Error &&
                SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireLicenses &&
                SimWizardContext.Current.InstallManager.ConfigParams.ExistingLicenses.Any())
            {
                LicensingViewModelType uiMode = LicensingViewModelType.DisasterRecovery;
                string wizardHelpText = UIStrings.Load_LicensesForOffBoxUpgrade;

                if (!LicenseManager.Instance.DisasterRecoveryMode)
                {
                    // check local persisted licensing plus auto-import to see if disaster recovery actually needed.
                    LicenseManager.Instance.RefreshLicenses(true, false);
                    // Counts only applicable licences with Count above zero; if these allow the
                    // off-box install, the page is skipped and the flag stays false.
                    if(SimLicenseContext.LicensingAllowsProductInstallationForOffBox(LicenseManager.Instance.Licenses.Values.Where(l => l.Count > 0 && l.IsApplicable).ToList()))
                    {
                        // Disaster recovery not needed - continue with the wizard
                        Manager.Navigate(this, e);
                        return;
                    }
                    // Disaster Recovery is needed - Switch UI to CDF file selection mode 
                    LicenseManager.Instance.DisasterRecoveryMode = true;
                }
                // Once DisasterRecoveryMode is true the refresh above is skipped, so coming back
                // always shows the page.
                if (_view == null)
                {
                    _view = new WpfLicensingView(uiMode, wizardHelpText, UIStrings.Brareza_Product_Licensing);
                    _view.WizardNavigate += Manager.Navigate;
                }

                Form.SwitchView(_view);
                return;
            }

            Manager.Navigate(this, e);    // Not needed in this mode
            return;
        }
    }
}
