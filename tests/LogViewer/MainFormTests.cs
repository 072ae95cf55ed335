using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.UI.Controls;
using Brareza.LogViewer.UI.Forms;
using Xunit;

namespace Alvovio.Tests.LogViewer
{
    /// <summary>The viewer as its start creates it, opened on the shipped sample log, on a UI thread of its own.</summary>
    public sealed class ViewerFixture : IDisposable
    {
        public static readonly string Sample = Path.Combine(ProcessRun.RepoDir, "004_Brareza", "sample", "sample.log");
        private readonly Thread _ui;
        public MainForm Form;

        public ViewerFixture()
        {
            var shown = new ManualResetEventSlim();
            _ui = new Thread(() =>
            {
                // the runner's own synchronization context must not reach the viewer's thread
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                Form = new MainForm(new[] { Sample });
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.IsBackground = true;
            _ui.Start();
            Assert.True(shown.Wait(30000), "the viewer did not open");
            LogStoreTests.WaitFor(() => Do(f => Grid.View.RowCount) == 8);
        }

        public T Do<T>(Func<MainForm, T> action) => (T)Form.Invoke(action, Form);
        public void Do(Action<MainForm> action) => Form.Invoke(action, Form);

        public TControl Get<TControl>(string field) =>
            (TControl)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        public LogGridCtl Grid => Get<LogGridCtl>("gridLog");
        public void Click(string button) => Do(f => Get<ToolStripItem>(button).PerformClick());
        public string Row(int index) => Do(f => Grid.View.Retrieve(index)?.Description);
        public void WaitForFocus(int row) =>
            LogStoreTests.WaitFor(() => Do(f => Grid.View.FocusIndex) == row, () => Do(f => f.LastBalloonText + " | row " + Grid.View.FocusIndex));

        /// <summary>Runs action, which opens a file dialog, and answers the dialog with the file.</summary>
        public void AnswerFileDialog(string file, Action action)
        {
            Do(f =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x != f && x.Modal);
                    if (dialog == null) return;
                    timer.Dispose();
                    var name = Controls(dialog).OfType<ComboBox>().First(c => c.Name == "fileNameComboBox" || c.DropDownStyle == ComboBoxStyle.DropDown);
                    name.Text = file;
                    Controls(dialog).OfType<Button>().First(b => b == dialog.AcceptButton || b.Text.Contains("Save") || b.Text.Contains("Open")).PerformClick();
                };
                timer.Start();
                action();
            });
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        public void Dispose()
        {
            Do(f => f.Close());
            _ui.Join(10000);
        }
    }

    [Collection("LogViewer")]
    public class MainFormTests : IClassFixture<ViewerFixture>
    {
        private readonly ViewerFixture _viewer;

        public MainFormTests(ViewerFixture viewer)
        {
            _viewer = viewer;
        }

        [Fact]
        public void OpeningTheSampleLogShowsItsEntriesNewestFirst()
        {
            Assert.Equal("Deadlock detected in spItemInsUpd; retry 1 of 3.", _viewer.Row(0));
            LogStoreTests.WaitFor(() => _viewer.Do(f => _viewer.Get<ToolStripItem>("btnExport").Enabled));
            Assert.Equal("Task Server service started.", _viewer.Row(7));
            Assert.Contains("access denied", _viewer.Do(f => LogGridViewPaint.GetCell(_viewer.Grid.View.Retrieve(4), 1)));
            Assert.Equal("8 / 8", _viewer.Do(f => _viewer.Get<ToolStripItem>("countPanel").Text));
        }

        [Fact]
        public void UncheckingErrorsHidesTheErrorRows()
        {
            _viewer.Click("chkErr");
            try
            {
                Assert.Equal(6, _viewer.Do(f => _viewer.Grid.View.RowCount));
                Assert.DoesNotContain(Enumerable.Range(0, 6), i => _viewer.Do(f => _viewer.Grid.View.Retrieve(i).Priority) == (int)PriorityFilter.Errors);
            }
            finally
            {
                _viewer.Click("chkErr");
            }
            Assert.Equal(8, _viewer.Do(f => _viewer.Grid.View.RowCount));
        }

        [Fact]
        public void FindSelectsTheNextMatchInTheDirectionOfItsButton()
        {
            _viewer.Do(f =>
            {
                _viewer.Get<ComboBox>("edFind").Text = "task";
                _viewer.Grid.Select(0, false);
            });

            // the button that shows "Next" searches down the grid
            Assert.Equal("Next", _viewer.Do(f => _viewer.Get<ToolStripItem>("btnFindPrev").Text));
            _viewer.Click("btnFindPrev");
            _viewer.WaitForFocus(4);
            _viewer.Click("btnFindPrev");
            _viewer.WaitForFocus(6);

            // "Prev" searches up; above the first match there is none
            _viewer.Click("btnFindNext");
            _viewer.WaitForFocus(4);
            _viewer.Click("btnFindNext");
            LogStoreTests.WaitFor(() => _viewer.Do(f => f.LastBalloonText) == "No matches found.");
            Assert.Equal(4, _viewer.Do(f => _viewer.Grid.View.FocusIndex));
        }

        [Fact]
        public void BookmarksExportedAreImportedAgain()
        {
            var file = Path.Combine(Path.GetTempPath(), "logviewer-" + Guid.NewGuid().ToString("N") + ".bookmarks");
            var bookmarks = _viewer.Get<ToolStripMenuItem>("mnuToggleBookmark");
            _viewer.Do(f => { _viewer.Grid.Select(1, false); bookmarks.PerformClick(); _viewer.Grid.Select(5, false); bookmarks.PerformClick(); });
            Assert.Equal(2, _viewer.Do(f => _viewer.Grid.View.Bookmarks.Count));

            _viewer.AnswerFileDialog(file, () => _viewer.Get<ToolStripMenuItem>("mnuBookmarksExport").PerformClick());
            Assert.Equal(3, File.ReadAllLines(file).Length);

            _viewer.Click("mnuBookmarksClear");
            Assert.Equal(0, _viewer.Do(f => _viewer.Grid.View.Bookmarks.Count));
            _viewer.AnswerFileDialog(file, () => _viewer.Get<ToolStripMenuItem>("mnuBookmarksImport").PerformClick());

            Assert.Equal("Total bookmarks: 2\nFound bookmarks: 2", _viewer.Do(f => f.LastBalloonText));
            Assert.Equal(new[] { 1, 5 }, _viewer.Do(f => _viewer.Grid.View.Bookmarks.Items.Select(d => _viewer.Grid.View.IndexOf(d.DataHash)).ToArray()));
            _viewer.Click("mnuBookmarksClear");
            File.Delete(file);
        }

        [Fact]
        public void CopyAsCsvPutsTheSelectedRowsOnTheClipboard()
        {
            var text = _viewer.Do(f =>
            {
                _viewer.Grid.Select(2, false);
                _viewer.Grid.Select(3, true);
                _viewer.Get<ToolStripItem>("ctxLogCopy").PerformClick();
                return Clipboard.GetText();
            });
            var lines = text.Replace("\r", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[]
            {
                "Time,Priority,Source,Module,Process,PID,TID,Message",
                lines[1].Substring(0, 20) + "32,Notification Server,Diagnostics,w3wp,4020,9,\"Cache statistics: 512 items, 3 evictions.\"",
                lines[2].Substring(0, 20) + "16,Notification Server,Profiler,w3wp,4020,9,Item resolved in 12 ms: {2D5A8C3E-1B47-4E6F-A0D9-5C3B7E8F2A41}",
            }, lines);
        }
    }
}
