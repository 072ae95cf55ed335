/*
 * Main window of the log viewer, and a partial class whose other parts hold the shared helpers
 * these handlers call. Menu, toolbar, grid and preview events are routed into those helpers,
 * mostly inside try/catch so failures are shown to the user rather than thrown. Many handlers also
 * refresh button state in a finally block. Priority and recent-file choices are written into the
 * data store or the monitor settings and then applied. A notification flag is set when inserted
 * entries match the chosen priorities and is cleared when the window is activated. On close, a
 * temporary data store is disposed and its files are deleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Brareza.LogViewer.Framework;
using Brareza.LogViewer.Constructs;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Monitoring;
using Brareza.LogViewer.Properties;
using Brareza.LogViewer.Import;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.UI.Controls;
using Brareza.LogViewer.UI.Dialogs;
using Brareza.LogViewer.Utility;

namespace Brareza.LogViewer.UI.Forms
{
public partial class MainForm:DialogBase
{
	private IContainer components;
	private ToolStripStatusLabelWithBar countPanel;
	private Panel entryLabelPanel;
	private MenuedRichTextBox txtPreview;
	private ToolStripStatusLabel filtersPanel;
	private Label findLabel;
	private MruComboBox edFind;
	private LogGridCtl gridLog;
	private GroupBox groupJump;
	private UnleakedStatusStrip statusBar;
	private ToolStripStatusLabel statusPanel;
	private ToolStrip toolBar;
	private ToolStripButton btnColorize;
	private ToolStripButton btnClear;
	private ToolStripSeparator toolBarDivider2;
	private ToolStripSeparator toolBarDivider3;
	private ToolStripButton btnFilters;
	private ToolStripButton btnRecent;
	private ToolStripButton btnStart;
	private ToolStripButton btnStop;
	private ToolStripButton toolBarZoomOut;
	private OpenFileDialog openLogDialog;
	private PaintedSplitContainer splitViewPreview;
	private TableLayoutPanel layLow;
	private TableLayoutPanel layPreviewFilters;
	private TableLayoutPanel layPreviewHeaderBody;
	private TableLayoutPanel layFind;
	private LogOverviewCtl logOverview;
	private ToolStripButton btnPin;
	private ToolStripMenuItem ctxLogCopy;
	private ToolStripMenuItem ctxLogCopyXml;
	private ToolStripSeparator toolStripSeparator7;
	private ToolStripMenuItem ctxLogViewXml;
	private ToolStripMenuItem ctxLogSmart;
	private ToolStripMenuItem ctxLogSmartSource;
	private ToolStripMenuItem ctxLogSmartModule;
	private ToolStripMenuItem ctxLogSmartTID;
	private System.Windows.Forms.Timer refreshTimer;
	private ContextMenuStrip ctxLogMenu;
	private MenuStrip mainMenu;
	private ToolStripMenuItem fileToolStripMenuItem;
	private ToolStripMenuItem mnuImportFiles;
	private ToolStripMenuItem mnuImportFolder;
	private ToolStripMenuItem mnuWatchFolders;
	private ToolStripSeparator toolStripSeparator2;
	private ToolStripMenuItem mnuExit;
	private ToolStripMenuItem loggingToolStripMenuItem;
	private ToolStripMenuItem mnuStart;
	private ToolStripMenuItem mnuStop;
	private ToolStripSeparator toolStripSeparator3;
	private ToolStripMenuItem mnuClear;
	private ToolStripMenuItem optionsToolStripMenuItem;
	private ToolStripMenuItem mnuRecent;
	private ToolStripMenuItem mnuFilters;
	private ToolStripMenuItem mnuItemBrowser;
	private ToolStripSeparator toolStripSeparator4;
	private ToolStripMenuItem mnuLogOptions;
	private ToolStripMenuItem helpToolStripMenuItem;
	private ToolStripMenuItem mnuAbout;
	private ToolStripStatusLabel panelLoadingFile;
	private ToolStripStatusLabelWithBar barProgress;
	private ToolStripStatusLabelWithBar panLimit;
	private ToolStripStatusLabelWithBar panelVitality;
	private NotifyIcon notifyIcon;
	private ContextMenuStrip ctxPreview;
	private ToolStripMenuItem mnuPreviewCopy;
	private ToolStripMenuItem mnuPreviewCopyGuid;
	private ToolStripMenuItem mnuPreviewCopyClassGuid;
	private ToolStripMenuItem mnuPreviewCopySub;
	private ToolStripMenuItem mnuPreviewCopyType;
	private ToolStripSeparator toolStripSeparator5;
	private ToolStripMenuItem mnuPreviewCopyAssembly;
	private ToolStripMenuItem mnuPreviewItemBrowser;
	private ToolTip mainTip;
	private ToolStrip stripErr;
	private ToolStripButton btnErrPrev;
	private ToolStripButton btnErrNext;
	private ToolStripButton chkErr;
	private ToolStrip toolStrip1;
	private ToolStripButton toolStripButton1;
	private ToolStripButton chkInfo;
	private ToolStripButton toolStripButton4;
	private ToolStrip toolWarn;
	private ToolStripButton btnWarnPrev;
	private ToolStripButton chkWarn;
	private ToolStripButton btnWarnNext;
	private ToolStrip toolStrip2;
	private ToolStripButton btnTracePrev;
	private ToolStripButton chkTrace;
	private ToolStripButton btnTraceNext;
	private ToolStrip toolStrip3;
	private ToolStripButton btnVerbosePrev;
	private ToolStripButton chkVerbose;
	private ToolStripButton btnVerboseNext;
	private ToolStripMenuItem mnuColorize;
	private ToolStripButton btnFitColumns;
	private ToolStripMenuItem mnuClone;
	private ToolStripMenuItem mnuDebugConsole;
	private ToolStripSeparator toolStripSeparator6;
	private ToolStripSeparator toolStripSeparator8;
	private ToolStripMenuItem mnuPreviewCopyTooltip;
	private ToolStripMenuItem mnuPreviewCopyName;
	private ToolStripTextBox edQuickFilter;
	private ToolStripButton btnQuickFilter;
	private ToolStripSeparator toolStripSeparator9;
	private ToolStripButton btnPreciseTime;
	private ToolStripButton btnHightPreview;
	private ToolStripMenuItem mnuToggleBookmark;
	private ToolStripMenuItem mnuClearBookmarks;
	private ToolStripSeparator toolStripSeparator10;
	private ToolStripMenuItem mnuNextBookmark;
	private ToolStripButton btnNotifyActive;
	private ToolStripMenuItem mnuLogSegments;
	private ToolStripButton btnDeepSearch;
	private ToolStripButton btnShowProcess;
	private ToolStripMenuItem ctxLogSmartProcess;
	private ToolStripSeparator toolStripSeparator11;
	private ToolStripMenuItem ctxLogSmartPID;
	private ToolStripButton btnRecursive;
	private LinkLabel linkSymHelp;
	private ToolStripMenuItem ctxLogCopyRtf;
	private ToolStripButton btnExport;
	private ToolStripMenuItem feedsToolStripMenuItem;
	private ToolStripMenuItem mnuFeeds;
	private ToolStripMenuItem mnuNewFeed;
	private TextBox entryLabel;
	private ToolStripButton btnShowPid;
	private ToolStripMenuItem bookmarksToolStripMenuItem;
	private ToolStripMenuItem mnuBookmarksExport;
	private ToolStripMenuItem mnuBookmarksImport;
	private ToolStripSeparator toolStripSeparator1;
	private ToolStripMenuItem mnuBookmarksClear;
	private BackgroundWorker bgSearch;
	private ToolStripProgressBar barSearch;
	private ToolStripMenuItem mnuExportSettings;
	private ToolStripMenuItem mnuImportSettings;
	private ToolStripMenuItem mnuLookup;
	private ToolStripMenuItem mnuLookupGoogle;
	private ToolStripMenuItem mnuLookupEtrack;
	private ToolStripMenuItem mnuLookupKB;
	private ToolStripButton btnCompress;
	private ToolStripSeparator toolStripSeparator12;
	private ToolStripMenuItem mnuIncludeExclude;
	private ToolStripMenuItem mnuSelectionInclude;
	private ToolStripMenuItem mnuSelectionExclude;
	private ToolStrip toolStripFind;
	private ToolStripButton chkCase;
	private ToolStripButton chkRegex;
	private ToolStripButton chkFilterFind;
	private ToolStripButton btnFindNext;
	private ToolStripButton btnFindPrev;
	private ToolStripSeparator toolStripSeparator13;
	private PictureBox pictureBox1;
	private ToolStripMenuItem mnuCheckForUpdatesNow;
	private ToolStripMenuItem mnuClearItemCache;
	private ToolStripMenuItem ctxLogSmartBoth;
	private ContextMenuStrip ctxStatusContext;
	private ToolStripMenuItem ctxStopImport;
	private ToolStripLabel lblClearTime;
	private ToolStripMenuItem mnuSmpVerboseLevels;
	private ToolStripDropDownButton btnRecentEx;
	private ToolStripMenuItem mnuRecentDays1;
	private ToolStripMenuItem mnuRecentDays2;
	private ToolStripMenuItem mnuRecentDays3;
	private ToolStripSeparator toolStripSeparator14;
	private ToolStripMenuItem mnuRecentDays7;
	private ToolStripMenuItem mnuRecentDays14;
	private ToolStripMenuItem mnuRecentDays30;
	private ToolStripSeparator toolStripSeparator15;
	private ToolStripMenuItem mnuRecentFiles10;
	private ToolStrip stripDebugFilter;
	private ToolStripButton btnDebugPrev;
	private ToolStripButton chkDebug;
	private ToolStripButton btnDebugNext;
	private ToolStripMenuItem mnuRecentDaysAll;
	private ToolStripDropDownButton ddTimeMode;
	private ToolStripMenuItem mnuTimeModeViewer;
	private ToolStripMenuItem mnuTimeModeSource;
	private ToolStripMenuItem mnuTimeModeUTC;

	int _logFilterCursor = 0;
	/// <summary>
	/// Passed 5000000 and true; what the numbers mean is defined by TimeoutCheck.
	/// </summary>
	private readonly TimeoutCheck _gridUpdateChecker=new TimeoutCheck(5000000,true);
	private bool _tickActive;
	private long _lastTick;
	private Action _ubi;
	private static MainForm _instance;

	private Font _previewFont;
	private const string CedUrlStart="**CEDUrlStart**";
	private const string CedUrlEnd="**CEDUrlEnd**";
	private static Action<bool> _upvt;
	private static long _lastPreview;
	private IList<Guid> _guids2Resolve;
	internal volatile int CurrentSearchVersion;
	public const int DefaultPreviewLimit=65536;
	private int _updateGridVersion;
	private bool _autoScrollLog;
	private int _bottomRowDelta;
	private int _bottomCellDelta;

	/// <summary>
	/// Win32 imports for raising, activating and foregrounding a window by its handle.
	/// </summary>
	[DllImport("User32.dll", EntryPoint="BringWindowToTop")]
	private static extern int BringWindowToTop(IntPtr windowHandle);

	[DllImport("User32.dll", EntryPoint="SetActiveWindow")]
	private static extern IntPtr SetActiveWindow(IntPtr windowHandle);

	[DllImport("User32.dll", EntryPoint="SetForegroundWindow")]
	private static extern bool SetForegroundWindow(IntPtr windowHandle);

	/// <summary>
	/// Hidden from the designer's property grid and never serialized into designer code; the value
	/// lives in LogGridViewData and is only forwarded here.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool DeepSearch { get { return LogGridViewData.DeepSearch; } set { LogGridViewData.DeepSearch = value; } }
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool ShowProcess { get { return LogGridViewData.ShowProcess; } set { LogGridViewData.ShowProcess = value; } }

	/// <summary>
	/// Instance is published before InitializeComponent, so anything reached through the static
	/// instance during control setup already sees this form.
	/// </summary>
	public MainForm()
	{
		Instance=this;
		InitializeComponent();
		mnuClone.Visible=false;
		try
		{
         splitViewPreview.Panel2MinSize=220;
		}
		catch
		{}
	}

	/// <summary>
	/// Chaining to this() builds all controls first, so Start runs on a fully initialized form.
	/// </summary>
	public MainForm(string[] args):this()
	{
		Start(args);
	}

	/// <summary>
	/// Runs only for a temporary store. The store is disposed before its files are deleted so they
	/// are no longer held open. The paths are relative, so they resolve against the current working
	/// directory. Errors are shown through ShowExternal instead of escaping the close path.
	/// </summary>
	void ApplicationExitHandler(object sender, EventArgs e)
	{
		if(_isTempDataStore)
		{
         try
         {
            if(DataStore!=null)
            {
               DataStore.Dispose();
            }
            File.Delete("LogViewer.logdb");
            File.Delete("LogViewer.logdb-journal");
         }
         catch(Exception exception)
         {
            ShowExternal(exception.ToString());
         }
		}
	}

   /// <summary>
   /// The base close runs first and the temp-store cleanup afterwards, so close handlers still see
   /// the data store.
   /// </summary>
   protected override void OnClosed(EventArgs e)
   {
      base.OnClosed(e);
      ApplicationExitHandler(this, EventArgs.Empty);
   }
   /// <summary>
   /// The caption becomes the product name plus the file names of watched logs. Any failure while
   /// reading the watch list leaves the previous caption in place.
   /// </summary>
   public void UpdateCaption()
   {
      try
      {
         string caption="Brareza Log Viewer";
         IList<string> watched=LogMonitor.WatchList.Get(true, true);
         if(watched!=null && watched.Count > 0)
         {
            // For example, "C:\a\x.log" and "D:\y.log" become "x.log, y.log", giving "Brareza Log
            // Viewer (x.log, y.log)".
            string fnames=watched.Aggregate(string.Empty, (s1, s2) =>(string.IsNullOrEmpty(s1) ? string.Empty : s1+", ")+Path.GetFileName(s2));
            caption+=" ("+fnames+")";
         }
         Text=caption;
      }
      catch(Exception)
      {
      }
   }
	/// <summary>
	/// Menu items that need the diagnostics API are enabled only when SmpAPI reports both IsNs7 and
	/// an existing Diagnostics. The item browser also requires the process to run as administrator;
	/// the non-short-circuit &amp; evaluates both operands, with the same result as &amp;&amp;.
	/// </summary>
	public void FirstUpdateButtons()
	{
		bool active=SmpAPI.IsNs7 && SmpAPI.Diagnostics.Exist;
		mnuAbout.Enabled=active;
		mnuDebugConsole.Enabled=active;
		mnuItemBrowser.Enabled=EntryPoint.IsStartedAsAdministrator & active;

		UpdateCaption();
		UpdateRecentDays();
	}

	/// <summary>
	/// Initial monitor event, marked fully loaded with an empty file name.
	/// </summary>
	private readonly RecentLogMonitorEvent _lastMonitorEvent=new RecentLogMonitorEvent{Type=LogMonitorEventType.FullyLoaded, File=String.Empty};
	private readonly TimeoutCheck _monitorStatusTimer=new TimeoutCheck(5000000, false);

	/// <summary>
	/// Guid.Empty means no notification is pending. The insert handler sets it to the first
	/// matching entry's hash, and OnActivated clears it again.
	/// </summary>
	private Guid _notifyDataHash=Guid.Empty;

	/// <summary>
	/// Bit mask of priorities that raise a notification; errors only by default.
	/// </summary>
	public PriorityFilter NotifyPriorities=PriorityFilter.Errors;
	public bool NotifyPriorityActive;

	internal readonly TimeoutCheck _updateNotifyIcon=new TimeoutCheck(4000000, false);
	/// <summary>
	/// Cycles the tray icon between the two named resources.
	/// </summary>
	private readonly NotifyIconSwapper _notifyIconCycle=new NotifyIconSwapper(new[]
		{
			"notify", 
			"logview1",
		});

	private readonly TimeoutCheck _resolveCheck=new TimeoutCheck(1000000, false);
	internal readonly SearchReplaceParams SearchParams=new SearchReplaceParams();
	/// <summary>
	/// AutoResetEvent releases one waiting thread per Set and then resets itself. Requests sit on a
	/// stack, so the newest one pushed is the first popped. 16 is only the initial capacity.
	/// </summary>
	internal readonly AutoResetEvent SearchRequestEvent=new AutoResetEvent(false);
	internal readonly Stack<SearchRequest> SearchRequests=new Stack<SearchRequest>(16);
	internal readonly TimeoutCheck SearchReportCheck=new TimeoutCheck(5000000, false);
	/// <summary>
	/// Marks a notification for the first inserted entry whose priority bits meet NotifyPriorities.
	/// Nothing happens if the window has no handle yet, if the store has no data, or if the store's
	/// own priority filter shares no bit with NotifyPriorities. With NotifyPriorities=Errors and a
	/// batch of a warning then an error, the error's hash is stored. Later batches are ignored
	/// until OnActivated resets the hash to Guid.Empty.
	/// </summary>
	private void DataStoreDataInsertedHandler(ILogDataStore sender, IList<LogData> li)
	{
		if(!WindowCreated || DataStore==null)
			return;
		var dataStorePriorityFilter=DataStore.PriorityFilter;
		if((dataStorePriorityFilter & NotifyPriorities)==0 ) 
			return;
		if(li!=null && _notifyDataHash==Guid.Empty && NotifyPriorities!=0)
			foreach(var logData in li)
				if(logData!=null && (logData.Priority & (int)NotifyPriorities) !=0)
				{
					_notifyDataHash=logData.DataHash;
					NotifyPriorityActive=true;
					return;
				}
	}

	private PriorityFilter _lastPriorityFilter=PriorityFilter.All;

	/// <summary>
	/// The Uri constructor throws on relative or malformed text, and any exception yields false. A
	/// parsed absolute URI is accepted when its AbsolutePath is non-empty.
	/// </summary>
	private static bool IsValidUri(string text)
	{
		try
		{
			var uri=new Uri(text);
			return !string.IsNullOrEmpty(uri.AbsolutePath);
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// A valid URI opens at once through the shell unless the user runs as administrator and holds
	/// Ctrl. In that case the item browser is tried first for the GUID under the mouse. If the
	/// browser does not handle it, or no GUID is hovered, the valid URI is still opened.
	/// </summary>
	private void txtPreview_LinkClicked(object sender, LinkClickedEventArgs e)
	{
		try
		{
            bool valid=IsValidUri(e.LinkText);
			if(valid && (!EntryPoint.IsStartedAsAdministrator || !IsControlDown))
			{
				Process.Start(e.LinkText);
				return;
			}

			if(txtPreview.HoverGuid!=Guid.Empty)
				if(DBSupport.ShowItemBrowser(txtPreview.HoverGuid.ToString()))
					return;

            if (valid)
            {
               Process.Start(e.LinkText);
            }
		}
		catch(Exception exception)
		{
			ShowExternal(exception);
		}
	}

	/// <summary>
	/// Activating the window counts as seeing the notification: the flag and the pending hash are
	/// cleared and the tray icon is restored.
	/// </summary>
	protected override void OnActivated(EventArgs e)
	{
		NotifyPriorityActive=false;
		_notifyDataHash=Guid.Empty;
		notifyIcon.Icon=Resources.logview1;
		base.OnActivated(e);
	}

	private void refreshTimer_Tick(object sender, EventArgs e)
	{
		Tick(false);
	}

	/// <summary>
	/// Applied with EClear.None, so toggling recent-file monitoring keeps entries already loaded.
	/// </summary>
	private static void SetMonitorRecent(bool on)
	{
		RegistrySettings.MonitorRecentFiles=on;
		MonitoredSettings.Apply(EClear.None);
	}

	/// <summary>
	/// A positive day limit forces the file limit to non-positive while keeping its magnitude, so
	/// both 10 and -10 become -10. Zero or negative days leave the file limit as it is. EClear.Full
	/// then applies the change with a full clear.
	/// </summary>
	private static void SetMonitorRecentDays(int days)
	{
		RegistrySettings.MonitorRecentFiles=true;
		MonitoredSettings.RecentDaysLimit=days;
		if(days > 0)
		{
			MonitoredSettings.RecentFileLimit=-Math.Abs(MonitoredSettings.RecentFileLimit);
		}
		MonitoredSettings.Apply(EClear.Full);
	}

	/// <summary>
	/// Mirror of SetMonitorRecentDays: a positive file count forces the day limit non-positive, for
	/// example 7 becomes -7.
	/// </summary>
	private static void SetMonitorRecentFiles(int files)
	{
		RegistrySettings.MonitorRecentFiles=true;
		MonitoredSettings.RecentFileLimit=files;
		if(files > 0)
		{
			MonitoredSettings.RecentDaysLimit=-Math.Abs(MonitoredSettings.RecentDaysLimit);
		}
		MonitoredSettings.Apply(EClear.Full);
	}

	/// <summary>
	/// Enabling ORs the bits into the filter and disabling masks them out; for example All with
	/// Errors disabled keeps every other bit. UpdateButtons runs even when the setter throws, so
	/// the buttons show the resulting state.
	/// </summary>
	private void ChangePriorityFilter(PriorityFilter filter, bool enabled)
	{
		try
		{
			if(enabled)
				PriorityFilter|=filter;
			else
				PriorityFilter&=~filter;
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
		finally
		{
			UpdateButtons();
		}
	}



	private void itemBrowserItem_Click(object sender, EventArgs e)
	{
		DBSupport.ShowItemBrowser(null);
	}

	private static LogDataStoreTransform DataStore;

	private bool _isTempDataStore;
	public Guid SelectionHash;

	private static volatile bool InToolbarFiltering;

	private static volatile bool InExternalView=false;

	/// <summary>
	/// Sets the static toolbar-filtering flag and replaces the store's filters with a pair built
	/// from the list. If the store's Filters then reads back null (as when TemporaryClearFilters
	/// passes null), the user is warned that filters are off.
	/// </summary>
	public void SetTempFilters(IList<LogFilter> filters)
	{
		InToolbarFiltering=true;
		DataStore.Filters=new LogFilterPair(filters, null);
		if(DataStore.Filters==null)
		{
			this.ShowBalloonWarning("Filters are cleared, open & apply filters dialog to activate them again.");
		}
	}

	/// <summary>
	/// Text starting with '+' is parsed into find filters and the box turns yellow. Any other text,
	/// including empty text (the Length check avoids indexing it), becomes a single include filter
	/// and the normal colour. Null text throws on Length.
	/// </summary>
	public void SetSmartTempFilter(String text)
	{
		if(text.Length > 0 && text[0]=='+')
		{
			edQuickFilter.BackColor=Color.Yellow;
			SetTempFilters(LogFilter.String2FindFilters(text, false));
			return;
		}
		edQuickFilter.BackColor=SystemColors.Window;
		SetTempFilters(new[]
					{
						new LogFilter(text, EFilterMode.Include, false)
					});
	}

	/// <summary>
	/// LogChanged is raised only when SetFilters reports that the filters actually changed.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private void SetFilter(string text, EFilterMode mode)
	{
		if(DataStore.SetFilters(text, mode))
			LogChanged=true;
	}

	/// <summary>
	/// Converts the clicked overview hash to its current row index and centers the grid on that
	/// row.
	/// </summary>
	void logOverview_HashClicked(Guid dataHash)
	{
		try
		{
			CenterPosition(DataStore.DataHashToIndex(dataHash), ECenterGrid.All);
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
	}

	private void toolBarStart_Click(object sender, EventArgs e)
	{
		StartLogging();
	}

	private void toolBarStop_Click(object sender, EventArgs e)
	{
		StopLogging(true);
	}

	private void btnClear_Click(object sender, EventArgs e)
	{
		ClearLog();
	}

	private void toolBarZoomOut_Click(object sender, EventArgs e)
	{}

	/// <summary>
	/// With Ctrl held, the filters are cleared temporarily instead of opening the editor. Grid and
	/// status are refreshed either way, even after an exception.
	/// </summary>
	private void toolBarFilters_Click(object sender, EventArgs e)
	{
		try
		{
            if(IsControlDown)
            {
               TemporaryClearFilters();
            }
            else
            {
			   EditFilters();
            }
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
		finally
		{
			RefreshGrid(false);
			UpdateStatus();
		}
	}

	private void TemporaryClearFilters()
	{
		SetTempFilters(null);
	}

	private void toolBarFeeds_Click(object sender, EventArgs e)
	{
		ManageFeeds();
	}

	private void toolBarFeedSource_Click(object sender, EventArgs e)
	{
		StartFeed();
	}

	/// <summary>
	/// A double-click or Home pins the selection and a left-button event unpins it. Other keys
	/// leave the pin unchanged.
	/// </summary>
	private void gridLog_KeyboardNavigation(Keys keyData, bool doubleClick, int selectionStart)
	{
		if(doubleClick)
		{
			SelectionPin=true;
			UpdateButtons();
		}
		else if(keyData==Keys.Home)
		{
			SelectionPin=true;
			UpdateButtons();
		}
		else if(keyData==Keys.LButton)
		{
			SelectionPin=false;
			UpdateButtons();
		}
	}

	/// <summary>
	/// Selection changes only schedule the preview rather than building it here.
	/// </summary>
	void gridLog_SelectionChanged()
	{
		SchedulePreview();
	}

	/// <summary>
	/// The grid's sort column index is cast straight to LogSortType, so column order must match
	/// that enum. Only a real change re-sorts bookmarks, repaints the grid and marks the log
	/// changed.
	/// </summary>
	private void gridLog_SortChanged()
	{
		try
		{
			bool changed=Transform.SetSort((LogSortType)gridLog.SortColumn, gridLog.SortOrder==SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
			if(changed)
			{
				gridLog.View.Bookmarks.Resort(true);
				gridLog.InvalidateClient();
				LogChanged=true;
			}
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
		finally
		{
			UpdateButtons();
		}
	}

	private void btnPin_CheckedChanged(object sender, EventArgs e)
	{
		SelectionPin=btnPin.Checked;
	}

	/// <summary>
	/// Settings are applied only when the button differs from the stored flag, so a Checked change
	/// that already matches the setting causes no Apply.
	/// </summary>
	private void toolBarRecentFiles_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if(btnRecent.Checked!=RegistrySettings.MonitorRecentFiles)
			{

				SetMonitorRecent(btnRecent.Checked);
			}
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
		finally
		{
			UpdateButtons();
		}
	}

	private void findPrevious_Click(object sender, EventArgs e)
	{
		PrepareAndFind(false);
	}

	private void findNext_Click(object sender, EventArgs e)
	{
		PrepareAndFind(true);
	}

	/// <summary>
	/// The string passed to CopySelection picks the clipboard format.
	/// </summary>
	private void ctxLogCopy_Click(object sender, EventArgs e)
	{
		CopySelection("csv");
	}

	private void ctxLogCopyXml_Click(object sender, EventArgs e)
	{
		CopySelection("xml");
	}

	private void ctxLogViewXml_Click(object sender, EventArgs e)
	{}

	/// <summary>
	/// Each smart-filter item passes a short field code to SetupSmartFilter.
	/// </summary>
	private void ctxLogSmartSource_Click(object sender, EventArgs e)
	{
		SetupSmartFilter("SRC");
	}

	private void ctxLogSmartModule_Click(object sender, EventArgs e)
	{
		SetupSmartFilter("MOD");
	}

	private void ctxLogSmartProcess_Click(object sender, EventArgs e)
	{
		SetupSmartFilter("PIN");
	}
	private void ctxLogSmartPID_Click(object sender, EventArgs e)
	{
		SetupSmartFilter("PID");
	}

	private void ctxLogSmartTID_Click(object sender, EventArgs e)
	{
		SetupSmartFilter("TID");
	}

	private void mnuAbout_Click(object sender, EventArgs e)
	{
		try
		{
         // The About box shows the running assembly's version number.
         DBSupport.AboutBox("Brareza Log Viewer", Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
	}

	private void mnuExit_Click(object sender, EventArgs e)
	{
		Application.Exit();
	}

	/// <summary>
	/// Same guard as the toolbar button: settings are applied only on a real mismatch with the
	/// stored flag.
	/// </summary>
	private void mnuRecent_CheckedChanged(object sender, EventArgs e)
	{
		try
		{
			if(mnuRecent.Checked!=RegistrySettings.MonitorRecentFiles)
			{
				SetMonitorRecent(mnuRecent.Checked);
			}
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
		finally
		{
			UpdateButtons();
		}
	}

	private readonly TimeoutCheck _updateOverallStatusTimer=new TimeoutCheck(10000000, true);

	/// <summary>
	/// Items are enabled from the preview's current state each time the menu opens. Copying
	/// sub-items needs a non-empty item GUID known to CItemViewThread, and the item browser also
	/// needs IsNs7. Include/exclude follows Lookup, which needs a text selection.
	/// </summary>
	private void ctxPreview_Opening(object sender, CancelEventArgs e)
	{
		try
		{
			mnuPreviewCopy.Enabled=txtPreview.CanCopy;
			mnuPreviewCopyGuid.Enabled=txtPreview.ItemGuid!=Guid.Empty;
			mnuPreviewCopySub.Enabled=txtPreview.ItemGuid!=Guid.Empty && CItemViewThread.Contains(txtPreview.ItemGuid);
			mnuPreviewItemBrowser.Enabled=mnuPreviewCopySub.Enabled && SmpAPI.IsNs7;
            mnuLookup.Enabled=txtPreview.HaveSelection;
            mnuIncludeExclude.Enabled=mnuLookup.Enabled;
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
	}

	private void mnuPreviewCopy_Click(object sender, EventArgs e)
	{
		try
		{
			txtPreview.Copy();
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
	}

	/// <summary>
	/// An empty GUID leaves the clipboard untouched.
	/// </summary>
	private void mnuPreviewCopyGuid_Click(object sender, EventArgs e)
	{
		try
		{
			if(txtPreview.ItemGuid!=Guid.Empty)
				Clipboard.SetText(txtPreview.ItemGuid.ToString());
		}
		catch(Exception exception)
		{
			ShowException(exception);
		}
	}
}
}
