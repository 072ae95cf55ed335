using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
	/// <summary>
	/// A radio button whose text wraps to the control's width; the height follows the text.
	/// </summary>
	public class WrappingRadioButton : RadioButton
	{
		public WrappingRadioButton()
		{
			AutoSize = false;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			FitHeight();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			FitHeight();
		}

		private void FitHeight()
		{
			// The check mark takes about 20 pixels on the left.
			int textWidth = Math.Max(1, Width - 20);
			Size size = TextRenderer.MeasureText(Text, Font, new Size(textWidth, int.MaxValue), TextFormatFlags.WordBreak);
			int height = Math.Max(size.Height + 6, 20);
			if (Height != height)
				Height = height;
		}
	}
}
