/*
 * Lists one row per source file of the current view, with the dates of its earliest and latest
 * entries and its entry count, ordered by earliest date. The rows are built once in the
 * constructor from every entry of LogDataStoreTransform.DataStore and do not follow later changes.
 * Each row's Tag keeps the DataHash of that file's earliest entry. A double click turns the hash
 * back into a row index and asks MainForm to center that row.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brareza.LogViewer.Interfaces;
using Brareza.LogViewer.Transform;
using Brareza.LogViewer.UI.Controls;

namespace Brareza.LogViewer.UI.Forms
{
	/// <summary>
	/// "Walk Log Files": the files of the view with their time span and entry count; a double
	/// click shows a file's first entry in the log.
	/// </summary>
	public class LogSegmentsBox : DialogBase
	{
		private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

		public LogSegmentsBox()
		{
			Text = "Log Files";
			ClientSize = new Size(640, 300);
			_list.Columns.Add("File", 280);
			_list.Columns.Add("From", 130);
			_list.Columns.Add("To", 130);
			_list.Columns.Add("Entries", 70);
			_list.DoubleClick += (s, e) => ShowFirstEntry();
			Controls.Add(_list);

			LogDataStoreTransform store = LogDataStoreTransform.DataStore;
			// With no store the list stays empty.
			if (store == null)
				return;
			// Entries with no file name are grouped together under the empty string. First keeps
			// the whole earliest entry because its DataHash is needed later. Last needs only the
			// latest date.
			var segments = store.RetrieveRange(0, store.Count)
				.GroupBy(d => d.File ?? string.Empty)
				.Select(g => new { File = g.Key, First = g.OrderBy(d => d.Date).First(), Last = g.Max(d => d.Date), Count = g.Count() })
				.OrderBy(s => s.First.Date);
			foreach (var segment in segments)
			{
				ListViewItem item = new ListViewItem(new[]
				{
					segment.File, LogGridViewPaint.FormatDate(segment.First.Date), LogGridViewPaint.FormatDate(segment.Last), segment.Count.ToString()
				});
				// The hash, not the row index, is stored. It is resolved only at click time, so it
				// finds the entry wherever the view has placed it by then.
				item.Tag = segment.First.DataHash;
				_list.Items.Add(item);
			}
		}

		private void ShowFirstEntry()
		{
			LogDataStoreTransform store = LogDataStoreTransform.DataStore;
			// A double click with no row selected does nothing.
			if (_list.SelectedItems.Count == 0 || store == null || MainForm.Instance == null)
				return;
			// CenterPosition ignores any index outside the grid's rows, so an entry the view no
			// longer shows selects nothing.
			MainForm.Instance.CenterPosition(store.DataHashToIndex((Guid)_list.SelectedItems[0].Tag), ECenterGrid.All);
		}
	}
}
