/*
 * Wraps ExtendedErrorViewModel in a WPF window that can be used as an IPromptDialog. RequestClose
 * is wired before Init runs, so the view model can close the window itself, and Loaded and
 * Unloaded are handed to its async methods. ShowDialog sets the Win32 owner from a Windows Forms
 * parent when there is one, blocks until the window closes, and returns the view model's
 * DialogResult.
 */
using System.Windows.Forms;
using Alvovio.Installation.ViewModel.Dialog;

namespace Alvovio.Installation.WPF.Dialog
{
    /// <summary>
    /// An error with its details, which can be copied, and a button that opens the log viewer.
    /// </summary>
    public partial class ExtendedErrorDlg : System.Windows.Window, IPromptDialog
    {
        private readonly ExtendedErrorViewModel _viewModel = new ExtendedErrorViewModel();

        public ExtendedErrorDlg()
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
            get { return _viewModel.ErrorMessage; }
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
