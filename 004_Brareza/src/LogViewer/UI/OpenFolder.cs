using System.Windows.Forms;

namespace Brareza.LogViewer.UI
{
	public static class OpenFolder
	{
		/// <summary>
		/// Lets the user pick a folder; null when cancelled.
		/// </summary>
		public static string BrowseFolder(IWin32Window owner, string title, string startDir)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = title;
				dlg.SelectedPath = startDir;
				return dlg.ShowDialog(owner) == DialogResult.OK ? dlg.SelectedPath : null;
			}
		}
	}
}
