using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.Dialog.SimSettings
{
    /// <summary>
    /// The installer's settings (SimSettingsViewModel), shown by the main window in a skinned
    /// dialog.
    /// </summary>
    public partial class SimSettingsView : SIMView<DefaultViewModelType>
    {
        public SimSettingsView(DefaultViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
