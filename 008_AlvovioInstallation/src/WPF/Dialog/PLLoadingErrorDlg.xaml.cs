/*
 * Puts PLLoadingErrorViewModel in a WPF window that answers as an IPromptDialog, so Windows Forms
 * code can show it modally. The constructor binds the view model, gives it Close through
 * RequestClose, initializes it, and forwards the window's Loaded and Unloaded events. The choice
 * made in the dialog comes back as the view model's DialogResult once ShowDialog returns. Message
 * reports InfoMessage rather than an error text.
 */
using System.Windows.Forms;
using Alvovio.Installation.ViewModel.Dialog;

namespace Alvovio.Installation.WPF.Dialog
{
    /// <summary>
    /// The product listing could not be loaded: try again, choose another listing or use the cached one.
    /// </summary>
    public partial class PLLoadingErrorDlg : System.Windows.Window, IPromptDialog
    {
        private readonly PLLoadingErrorViewModel _viewModel = new PLLoadingErrorViewModel();

        public PLLoadingErrorDlg()
        {
            InitializeComponent();
            DataContext = _viewModel;
            _viewModel.RequestClose += Close;
            _viewModel.Init();
            Loaded += async (sender, e) => await _viewModel.Loaded();
            Unloaded += async (sender, e) => await _viewModel.Unloaded();
        }

        public string Message
        {
            get { return _viewModel.InfoMessage; }
        }

        DialogResult IPromptDialog.DialogResult
        {
            get { return _viewModel.DialogResult; }
        }

        public DialogResult ShowDialog(IWin32Window win32Parent)
        {
            if (win32Parent != null)
            {
                new System.Windows.Interop.WindowInteropHelper(this).Owner = win32Parent.Handle;
            }
            ShowDialog();
            return _viewModel.DialogResult;
        }
    }
}
