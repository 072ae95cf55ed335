/*
 * Shows the NS application-identity settings page in Install or Reconfigure mode, or skips it when
 * DetectPageMode returns None. The page title and help text are both formatted with the skin's
 * AppServerName. The view is created once and wired to the manager, and after that the view drives
 * navigation.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View.NSSettingsView;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowNSApplicationIdentityView : WizardUIStep
	{
		private WpfNSSettingsView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			NSSettingsViewModelType mode = DetectPageMode();
			if (mode != NSSettingsViewModelType.None)
			{
				if (this.view == null)
				{
					// The strings are formatted only at first construction, so the mode and server
					// name captured then stay with the cached view.
					string helpText = string.Format(UIStrings.NS_AppIdentity_HelpText, SimSkin.Current.AppServerName);
					string formTitle = string.Format(UIStrings.NS_AppIdentity, SimSkin.Current.AppServerName);
					this.view = new WpfNSSettingsView(mode, helpText, formTitle);
					this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
				}
				this.Form.SwitchView(this.view);
				return;
			}
			this.Manager.Navigate(this, e);
		}

		private NSSettingsViewModelType DetectPageMode()
		{
			// During database reconfiguration the page is skipped only for database-only mode;
			// every other wizard mode shows it for install.
			if (this.Manager.CurrentWizardMode == WizardMode.ReconfigureDatabase)
			{
				if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode != NSSettingsConfigurationMode.kDatabaseConfig)
				{
					return NSSettingsViewModelType.Reconfigure;
				}
				return NSSettingsViewModelType.None;
			}
			return NSSettingsViewModelType.Install;
		}
	}
}
