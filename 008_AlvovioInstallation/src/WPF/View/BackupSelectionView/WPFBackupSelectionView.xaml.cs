/*
 * WPF page for the backup-selection view model type; the constructor passes its arguments to the
 * generic base view, then builds the XAML.
 */
namespace Alvovio.Installation.WPF.View.BackupSelectionView
{
    #region using region

    using System.Windows;
    using System.Windows.Controls;
    #endregion
    public partial class WpfBackupSelectionView : SIMView<ViewModel.BackupSelectionViewModelType>
    {
        #region constructor

        public WpfBackupSelectionView(ViewModel.BackupSelectionViewModelType type, string helpText, string pageTitle) : base(type, helpText, pageTitle)
        {
            // This runs only after the base constructor has finished; without it no markup
            // controls are ever created.
            InitializeComponent();
        }
        #endregion
    }
}
