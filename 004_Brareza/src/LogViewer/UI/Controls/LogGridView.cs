using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// What the grid shows: the store's rows, its columns, bookmarks, colours and the selection
	/// (kept by DataHash, so it stays on its entries while the view changes).
	/// </summary>
	public class LogGridView
	{
		private readonly LogGridCtl _grid;

		internal LogGridView(LogGridCtl grid)
		{
			_grid = grid;
			Columns = new List<LogGridColumn>
			{
				new LogGridColumn("Time"),
				new LogGridColumn("Message"),
				new LogGridColumn("Source"),
				new LogGridColumn("Module"),
				new LogGridColumn("TID"),
				new LogGridColumn("TID") { Hidden = true }
			};
			Bookmarks = new LogBookmarks();
			Colorization = new LogColorization();
		}

		public ILogDataStore Store { get; set; }
		public List<LogGridColumn> Columns { get; private set; }
		public LogBookmarks Bookmarks { get; private set; }
		public LogColorization Colorization { get; private set; }

		/// <summary>The entry with the focus; the selection reaches from AnchorHash to it.</summary>
		public Guid FocusHash;
		public Guid AnchorHash;

		public int RowCount
		{
			get { return Store == null ? 0 : Store.Count; }
		}

		public LogData Retrieve(int index)
		{
			return Store == null ? null : Store.Retrieve(index);
		}

		public int IndexOf(Guid hash)
		{
			return Store == null || hash == Guid.Empty ? -1 : Store.DataHashToIndex(hash);
		}

		public int FocusIndex
		{
			get { return IndexOf(FocusHash); }
		}

		public bool HaveSelection
		{
			get { return FocusIndex >= 0; }
		}

		/// <summary>
		/// First and last selected row (-1, -1 without a selection).
		/// </summary>
		public void GetSelectionRange(out int first, out int last)
		{
			first = last = FocusIndex;
			if (first < 0)
				return;
			int anchor = IndexOf(AnchorHash);
			if (anchor < 0)
				return;
			first = Math.Min(anchor, last);
			last = Math.Max(anchor, last);
		}

		public bool IsSelected(int index)
		{
			int first, last;
			GetSelectionRange(out first, out last);
			return first >= 0 && index >= first && index <= last;
		}

		public IList<LogData> GetSelection()
		{
			int first, last;
			GetSelectionRange(out first, out last);
			return first < 0 ? new LogData[0] : Store.RetrieveRange(first, last - first + 1);
		}

		/// <summary>
		/// Widest text of the column on the visible rows and its header, in pixels.
		/// </summary>
		public double ColumnAdvise(Graphics graphics, Font font, int column)
		{
			double width = TextRenderer.MeasureText(graphics, Columns[column].Name, font).Width;
			int top = _grid.TopRow;
			int end = Math.Min(RowCount, top + _grid.VisibleRows + 1);
			for (int i = top; i < end; i++)
			{
				LogData data = Retrieve(i);
				if (data != null)
					width = Math.Max(width, TextRenderer.MeasureText(graphics, LogGridViewPaint.GetCell(data, column) ?? string.Empty, font).Width);
			}
			return width + 8;
		}
	}
}
