/*
 * Event handlers for the log viewer's main window. They cover copying metadata of the previewed
 * item, stepping through and filtering entries by priority, laying out grid columns, bookmark
 * import and export, the background search loop, web lookups of selected preview text, and
 * importing log files by dialog or drag and drop. Most handlers run their work in a try block that
 * sends any exception to ShowException, and many call UpdateButtons in a finally block so toolbar
 * state is refreshed even after a failure. Search requests are consumed by a worker that keeps
 * only the newest one and hands each result back to the UI through ReportProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Linq;

using Brareza.LogViewer;
using Brareza.LogViewer.Constructs;
using Brareza.LogViewer.UI.Controls;
using Brareza.LogViewer.Monitoring;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Settings;
using Brareza.LogViewer.UI;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.Utility;
using Brareza.LogViewer.Framework;

using Timer = System.Windows.Forms.Timer;
using System.Threading;
using System.Runtime.InteropServices;

namespace Brareza.LogViewer.UI.Forms
{
    public partial class MainForm : DialogBase
    {
        /// <summary>
        /// Copies the class GUID of the item shown in the preview. It does nothing while the
        /// preview holds no item (empty ItemGuid) or when the lookup returns null.
        /// </summary>
        private void mnuPreviewCopyClassGuid_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    // The same lookup, with the same false argument, is used by every preview copy
                    // handler, so a change to how items are fetched applies to all of them.
                    CItemViewThread.CItemView item = CItemViewThread.GetItem(txtPreview.ItemGuid, false);
                    if (item != null)
                        Clipboard.SetText(item.ClassGuid.ToString());
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Copies the item's type text. If that text is null or empty, Clipboard.SetText throws,
        /// and the catch below reports it.
        /// </summary>
        private void mnuPreviewCopyType_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    CItemViewThread.CItemView item = CItemViewThread.GetItem(txtPreview.ItemGuid, false);
                    if (item != null)
                        Clipboard.SetText(item.Type);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Copies the item's assembly text to the clipboard, with the same empty-item and
        /// null-lookup guards as the other copy handlers.
        /// </summary>
        private void mnuPreviewCopyAssembly_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    CItemViewThread.CItemView item = CItemViewThread.GetItem(txtPreview.ItemGuid, false);
                    if (item != null)
                        Clipboard.SetText(item.Assembly);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Opens the item browser for the previewed item's GUID, passed as a string. Unlike the
        /// double-click path, this menu route does not check SmpAPI.IsNs7.
        /// </summary>
        private void mnuPreviewItemBrowser_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    DBSupport.ShowItemBrowser(txtPreview.ItemGuid.ToString());
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Double-clicking the preview opens the item browser only when an item is shown and
        /// SmpAPI.IsNs7 is true. Otherwise the double-click does nothing.
        /// </summary>
        private void txtPreview_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty && SmpAPI.IsNs7)
                {
                    DBSupport.ShowItemBrowser(txtPreview.ItemGuid.ToString());
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// The ten Prev/Next buttons differ only in the PriorityFilter they pass. Each one moves
        /// the selection to the previous or next entry of that single priority.
        /// </summary>
        private void btnErrPrev_Click(object sender, EventArgs e)
        {
            Prev(PriorityFilter.Errors);
        }

        private void btnErrNext_Click(object sender, EventArgs e)
        {
            Next(PriorityFilter.Errors);
        }

        private void btnWarnPrev_Click(object sender, EventArgs e)
        {
            Prev(PriorityFilter.Warnings);
        }

        private void btnWarnNext_Click(object sender, EventArgs e)
        {
            Next(PriorityFilter.Warnings);
        }

        private void btnInfoPrev_Click(object sender, EventArgs e)
        {
            Prev(PriorityFilter.Informational);
        }

        private void btnInfoNext_Click(object sender, EventArgs e)
        {
            Next(PriorityFilter.Informational);
        }

        private void btnTracePrev_Click(object sender, EventArgs e)
        {
            Prev(PriorityFilter.Trace);
        }

        private void btnTraceNext_Click(object sender, EventArgs e)
        {
            Next(PriorityFilter.Trace);
        }

        private void btnVerbPrev_Click(object sender, EventArgs e)
        {
            Prev(PriorityFilter.Verbose);
        }

        private void btnVerbNext_Click(object sender, EventArgs e)
        {
            Next(PriorityFilter.Verbose);
        }

        /// <summary>
        /// Each priority checkbox forwards its new checked state to ChangePriorityFilter. The
        /// handlers read the checkbox by field name rather than through sender.
        /// </summary>
        private void chkErrors_CheckedChanged(object sender, EventArgs e)
        {
            ChangePriorityFilter(PriorityFilter.Errors, chkErr.Checked);
        }

        private void chkWarnings_CheckedChanged(object sender, EventArgs e)
        {
            ChangePriorityFilter(PriorityFilter.Warnings, chkWarn.Checked);
        }

        private void chkInformational_CheckedChanged(object sender, EventArgs e)
        {
            ChangePriorityFilter(PriorityFilter.Informational, chkInfo.Checked);
        }

        private void chkTrace_CheckedChanged(object sender, EventArgs e)
        {
            ChangePriorityFilter(PriorityFilter.Trace, chkTrace.Checked);
        }

        private void chkVerbose_CheckedChanged(object sender, EventArgs e)
        {
            ChangePriorityFilter(PriorityFilter.Verbose, chkVerbose.Checked);
        }

        /// <summary>
        /// Colorize is a static flag on LogGridViewData, so the grid must be invalidated for rows
        /// to repaint with or without highlight colors.
        /// </summary>
        private void btnColorize_CheckedChanged(object sender, EventArgs e)
        {
            LogGridViewData.Colorize = btnColorize.Checked;
            gridLog.InvalidateClient();
        }

        /// <summary>
        /// Reloads highlight rules from the project-wide settings. The overload below accepts any
        /// settings source, for example an imported file.
        /// </summary>
        public void ReloadColorization()
        {
            ReloadColorization(ProjectSettings.Settings);
        }
        public void ReloadColorization(SettingsAccessHelper set)
        {
            // The colorization rules are read from the settings under the key that DSP produces
            // for "highLines". ColorizeBox is built with that same key.
            gridLog.View.Colorization.LoadSettings(set, DSP("highLines"));
        }
        /// <summary>
        /// Called when highlight rules change. It reloads them and repaints the grid, and buttons
        /// are refreshed even if loading fails.
        /// </summary>
        internal void OnColorizationChanged()
        {
            try
            {
                ReloadColorization();
                gridLog.InvalidateClient();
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

        /// <summary>
        /// Keeps at most one ColorizeBox open: if an instance exists it is brought forward,
        /// otherwise a new box is shown as a child of this form.
        /// </summary>
        private void mnuColorize_Click(object sender, EventArgs e)
        {
            try
            {
                if (ColorizeBox.Instance != null)
                {
                    ColorizeBox.Instance.BringToFront();
                }
                else
                {
                    ColorizeBox box = new ColorizeBox(DSP("highLines"));
                    box.Show(this);
                }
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

        /// <summary>
        /// Returns v as a percentage of total, for example total 1000 and v 250 give 25. Because
        /// this is double arithmetic, a total of zero yields infinity or NaN rather than an
        /// exception.
        /// </summary>
        internal static double GetPercentage(double total, double v)
        {
            return v * 100 / total;
        }
        /// <summary>
        /// Sizes every visible column from its measured content and gives column 1 whatever space
        /// is left. Widths are stored as negated percentages of the header's render width.
        /// </summary>
        private void btnFitColumns_Click(object sender, EventArgs e)
        {
            try
            {
                // Drawing is suspended for the whole resize and resumed in finally, so the grid
                // does not repaint once per column.
                Win32.BeginUpdate(gridLog);

                Font f;
                // Measure supplies the Graphics and Font that ColumnAdvise needs to measure cell
                // text. The using block disposes the Graphics.
                using (Graphics graph = gridLog.Measure(out f))
                {
                    double width = 0;
                    double surface = gridLog.HeaderControl.RenderWidth;
                    for (int i = 0; i < gridLog.View.Columns.Count; i++)
                    {
                        LogGridColumn c = gridLog.View.Columns[i];
                        // Column 1 is skipped here because it takes the remaining space after the
                        // loop. Null and hidden columns are also skipped and keep their width.
                        if (c == null || c.Hidden || i == 1) continue;
                        double w = gridLog.View.ColumnAdvise(graph, f, i);
                        // The advised width is clamped to the range 40 to 250. For example, with a
                        // surface of 1000, an advice of 30 becomes 40 and is stored as -4, and an
                        // advice of 400 becomes 250 and is stored as -25.
                        w = Math.Max(40, w);
                        w = Math.Min(w, 250); // safety measure so column widths don't grow indefinitely

                        gridLog.HeaderControl.Widths[i] = -GetPercentage(surface, w);
                        // Adds the width the header reports for this column after the new
                        // percentage is set. The sum is then used to size column 1.
                        width += gridLog.HeaderControl.CellWidth(i);
                    }
                    // Column 1 receives the rest of the surface, but never less than 60. With a
                    // surface of 1000 and 700 already used, it gets 300, stored as -30. If the
                    // other columns used 980, it gets 60, stored as -6, and the total exceeds the
                    // surface.
                    gridLog.HeaderControl.Widths[1] = -GetPercentage(surface, Math.Max(surface - width, 60));
                    // The new widths take effect only after UpdateColumnList rebuilds the header
                    // layout.
                    gridLog.HeaderControl.UpdateColumnList();
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
            finally
            {
                Win32.EndUpdate(gridLog, true);
            }
        }

        /// <summary>
        /// Copies the running executable and the current settings file into a folder the user
        /// picks, overwriting existing files, and then opens that folder in the shell. Cancelling
        /// the folder dialog returns without copying anything.
        /// </summary>
        private void mnuClone_Click(object sender, EventArgs e)
        {
            try
            {
                string folder = OpenFolder.BrowseFolder(this, "Select folder to deploy Log Viewer", RecentDirectory);
                if (string.IsNullOrEmpty(folder))
                    return;

                // Both copies keep the source file names, so the deployed copy finds its settings
                // file under the same name beside it.
                File.Copy(Application.ExecutablePath, Path.Combine(folder, Path.GetFileName(Application.ExecutablePath)), true);

                File.Copy(ProjectSettings.Settings.FileName, Path.Combine(folder, Path.GetFileName(ProjectSettings.Settings.FileName)), true);

                Process.Start(folder);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// The menu item's checked state is passed as-is to OpenDebugConsole, so the console state
        /// follows the menu check.
        /// </summary>
        private void mnuDebugConsole_Click(object sender, EventArgs e)
        {
            try
            {
                DBSupport.OpenDebugConsole(mnuDebugConsole.Checked);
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

        /// <summary>
        /// Copies the previewed item's name, with the same guards as the other preview copy
        /// handlers.
        /// </summary>
        private void mnuPreviewCopyName_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    CItemViewThread.CItemView item = CItemViewThread.GetItem(txtPreview.ItemGuid, false);
                    if (item != null)
                        Clipboard.SetText(item.Name);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Copies the formatted tooltip of the previewed item. Bare line feeds are turned into CR
        /// LF pairs so that pasted text keeps its line breaks in Windows editors.
        /// </summary>
        private void mnuPreviewCopyTooltip_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtPreview.ItemGuid != Guid.Empty)
                {
                    CItemViewThread.CItemView item = CItemViewThread.GetItem(txtPreview.ItemGuid, false);
                    if (item != null)
                        Clipboard.SetText(item.FormatTooltip(txtPreview.ItemGuid).Replace("\n", "\r\n"));
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Applies the quick filter text as a temporary filter. Holding Ctrl, or an empty box,
        /// clears the temporary filters instead. The grid and status bar are refreshed in finally,
        /// whichever branch ran and even if it failed.
        /// </summary>
        private void btnQuickFilter_Click(object sender, EventArgs e)
        {
            try
            {
                string text = edQuickFilter.Text;
                if (IsControlDown || string.IsNullOrEmpty(text))
                {
                    TemporaryClearFilters();
                }
                else
                {
                    SetSmartTempFilter(text);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
            finally
            {
                RefreshGrid(false);
                UpdateStatus();
            }
        }

        /// <summary>
        /// Pressing Enter in the quick filter box runs the filter button's handler. Marking the key
        /// handled stops the carriage return from reaching the text box.
        /// </summary>
        private void edQuickFilter_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                btnQuickFilter_Click(sender, e);
            }
        }

        /// <summary>
        /// Switching precise time changes how timestamps are drawn, so columns are refitted right
        /// away to the new text width.
        /// </summary>
        private void btnPreciseTime_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                LogGridViewData.PreciseTime = btnPreciseTime.Checked;
                btnFitColumns_Click(sender, e);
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

        /// <summary>
        /// Refreshes the preview from the current grid selection. The true argument is the same one
        /// the deep search toggle passes.
        /// </summary>
        private void btnHightPreview_Click(object sender, EventArgs e)
        {
            try
            {
                PreviewSelection(true);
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

        /// <summary>
        /// Enables Clear and Next bookmark in the context menu only when at least one bookmark
        /// exists. Next simply mirrors the Clear state.
        /// </summary>
        private void ctxLogMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                mnuClearBookmarks.Enabled = gridLog.View.Bookmarks.Count > 0;
                mnuNextBookmark.Enabled = mnuClearBookmarks.Enabled;
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// The bookmark menu handlers delegate to the form's bookmark methods and refresh buttons
        /// afterwards, since the bookmark count drives menu and button state.
        /// </summary>
        private void mnuToggleBookmark_Click(object sender, EventArgs e)
        {
            try
            {
                ToggleBookmark();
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

        private void mnuClearBookmarks_Click(object sender, EventArgs e)
        {
            try
            {
                ClearBookmarks();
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

        private void mnuNextBookmark_Click(object sender, EventArgs e)
        {
            try
            {
                NextBookmark();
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

        /// <summary>
        /// When checked, notifications are limited to errors. When unchecked, no priority notifies,
        /// and any active notification flag is cleared as well so no alert remains pending.
        /// </summary>
        private void btnNotifyActive_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                NotifyPriorities = btnNotifyActive.Checked ? PriorityFilter.Errors : PriorityFilter.None;
                if (!btnNotifyActive.Checked) NotifyPriorityActive = false;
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

        /// <summary>
        /// Opens a new, unowned LogSegmentsBox on every click, so several can be open at once.
        /// </summary>
        private void mnuLogSegments_Click(object sender, EventArgs e)
        {
            try
            {
                LogSegmentsBox box = new LogSegmentsBox();
                box.BringToFront();
                box.Show();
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

        /// <summary>
        /// Toggling deep search rebuilds the search parameters, repaints the grid so match marks
        /// follow the new mode, and refreshes the preview.
        /// </summary>
        private void btnDeepSearch_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                DeepSearch = btnDeepSearch.Checked;
                PrepareSearchParams(false);
                gridLog.InvalidateClient();
                PreviewSelection(true);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Column 3 shows either the process or the module, and its header text is renamed to
        /// match. If the grid is sorted by process, the data is re-sorted because the sort key's
        /// meaning has changed.
        /// </summary>
        private void btnShowProcess_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                ShowProcess = btnShowProcess.Checked;
                gridLog.HeaderControl.Columns[3].Name = ShowProcess ? "Process" : "Module";
                gridLog.HeaderControl.Invalidate();
                gridLog.InvalidateClient();
                if (Transform.SortType == LogSortType.Process)
                    Retransform();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Switches column 4 between PID and TID and shows column 5 only in PID mode. It then moves
        /// any thread sort to the column that now holds the thread id.
        /// </summary>
        private void btnShowPid_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                LogGridViewData.ShowPID = btnShowPid.Checked;
                // These widths are in the same negated-percentage form that the fit routine
                // writes. They are set before UpdateColumnList so that the layout uses them.
                gridLog.HeaderControl.Widths[3] = LogGridViewData.ShowPID ? -8 : -10;
                gridLog.HeaderControl.Widths[4] = LogGridViewData.ShowPID ? -3.5 : -5;
                gridLog.HeaderControl.UpdateColumnList();
                gridLog.HeaderControl.Columns[4].Name = LogGridViewData.ShowPID ? "PID" : "TID";
                gridLog.HeaderControl.Columns[5].Hidden = !LogGridViewData.ShowPID;

                // In PID mode the thread id sits in column 5, so a TID sort moves its indicator
                // there and switches to the Tid2 sort type.
                if (LogGridViewData.ShowPID && Transform.SortType == LogSortType.Tid)
                {
                    gridLog.HeaderControl.SortColumn = 5;
                    Transform.HelpSort(LogSortType.Tid2);
                }
                else if (!LogGridViewData.ShowPID)
                {
                    // Leaving PID mode moves a Tid2 sort back to column 4 with the Tid sort type.
                    if (Transform.SortType == LogSortType.Tid2)
                    {
                        gridLog.HeaderControl.SortColumn = 4;
                        Transform.HelpSort(LogSortType.Tid);
                    }
                    else if (Transform.SortType == LogSortType.Tid)
                    {
                        // Column 4 was sorted by PID and now shows the TID: sorted again by it.
                        Retransform();
                    }
                }

                // Columns are refitted only when a real event raised the change. Calling with a
                // null sender applies the switch without refitting.
                if (sender != null)
                    btnFitColumns_Click(sender, e);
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

        /// <summary>
        /// Re-sorts the bookmarks before the transform is rebuilt, so bookmarks are ordered
        /// consistently with the new row order. Errors are reported here and are not passed to the
        /// caller.
        /// </summary>
        private void Retransform()
        {
            try
            {
                gridLog.View.Bookmarks.Resort(true);
                Transform.Retransform();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Sets whether the log monitor also watches subfolders, using the static LogMonitor flag.
        /// </summary>
        private void btnRecursive_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                LogMonitor.RecursiveMonitor = btnRecursive.Checked;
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

        /// <summary>
        /// Shows a status item's tooltip 16 pixels to the right of the cursor for five seconds. It
        /// hides the tip when the sender is not a ToolStripItem or has no tooltip text.
        /// </summary>
        private void statusItem_MouseHover(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            string text = item != null ? item.ToolTipText : null;
            if (!string.IsNullOrEmpty(text))
            {
                Point p = this.PointToClient(Cursor.Position);
                mainTip.Show(text, this, p.X + 16, p.Y, 5000);
            }
            else
            {
                mainTip.Hide(this);
            }
        }

        /// <summary>
        /// Queues the cache cleanup on the thread pool so that the double-click does not block the
        /// UI thread while it runs.
        /// </summary>
        private void panelVitality_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                System.Threading.ThreadPool.QueueUserWorkItem(CacheCleanupThreadProc);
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

        /// <summary>
        /// Shows the help tooltip beside the cursor only while the link is enabled; otherwise it
        /// hides any tip that is showing.
        /// </summary>
        private void linkSymHelp_MouseHover(object sender, EventArgs e)
        {
            try
            {
                if (linkSymHelp.Enabled)
                {
                    Point p = this.PointToClient(Cursor.Position);
                    mainTip.Show("Click to navigate for Alvovio help", this, p.X + 16, p.Y, 5000);
                }
                else
                {
                    mainTip.Hide(this);
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private void linkSymHelp_MouseLeave(object sender, EventArgs e)
        {
            mainTip.Hide(this);
        }

        /// <summary>
        /// Starts whatever string the clicked link carries in LinkData, which the shell opens with
        /// its default handler.
        /// </summary>
        private void linkSymHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(e.Link.LinkData.ToString());
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Copies the grid selection to the clipboard in the "rtf" format.
        /// </summary>
        private void ctxLogCopyRtf_Click_1(object sender, EventArgs e)
        {
            try
            {
                CopySelection("rtf");
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Exports the log to a file the user chooses. Holding Ctrl while at least one row is
        /// selected limits the export to the selection.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // The selection choice is read before the dialog opens, so it reflects the keys
                // held at the moment of the click.
                bool selection = IsControlDown && gridLog.View.HaveSelection;
                using (SaveFileDialog ofd = new SaveFileDialog())
                {
                    ofd.DefaultExt = "log";
                    ofd.Filter = "Log Files (*.log)|*.log|All Files (*.*)|*.*";
                    ofd.Title = "Export Log File";

                    if (ofd.ShowDialog(this) == DialogResult.OK)
                    {
                        ShowBalloonTip("Exporting log data, please wait...");
                        // The export runs on the thread pool, and the balloon tip is the only
                        // immediate feedback. The request carries the file name and the selection
                        // flag to the worker.
                        ThreadPool.QueueUserWorkItem(exportWorker, new ExportRequest()
                        {
                            FileName = ofd.FileName,
                            OnlySelection = selection
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Saves the hashes of all bookmarks into a settings file under the "bookmarks" key and
        /// remembers its folder for later dialogs.
        /// </summary>
        private void mnuBookmarksExport_Click(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Filter = BookmarksFileFilter;
                    dlg.InitialDirectory = RecentDirectory;
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return;

                    this.RecentDirectory = Path.GetDirectoryName(dlg.FileName);
                    using (SettingsAccessHelper ini = new SettingsAccessHelper(dlg.FileName))
                    {
                        // Only the hashes are stored. An import can restore bookmarks only for
                        // entries that are still held in the memory store.
                        ini.SetValues("bookmarks", gridLog.View.Bookmarks.GetHashes().ToList());
                        ini.SaveSettings();
                    }
                    ShowBalloonTip("Saved bookmarks: " + gridLog.View.Bookmarks.Count);
                }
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

        /// <summary>
        /// Replaces the current bookmarks with those listed in a settings file, keeping only the
        /// hashes that resolve to entries in memory.
        /// </summary>
        private void mnuBookmarksImport_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.Filter = BookmarksFileFilter;
                    dlg.InitialDirectory = this.RecentDirectory;
                    if (dlg.ShowDialog(this) != DialogResult.OK)
                        return;

                    this.RecentDirectory = Path.GetDirectoryName(dlg.FileName);

                    // The comparer is set to the transform's key comparer before bookmarks are
                    // added, so they are ordered like the current grid. The existing bookmarks are
                    // cleared even if the file turns out to hold none.
                    gridLog.View.Bookmarks.Comparer = Transform.KeyComparer;
                    gridLog.View.Bookmarks.Clear();
                    using (SettingsAccessHelper ini = new SettingsAccessHelper(dlg.FileName))
                    {
                        List<string> values = ini.GetValues("bookmarks");
                        int total = (values != null && values.Count > 0) ? values.Count : 0;
                        int found = 0;
                        if (total > 0)
                        {
                            // For example, five stored values where one does not parse to a GUID,
                            // one is not in memory and one repeats an earlier hash give total 5
                            // and found 2.
                            foreach (string item in values)
                            {
                                Guid hash = item.Obj2Guid();
                                if (hash != Guid.Empty)
                                {
                                    LogData data = MemoryStore.Retrieve(hash);
                                    if (data != null && !gridLog.View.Bookmarks.ContainsKey(hash))
                                    {
                                        gridLog.View.Bookmarks.Add(data);
                                        found++;
                                    }
                                }
                            }
                        }

                        ShowBalloonTip(string.Format("Total bookmarks: {0}\nFound bookmarks: {1}", total, found));
                        // The grid is repainted only when something was actually added.
                        if (found > 0)
                        {
                            gridLog.InvalidateClient();
                            gridLog.Update();
                        }
                    }
                }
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

        /// <summary>
        /// Background search loop. It runs until cancellation is requested, serves only the newest
        /// pending request and drops any older ones still queued.
        /// </summary>
        void bgSearch_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                while (!bgSearch.CancellationPending)
                {
                    SearchRequest req = null;
                    // The count is checked once without the lock to avoid locking on every pass.
                    // It is checked again inside the lock before Pop, because the stack may be
                    // emptied in between.
                    if (SearchRequests.Count > 0)
                    {
                        lock (SearchRequests)
                        {
                            req = SearchRequests.Count > 0 ? SearchRequests.Pop() : null;
                            // The requests left after popping the newest one are discarded, so
                            // rapid typing causes a single search for the latest text.
                            if (req != null)
                                SearchRequests.Clear();
                        }
                    }

                    if (req != null)
                    {
                        try
                        {
                            // The request's version is passed along so the result can later be
                            // matched against the search that is current at that moment.
                            req.Result = this.Search(req.Params, req.Version);
                        }
                        finally
                        {
                            // The request is reported in finally, so the UI receives it even when
                            // Search throws. The exception then leaves the loop and reaches the
                            // catch below, which ends the worker.
                            bgSearch.ReportProgress(100, req);
                        }
                    }
                    else
                    {
                        // With nothing queued, the loop waits up to five seconds for the request
                        // event and then checks for cancellation again.
                        SearchRequestEvent.WaitOne(5000, true);
                    }
                }
            }
            catch (ProfilingShutdownException)
            {
            }
            catch (ThreadAbortException)
            {
                // The abort is reset so that the worker method returns normally instead of the
                // abort being raised again at the end of the catch.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        void bgSearch_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs each time the search worker reports progress. A report without a request only shows
        /// the progress bar. A report with a request delivers a result and hides the bar again.
        /// </summary>
        void bgSearch_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                SearchRequest req = e.UserState as SearchRequest;
                barSearch.Value = e.ProgressPercentage;
                if (req != null)
                {
                    // A result from an outdated search is ignored, and the progress bar stays
                    // visible for the newer search.
                    if (!IsCurrentSearch(req.Version))
                        return;

                    barSearch.Visible = false;
                    if (req.Result == Guid.Empty)
                    {
                        ShowBalloonTip("No matches found.");
                    }
                    else
                    {
                        // The transform is locked while the hash is mapped to a row, so the index
                        // stays valid while the grid is centered on it. A negative index means the
                        // entry has no row, and the grid does not move.
                        using (LogDataStoreTransform.Lock())
                        {
                            int i = Transform.DataHashToIndex(req.Result);
                            if (i >= 0) CenterPosition(i, ECenterGrid.AllButFocus);
                        }
                    }
                }
                else
                {
                    barSearch.Visible = true;
                }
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

        private void mnuExportSettings_Click(object sender, EventArgs e)
        {
            ExportApplicationSettings();
        }

        private void mnuImportSettings_Click(object sender, EventArgs e)
        {
            ImportApplicationSettings(true);
        }

        /// <summary>
        /// Looks up the selected preview text on an issue tracker. The text is trimmed and
        /// URL-encoded, and the resulting address is opened through the shell. An empty selection
        /// gives a warning instead.
        /// </summary>
        private void mnuLookupEtrack_Click(object sender, EventArgs e)
        {
            try
            {
                string txt = txtPreview.SelectedText.Trim();
                if (string.IsNullOrEmpty(txt))
                {
                    ShowBalloonWarning("No text selected in preview.");
                    return;
                }

                string part = System.Web.HttpUtility.UrlEncode(txt);
                string url = "https://tracker.example/Etrack/search.jsp?query=" + part;
                Process.Start(url);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Same steps as the tracker lookup, but the encoded text goes into the query of a support
        /// knowledge-base search.
        /// </summary>
        private void mnuLookupKB_Click(object sender, EventArgs e)
        {
            try
            {
                string txt = txtPreview.SelectedText.Trim();
                if (string.IsNullOrEmpty(txt))
                {
                    ShowBalloonWarning("No text selected in preview.");
                    return;
                }

                string part = System.Web.HttpUtility.UrlEncode(txt);
                string url = "http://support.example/business/support/index?page=answers&startover=y&question_box=" + part + "&product_finder=Endpoint+Management+Family";
                Process.Start(url);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Same steps again, with the encoded text placed in a public web search query.
        /// </summary>
        private void mnuLookupGoogle_Click(object sender, EventArgs e)
        {
            try
            {
                string txt = txtPreview.SelectedText.Trim();
                if (string.IsNullOrEmpty(txt))
                {
                    ShowBalloonWarning("No text selected in preview.");
                    return;
                }

                string part = System.Web.HttpUtility.UrlEncode(txt);
                string url = "http://www.google.com/search?as_q=" + part;

                Process.Start(url);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Collects the folder path of every watched folder and hands the list to the compression
        /// routine. An OperationCanceledException ends the action quietly, without an error dialog.
        /// </summary>
        private void btnCompress_Click(object sender, EventArgs e)
        {
            try
            {
                IList<WatchedFoldersManager.WatchedFolderEntry> list = WatchFoldersForm.WatchedFolders();
                List<string> folders = new List<string>(list.Select<WatchedFoldersManager.WatchedFolderEntry, string>((w) => w.Folder));
                WatchFoldersForm.Compress(this, folders);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Adds the selected preview text, untrimmed, as an include filter. The exclude handler
        /// below does the same in exclude mode, and both ignore an empty selection.
        /// </summary>
        private void mnuSelectionInclude_Click(object sender, EventArgs e)
        {
            try
            {
                string txt = txtPreview.SelectedText;
                if (!string.IsNullOrEmpty(txt)) SetFilter(txt, EFilterMode.Include);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private void mnuSelectionExclude_Click(object sender, EventArgs e)
        {
            try
            {
                string txt = txtPreview.SelectedText;
                if (!string.IsNullOrEmpty(txt)) SetFilter(txt, EFilterMode.Exclude);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// A Ctrl-click on the find icon clears the search box. A plain click does nothing.
        /// </summary>
        private void picFind_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsControlDown) edFind.Text = string.Empty;
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Builds the hover text for a log entry as "[priority] cell 0 / cell 3 / thread id",
        /// followed by the description on the next line. It returns an empty string for an empty
        /// hash or an entry the transform cannot find.
        /// </summary>
        public string GetEntryTooltip(Guid hash)
        {
            if (hash == Guid.Empty)
                return string.Empty;

            LogData data = Transform.Retrieve(hash);
            if (data == null)
                return string.Empty;

            const int maxLength = 128;
            int length = data.Description.Length;
            // Descriptions longer than 128 characters are cut. A 200-character description becomes
            // its first 128 characters, then a line break, then "...".
            string desc = length > maxLength ? data.Description.Substring(0, maxLength) + "\n..." : data.Description;
            return string.Format("[{0}] {1} / {2} / {3}\n{4}",
                data.Priority, LogGridViewPaint.GetCell(data, 0), LogGridViewPaint.GetCell(data, 3), data.ThreadId, desc);
        }
        /// <summary>
        /// Sets the overview control's tooltip to the hovered entry's text. An empty or unknown
        /// hash sets an empty tip.
        /// </summary>
        void logOverview_HashHover(Guid hash)
        {
            try
            {
                string tip = GetEntryTooltip(hash);
                mainTip.SetToolTip(logOverview, tip);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Enter in the find box passes the caret position on to OnFindEnter.
        /// </summary>
        private void edFind_EnterPress(object sender, EventArgs e)
        {
            OnFindEnter(edFind.SelectionStart);
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                NotifyIconLinkTo();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        /// <summary>
        /// Accepts only file-drop data. The true argument also accepts data that can be converted
        /// to that format.
        /// </summary>
        private static bool CanDragDrop(IDataObject dataObject)
        {
            return dataObject.GetDataPresent(DataFormats.FileDrop, true);
        }

        /// <summary>
        /// Returns the dropped paths as a list, or null when there are none.
        /// </summary>
        private static List<string> GetFiles(DragEventArgs e)
        {
            string[] data = e.Data.GetData(DataFormats.FileDrop, true) as string[];
            if (data == null || data.Length == 0)
                return null;

            List<string> files = new List<string>(data);
            return files;
        }

        /// <summary>
        /// Imports dropped files and folders. The first drop outside external view switches to it,
        /// stopping live monitoring and fully clearing the store. Later drops add to what is
        /// already loaded.
        /// </summary>
        private void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (!CanDragDrop(e.Data))
                {
                    return;
                }

                List<string> items = GetFiles(e);
                if (items == null || items.Count == 0)
                    return;

                if (!InExternalView)
                {
                    InExternalView = true;
                    // Stopping and clearing happen under the transform lock, so no other work on
                    // the transform runs between the two steps.
                    using (LogDataStoreTransform.Lock())
                    {
                        if (LogMonitor.IsActive)
                        {
                            StopLogging(true);
                        }

                        Clear(EClear.Full);
                    }
                }

                LogMonitor.ImportFilesAndFolders(items);
            }
            catch (Exception ex)
            {
                // Failures are shown through ShowExternal with the full exception text, instead of
                // the ShowException route used by the other handlers.
                DialogBase.ShowExternal(ex.ToString());
            }
        }

        private void MainForm_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Shows the copy cursor only for file drops. This matches the check that the drop handler
        /// repeats.
        /// </summary>
        private void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = CanDragDrop(e.Data) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void MainForm_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        /// <summary>
        /// Imports every file picked in the open-log dialog. Unlike a drop, this does not switch to
        /// external view or clear existing data.
        /// </summary>
        private void btnImportFile_Click(object sender, EventArgs e)
        {
            try
            {
                if (openLogDialog.ShowDialog() == DialogResult.OK)
                {
                    LogMonitor.ImportFilesAndFolders(openLogDialog.FileNames);
                }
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
    }
}
