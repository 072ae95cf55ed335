/*
 * Maps each pixel column of the strip to an equal slice of the Overview store and records one
 * entry hash and colour for every pixel whose slice holds an entry matching Filter. Rebuild fills
 * these arrays and OnPaint draws them as vertical lines. Rebuild runs on resize; the owner must
 * call it after the store or Filter changes. Clicks and hovers take the nearest mark within two
 * pixels and report its hash through HashClicked or HashHover.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brareza.LogViewer.Interfaces;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// A strip over the grid that marks where in the view the entries of the Filter priorities
	/// are; a click on a mark centres its entry, hovering names it.
	/// </summary>
	public class LogOverviewCtl : Control
	{
		/// <summary>
		/// Limits the entries read per pixel: a slice larger than 64 entries is sampled with a
		/// stride.
		/// </summary>
		private const int ScanPerPixel = 64;
		private Guid[] _marks = new Guid[0];
		private Color[] _colors = new Color[0];
		private Guid _hover;

		public LogOverviewCtl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		public event Action<Guid> HashClicked;
		public event Action<Guid> HashHover;

		public PriorityFilter Filter { get; set; }

		public bool Errors
		{
			get { return (Filter & PriorityFilter.Errors) != 0; }
			set { Filter = value ? Filter | PriorityFilter.Errors : Filter & ~PriorityFilter.Errors; }
		}

		public bool Warnings
		{
			get { return (Filter & PriorityFilter.Warnings) != 0; }
			set { Filter = value ? Filter | PriorityFilter.Warnings : Filter & ~PriorityFilter.Warnings; }
		}

		public bool Traces
		{
			get { return (Filter & PriorityFilter.Trace) != 0; }
			set { Filter = value ? Filter | PriorityFilter.Trace : Filter & ~PriorityFilter.Trace; }
		}

		/// <summary>
		/// The view the marks are taken from (none: no marks).
		/// </summary>
		[Browsable(false)]
		public ILogDataStore Overview { get; set; }

		/// <summary>
		/// Takes the marks from the view again.
		/// </summary>
		public void Rebuild()
		{
			int width = Math.Max(1, ClientSize.Width);
			Guid[] marks = new Guid[width];
			Color[] colors = new Color[width];
			ILogDataStore store = Overview;
			int count = store == null ? 0 : store.Count;
			for (int x = 0; x < width && count > 0; x++)
			{
				// Example: 1000 entries over 200 pixels puts entries 15..19 under pixel 3. With
				// fewer entries than pixels, each pixel still covers at least one entry, so
				// neighbouring pixels repeat an entry.
				int first = (int)((long)x * count / width);
				int end = Math.Min(count, Math.Max(first + 1, (int)((long)(x + 1) * count / width)));
				// Example: a slice of 10,000 entries gives a step of 156, so about 64 entries are
				// read.
				int step = Math.Max(1, (end - first) / ScanPerPixel);
				for (int i = first; i < end; i += step)
				{
					LogData data = store.Retrieve(i);
					if (data == null || (data.Priority & (int)Filter) == 0)
						continue;
					// Errors win over the other marks of the same pixel.
					if (marks[x] == Guid.Empty || (data.Priority & (int)PriorityFilter.Errors) != 0)
					{
						marks[x] = data.DataHash;
						colors[x] = LogGridViewPaint.PriorityColor(data.Priority);
					}
					// Once an error is found nothing can replace it, so scanning this pixel stops.
					if ((data.Priority & (int)PriorityFilter.Errors) != 0)
						break;
				}
			}
			_marks = marks;
			_colors = colors;
			Invalidate();
		}

		private Guid MarkAt(int x)
		{
			// Searches outward from x, checking left before right at each distance, so the closest
			// mark wins and the left one wins a tie.
			for (int d = 0; d <= 2; d++)
				foreach (int px in new[] { x - d, x + d })
					if (px >= 0 && px < _marks.Length && _marks[px] != Guid.Empty)
						return _marks[px];
			return Guid.Empty;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(SystemColors.ControlLight);
			for (int x = 0; x < _marks.Length; x++)
				if (_marks[x] != Guid.Empty)
					using (Pen pen = new Pen(_colors[x]))
						e.Graphics.DrawLine(pen, x, 0, x, Height);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Rebuild();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Guid hash = MarkAt(e.X);
			if (hash != Guid.Empty && HashClicked != null)
				HashClicked(hash);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Guid hash = MarkAt(e.X);
			// Fires only when the hovered mark changes, including a change to Guid.Empty when the
			// pointer leaves all marks.
			if (hash != _hover)
			{
				_hover = hash;
				if (HashHover != null)
					HashHover(hash);
			}
		}
	}
}
