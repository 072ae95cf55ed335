using System.Windows.Controls;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// A WPF page: shown by the wizard window (SwitchView) or inside a skinned dialog. The page's
    /// view model asks for navigation through WizardNavigate.
    /// </summary>
    public abstract class SIMBaseView : UserControl
    {
        public event WizardStepEventHandler WizardNavigate;

        public string PageTitle { get; set; }

        public string HelpText { get; set; }

        protected void OnWizardNavigate(WizardStepEventArgs e)
        {
            WizardNavigate?.Invoke(this, e);
        }
    }
}
