/*
 * Draws five 2x2 dots, 4 pixels apart and centred on the splitter, laid out along it: in a row for
 * horizontal orientation, in a column for vertical.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Brareza.LogViewer.UI.Controls
{
	/// <summary>
	/// A split container whose splitter shows a grip.
	/// </summary>
	public class PaintedSplitContainer : SplitContainer
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = SplitterRectangle;
			int cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
			for (int i = -2; i <= 2; i++)
			{
				int x = Orientation == Orientation.Horizontal ? cx + i * 4 : cx;
				int y = Orientation == Orientation.Horizontal ? cy : cy + i * 4;
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, x - 1, y - 1, 2, 2);
			}
		}
	}
}
