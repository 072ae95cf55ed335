using System.Windows.Forms;

namespace Alvovio.Installation.UI.Win32
{
    /// <summary>
    /// Folder picker of the WPF pages: starts at Path and holds the chosen folder in Path after OK.
    /// </summary>
    public class FolderBrowseDialog
    {
        public string Path { get; set; }

        public DialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = Path ?? string.Empty })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    Path = dialog.SelectedPath;
                }
                return result;
            }
        }
    }
}
