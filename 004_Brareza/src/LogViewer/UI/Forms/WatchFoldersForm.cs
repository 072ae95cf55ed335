/*
 * Edits the stored list of watched folders and packs their log files into a zip. The constructor
 * fills the list box from WatchedFoldersManager.Load. Add and Remove change only the list box, and
 * only the OK click passes its items to WatchedFoldersManager.Save. Compress is static and works
 * apart from the dialog: it gathers the files, asks for a target file and writes the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Brareza.LogViewer.Monitoring;

namespace Brareza.LogViewer.UI.Forms
{
	/// <summary>
	/// The list of watched folders: add, remove, OK saves it.
	/// </summary>
	public class WatchFoldersForm : DialogBase
	{
		private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

		public WatchFoldersForm()
		{
			Text = "Watch Folders";
			ClientSize = new System.Drawing.Size(480, 260);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button remove = new Button { Text = "Remove" };
			Button add = new Button { Text = "Add..." };
			add.Click += (s, e) =>
			{
				string folder = OpenFolder.BrowseFolder(this, "Select a folder to watch", RecentDirectory);
				// A cancelled browse gives an empty string, and a folder that already matches an
				// item's text is not added a second time.
				if (!string.IsNullOrEmpty(folder) && !_list.Items.Cast<object>().Any(i => i.ToString() == folder))
					_list.Items.Add(new WatchedFoldersManager.WatchedFolderEntry { Folder = folder });
			};
			remove.Click += (s, e) =>
			{
				if (_list.SelectedIndex >= 0)
					_list.Items.RemoveAt(_list.SelectedIndex);
			};
			ok.Click += (s, e) => WatchedFoldersManager.Save(_list.Items.Cast<WatchedFoldersManager.WatchedFolderEntry>());
			buttons.Controls.AddRange(new Control[] { ok, cancel, remove, add });
			// The list is added before the bottom panel, so the panel docks first and the list
			// fills the area that remains.
			Controls.Add(_list);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;

			foreach (WatchedFoldersManager.WatchedFolderEntry entry in WatchedFolders())
				_list.Items.Add(entry);
		}

		public static IList<WatchedFoldersManager.WatchedFolderEntry> WatchedFolders()
		{
			return WatchedFoldersManager.Load();
		}

		/// <summary>
		/// Packs the log files of the folders into a zip the user names; OperationCanceledException
		/// when the user cancels.
		/// </summary>
		public static void Compress(IWin32Window owner, List<string> folders)
		{
			// Missing folders are skipped, and paths that are files are taken directly. Distinct
			// drops a file found twice, for example through a folder and its parent in a recursive
			// search.
			List<string> files = folders.Where(Directory.Exists)
				.SelectMany(f => Directory.GetFiles(f, LogMonitor.LogFilePattern, LogMonitor.RecursiveMonitor ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
				.Concat(folders.Where(File.Exists))
				.Distinct().ToList();
			if (files.Count == 0)
				throw new InvalidOperationException("The watched folders hold no log files.");

			string zip;
			using (SaveFileDialog dlg = new SaveFileDialog { DefaultExt = "zip", Filter = "ZIP Files (*.zip)|*.zip", Title = "Compress Watched Log Files" })
			{
				if (dlg.ShowDialog(owner) != DialogResult.OK)
					throw new OperationCanceledException();
				zip = dlg.FileName;
			}

			// ZipArchiveMode.Create fails on an existing file, so a target the user chose to
			// overwrite is removed first.
			File.Delete(zip);
			using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				foreach (string file in files)
				{
					// Each entry is named by its parent folder and file name, so C:\Logs\App\a.log
					// becomes App/a.log.
					ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(Path.GetDirectoryName(file)) + "/" + Path.GetFileName(file));
					// Sharing read, write and delete lets files that a logging process still holds
					// open be copied.
					using (Stream source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
					using (Stream target = entry.Open())
						source.CopyTo(target);
				}
			}
		}
	}
}
