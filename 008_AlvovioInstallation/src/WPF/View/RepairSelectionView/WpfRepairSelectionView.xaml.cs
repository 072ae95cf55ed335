/*
 * Code-behind for a page view typed on RepairSelectionViewModelType. Construction hands the
 * arguments to SIMView and then loads the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.View.RepairSelectionView
{
    /// <summary>
    /// Interaction logic for WpfRepairSelectionView.xaml
    /// </summary>
    public partial class WpfRepairSelectionView : SIMView<RepairSelectionViewModelType>
    {
        /// <summary>
        /// The base constructor gets the three arguments unchanged, and InitializeComponent runs
        /// afterwards.
        /// </summary>
        public WpfRepairSelectionView(RepairSelectionViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }

    }
}
