/*
 * Shows an SIMBaseView page inside a skinned WPF window and reports how the page was left as a
 * Windows Forms DialogResult. SetView fills the title, help text and content and subscribes to the
 * page's WizardNavigate, so it has to be called before ShowDialog. The navigation handler then
 * sets the result and closes the window.
 */
using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WPF.Dialog.SkinnedTemplate
{
    /// <summary>
    /// Skinned frame that shows a WPF page as a modal dialog: the page's Next (or Close) ends it
    /// with OK, Cancel and Back with Cancel.
    /// </summary>
    public partial class SkinnedTemplateDlg : System.Windows.Window, IPromptDialog
    {
        private DialogResult _result = System.Windows.Forms.DialogResult.Cancel;

        public SkinnedTemplateDlg()
        {
            InitializeComponent();
            DataContext = new SkinnedTemplateViewModel();
        }

        public string Message
        {
            get { return Title; }
        }

        DialogResult IPromptDialog.DialogResult
        {
            get { return _result; }
        }

        public void SetView(SIMBaseView view)
        {
            PageTitle.Text = view.PageTitle;
            HelpText.Text = view.HelpText;
            ViewHost.Content = view;
            view.WizardNavigate += OnNavigate;
        }

        public DialogResult ShowDialog(IWin32Window win32Parent)
        {
            if (win32Parent != null)
            {
                new System.Windows.Interop.WindowInteropHelper(this).Owner = win32Parent.Handle;
            }
            ShowDialog();
            return _result;
        }

        private void OnNavigate(object sender, WizardStepEventArgs e)
        {
            // Next and Close map to OK. Every other action, Back and Cancel included, gives
            // Cancel.
            _result = e.Action == WizardStepAction.Next || e.Action == WizardStepAction.Close ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
            // Invoke runs Close on the window's thread even when the page raises WizardNavigate
            // from another thread.
            Dispatcher.Invoke(new System.Action(Close));
        }
    }
}
