/*
 * Paints the column titles from the grid's View.Columns and turns a click into a sort request.
 * Each column's width comes from Widths: a negative entry is a percentage of RenderWidth and a
 * positive one a pixel count. A hidden column takes no width. CellLeft sums the widths of the
 * columns before a given one, so the grid's OnPaint lines its cells up with these same edges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// The grid's column header: names, widths (negative: percent of RenderWidth, positive:
	/// pixels) and the sort mark; a click on a column sorts by it.
	/// </summary>
	public class LogGridHeader : Control
	{
		private readonly LogGridCtl _grid;
		private int _sortColumn;

		internal LogGridHeader(LogGridCtl grid)
		{
			_grid = grid;
			DoubleBuffered = true;
			// One percentage width per default column. CellWidth indexes this array by column
			// number, so Columns cannot outnumber it.
			Widths = new double[] { -16, -50, -14, -12, -8, -5 };
			Height = 20;
			Dock = DockStyle.Top;
		}

		public List<LogGridColumn> Columns
		{
			get { return _grid.View.Columns; }
		}

		public double[] Widths { get; private set; }

		public int SortColumn
		{
			get { return _sortColumn; }
			set
			{
				_sortColumn = value;
				Invalidate();
			}
		}

		public SortOrder SortOrder { get; set; }

		/// <summary>
		/// The width the columns share.
		/// </summary>
		public double RenderWidth
		{
			// The grid's width minus the system scroll-bar width, at least 1. Example: an
			// 800-pixel grid with a 17-pixel bar gives 783, so the -50 column is 391.5 pixels
			// wide.
			get { return Math.Max(1, _grid.ClientRectangle.Width - SystemInformation.VerticalScrollBarWidth); }
		}

		public double CellWidth(int column)
		{
			if (Columns[column].Hidden)
				return 0;
			double w = Widths[column];
			return w < 0 ? -w * RenderWidth / 100 : w;
		}

		public int CellLeft(int column)
		{
			double left = 0;
			for (int i = 0; i < column; i++)
				left += CellWidth(i);
			// Truncated only after summing, so fractional widths do not add up to drift across
			// columns.
			return (int)left;
		}

		/// <summary>
		/// Shows the columns after their names, widths or visibility changed.
		/// </summary>
		public void UpdateColumnList()
		{
			Invalidate();
			_grid.InvalidateClient();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.Clear(SystemColors.Control);
			for (int i = 0; i < Columns.Count; i++)
			{
				if (Columns[i].Hidden)
					continue;
				Rectangle cell = new Rectangle(CellLeft(i), 0, (int)CellWidth(i), Height - 1);
				string name = Columns[i].Name;
				// Only the sorted column gets an up or down triangle, and none is shown while
				// SortOrder is None.
				if (i == _sortColumn && SortOrder != SortOrder.None)
					name += SortOrder == SortOrder.Ascending ? " \u25B2" : " \u25BC";
				TextRenderer.DrawText(e.Graphics, name, Font, cell, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				e.Graphics.DrawLine(SystemPens.ControlDark, cell.Right - 1, 2, cell.Right - 1, Height - 3);
			}
			e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			for (int i = 0; i < Columns.Count; i++)
			{
				if (Columns[i].Hidden || e.X < CellLeft(i) || e.X >= CellLeft(i) + CellWidth(i))
					continue;
				// Clicking the sorted column while it is ascending switches to descending; any
				// other click sorts ascending.
				SortOrder = i == _sortColumn && SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
				SortColumn = i;
				// Hands off to the grid, which raises its SortChanged event for the owner to
				// reorder the view.
				_grid.OnSortChanged();
				return;
			}
		}
	}
}
