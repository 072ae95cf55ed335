/*
 * One node of a nested filter menu, whose command sends the selection to a handler as a parent
 * header and header pair.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.WPF;

namespace Alvovio.Installation.ViewModel
{
    public class FilterMenuItemViewModel
    {
        public FilterMenuItemViewModel()
        {
            // The handler is read only when the command runs, so it can be set after construction.
            Command = new SIMCommand(OnMenuItemSelected);
        }

        public delegate void MenuItemSelectedHandler(string parentHeader, string header);

        public MenuItemSelectedHandler SelectionHandler { get; set; }

        public ICommand Command { get; private set; }

        public String Header { get; set; }

        public String ParentHeader { get; set; }

        public ObservableCollection<FilterMenuItemViewModel> FilterMenuItems { get; set; }

        async private Task OnMenuItemSelected()
        {
            if (SelectionHandler != null)
            {
                // A child with ParentHeader "Status" and Header "Open" reports ("Status", "Open");
                // a top-level item reports (Header, empty).
                SelectionHandler(ParentHeader ?? Header, !String.IsNullOrEmpty(ParentHeader) ? Header : string.Empty);
            }

            await Helpers.TaskExtensions.Completed();
        }
    }
}
