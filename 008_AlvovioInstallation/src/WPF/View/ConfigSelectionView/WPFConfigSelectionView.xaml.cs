/*
 * WPF page for the config-selection view model type; the constructor hands the type, help text and
 * title to the base view before loading the markup.
 */
namespace Alvovio.Installation.WPF.View.ConfigSelectionView
{
    #region using region

    using Alvovio.Installation.ViewModel;
    using System.Windows;
    #endregion

    public partial class WpfConfigSelectionView : SIMView<ViewModel.ConfigSelectionViewModelType>
    {
        #region constructor

        public WpfConfigSelectionView(ViewModel.ConfigSelectionViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            // InitializeComponent creates the controls from the page's XAML and links their named
            // fields.
            InitializeComponent();
        }
        #endregion
    }
}
