using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alvovio.Installation.Context;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// Message boxes and the file picker of the WPF pages. Boxes go through the application
    /// context's PromptUser, so unattended runs answer them with the box's default.
    /// </summary>
    public static class SIMServices
    {
        public enum MessageBoxType
        {
            Ok,
            OkCancel,
            Question,
            Warning,
            WarningYesNo
        }

        /// <summary>
        /// True when the user answers OK or Yes.
        /// </summary>
        public static bool ShowMessageBox(this string message, MessageBoxType type)
        {
            MessageBoxButtons buttons;
            MessageBoxIcon icon;
            switch (type)
            {
                case MessageBoxType.OkCancel:
                    buttons = MessageBoxButtons.OKCancel;
                    icon = MessageBoxIcon.Information;
                    break;
                case MessageBoxType.Question:
                    buttons = MessageBoxButtons.YesNo;
                    icon = MessageBoxIcon.Question;
                    break;
                case MessageBoxType.Warning:
                    buttons = MessageBoxButtons.OK;
                    icon = MessageBoxIcon.Warning;
                    break;
                case MessageBoxType.WarningYesNo:
                    buttons = MessageBoxButtons.YesNo;
                    icon = MessageBoxIcon.Warning;
                    break;
                default:
                    buttons = MessageBoxButtons.OK;
                    icon = MessageBoxIcon.Information;
                    break;
            }
            DialogResult result = ShowMessageBox(message, buttons, icon);
            return result == DialogResult.OK || result == DialogResult.Yes;
        }

        public static DialogResult ShowMessageBox(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(message, SimSkin.Current.AppName, buttons, icon));
        }

        /// <summary>
        /// Lets the user pick files; checkFiles decides which of them are returned. Nothing
        /// picked gives an empty collection.
        /// </summary>
        public static ICollection<string> OpenFilesDialog(string title, string filter, string defaultExt, string initialDirectory, Func<string[], Task<ICollection<string>>> checkFiles)
        {
            using (OpenFileDialog dialog = new OpenFileDialog
            {
                Title = title,
                Filter = filter,
                DefaultExt = defaultExt,
                InitialDirectory = initialDirectory,
                Multiselect = true
            })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return new List<string>();
                }
                string[] files = dialog.FileNames;
                return Task.Run(() => checkFiles(files)).GetAwaiter().GetResult();
            }
        }
    }
}
