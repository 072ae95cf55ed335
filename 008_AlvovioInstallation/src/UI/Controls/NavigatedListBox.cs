/*
 * Extends a list box with a hover highlight kept apart from the real selection, plus
 * keyboard-style navigation helpers. The mouse-move handler records the item under the cursor, and
 * the draw handler paints that item in highlight colours. Next and previous lookups walk Items
 * comparing by reference, falling back to the first item. SelectHighlited turns the hover into the
 * actual selection.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
    internal class NavigatedListBox : ListBox
    {
        /// <summary>
        /// Item under the mouse pointer, drawn as highlighted; it is separate from SelectedItem and
        /// may be null.
        /// </summary>
        internal object HighlitedSelection { get; set; }

        internal object GetFirstItem()
        {
            if (Items.Count <= 0)
            {
                return null;
            }
            return Items[0];
        }

        internal object GetLastItem()
        {
            if (Items.Count <= 0)
            {
                return null;
            }
            return Items[Items.Count - 1];
        }

        /// <summary>
        /// Returns the item after currentSelection; if currentSelection is last, absent or null,
        /// the loop ends and the first item is returned, e.g. with A, B, C, C gives A.
        /// </summary>
        internal object GetNextItem(object currentSelection)
        {
            var foundCurrent = false;
            foreach (var item in Items)
            {
                // Reference equality, so only the same object instance counts as the current item.
                if (item == currentSelection)
                {
                    foundCurrent = true;
                }
                else
                {
                    if (foundCurrent)
                    {
                        return item;
                    }
                }
            }
            return GetFirstItem();
        }

        /// <summary>
        /// Returns the item before currentSelection. Unlike GetNextItem it does not wrap: for the
        /// first item, previousItem is still null and the first item comes back, e.g. with A, B, C,
        /// A gives A.
        /// </summary>
        internal object GetPreviousItem(object currentSelection)
        {
            object previousItem = null;
            foreach (var item in Items)
            {
                if (item == currentSelection)
                {
                    return previousItem ?? GetFirstItem();
                }
                previousItem = item;
            }
            return GetFirstItem();
        }

        internal void SelectHighlited()
        {
            // With no hovered item this falls back to the first item, or null when the list is
            // empty.
            SelectedItem = HighlitedSelection ?? GetFirstItem();
        }

        internal void SelectNextItem()
        {
            SelectedItem = GetNextItem(SelectedItem);
        }

        internal void SelectPreviousItem()
        {
            SelectedItem = GetPreviousItem(SelectedItem);
        }

        private readonly SolidBrush _foregroundBrushSelected = new SolidBrush(Color.White);
        private readonly SolidBrush _foregroundBrush = new SolidBrush(Color.Black);
        private readonly SolidBrush _backgroundBrushSelected = new SolidBrush(Color.FromKnownColor(KnownColor.Highlight));
        private readonly SolidBrush _backgroundBrushNotSelected = new SolidBrush(Color.White);

        /// <summary>
        /// Reads the cursor position rather than e.Location and converts it to client coordinates
        /// to find the item index.
        /// </summary>
        internal void listBox_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePosition = PointToClient(Cursor.Position);
            var itemIndex = IndexFromPoint(mousePosition);

            // IndexFromPoint gives a negative index off the items; skipping an unchanged highlight
            // avoids repainting on every mouse move.
            if (itemIndex < 0 || HighlitedSelection == Items[itemIndex])
            {
                return;
            }
            
            HighlitedSelection = Items[itemIndex];
            Invalidate(true);
        }

        internal void listBox_Click(object sender, MouseEventArgs e)
        {
            var mousePosition = PointToClient(Cursor.Position);
            var itemIndex = IndexFromPoint(mousePosition);
            if (itemIndex < 0)
            {
                return;
            }
            SelectedItem = Items[itemIndex];
        }

        internal void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // e.Index can be -1, for example when the list is empty, so items are drawn only for a
            // valid index.
            e.DrawBackground();
            var index = e.Index;

            if (index >= 0 && index < Items.Count)
            {
                // Colours follow the hover item, not SelectedItem, and the fill below paints over
                // the default background drawn above.
                var isHighlited = HighlitedSelection == Items[index];
                var itemText = Items[index].ToString();

                var backgroundBrush = isHighlited ? _backgroundBrushSelected : _backgroundBrushNotSelected;
                e.Graphics.FillRectangle(backgroundBrush, e.Bounds);

                var itemBrush = isHighlited ? _foregroundBrushSelected : _foregroundBrush;
                e.Graphics.DrawString(itemText, e.Font, itemBrush, GetItemRectangle(index).Location);
            }
            e.DrawFocusRectangle();
        }

        internal void RefreshList()
        {
            Invalidate(true);
        }
    }
}
