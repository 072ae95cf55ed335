/*
 * Confirms a SIM upgrade when moving forward. Actions other than Next pass through unchanged, and
 * Next without a SIM in the selection just continues. With a SIM selected, silent mode or a Yes
 * answer switches the wizard to UpgradeSIM and continues; any other answer reports CannotContinue
 * and navigates Back.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using System.Windows.Forms;

namespace Alvovio.Installation.WizardSteps.Process
{
	internal class CheckForSIMUpgrade : WizardStep
	{
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			if (e.Action == WizardStepAction.Next)
			{
				if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.ContainsSIM)
				{
					Manager.Navigate(this, WizardStepEventArgs.Next);
					return;
				}
				// Short-circuit evaluation means that in silent mode no message box is built or
				// shown.
				if (SimApplicationContext.Current.InteractivityMode == InteractivityMode.Silent || DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.Confirm_Upgrade_AIM,
					SimSkin.Current.AppName, System.Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question), DialogResult.Yes))
				{
					Manager.CurrentWizardMode = WizardMode.UpgradeSIM;
					Manager.Navigate(this, WizardStepEventArgs.Next);
					return;
				}
				FireWizardStepStatus(WizardStepStatus.CannotContinue, "SIM Selected for installation - required to continue");
				Manager.Navigate(this, WizardStepEventArgs.Back);
				return;
			}
			Manager.Navigate(this, e);
		}
	}
}
