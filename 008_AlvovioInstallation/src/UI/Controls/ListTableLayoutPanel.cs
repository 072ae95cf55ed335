using System.Windows.Forms;

using Alvovio.Installation.UI.Controls;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// A table panel that widens itself by the scrollbar width when a vertical scrollbar appears
	/// and narrows when it goes.
	/// </summary>
	public class ListTableLayoutPanel : TableLayoutPanel
	{
		private bool _adjusting;
		private bool _vscroll;

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// When a vertical scrollbar appears or disappears, the width of the
			// panel is adjusted to make room for it.
			base.OnLayout(levent);

			// Scroll state flag 0x04 reports whether the vertical scrollbar is visible.
			bool oldvscroll = this.GetScrollState( 0x04 ); //0x04 = ScrollStateVScrollVisible

			// Adjusting prevents continous resizing.
			if ( oldvscroll != _vscroll && !_adjusting && this.Created )
			{
				// Set until AdjustPanel runs, so the layout caused by the width change does not
				// queue another adjustment.
				_adjusting = true;
				_vscroll = oldvscroll;

				// Deferred with BeginInvoke so the resize happens outside the current layout pass;
				// the change is only acted on once the handle exists.
				this.BeginInvoke( new MethodInvoker( AdjustPanel ) );
			}
		}
		private void AdjustPanel()
		{
			if ( _vscroll )
				this.Width += SystemInformation.VerticalScrollBarWidth;
			else
				this.Width -= SystemInformation.VerticalScrollBarWidth;

			_adjusting = false;
		}
	}
}
