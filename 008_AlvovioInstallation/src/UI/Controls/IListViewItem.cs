/*
 * Contract for a list view entry holding an object payload, a Guid key, two colors, visibility,
 * and activate/deactivate calls.
 */
using System;
using System.Drawing;

namespace Alvovio.Installation.UI.Controls
{
    public interface IListViewItem
    {
        void Deactivate();
        void Activate();

        Color DefaultBackgroundColor { get; set; }
        Color SelectedColor { get; set; }
        object Item { get; set; }
        Guid ItemKey { get; set; }
        bool Visible { get; set; }

    }
}
