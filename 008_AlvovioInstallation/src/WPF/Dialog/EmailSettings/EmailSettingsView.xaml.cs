using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.Dialog.EmailSettings
{
    /// <summary>
    /// The NS e-mail notification settings (EmailSettingsViewModel), shown from the NS settings
    /// page in a skinned dialog.
    /// </summary>
    public partial class EmailSettingsView : SIMView<DefaultViewModelType>
    {
        public EmailSettingsView(DefaultViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
