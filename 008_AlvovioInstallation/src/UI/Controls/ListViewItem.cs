/*
 * Marks focus on a user control: OnEnter and OnLeave set _focused and invalidate, and OnPaint then
 * draws a focus rectangle inset 2 pixels per edge, for example 96×36 on a 100×40 control.
 */
using System.Windows.Forms;

using Alvovio.Installation.UI.Controls;

namespace Alvovio.Installation.UI.Controls
{
	public class ListViewItem : UserControl
	{
		bool _focused;

		protected override void OnEnter(System.EventArgs e)
		{
			_focused = true;
			this.Invalidate();
			base.OnEnter(e);
		}

		protected override void OnLeave(System.EventArgs e)
		{
			_focused = false;
			this.Invalidate();
			base.OnLeave(e);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (_focused)
			{
				ControlPaint.DrawFocusRectangle(e.Graphics, new System.Drawing.Rectangle( 2, 2, this.Width - 4, this.Height - 4));
			}
				
			base.OnPaint(e);
		}
	}
}
