/*
 * Code-behind for a page view built on SIMView with DBSettingsViewModelType as its view-model
 * type. It has no logic of its own beyond construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Context;
using Alvovio.Installation.WPF.View;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.WPF.View.DBSettingsView
{
    /// <summary>
    /// Interaction logic for WpfDBSettingsView.xaml
    /// </summary>
    public partial class WpfDBSettingsView : SIMView<DBSettingsViewModelType>
    {
        /// <summary>
        /// Passes the view-model type, help text and page title to the base first, then
        /// InitializeComponent loads the XAML-defined controls.
        /// </summary>
        public WpfDBSettingsView(DBSettingsViewModelType type, String helpText, String pageTitle) : 
            base(type, helpText, pageTitle)
        {
            InitializeComponent();
        }
    }
}
