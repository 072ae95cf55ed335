using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    /// Sort direction of the sort icon.
    /// </summary>
    public enum SortIconDirection
    {
        /// <summary>
        /// PointUp is 0 and is the default for a new field.
        /// </summary>
        PointUp,
        PointDown
    }

    public enum SpecialItemCompareType
    {
        /// <summary>
        /// StringVersion is 0, so a default field compares as a version string rather than None.
        /// </summary>
        StringVersion,
        None
    }
}
