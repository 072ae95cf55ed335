/*
 * Hosts a CreatedPackageViewModel in a WPF window and exposes it through the prompt-dialog
 * interface: the view model closes the window through RequestClose, and the result a caller sees
 * is the view model's DialogResult, not the bool from WPF's ShowDialog.
 */
using System.Windows.Forms;
using Alvovio.Installation.ViewModel.Dialog;

namespace Alvovio.Installation.WPF.Dialog.CreatedPackage
{
    /// <summary>
    /// Tells that a package was created, with the option to open its folder in Explorer.
    /// </summary>
    public partial class CreatedPackageDlg : System.Windows.Window, IPromptDialog
    {
        private readonly CreatedPackageViewModel _viewModel = new CreatedPackageViewModel();

        public CreatedPackageDlg()
        {
            InitializeComponent();
            DataContext = _viewModel;
            // Lets the view model close the window without holding a reference to it.
            _viewModel.RequestClose += Close;
            _viewModel.Init();
            Loaded += async (sender, e) => await _viewModel.Loaded();
            Unloaded += async (sender, e) => await _viewModel.Unloaded();
        }

        public string Message
        {
            get { return _viewModel.InfoText; }
        }

        DialogResult IPromptDialog.DialogResult
        {
            get { return _viewModel.DialogResult; }
        }

        public DialogResult ShowDialog(IWin32Window win32Parent)
        {
            if (win32Parent != null)
            {
                // Setting the owner from a Win32 handle keeps this WPF dialog above a WinForms
                // parent.
                new System.Windows.Interop.WindowInteropHelper(this).Owner = win32Parent.Handle;
            }
            ShowDialog();
            return _viewModel.DialogResult;
        }
    }
}
