/*
 * WPF page for the KMS view model type; the constructor forwards its arguments to the base view,
 * then builds the XAML controls.
 */
namespace Alvovio.Installation.WPF.View.KMSView
{
    #region using region

    using System.Windows.Controls;
    #endregion

    public partial class WpfKMSView : SIMView<ViewModel.KMSViewModelType>
    {
        #region constructor

        public WpfKMSView(ViewModel.KMSViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            // This runs after the base constructor.
            InitializeComponent();
        }

        #endregion
    }
}
