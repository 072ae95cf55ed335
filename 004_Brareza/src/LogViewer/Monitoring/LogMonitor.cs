using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brareza.LogViewer.Import;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.UI.Forms;
using Brareza.LogViewer.Utility;

namespace Brareza.LogViewer.Monitoring
{
	/// <summary>
	/// Reads log files into the viewer's store (LogDataStoreTransform.DataStore): a one-time import
	/// of files and folders, and live monitoring of watched folders and files, which follows the
	/// lines appended to them.
	/// </summary>
	public static class LogMonitor
	{
		public const string LogFilePattern = "*.log";
		private const int BatchSize = 5000;
		private static readonly object Sync = new object();
		private static readonly Dictionary<string, LogFileReader> Watched = new Dictionary<string, LogFileReader>(StringComparer.OrdinalIgnoreCase);
		private static List<string> _watchPaths = new List<string>();
		private static volatile Thread _watchThread;
		private static Thread _importThread;
		private static volatile bool _stopImport;
		private static volatile int _generation;

		public static readonly WatchList WatchList = new WatchList();

		/// <summary>
		/// Watched and imported folders include their subfolders.
		/// </summary>
		public static volatile bool RecursiveMonitor;

		/// <summary>
		/// Milliseconds between two looks at the watched files.
		/// </summary>
		public static int PollInterval = 500;

		public static RecentLogMonitorEvent LastEvent = new RecentLogMonitorEvent { Type = LogMonitorEventType.FullyLoaded, File = string.Empty };

		/// <summary>
		/// Live monitoring runs.
		/// </summary>
		public static bool IsActive
		{
			get { return _watchThread != null; }
		}

		public static bool IsImporting
		{
			get
			{
				Thread t = _importThread;
				return t != null && t.IsAlive;
			}
		}

		/// <summary>
		/// Reads the given files, and the log files of the given folders, into the store in the
		/// background; one import at a time, a new one waits for the one running.
		/// </summary>
		public static void ImportFilesAndFolders(IList<string> paths)
		{
			List<string> list = new List<string>(paths);
			Thread previous = _importThread;
			_stopImport = false;
			Thread t = new Thread(() =>
			{
				if (previous != null)
					previous.Join();
				Import(list);
			});
			t.IsBackground = true;
			t.Name = "Log import";
			_importThread = t;
			t.Start();
		}

		/// <summary>
		/// Ends the running import after the file it reads.
		/// </summary>
		public static void StopImport()
		{
			_stopImport = true;
		}

		private static void Import(List<string> paths)
		{
			try
			{
				foreach (string file in ExpandFiles(paths))
				{
					if (_stopImport)
						break;
					LastEvent = new RecentLogMonitorEvent { Type = LogMonitorEventType.Loading, File = file };
					WatchList.AddImported(file);
					Insert(new LogFileReader(file).ReadNew(true));
				}
			}
			catch (Exception ex)
			{
				DialogBase.ShowExternal(ex);
			}
			finally
			{
				LastEvent = new RecentLogMonitorEvent { Type = LogMonitorEventType.FullyLoaded, File = string.Empty };
			}
		}

		private static IEnumerable<string> ExpandFiles(IEnumerable<string> paths)
		{
			foreach (string path in paths)
			{
				if (Directory.Exists(path))
				{
					SearchOption option = RecursiveMonitor ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
					foreach (string file in Directory.GetFiles(path, LogFilePattern, option).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
						yield return file;
				}
				else if (File.Exists(path))
				{
					yield return path;
				}
			}
		}

		private static void Insert(List<LogData> entries)
		{
			LogDataStoreTransform store = LogDataStoreTransform.DataStore;
			if (store == null)
				return;
			for (int i = 0; i < entries.Count; i += BatchSize)
				store.Insert(entries.GetRange(i, Math.Min(BatchSize, entries.Count - i)));
		}

		/// <summary>
		/// Starts following the log files of the given folders (and the given files).
		/// </summary>
		public static void Start(IList<string> paths)
		{
			lock (Sync)
			{
				_watchPaths = new List<string>(paths);
				if (_watchThread != null)
					return;
				_watchThread = new Thread(WatchLoop) { IsBackground = true, Name = "Log monitor" };
				_watchThread.Start(_watchThread);
			}
		}

		/// <summary>
		/// Stops following; the files keep their read positions until Reset. The monitor thread
		/// ends by itself (it is not waited for: the caller may hold the view's lock).
		/// </summary>
		public static void Stop()
		{
			lock (Sync)
			{
				_watchThread = null;
				Monitor.PulseAll(Sync);
			}
			WatchList.SetWatched(new string[0]);
		}

		/// <summary>
		/// Chooses the watched files again at the next look; EClear.Full clears the store and
		/// reads every watched file from its start.
		/// </summary>
		public static void Reset(EClear clear)
		{
			lock (Sync)
			{
				if (clear == EClear.Full)
				{
					_generation++;
					Watched.Clear();
					WatchList.Clear();
				}
				Monitor.PulseAll(Sync);
			}
			LogDataStoreTransform store = LogDataStoreTransform.DataStore;
			if (clear == EClear.Full && store != null)
				store.Clear();
		}

		private static void WatchLoop(object self)
		{
			while (true)
			{
				List<LogData> read;
				int generation;
				lock (Sync)
				{
					if (_watchThread != self)
						return;
					generation = _generation;
					read = Poll();
				}

				// Inserted under the view's lock, unless a stop or a full reset came in between.
				if (read.Count > 0)
					using (LogDataStoreTransform.Lock())
						if (_watchThread == self && generation == _generation)
							Insert(read);

				lock (Sync)
				{
					if (_watchThread != self)
						return;
					Monitor.Wait(Sync, PollInterval);
				}
			}
		}

		/// <summary>
		/// Reads what the watched files gained.
		/// </summary>
		private static List<LogData> Poll()
		{
			List<LogData> read = new List<LogData>();
			try
			{
				List<string> files = ChooseFiles();
				foreach (string gone in Watched.Keys.Except(files, StringComparer.OrdinalIgnoreCase).ToList())
					Watched.Remove(gone);
				WatchList.SetWatched(files);

				foreach (string file in files)
				{
					LogFileReader reader;
					if (!Watched.TryGetValue(file, out reader))
					{
						reader = new LogFileReader(file);
						Watched[file] = reader;
						LastEvent = new RecentLogMonitorEvent { Type = LogMonitorEventType.Loading, File = file };
					}
					try
					{
						if (new FileInfo(file).Length != reader.Position)
							read.AddRange(reader.ReadNew(false));
					}
					catch (IOException)
					{
						// The file is gone or locked; the next look tries again.
					}
				}
			}
			catch (Exception ex)
			{
				DialogBase.ShowExternal(ex);
			}
			LastEvent = new RecentLogMonitorEvent { Type = LogMonitorEventType.FullyLoaded, File = string.Empty };
			return read;
		}

		/// <summary>
		/// The files of the watched paths, limited to the recent ones when that option is on.
		/// </summary>
		private static List<string> ChooseFiles()
		{
			List<FileInfo> files = ExpandFiles(_watchPaths).Select(f => new FileInfo(f)).ToList();
			if (RegistrySettings.MonitorRecentFiles)
			{
				if (MonitoredSettings.RecentDaysLimit > 0)
				{
					DateTime since = DateTime.Now.AddDays(-MonitoredSettings.RecentDaysLimit);
					files = files.Where(f => f.LastWriteTime >= since).ToList();
				}
				if (MonitoredSettings.RecentFileLimit > 0)
					files = files.OrderByDescending(f => f.LastWriteTime).Take(MonitoredSettings.RecentFileLimit).ToList();
			}
			return files.Select(f => f.FullName).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
		}
	}
}
