/*
 * Shows the billboards view while a wizard action runs, with the view mode chosen from the wizard
 * mode. Settings repair during database reconfiguration skips the view. The view is created once
 * per step instance and sends its navigation requests to the manager. After switching to it, the
 * step navigates on at once with the incoming arguments instead of waiting for the view.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowBillboardView : WizardUIStep
	{
		private BillboardsView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (Manager.CurrentWizardMode == WizardMode.ReconfigureDatabase && SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kSettingsRepair)
			{
				Manager.Navigate(this, e);
				return;
			}
			// The view is built and subscribed only once, so repeated visits do not add duplicate
			// WizardNavigate handlers.
			if (view == null)
			{
				view = new BillboardsView();
				view.WizardNavigate += new WizardStepEventHandler(Manager.Navigate);
			}
			// Modes with no case here, such as CreateInstallList, leave view.Mode at whatever
			// value it already had.
			switch (Manager.CurrentWizardMode)
			{
			case WizardMode.PlatformInstall:
			case WizardMode.Install:
			case WizardMode.InstallOptions:
				view.Mode = BaseView.ViewMode.Install;
				break;
			case WizardMode.UpgradeSIM:
				view.Mode = BaseView.ViewMode.UpgradeAIM;
				break;
			case WizardMode.RepairITMS:
				view.Mode = BaseView.ViewMode.Repair;
				break;
			case WizardMode.Uninstall:
			case WizardMode.UninstallAll:
				view.Mode = BaseView.ViewMode.Uninstall;
				break;
			case WizardMode.CreatePackage:
				view.Mode = BaseView.ViewMode.CreatePackage;
				break;
			case WizardMode.CriticalUpdate:
			case WizardMode.CriticalUpdateUninstall:
				view.Mode = BaseView.ViewMode.UpdatePl;
				break;
			case WizardMode.Update:
				view.Mode = BaseView.ViewMode.InstallUpdates;
				break;
			case WizardMode.ReconfigureDatabase:
				view.Mode = BaseView.ViewMode.Configure;
				break;
			case WizardMode.HotFixes:
				view.Mode = BaseView.ViewMode.HotFixes;
				break;
			}
			Form.SwitchView(view);
			Manager.Navigate(this, e);
		}
	}
}
