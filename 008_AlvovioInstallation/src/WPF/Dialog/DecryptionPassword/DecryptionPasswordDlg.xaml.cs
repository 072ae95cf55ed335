/*
 * Hosts DecryptionPasswordViewModel in a WPF window that callers reach through IPromptDialog. The
 * constructor binds the view model, lets it close the window through RequestClose, initializes it,
 * and forwards Loaded and Unloaded to its async handlers. ShowDialog makes a Windows Forms window
 * the owner when one is given, runs the modal loop, and returns the DialogResult the view model
 * holds at that point.
 */
using System.Windows.Forms;
using Alvovio.Installation.ViewModel.Dialog;

namespace Alvovio.Installation.WPF.Dialog.DecryptionPassword
{
    /// <summary>
    /// Asks for the password of an encrypted archive: OK, Skip (Ignore) or Skip All (None).
    /// </summary>
    public partial class DecryptionPasswordDlg : System.Windows.Window, IPromptDialog
    {
        private readonly DecryptionPasswordViewModel _viewModel = new DecryptionPasswordViewModel();

        public DecryptionPasswordDlg()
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
