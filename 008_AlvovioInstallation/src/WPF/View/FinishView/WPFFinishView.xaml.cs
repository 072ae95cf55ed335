/*
 * WPF page for the finish view model type; the constructor forwards its three arguments to the
 * base view, then loads the page markup.
 */
namespace Alvovio.Installation.WPF.View.FinishView
{
    #region using region

    using Alvovio.Installation.ViewModel;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    public partial class WpfFinishView : SIMView<ViewModel.FinishViewModelType>
    {
        #region constructor

        public WpfFinishView(ViewModel.FinishViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            // The base constructor has already run here, so the markup is built after the base
            // setup.
            InitializeComponent();
        }
        #endregion
    }
}
