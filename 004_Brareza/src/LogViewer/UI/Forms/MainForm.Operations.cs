/*
 * Holds the main window's working logic. Start builds an in-memory store wrapped in a
 * LogDataStoreTransform view, joins the grid, the overview and the bookmarks to it, then imports
 * the command-line paths or starts monitoring. After that the refresh timer calls Tick, which
 * refreshes the grid, status and buttons only when the view's Version has moved. Finds become
 * versioned requests for a background worker that runs Search and drops any run made stale by a
 * newer request. The remaining methods serve menus and buttons: filters, bookmarks, priority
 * stepping, copy, export, settings and the preview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Brareza.LogViewer.Constructs;
using Brareza.LogViewer.Framework;
using Brareza.LogViewer.Import;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Monitoring;
using Brareza.LogViewer.Properties;
using Brareza.LogViewer.Settings;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.UI.Controls;
using Brareza.LogViewer.UI.Dialogs;
using Brareza.LogViewer.Utility;

namespace Brareza.LogViewer.UI.Forms
{
	/// <summary>
	/// The start of the window, its refresh, and the jobs its menus and buttons call.
	/// </summary>
	public partial class MainForm
	{
		/// <summary>
		/// Settings key of the Filters dialog lines. It is always passed through DSP before use.
		/// </summary>
		private const string FiltersKey = "filters";
		/// <summary>
		/// Matches a GUID written as 8-4-4-4-12 hex digits, braces optional. Used to find GUIDs in
		/// an entry's description.
		/// </summary>
		private static readonly Regex GuidPattern = new Regex(@"\{?[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\}?");
		/// <summary>
		/// The view Version that Tick last handled. Any different value counts as a change.
		/// </summary>
		private int _lastVersion = -1;
		/// <summary>
		/// Setting Checked on the priority boxes raises their CheckedChanged handlers, for example
		/// chkDebug_CheckedChanged calls ChangePriorityFilter. This flag makes any nested
		/// UpdateButtons call return at once.
		/// </summary>
		private bool _inUpdateButtons;
		/// <summary>
		/// True while a PreviewSelection is queued by BeginInvoke, so at most one is pending at a
		/// time.
		/// </summary>
		private bool _previewScheduled;

		public static MainForm Instance
		{
			get { return _instance; }
			set { _instance = value; }
		}

		/// <summary>
		/// The view the grid shows.
		/// </summary>
		private LogDataStoreTransform Transform
		{
			get { return DataStore; }
		}

		/// <summary>
		/// The store under the view, holding every entry read.
		/// </summary>
		public MemoryDataStoreLog MemoryStore
		{
			get { return DataStore == null ? null : DataStore.InnerStore as MemoryDataStoreLog; }
		}

		/// <summary>
		/// Autoscroll: the grid follows the newest entries.
		/// </summary>
		public bool SelectionPin { get; set; }

		/// <summary>
		/// The view changed since the grid was last refreshed.
		/// </summary>
		public bool LogChanged { get; set; }

		/// <summary>
		/// Needs DataStore, which Start creates. The setter also remembers the value in
		/// _lastPriorityFilter and sets LogChanged, so the next Tick redraws.
		/// </summary>
		public PriorityFilter PriorityFilter
		{
			get { return DataStore.PriorityFilter; }
			set
			{
				DataStore.PriorityFilter = value;
				_lastPriorityFilter = value;
				LogChanged = true;
			}
		}

		public string BookmarksFileFilter
		{
			get { return "Bookmarks (*.bookmarks)|*.bookmarks|All Files (*.*)|*.*"; }
		}

		/// <summary>
		/// Creates the store and its view, joins the controls to them, and opens the files or
		/// folders of the command line (or, without any, starts monitoring the watched folders).
		/// </summary>
		public void Start(string[] args)
		{
			// The view must exist before the grid, the bookmarks and the overview are given it
			// below.
			DataStore = new LogDataStoreTransform(new MemoryDataStoreLog());
			DataStore.DataInserted += DataStoreDataInsertedHandler;
			// The grid's column number is cast straight to LogSortType, so the grid's column order
			// and the enum values must line up.
			DataStore.SetSort((LogSortType)gridLog.SortColumn, gridLog.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
			gridLog.View.Store = DataStore;
			// The bookmarks sort with the same key comparer as the view.
			gridLog.View.Bookmarks.Comparer = DataStore.KeyComparer;
			logOverview.Overview = DataStore;
			SelectionPin = btnPin.Checked;
			LogMonitor.RecursiveMonitor = btnRecursive.Checked;
			// A checked notify button means error entries make the tray icon blink.
			NotifyPriorities = btnNotifyActive.Checked ? PriorityFilter.Errors : PriorityFilter.None;
			ReloadColorization();
			// Saved dialog filters are restored with no quick filters and false for the case
			// argument, where EditFilters passes the dialog's MatchCase.
			List<string> filters = ProjectSettings.Settings.GetValues(DSP(FiltersKey));
			if (filters != null && filters.Count > 0)
				DataStore.Filters = new LogFilterPair(null, FiltersBox.Parse(filters, false));

			if (args != null && args.Length > 0)
			{
				// Marks the view as command-line content. StartLogging fully clears it before
				// monitoring begins.
				InExternalView = true;
				LogMonitor.ImportFilesAndFolders(args);
			}
			else if (WatchFoldersForm.WatchedFolders().Count > 0)
			{
				StartLogging();
			}

			// The search worker starts once and lives until the form closes.
			bgSearch.RunWorkerAsync();
			refreshTimer.Enabled = true;
			FormClosed += (sender, e) =>
			{
				// On close the timer stops first. SearchRequestEvent is set after CancelAsync so a
				// worker waiting on the event wakes up and can see the cancel request.
				refreshTimer.Enabled = false;
				bgSearch.CancelAsync();
				SearchRequestEvent.Set();
				LogMonitor.Stop();
			};
			FirstUpdateButtons();
			UpdateButtons();
		}

		/// <summary>
		/// The refresh timer's work: the grid after the view changed, the activity panel, the
		/// blinking tray icon and the status panels.
		/// </summary>
		public void Tick(bool force)
		{
			// _tickActive blocks re-entry, for example while ShowException shows a dialog that
			// pumps messages as the timer keeps firing.
			if (_tickActive || DataStore == null)
				return;
			_tickActive = true;
			try
			{
				int version = DataStore.Version;
				// Example: an insert moves Version from 41 to 42. This tick then sets LogChanged,
				// updates the buttons and refreshes the grid in the same pass.
				if (version != _lastVersion)
				{
					_lastVersion = version;
					LogChanged = true;
					UpdateButtons();
				}
				if (LogChanged || force)
				{
					LogChanged = false;
					RefreshGrid(force);
				}

				RecentLogMonitorEvent monitorEvent = LogMonitor.LastEvent;
				// L while importing or while the last monitor event is Loading, M while
				// monitoring, * otherwise.
				panelLoadingFile.Text = LogMonitor.IsImporting || monitorEvent.Type == LogMonitorEventType.Loading ? "L" : LogMonitor.IsActive ? "M" : "*";
				// The file being loaded is shown only as often as _monitorStatusTimer.Check()
				// allows.
				if (monitorEvent.Type == LogMonitorEventType.Loading && _monitorStatusTimer.Check())
					statusPanel.Text = "Loading " + Path.GetFileName(monitorEvent.File);

				if (NotifyPriorityActive && _updateNotifyIcon.Check())
					notifyIcon.Icon = _notifyIconCycle.Next();

				// GUIDs the preview showed as "?" are checked at the _resolveCheck rate. Once any
				// of them appears in CItemViewThread, the preview is rebuilt with force so the
				// names fill in.
				if (_guids2Resolve != null && _resolveCheck.Check() && _guids2Resolve.Any(CItemViewThread.Contains))
					PreviewSelection(true);

				if (force || _updateOverallStatusTimer.Check())
				{
					UpdateStatus();
					UpdateCaption();
				}
				_lastTick = DateTime.UtcNow.Ticks;
			}
			catch (Exception ex)
			{
				// An error does not stop the timer: finally clears _tickActive, so the next tick
				// runs as usual.
				ShowException(ex);
			}
			finally
			{
				_tickActive = false;
			}
		}

		/// <summary>
		/// Repaints the grid and the overview; with autoscroll the newest entries come into sight.
		/// </summary>
		public void RefreshGrid(bool full)
		{
			if (SelectionPin && gridLog.View.RowCount > 0)
			{
				// With autoscroll on, the newest rows are at the top when sorted by date
				// descending, otherwise at the bottom. SetTopRow(RowCount) scrolls to the end.
				bool newestFirst = Transform.SortType == LogSortType.Date && Transform.SortDirection == ListSortDirection.Descending;
				// Marks this scroll as made by code, so gridLog_ScrollChanged does not take it for
				// the user and turn autoscroll off.
				_autoScrollLog = true;
				try
				{
					gridLog.SetTopRow(newestFirst ? 0 : gridLog.View.RowCount);
				}
				finally
				{
					_autoScrollLog = false;
				}
			}
			if (full)
				gridLog.HeaderControl.Invalidate();
			gridLog.InvalidateClient();
			logOverview.Rebuild();
			UpdateStatus();
		}

		public void UpdateStatus()
		{
			if (DataStore == null)
				return;
			MemoryDataStoreLog store = MemoryStore;
			// Total counts every entry in the memory store. If the inner store is not a
			// MemoryDataStoreLog, the view's count is used for both numbers.
			int total = store == null ? DataStore.Count : store.Count;
			countPanel.Text = string.Format("{0:N0} / {1:N0}", DataStore.Count, total);
			// Example: 250 of 1,000 entries pass the filters, so the text reads "250 / 1,000". A
			// total of 0 keeps the bar at 0 instead of dividing by zero.
			countPanel.Value = total == 0 ? 0 : (int)GetPercentage(total, DataStore.Count);
			LogFilterPair filters = DataStore.Filters;
			// Both quick and dialog filters are counted, for example one of each reads "2
			// filters".
			int filterCount = filters == null ? 0 : filters.Filters.Count + filters.DialogFilters.Count;
			filtersPanel.Text = filterCount == 0 ? "No filters." : filterCount + (filterCount == 1 ? " filter" : " filters");
			if (store != null)
			{
				panLimit.Text = string.Format("{0:N0}", store.MaxCount);
				panLimit.Value = (int)GetPercentage(store.MaxCount, store.Count);
				// A capacity of 0 gives 0 rather than a division by zero.
				barProgress.Value = store.Capacity == 0 ? 0 : (int)GetPercentage(store.Capacity, store.Count);
			}
			panelVitality.Text = string.Format("{0:N0}/s", DataStore.GrowSpeed);
			// The status text is replaced only after a full load, so the "Loading ..." text set by
			// Tick stays while files are still loading.
			if (LogMonitor.LastEvent.Type == LogMonitorEventType.FullyLoaded)
				statusPanel.Text = LogMonitor.IsActive ? "Monitoring." : "Ready.";
		}

		/// <summary>
		/// Shows the state of the view and the monitor on the buttons and menus.
		/// </summary>
		public void UpdateButtons()
		{
			if (_inUpdateButtons || DataStore == null)
				return;
			_inUpdateButtons = true;
			try
			{
				PriorityFilter filter = PriorityFilter;
				chkErr.Checked = (filter & PriorityFilter.Errors) != 0;
				chkWarn.Checked = (filter & PriorityFilter.Warnings) != 0;
				chkInfo.Checked = (filter & PriorityFilter.Informational) != 0;
				chkTrace.Checked = (filter & PriorityFilter.Trace) != 0;
				chkVerbose.Checked = (filter & PriorityFilter.Verbose) != 0;
				chkDebug.Checked = (filter & PriorityFilter.Debug) != 0;

				bool active = LogMonitor.IsActive;
				// Start and Stop are always in opposite states, on both the toolbar and the menu.
				btnStart.Enabled = mnuStart.Enabled = !active;
				btnStop.Enabled = mnuStop.Enabled = active;
				btnPin.Checked = SelectionPin;
				btnRecent.Checked = mnuRecent.Checked = RegistrySettings.MonitorRecentFiles;
				btnRecursive.Checked = LogMonitor.RecursiveMonitor;
				btnColorize.Checked = mnuColorize.Checked = LogGridViewData.Colorize;
				btnShowPid.Checked = LogGridViewData.ShowPID;
				btnShowProcess.Checked = LogGridViewData.ShowProcess;
				btnPreciseTime.Checked = LogGridViewData.PreciseTime;
				btnDeepSearch.Checked = DeepSearch;
				// Checked whenever a filter pair exists, even one whose lists are empty.
				btnFilters.Checked = DataStore.Filters != null;
				btnNotifyActive.Checked = NotifyPriorities != PriorityFilter.None;
				mnuTimeModeViewer.Checked = LogGridViewData.TimeMode == ETimeMode.Viewer;
				mnuTimeModeSource.Checked = LogGridViewData.TimeMode == ETimeMode.Source;
				mnuTimeModeUTC.Checked = LogGridViewData.TimeMode == ETimeMode.Utc;
				btnExport.Enabled = DataStore.Count > 0;
				mnuBookmarksExport.Enabled = gridLog.View.Bookmarks.Count > 0;
				ctxStopImport.Enabled = LogMonitor.IsImporting;
			}
			finally
			{
				_inUpdateButtons = false;
			}
		}

		/// <summary>
		/// Checks the recent-files menu item that matches the limits in force.
		/// </summary>
		public void UpdateRecentDays()
		{
			bool recent = RegistrySettings.MonitorRecentFiles;
			// With recent files off, both limits become -1, so no day or file item matches and
			// only All is checked. Example: recent on with a 7-day limit and no file limit checks
			// only the 7-day item.
			int days = recent ? MonitoredSettings.RecentDaysLimit : -1;
			int files = recent ? MonitoredSettings.RecentFileLimit : -1;
			mnuRecentDays1.Checked = days == 1;
			mnuRecentDays2.Checked = days == 2;
			mnuRecentDays3.Checked = days == 3;
			mnuRecentDays7.Checked = days == 7;
			mnuRecentDays14.Checked = days == 14;
			mnuRecentDays30.Checked = days == 30;
			mnuRecentFiles10.Checked = files == 10;
			mnuRecentDaysAll.Checked = days <= 0 && files <= 0;
		}

		public void StartLogging()
		{
			List<string> folders = WatchFoldersForm.WatchedFolders().Select(f => f.Folder).ToList();
			if (folders.Count == 0)
			{
				ShowBalloonWarning("No folders are watched: add them with File > Watch Folders...");
				return;
			}
			// Leaving a command-line view clears everything with Full first, so monitored files
			// are read from the start and not mixed with the imported ones.
			if (InExternalView)
			{
				InExternalView = false;
				Clear(EClear.Full);
			}
			LogMonitor.Start(folders);
			UpdateButtons();
			UpdateCaption();
		}

		public void StopLogging(bool updateUi)
		{
			LogMonitor.Stop();
			if (updateUi)
			{
				UpdateButtons();
				UpdateCaption();
			}
		}

		/// <summary>
		/// Clear button: Ctrl also forgets how far the files were read (they are read again), Alt
		/// restarts the viewer.
		/// </summary>
		public void ClearLog()
		{
			// Alt is tested before Ctrl, so Alt+Ctrl restarts the viewer.
			if ((ModifierKeys & Keys.Alt) != 0)
			{
				Application.Restart();
				return;
			}
			Clear(IsControlDown ? EClear.Full : EClear.None);
			// The local time of the clear stays visible until lblClearTime is double-clicked.
			lblClearTime.Text = DateTime.Now.ToString("HH:mm:ss");
			lblClearTime.Visible = true;
		}

		/// <summary>
		/// Empties the store; EClear.Full also makes the monitor read its files from the start.
		/// </summary>
		public void Clear(EClear clear)
		{
			// The store, the bookmarks and the focus change together under
			// LogDataStoreTransform.Lock(). The Full path calls LogMonitor.Reset instead of
			// DataStore.Clear.
			using (LogDataStoreTransform.Lock())
			{
				if (clear == EClear.Full)
					LogMonitor.Reset(EClear.Full);
				else
					DataStore.Clear();
				gridLog.View.Bookmarks.Clear();
				// The focused and anchor entries are gone, so their hashes are reset to
				// Guid.Empty.
				gridLog.View.FocusHash = gridLog.View.AnchorHash = Guid.Empty;
				_notifyDataHash = Guid.Empty;
			}
			LogChanged = true;
			txtPreview.Clear();
			UpdateButtons();
		}

		/// <summary>
		/// Scrolls the row into the middle of the grid and selects it (All: also gives the grid the focus).
		/// </summary>
		public void CenterPosition(int index, ECenterGrid mode)
		{
			// Out-of-range indexes are ignored silently, negative lookup results among them.
			if (index < 0 || index >= gridLog.View.RowCount)
				return;
			// Centering turns autoscroll off, otherwise the next Tick would scroll the row out of
			// view again.
			SelectionPin = false;
			gridLog.EnsureVisible(index, true);
			gridLog.Select(index, false);
			if (mode == ECenterGrid.All)
				gridLog.Focus();
			UpdateButtons();
		}

		private void Prev(PriorityFilter filter)
		{
			FindPriority(filter, -1);
		}

		private void Next(PriorityFilter filter)
		{
			FindPriority(filter, 1);
		}

		private void FindPriority(PriorityFilter filter, int step)
		{
			try
			{
				int count = Transform.Count;
				int focus = gridLog.View.FocusIndex;
				// The search starts one row past the focus in the step's direction. With no focus
				// it starts at the first row going down or the last going up, for example row 99
				// of 100 for step -1.
				int start = focus >= 0 ? focus + step : step > 0 ? 0 : count - 1;
				for (int i = start; i >= 0 && i < count; i += step)
				{
					LogData data = Transform.Retrieve(i);
					// Priority is treated as bit flags: an entry matches when it shares any bit
					// with the filter.
					if (data != null && (data.Priority & (int)filter) != 0)
					{
						CenterPosition(i, ECenterGrid.All);
						return;
					}
				}
				// Reached when the loop runs off either end; the search does not wrap around.
				ShowBalloonTip("No more " + filter + " entries.");
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		/// <summary>
		/// Shows only the entries whose source, module, process, PID or TID (or PID and TID) are
		/// those of the selected entry.
		/// </summary>
		private void SetupSmartFilter(string field)
		{
			try
			{
				LogData data = Transform.Retrieve(gridLog.View.FocusHash);
				if (data == null)
				{
					ShowBalloonWarning("Select an entry first.");
					return;
				}
				List<LogFilter> filters = new List<LogFilter>();
				// "BOTH" builds two include filters, PID and TID. Any code other than SRC, MOD,
				// PIN or PID, TID among them, takes the thread id.
				foreach (string f in field == "BOTH" ? new[] { "PID", "TID" } : new[] { field })
				{
					string value;
					switch (f)
					{
						case "SRC": value = data.Source; break;
						case "MOD": value = data.Module; break;
						case "PIN": value = data.Process; break;
						case "PID": value = data.ProcessId.ToString(); break;
						default: value = data.ThreadId.ToString(); break;
					}
					// A null value becomes an empty text. The field code itself is passed as the
					// filter's field.
					filters.Add(new LogFilter(value ?? string.Empty, EFilterMode.Include, false, f));
				}
				SetTempFilters(filters);
				ShowBalloonTip("Filter: " + string.Join(" ", filters.Select(x => x.ToString())));
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				// The grid and buttons are refreshed even after the early return or an error.
				RefreshGrid(false);
				UpdateButtons();
			}
		}

		/// <summary>
		/// The Filters dialog; its filters are kept in the settings.
		/// </summary>
		private void EditFilters()
		{
			// The current quick filters are kept; only the dialog filters are replaced.
			LogFilterPair current = DataStore.Filters;
			List<string> lines = ProjectSettings.Settings.GetValues(DSP(FiltersKey)) ?? new List<string>();
			using (FiltersBox box = new FiltersBox(lines))
			{
				if (box.ShowDialog(this) != DialogResult.OK)
					return;
				ProjectSettings.Settings.SetValues(DSP(FiltersKey), box.Lines);
				ProjectSettings.Settings.SaveSettings();
				DataStore.Filters = new LogFilterPair(current == null ? null : current.Filters, FiltersBox.Parse(box.Lines, box.MatchCase));
			}
			LogChanged = true;
			UpdateButtons();
		}

		private void SchedulePreview()
		{
			// Many focus changes before the message loop runs lead to a single preview.
			// BeginInvoke needs the window handle, so nothing is queued before it exists.
			if (_previewScheduled || !WindowCreated)
				return;
			_previewScheduled = true;
			BeginInvoke(new Action(() =>
			{
				// The flag is cleared before the preview runs, so a change made during it can
				// queue another one.
				_previewScheduled = false;
				PreviewSelection(false);
			}));
		}

		/// <summary>
		/// Shows the selected entry in the preview box, with the names of the items whose GUIDs it
		/// holds; force shows it again even when it is the same entry.
		/// </summary>
		private void PreviewSelection(bool force)
		{
			LogData data = Transform == null ? null : Transform.Retrieve(gridLog.View.FocusHash);
			if (data == null)
			{
				txtPreview.Clear();
				entryLabel.Text = string.Empty;
				return;
			}
			// txtPreview.Tag holds the DataHash last shown. The same entry is skipped unless force
			// is set.
			if (!force && txtPreview.Tag is Guid && (Guid)txtPreview.Tag == data.DataHash)
				return;
			txtPreview.Tag = data.DataHash;

			entryLabel.Text = string.Format("[{0}] {1} {2}", data.Priority, LogGridViewPaint.FormatDate(data.Date), LogGridViewPaint.GetCell(data, 1));
			StringBuilder text = new StringBuilder();
			text.AppendFormat("[{0}] {1}  {2} / {3} / {4} ({5}) / {6}", data.Priority, LogGridViewPaint.FormatDate(data.Date), data.Source, data.Module, data.Process, data.ProcessId, data.ThreadId).AppendLine();
			if (!string.IsNullOrEmpty(data.File))
				text.AppendLine(data.File);
			text.AppendLine();
			string description = data.Description ?? string.Empty;
			// Long descriptions are cut to DefaultPreviewLimit characters, and GUIDs are looked
			// for only in the shortened text.
			if (description.Length > DefaultPreviewLimit)
				description = description.Substring(0, DefaultPreviewLimit) + "\n...";
			text.Append(description);

			// Texts that Obj2Guid turns into Guid.Empty are dropped, and repeats are removed, so
			// each GUID gets a single name line.
			List<Guid> guids = GuidPattern.Matches(description).Cast<Match>().Select(m => m.Value.Obj2Guid()).Where(g => g != Guid.Empty).Distinct().ToList();
			List<Guid> pending = new List<Guid>();
			if (guids.Count > 0)
			{
				text.AppendLine().AppendLine();
				foreach (Guid guid in guids)
				{
					CItemViewThread.CItemView item = CItemViewThread.GetItem(guid, false);
					// An item not found yet is shown as "?" and kept pending for Tick to retry.
					if (item == null)
						pending.Add(guid);
					text.AppendFormat("{0} = {1}", guid, item == null ? "?" : item.Name).AppendLine();
				}
			}
			// Null when nothing is pending, so Tick stops checking.
			_guids2Resolve = pending.Count > 0 ? pending : null;
			txtPreview.Text = text.ToString();

			// The highlighting comes after Text is set, because replacing the text discards
			// earlier colouring.
			if (btnHightPreview.Checked)
				HighlightPreview();
		}

		/// <summary>
		/// Marks the find text and the quick filter texts in the preview.
		/// </summary>
		private void HighlightPreview()
		{
			List<string> words = new List<string>();
			if (!string.IsNullOrEmpty(edFind.Text))
				words.Add(edFind.Text);
			LogFilterPair filters = DataStore.Filters;
			if (filters != null)
				words.AddRange(filters.Filters.Concat(filters.DialogFilters).Where(f => f.Mode == EFilterMode.Include && f.Field == null).Select(f => f.Text));
			string text = txtPreview.Text;
			foreach (string word in words.Where(w => w.Length > 0))
			{
				// Matches are found ignoring case and do not overlap, because the next search
				// starts after the end of the last match. Example: "aa" in "aaaa" is marked at 0
				// and 2.
				for (int i = text.IndexOf(word, StringComparison.OrdinalIgnoreCase); i >= 0; i = text.IndexOf(word, i + word.Length, StringComparison.OrdinalIgnoreCase))
				{
					txtPreview.Select(i, word.Length);
					txtPreview.SelectionBackColor = Color.Yellow;
				}
			}
			// Collapses the selection to the start so the last match is not left selected.
			txtPreview.Select(0, 0);
		}

		private void PrepareSearchParams(bool next)
		{
			SearchParams.Text = edFind.Text;
			SearchParams.MatchCase = chkCase.Checked;
			SearchParams.UseRegex = chkRegex.Checked;
			SearchParams.FilterMode = chkFilterFind.Checked;
			SearchParams.DeepSearch = DeepSearch;
			SearchParams.SearchDown = next;
			SearchParams.StartHash = gridLog.View.FocusHash;
			// findText_SettingsChanged catches the ArgumentException from this call while a
			// pattern is still incomplete.
			SearchParams.Compile();
		}

		/// <summary>
		/// Queues a search for the find text from the selected entry: next searches down the grid,
		/// otherwise up. The background search reports the entry found.
		/// </summary>
		private void PrepareAndFind(bool next)
		{
			try
			{
				// Remembering the text changes the box, which prepares the parameters anew: so first.
				edFind.Remember(edFind.Text);
				PrepareSearchParams(next);
				if (SearchParams.IsEmpty)
				{
					ShowBalloonWarning("Type the text to find.");
					return;
				}
				// The parameters are cloned so later edits do not change a queued request. Raising
				// CurrentSearchVersion makes every older request and any running Search stale.
				SearchRequest request = new SearchRequest { Params = SearchParams.Clone(), Version = ++CurrentSearchVersion };
				// Locked because the worker thread takes requests from the same collection.
				lock (SearchRequests)
					SearchRequests.Push(request);
				SearchRequestEvent.Set();
				barSearch.Visible = true;
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		private void OnFindEnter(int selectionStart)
		{
			PrepareAndFind(true);
		}

		internal bool IsCurrentSearch(int version)
		{
			return version == CurrentSearchVersion;
		}

		/// <summary>
		/// The DataHash of the first entry after the start entry (in the search's direction) that
		/// matches, or Guid.Empty. Runs on the search thread; a newer search ends it.
		/// </summary>
		internal Guid Search(SearchReplaceParams p, int version)
		{
			LogDataStoreTransform view = Transform;
			int count = view.Count;
			int start = view.DataHashToIndex(p.StartHash);
			int step = p.SearchDown ? 1 : -1;
			int first = start >= 0 ? start + step : p.SearchDown ? 0 : count - 1;
			for (int i = first; i >= 0 && i < count; i += step)
			{
				// Tested on every row, so a newer request stops this search within one row. A
				// stale search returns Guid.Empty, the same as not found.
				if (!IsCurrentSearch(version))
					return Guid.Empty;
				LogData data = view.Retrieve(i);
				if (p.IsMatch(data))
					return data.DataHash;
				if (SearchReportCheck.Check())
					bgSearch.ReportProgress((int)GetPercentage(count, p.SearchDown ? i : count - i));
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Copies the selected rows to the clipboard as CSV, XML or RTF (with the text as well).
		/// </summary>
		private void CopySelection(string format)
		{
			IList<LogData> rows = gridLog.View.GetSelection();
			if (rows.Count == 0)
			{
				ShowBalloonWarning("Select the rows to copy.");
				return;
			}
			DataObject data = new DataObject();
			// The text formats always hold CSV, except for xml, which replaces them. RTF is added
			// as an extra format beside the CSV text.
			string text = FormatCsv(rows);
			if (format == "xml")
				text = FormatXml(rows);
			else if (format == "rtf")
				data.SetData(DataFormats.Rtf, FormatRtf(rows));
			data.SetData(DataFormats.UnicodeText, text);
			data.SetData(DataFormats.Text, text);
			// True keeps the data on the clipboard after the viewer exits.
			Clipboard.SetDataObject(data, true);
			ShowBalloonTip("Copied rows: " + rows.Count);
		}

		private static string Csv(string value)
		{
			value = value ?? string.Empty;
			// A field containing a comma, quote, CR or LF is wrapped in quotes with its inner
			// quotes doubled. Example: say "hi" becomes "say ""hi""".
			return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		internal static string FormatCsv(IEnumerable<LogData> rows)
		{
			// Lines end with CRLF. The numeric fields Priority, PID and TID are never quoted.
			StringBuilder sb = new StringBuilder("Time,Priority,Source,Module,Process,PID,TID,Message\r\n");
			foreach (LogData d in rows)
				sb.Append(string.Join(",", new[]
				{
					Csv(LogGridViewPaint.FormatDate(d.Date)), d.Priority.ToString(), Csv(d.Source), Csv(d.Module), Csv(d.Process),
					d.ProcessId.ToString(), d.ThreadId.ToString(), Csv(d.Description)
				})).Append("\r\n");
			return sb.ToString();
		}

		private static string FormatXml(IEnumerable<LogData> rows)
		{
			StringBuilder sb = new StringBuilder();
			// XmlWriter escapes the attribute values and the description text. Dates use the
			// round-trip "o" format.
			using (XmlWriter xml = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
			{
				xml.WriteStartElement("events");
				foreach (LogData d in rows)
				{
					xml.WriteStartElement("event");
					xml.WriteAttributeString("date", d.Date.ToString("o"));
					xml.WriteAttributeString("priority", d.Priority.ToString());
					xml.WriteAttributeString("source", d.Source ?? string.Empty);
					xml.WriteAttributeString("module", d.Module ?? string.Empty);
					xml.WriteAttributeString("process", d.Process ?? string.Empty);
					xml.WriteAttributeString("pid", d.ProcessId.ToString());
					xml.WriteAttributeString("tid", d.ThreadId.ToString());
					xml.WriteString(d.Description ?? string.Empty);
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
			}
			return sb.ToString();
		}

		private static string FormatRtf(IEnumerable<LogData> rows)
		{
			// Courier New at 8 points (fs16 counts half points). Colour table entries 1 to 4 are
			// red, orange, black and gray; entry 0 stays the default.
			StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Courier New;}}{\colortbl;\red255\green0\blue0;\red255\green140\blue0;\red0\green0\blue0;\red128\green128\blue128;}\f0\fs16 ");
			foreach (LogData d in rows)
			{
				// The first matching priority decides the colour: errors 1, warnings 2,
				// informational 3, anything else 4.
				int color = (d.Priority & (int)PriorityFilter.Errors) != 0 ? 1 : (d.Priority & (int)PriorityFilter.Warnings) != 0 ? 2 : (d.Priority & (int)PriorityFilter.Informational) != 0 ? 3 : 4;
				string line = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", LogGridViewPaint.FormatDate(d.Date), d.Source, LogGridViewPaint.GetCell(d, 3), LogGridViewPaint.GetCell(d, 4), d.Priority, d.Description);
				sb.Append(@"\cf").Append(color).Append(' ');
				foreach (char c in line)
				{
					if (c == '\\' || c == '{' || c == '}')
						sb.Append('\\').Append(c);
					else if (c == '\t')
						sb.Append(@"\tab ");
					else if (c == '\n')
						sb.Append(@"\line ");
					else if (c > 127)
						sb.Append(@"\u").Append((int)c).Append('?');
					else if (c != '\r')
						sb.Append(c);
				}
				sb.Append(@"\par ");
			}
			return sb.Append('}').ToString();
		}

		/// <summary>
		/// Writes the view (or its selection) to a log file in the viewer's own format.
		/// </summary>
		private void exportWorker(object state)
		{
			// Takes an ExportRequest as its state, writes either the selection or the whole view,
			// and reports the count through BeginInvoke.
			ExportRequest request = (ExportRequest)state;
			try
			{
				IList<LogData> rows = request.OnlySelection ? gridLog.View.GetSelection() : Transform.RetrieveRange(0, Transform.Count);
				// Overwrites the file, in UTF-8 without a byte order mark.
				using (StreamWriter writer = new StreamWriter(request.FileName, false, new UTF8Encoding(false)))
					foreach (LogData d in rows)
						writer.Write(LogFileReader.Format(d));
				BeginInvoke(new Action<string>(ShowBalloonTip), "Exported entries: " + rows.Count);
			}
			catch (Exception ex)
			{
				ShowExternal(ex);
			}
		}

		private void ToggleBookmark()
		{
			LogData data = Transform.Retrieve(gridLog.View.FocusHash);
			if (data == null)
				return;
			// Remove returns false when the entry had no bookmark, so a second call on the same
			// row removes it again.
			if (!gridLog.View.Bookmarks.Remove(data.DataHash))
				gridLog.View.Bookmarks.Add(data);
			gridLog.InvalidateClient();
		}

		private void ClearBookmarks()
		{
			gridLog.View.Bookmarks.Clear();
			gridLog.InvalidateClient();
		}

		/// <summary>
		/// Selects the next bookmark below the selected row, or the first one after the last.
		/// </summary>
		private void NextBookmark()
		{
			LogBookmarks bookmarks = gridLog.View.Bookmarks;
			bookmarks.Resort(true);
			int focus = gridLog.View.FocusIndex;
			// Bookmarks whose entries the view does not show (index below 0) are skipped.
			List<int> rows = bookmarks.Items.Select(d => Transform.DataHashToIndex(d.DataHash)).Where(i => i >= 0).ToList();
			if (rows.Count == 0)
				return;
			// Takes the nearest bookmark after the focus, otherwise wraps to the first. Example:
			// bookmarks on rows 5, 40 and 90 with focus 40 go to 90; with focus 95 they go to 5.
			int next = rows.Where(i => i > focus).DefaultIfEmpty(rows.Min()).Min();
			CenterPosition(next, ECenterGrid.All);
		}

		/// <summary>
		/// Remote log feeds: this viewer has no feed protocol.
		/// </summary>
		private void ManageFeeds()
		{
			ShowBalloonWarning("Remote log feeds are not available in this viewer.");
		}

		private void StartFeed()
		{
			ManageFeeds();
		}

		/// <summary>
		/// The tray icon was clicked: the window comes back and shows the entry that made it blink.
		/// </summary>
		private void NotifyIconLinkTo()
		{
			// The hash is read before the window is shown and activated.
			Guid hash = _notifyDataHash;
			if (WindowState == FormWindowState.Minimized)
				WindowState = FormWindowState.Normal;
			Show();
			Activate();
			if (hash != Guid.Empty)
				CenterPosition(DataStore.DataHashToIndex(hash), ECenterGrid.All);
		}

		private void ExportApplicationSettings()
		{
			try
			{
				using (SaveFileDialog dlg = new SaveFileDialog { Filter = "Settings (*.settings)|*.settings|All Files (*.*)|*.*", DefaultExt = "settings", InitialDirectory = RecentDirectory })
				{
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
					RecentDirectory = Path.GetDirectoryName(dlg.FileName);
					using (SettingsAccessHelper target = new SettingsAccessHelper(dlg.FileName))
					{
						// Every key of the viewer's settings is copied into the chosen file, then
						// that file is saved.
						foreach (string key in ProjectSettings.Settings.Keys)
							target.SetValues(key, ProjectSettings.Settings.GetValues(key));
						target.SaveSettings();
					}
					ShowBalloonTip("Settings exported.");
				}
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		/// <summary>
		/// Takes the values of a settings file into the viewer's settings; notify tells the user.
		/// </summary>
		private void ImportApplicationSettings(bool notify)
		{
			try
			{
				using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Settings (*.settings)|*.settings|All Files (*.*)|*.*", InitialDirectory = RecentDirectory })
				{
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return;
					using (SettingsAccessHelper source = new SettingsAccessHelper(dlg.FileName))
						foreach (string key in source.Keys)
							ProjectSettings.Settings.SetValues(key, source.GetValues(key));
					ProjectSettings.Settings.SaveSettings();
					ReloadColorization();
					gridLog.InvalidateClient();
					if (notify)
						ShowBalloonTip("Settings imported.");
				}
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		/// <summary>
		/// Frees the item cache and memory no longer used.
		/// </summary>
		private void CacheCleanupThreadProc(object state)
		{
			try
			{
				// Takes an unused state argument. UpdateStatus goes through BeginInvoke because it
				// sets controls.
				CItemViewThread.ClearCache();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				BeginInvoke(new Action(UpdateStatus));
			}
			catch (Exception ex)
			{
				ShowExternal(ex);
			}
		}

		#region Designer handlers

		private void findText_SettingsChanged(object sender, EventArgs e)
		{
			try
			{
				// The parameters are rebuilt on every change of the find text or its options, so a
				// bad regular expression is caught while it is still being typed.
				PrepareSearchParams(true);
				if (btnHightPreview.Checked)
					PreviewSelection(true);
			}
			catch (ArgumentException)
			{
				// A regular expression being typed is not complete yet.
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		private void serverSettingsItem_Click(object sender, EventArgs e)
		{
			StartDiagnostics("/logoptions");
		}

		private void mnuSmpVerboseLevels_Click(object sender, EventArgs e)
		{
			StartDiagnostics("/verbosities");
		}

		/// <summary>
		/// The NS log settings are made in the NS diagnostics program.
		/// </summary>
		private void StartDiagnostics(string arguments)
		{
			try
			{
				// Only the existence check is made before starting the program with the given
				// arguments.
				if (!SmpAPI.Diagnostics.Exist)
				{
					ShowBalloonWarning("The Notification Server diagnostics are not installed on this computer.");
					return;
				}
				System.Diagnostics.Process.Start(SmpAPI.Diagnostics.Path, arguments);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
		}

		private void SetTimeMode(ETimeMode mode)
		{
			LogGridViewData.TimeMode = mode;
			gridLog.InvalidateClient();
			// Forced, because the same entry must be shown again with its dates in the new mode.
			PreviewSelection(true);
			UpdateButtons();
		}

		private void mnuTimeModeViewer_Click(object sender, EventArgs e)
		{
			SetTimeMode(ETimeMode.Viewer);
		}

		private void mnuTimeModeSource_Click(object sender, EventArgs e)
		{
			SetTimeMode(ETimeMode.Source);
		}

		private void mnuTimeModeUTC_Click(object sender, EventArgs e)
		{
			SetTimeMode(ETimeMode.Utc);
		}

		private void RecentDays(int days)
		{
			try
			{
				SetMonitorRecentDays(days);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				UpdateRecentDays();
				UpdateButtons();
			}
		}

		private void mnuRecentDays1_Click(object sender, EventArgs e)
		{
			RecentDays(1);
		}

		private void mnuRecentDays2_Click(object sender, EventArgs e)
		{
			RecentDays(2);
		}

		private void mnuRecentDays3_Click(object sender, EventArgs e)
		{
			RecentDays(3);
		}

		private void mnuRecentDays7_Click(object sender, EventArgs e)
		{
			RecentDays(7);
		}

		private void mnuRecentDays14_Click(object sender, EventArgs e)
		{
			RecentDays(14);
		}

		private void mnuRecentDays30_Click(object sender, EventArgs e)
		{
			RecentDays(30);
		}

		private void mnuRecentFiles10_Click(object sender, EventArgs e)
		{
			try
			{
				SetMonitorRecentFiles(10);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				UpdateRecentDays();
				UpdateButtons();
			}
		}

		private void mnuRecentDaysAll_Click(object sender, EventArgs e)
		{
			try
			{
				SetMonitorRecent(false);
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				UpdateRecentDays();
				UpdateButtons();
			}
		}

		private void mnuClearItemCache_Click(object sender, EventArgs e)
		{
			CItemViewThread.ClearCache();
			PreviewSelection(true);
		}

		/// <summary>
		/// No update source is known to this viewer.
		/// </summary>
		private void mnuCheckForUpdatesNow_Click(object sender, EventArgs e)
		{
			ShowBalloonTip("No update source is configured for this viewer.");
		}

		private void lblClearTime_DoubleClick(object sender, EventArgs e)
		{
			lblClearTime.Visible = false;
		}

		private void gridLog_Zoom(int delta)
		{
			// The size stays between 6 and 30 points. Example: 29 plus 3 gives 30.
			float size = Math.Max(6, Math.Min(30, gridLog.Font.Size + delta));
			gridLog.Font = new Font(gridLog.Font.FontFamily, size, gridLog.Font.Style);
			gridLog.InvalidateClient();
		}

		/// <summary>
		/// Scrolling by hand ends autoscroll.
		/// </summary>
		private void gridLog_ScrollChanged()
		{
			// Ignored while the scroll comes from RefreshGrid, and when autoscroll is already off.
			if (_autoScrollLog || !SelectionPin)
				return;
			SelectionPin = false;
			UpdateButtons();
		}

		private void filtersPanel_DoubleClick(object sender, EventArgs e)
		{
			toolBarFilters_Click(sender, e);
		}

		/// <summary>
		/// Shows every row: no quick filters and every priority.
		/// </summary>
		private void countPanel_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				TemporaryClearFilters();
				// The setter sets LogChanged, so the next refresh shows every row.
				PriorityFilter = PriorityFilter.All;
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				RefreshGrid(false);
				UpdateButtons();
			}
		}

		private void ctxStopImport_Click(object sender, EventArgs e)
		{
			LogMonitor.StopImport();
		}

		private void ctxStatusContext_Opening(object sender, CancelEventArgs e)
		{
			ctxStopImport.Enabled = LogMonitor.IsImporting;
		}

		private void ctxLogSmartBoth_Click(object sender, EventArgs e)
		{
			SetupSmartFilter("BOTH");
		}

		private void chkDebug_CheckedChanged(object sender, EventArgs e)
		{
			ChangePriorityFilter(PriorityFilter.Debug, chkDebug.Checked);
		}

		private void btnDebugPrev_Click(object sender, EventArgs e)
		{
			Prev(PriorityFilter.Debug);
		}

		private void btnDebugNext_Click(object sender, EventArgs e)
		{
			Next(PriorityFilter.Debug);
		}

		/// <summary>
		/// Edits the watched folders; a running monitor then watches the new list.
		/// </summary>
		private void btnWatch_Click(object sender, EventArgs e)
		{
			try
			{
				using (WatchFoldersForm form = new WatchFoldersForm())
				{
					// Cancelling the dialog leaves the monitor alone. Only the refresh in finally
					// runs.
					if (form.ShowDialog(this) != DialogResult.OK)
						return;
				}
				if (LogMonitor.IsActive)
				{
					// StopLogging(false) skips its UI update, since StartLogging and the finally
					// block update the UI anyway.
					StopLogging(false);
					StartLogging();
				}
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				UpdateButtons();
				UpdateCaption();
			}
		}

		private void btnImportFolder_Click(object sender, EventArgs e)
		{
			try
			{
				string folder = OpenFolder.BrowseFolder(this, "Select a log folder to import", RecentDirectory);
				// A cancelled browse returns an empty result, and nothing is imported.
				if (string.IsNullOrEmpty(folder))
					return;
				RecentDirectory = folder;
				LogMonitor.ImportFilesAndFolders(new[] { folder });
			}
			catch (Exception ex)
			{
				ShowException(ex);
			}
			finally
			{
				UpdateButtons();
			}
		}

		#endregion
	}
}
