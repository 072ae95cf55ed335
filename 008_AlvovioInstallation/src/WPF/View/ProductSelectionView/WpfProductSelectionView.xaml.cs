/*
 * Code-behind for a page view over ProductSelectionViewModelType. All behaviour comes from SIMView
 * and the XAML, and this class only constructs it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.Model;
using Alvovio.Installation.ViewModel;

namespace Alvovio.Installation.WPF.View.ProductSelectionView
{
    /// <summary>
    /// Interaction logic for WpfProductSelectionView.xaml
    /// </summary>
    public partial class WpfProductSelectionView : SIMView<ProductSelectionViewModelType>
    {
        /// <summary>
        /// The base receives type, help text and title first, and InitializeComponent then loads
        /// the controls.
        /// </summary>
        public WpfProductSelectionView(ProductSelectionViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
