/*
 * Code-behind for a page view typed on NSSettingsViewModelType. Its only code is a constructor
 * that forwards its arguments to SIMView and loads the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Security;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WPF.View.NSSettingsView
{
    /// <summary>
    /// Interaction logic for WpfNSSettingsView.xaml
    /// </summary>
    public partial class WpfNSSettingsView : SIMView<NSSettingsViewModelType>
    {
        /// <summary>
        /// The base constructor runs with all three arguments before InitializeComponent builds the
        /// XAML content.
        /// </summary>
        public WpfNSSettingsView(NSSettingsViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
