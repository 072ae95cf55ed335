/*
 * Code-behind for a page view typed on LicensingViewModelType. The constructor forwards its
 * arguments to SIMView and loads the XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Context;

namespace Alvovio.Installation.WPF.View
{
    /// <summary>
    /// Interaction logic for WpfLicensingView.xaml
    /// </summary>
    public partial class WpfLicensingView : SIMView<LicensingViewModelType>
    {
        /// <summary>
        /// All three arguments go to the base before InitializeComponent builds the controls.
        /// </summary>
        public WpfLicensingView(LicensingViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
        
    }
}
