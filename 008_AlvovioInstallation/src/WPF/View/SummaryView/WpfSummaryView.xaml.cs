/*
 * Code-behind for a page view over SummaryViewModelType. It only forwards constructor arguments to
 * SIMView and loads its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.Model;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.View.SummaryView
{
    /// <summary>
    /// Interaction logic for WpfSummaryView.xaml
    /// </summary>
    public partial class WpfSummaryView : SIMView<SummaryViewModelType>
    {
        /// <summary>
        /// The base runs first with type, help text and title, and InitializeComponent loads the
        /// content afterwards.
        /// </summary>
        public WpfSummaryView(SummaryViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
