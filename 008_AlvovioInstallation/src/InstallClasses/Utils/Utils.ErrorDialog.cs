using System.Windows;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.ViewModel.Dialog;
using Alvovio.Installation.WPF.Dialog;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The member of Utils that shows an error with its details.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Logs the error with its details and shows both in the extended error dialog (details to
        /// expand and copy, a button for the log viewer), owned by owner (a WinForms or WPF window)
        /// when given; an application that is not interactive answers it without showing it.
        /// </summary>
        public static void ShowErrorDialog(string message, string details, object owner = null)
        {
            LogActivity.ReportError(message + (string.IsNullOrEmpty(details) ? string.Empty : System.Environment.NewLine + details));
            ExtendedErrorDlg dialog = new ExtendedErrorDlg();
            ExtendedErrorViewModel viewModel = (ExtendedErrorViewModel)dialog.DataContext;
            viewModel.ErrorMessage = message;
            viewModel.DetailsMessage = details;
            dialog.Title = SimSkin.Current.AppName;
            SimApplicationContext.Current.PromptUser(dialog, DialogResult.OK, owner as IWin32Window, owner as Window);
        }
    }
}
