/*
 * Draws a scrollable list of log rows below a header control. Only the rows from TopRow to the
 * bottom of the client area are painted, each fetched from View by index. The selection is stored
 * in View as entry hashes (a focus and an anchor); Select updates them, scrolls the row into sight
 * and raises SelectionChanged. Mouse, wheel and navigation keys all lead to SetTopRow or Select.
 * InvalidateClient re-clamps TopRow and the scroll bar to View.RowCount before repainting, so
 * callers must invoke it after the row count changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// A virtual grid over the view of the log: it paints only the rows on screen, asking the
	/// store for them by index.
	/// </summary>
	public class LogGridCtl : Control
	{
		private readonly VScrollBar _scroll = new VScrollBar();
		private int _topRow;

		public LogGridCtl()
		{
			// User painting with double buffering lets OnPaint draw every row in one pass without
			// flicker. Selectable lets the control take focus and so receive keys.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			View = new LogGridView(this);
			HeaderControl = new LogGridHeader(this);
			_scroll.Dock = DockStyle.Right;
			// Dragging the scroll bar routes through SetTopRow, which clamps the value and raises
			// ScrollChanged.
			_scroll.Scroll += (s, e) => SetTopRow(_scroll.Value);
			Controls.Add(_scroll);
			Controls.Add(HeaderControl);
		}

		public event Action SelectionChanged;
		public event Action SortChanged;
		public event Action ScrollChanged;
		/// <summary>Key (Keys.LButton for a click), double click, row.</summary>
		public event Action<Keys, bool, int> KeyboardNavigation;
		/// <summary>Ctrl+wheel: +1 larger, -1 smaller.</summary>
		public event Action<int> Zoom;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LogGridView View { get; private set; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LogGridHeader HeaderControl { get; private set; }

		public int SortColumn
		{
			get { return HeaderControl.SortColumn; }
			set { HeaderControl.SortColumn = value; }
		}

		public SortOrder SortOrder
		{
			get { return HeaderControl.SortOrder; }
			set
			{
				HeaderControl.SortOrder = value;
				HeaderControl.Invalidate();
			}
		}

		public int RowHeight
		{
			// Adds 3 pixels to the font height; a 13-pixel font gives 16-pixel rows.
			get { return Font.Height + 3; }
		}

		private Rectangle RowsArea
		{
			// The band below the header and to the left of the scroll bar. Both sizes are clamped
			// to zero while the control is very small.
			get { return new Rectangle(0, HeaderControl.Height, Math.Max(0, ClientSize.Width - _scroll.Width), Math.Max(0, ClientSize.Height - HeaderControl.Height)); }
		}

		/// <summary>
		/// Rows that fit completely.
		/// </summary>
		public int VisibleRows
		{
			// Integer division drops a partly shown last row: a 250-pixel band with 16-pixel rows
			// gives 15. The minimum of 1 keeps paging and centring moving.
			get { return Math.Max(1, RowsArea.Height / RowHeight); }
		}

		public int TopRow
		{
			get { return _topRow; }
		}

		public void SetTopRow(int row)
		{
			// Clamps so the last page is full. With 100 rows and 15 visible, the top ranges over
			// 0..85; with fewer rows than fit, it stays 0.
			row = Math.Max(0, Math.Min(row, View.RowCount - VisibleRows));
			// Returning early means an unchanged top causes no repaint and no ScrollChanged.
			if (row == _topRow)
				return;
			_topRow = row;
			InvalidateClient();
			if (ScrollChanged != null)
				ScrollChanged();
		}

		/// <summary>
		/// Scrolls the row into sight; center puts it in the middle.
		/// </summary>
		public void EnsureVisible(int row, bool center)
		{
			if (center)
				SetTopRow(row - VisibleRows / 2);
			else if (row < _topRow)
				SetTopRow(row);
			else if (row >= _topRow + VisibleRows)
				SetTopRow(row - VisibleRows + 1);
		}

		/// <summary>
		/// Gives the row the focus; extend keeps the anchor so the rows between are selected.
		/// </summary>
		public void Select(int row, bool extend)
		{
			// Returns without any change when View has no entry at that index.
			LogData data = View.Retrieve(row);
			if (data == null)
				return;
			View.FocusHash = data.DataHash;
			if (!extend)
				View.AnchorHash = data.DataHash;
			EnsureVisible(row, false);
			InvalidateClient();
			if (SelectionChanged != null)
				SelectionChanged();
		}

		/// <summary>
		/// Repaints the rows after the view or its look changed.
		/// </summary>
		public void InvalidateClient()
		{
			UpdateScrollBar();
			Invalidate();
		}

		private void UpdateScrollBar()
		{
			int count = View.RowCount;
			// Pulls the top back when rows have gone, so no blank space shows below the last row.
			if (_topRow > Math.Max(0, count - VisibleRows))
				_topRow = Math.Max(0, count - VisibleRows);
			_scroll.Minimum = 0;
			_scroll.LargeChange = VisibleRows;
			_scroll.SmallChange = 1;
			// Maximum is the last row index and LargeChange is one page, so the highest value a
			// user can reach is count - VisibleRows, the same limit SetTopRow applies.
			_scroll.Maximum = Math.Max(0, count - 1);
			_scroll.Enabled = count > VisibleRows;
			// Clamped because setting Value above Maximum throws.
			_scroll.Value = Math.Min(_topRow, _scroll.Maximum);
		}

		/// <summary>
		/// A Graphics to measure text with and the grid's font; dispose the Graphics.
		/// </summary>
		public Graphics Measure(out Font font)
		{
			font = Font;
			return CreateGraphics();
		}

		internal void OnSortChanged()
		{
			if (SortChanged != null)
				SortChanged();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle area = RowsArea;
			g.FillRectangle(SystemBrushes.Window, area);
			int count = View.RowCount;
			int first, last;
			View.GetSelectionRange(out first, out last);
			int focus = View.FocusIndex;
			// r runs up to VisibleRows inclusive so that a partly visible last row is still
			// painted; the count test stops the loop at the end of the view.
			for (int r = 0; r <= VisibleRows && _topRow + r < count; r++)
			{
				int index = _topRow + r;
				LogData data = View.Retrieve(index);
				if (data == null)
					break;
				Rectangle row = new Rectangle(area.Left, area.Top + r * RowHeight, area.Width, RowHeight);
				// A first value below zero means nothing is selected.
				bool selected = first >= 0 && index >= first && index <= last;
				Color back = Color.Empty;
				if (LogGridViewData.Colorize)
					back = View.Colorization.GetBackColor(data);
				// The highlight colour overrides colourisation. A bookmarked row also gets a
				// 4-pixel blue bar at its left edge.
				if (selected)
					back = SystemColors.Highlight;
				if (!back.IsEmpty)
					using (SolidBrush brush = new SolidBrush(back))
						g.FillRectangle(brush, row);
				if (View.Bookmarks.ContainsKey(data.DataHash))
					g.FillRectangle(Brushes.RoyalBlue, row.Left, row.Top + 1, 4, row.Height - 2);
				// The focus rectangle is drawn only while the control has focus, which is why
				// OnGotFocus and OnLostFocus repaint.
				if (index == focus && Focused)
					ControlPaint.DrawFocusRectangle(g, row);

				Color fore = selected ? SystemColors.HighlightText : LogGridViewPaint.PriorityColor(data.Priority);
				for (int c = 0; c < View.Columns.Count; c++)
				{
					if (View.Columns[c].Hidden)
						continue;
					// Text sits 5 pixels in from the cell's left edge and is 6 pixels narrower,
					// keeping it off the column separator.
					Rectangle cell = new Rectangle(HeaderControl.CellLeft(c) + 5, row.Top, (int)HeaderControl.CellWidth(c) - 6, row.Height);
					TextRenderer.DrawText(g, LogGridViewPaint.GetCell(data, c), Font, cell, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
				}
			}
		}

		private int RowAt(int y)
		{
			// Returns -1 over the header; callers filter out rows past the end. Example: y 60,
			// header 20, 16-pixel rows and top 10 give row 12.
			return y < RowsArea.Top ? -1 : _topRow + (y - RowsArea.Top) / RowHeight;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			int row = RowAt(e.Y);
			// A right or middle click on a row that is already selected leaves the selection
			// unchanged, so a multi-row selection survives it.
			if (row < 0 || row >= View.RowCount || e.Button != MouseButtons.Left && View.IsSelected(row))
				return;
			// Shift extends the selection only with the left button.
			Select(row, e.Button == MouseButtons.Left && (ModifierKeys & Keys.Shift) != 0);
			if (KeyboardNavigation != null)
				KeyboardNavigation(Keys.LButton, false, row);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			int row = RowAt(e.Y);
			if (row >= 0 && row < View.RowCount && KeyboardNavigation != null)
				KeyboardNavigation(Keys.None, true, row);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// One wheel notch reports 120, so each notch scrolls three rows; a smaller delta
			// rounds to zero steps.
			int steps = e.Delta / 120;
			if ((ModifierKeys & Keys.Control) != 0)
			{
				if (Zoom != null && steps != 0)
					Zoom(Math.Sign(steps));
				return;
			}
			// A positive delta (wheel up) moves the top row toward 0.
			SetTopRow(_topRow - steps * 3);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Without this, these keys are taken for dialog navigation and never reach OnKeyDown.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int count = View.RowCount;
			if (count == 0)
				return;
			// When no row has focus (-1), navigation starts from row 0.
			int focus = Math.Max(0, View.FocusIndex);
			int row;
			switch (e.KeyCode)
			{
				case Keys.Up: row = focus - 1; break;
				case Keys.Down: row = focus + 1; break;
				case Keys.PageUp: row = focus - VisibleRows; break;
				case Keys.PageDown: row = focus + VisibleRows; break;
				case Keys.Home: row = 0; break;
				case Keys.End: row = count - 1; break;
				default: return;
			}
			// Example: PageDown from row 95 with 15 visible rows and 100 rows in all lands on 99.
			row = Math.Max(0, Math.Min(count - 1, row));
			e.Handled = true;
			Select(row, e.Shift);
			if (KeyboardNavigation != null)
				KeyboardNavigation(e.KeyCode, false, row);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			HeaderControl.Invalidate();
			InvalidateClient();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}
	}
}
