/*
 * Internal enum naming three list label text kinds: summary and two headers.
 */
namespace Alvovio.Installation.UI.Controls
{
    enum ListLabelType
    {
        SummaryText,
        CategoryHeaderText,
        ResultHeaderText
    }
}
