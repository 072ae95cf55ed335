/*
 * Shows the finish view that fits the current wizard mode. DetectPageRequired maps the mode to a
 * FinishViewModelType. On first use the step builds the WPF view with a title and help text for
 * that mode and error state, and it marks the view model as failed whenever the wizard status is
 * Error. Once shown, the step waits for the view's WizardNavigate event to go on.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View.FinishView;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowFinishedView : WizardUIStep
	{
		private WpfFinishView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			FinishViewModelType mode;
			if (DetectPageRequired(out mode))
			{
				if (this.view == null)
				{
					string helpText;
					string formTitle;
					// The title and help text are fixed when the view is first built, from the
					// mode and error status at that moment. Later visits reuse the cached view and
					// update only ActionFailed.
					FinishViewModel.GetPageTitleAndHelp(out formTitle, out helpText, mode, SimWizardContext.Current.WizardStatus == WizardStatus.Error);
					this.view = new WpfFinishView(mode, helpText, formTitle);
					this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
				}
				// ActionFailed is only ever set to true here and never reset, so a failure shown
				// once stays marked.
				if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
				{
					((FinishViewModel)this.view.DataContext).ActionFailed = true;
				}
				this.Form.SwitchView(this.view);
				return;
			}
			this.Manager.Navigate(this, e);
		}

		/// <summary>
		/// Modes not listed fall back to kInstall. For example, RepairITMS with kBackupRecovery
		/// gives kBackup when the recovery content is a backup collection and kRestore otherwise,
		/// and other repair selections give kRepair.
		/// </summary>
		private bool DetectPageRequired(out FinishViewModelType mode)
		{
			switch (this.Manager.CurrentWizardMode)
			{
			case WizardMode.PlatformInstall:
			case WizardMode.Install:
			case WizardMode.InstallOptions:
				mode = FinishViewModelType.kInstall;
				break;
			case WizardMode.RepairITMS:
				if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kBackupRecovery)
				{
					mode = (SimWizardContext.Current.InstallManager.RecoveryContent.IsBackupCollection ? FinishViewModelType.kBackup : FinishViewModelType.kRestore);
				}
				else
				{
					mode = FinishViewModelType.kRepair;
				}
				break;
			case WizardMode.Uninstall:
			case WizardMode.UninstallAll:
				mode = FinishViewModelType.kUninstall;
				break;
			case WizardMode.CreatePackage:
				mode = FinishViewModelType.kCreatePackage;
				break;
			case WizardMode.CriticalUpdate:
			case WizardMode.CriticalUpdateUninstall:
				mode = FinishViewModelType.kCriticalUpdate;
				break;
			case WizardMode.Update:
				mode = FinishViewModelType.kInstallUpdates;
				break;
			case WizardMode.CreateInstallList:
				mode = FinishViewModelType.kCreateInstallList;
				break;
			case WizardMode.ReconfigureDatabase:
				mode = FinishViewModelType.kConfigure;
				break;
			case WizardMode.HotFixes:
				mode = FinishViewModelType.kHotfixes;
				break;
			default:
				mode = FinishViewModelType.kInstall;
				break;
			}
			return true;
		}
	}
}
