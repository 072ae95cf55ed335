/*
 * A text box that, with SelectOnFocus set, selects all its text when entered by keyboard or by a
 * mouse click, while keeping a range the user drags with the mouse.
 */
using System;
using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
    internal class SimTextBox : TextBox
    {
        private bool _focused;

        internal bool SelectOnFocus { get; set; }

        internal SimTextBox()
        {
            GotFocus += OnGotFocus;
            MouseUp += OnMouseUp;
            Leave += OnLeave;
        }

        private void OnLeave(object sender, EventArgs e)
        {
            _focused = false;
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            // Focus arriving while a mouse button is down comes from a click, so selection is left
            // to the MouseUp handler.
            if (MouseButtons == MouseButtons.None)
            {
                if (SelectOnFocus) SelectAll();
                _focused = true;
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // _focused stays false until the first mouse-up after a click entry. Checking
            // SelectionLength keeps a dragged range, and Leave resets the flag for the next entry.
            if (!_focused && SelectionLength == 0)
            {
                _focused = true;
                if (SelectOnFocus) SelectAll();
            }
        }
    }
}
