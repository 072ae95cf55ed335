using System;
using System.Drawing;
using System.Windows.Forms;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// A status label with a bar behind its text that fills Value percent of it.
	/// </summary>
	public class ToolStripStatusLabelWithBar : ToolStripStatusLabel
	{
		private int _value;

		public ToolStripStatusLabelWithBar()
		{
			BarColor = Color.LightGreen;
		}

		public Color BarColor { get; set; }

		public int Value
		{
			get { return _value; }
			set
			{
				value = Math.Max(0, Math.Min(100, value));
				if (_value == value)
					return;
				_value = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (_value > 0)
				using (SolidBrush brush = new SolidBrush(BarColor))
					e.Graphics.FillRectangle(brush, 1, 2, (Width - 2) * _value / 100, Height - 4);
			base.OnPaint(e);
		}
	}
}
