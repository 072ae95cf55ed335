/*
 * Paints a status-strip label's text itself rather than through the base paint, adding an end
 * ellipsis when the label is marked Cropped so text that does not fit is cut off visibly.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Alvovio.Installation.UI.Controls
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.StatusStrip)]
    internal class CroppedToolStripStatusLabel : ToolStripStatusLabel
    {
        internal bool Cropped { get; private set; }

        internal CroppedToolStripStatusLabel(bool cropped = false)
        {
            Cropped = cropped;
        }

        internal CroppedToolStripStatusLabel(string text, bool cropped = false) : base(text)
        {
            Cropped = cropped;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The text area is offset 5 pixels right and 1 pixel up but keeps the item's full
            // width and height.
            var rectangle = new Rectangle(5, -1, Bounds.Width, Bounds.Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, rectangle, ForeColor, Cropped ? TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter : TextFormatFlags.VerticalCenter);
        }
    }
}
