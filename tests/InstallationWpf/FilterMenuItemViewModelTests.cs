using System.Collections.Generic;
using Alvovio.Installation.ViewModel;
using Xunit;

namespace Alvovio.Tests.InstallationWpf
{
    /// <summary>
    /// The filter menu's items (WPF view model, no WPF type at run time): choosing an item reports
    /// the main filter and the sub filter through the item's command.
    /// </summary>
    public class FilterMenuItemViewModelTests
    {
        [Fact]
        public void ChoosingAnItemReportsItsMainAndSubFilter()
        {
            var chosen = new List<string>();
            FilterMenuItemViewModel.MenuItemSelectedHandler handler = (main, sub) => chosen.Add(main + "/" + sub);
            var top = new FilterMenuItemViewModel { Header = "Installed", SelectionHandler = handler };
            var child = new FilterMenuItemViewModel { Header = "Solutions", ParentHeader = "Installed", SelectionHandler = handler };

            top.Command.Execute(null);
            child.Command.Execute(null);

            Assert.Equal(new[] { "Installed/", "Installed/Solutions" }, chosen);
        }
    }
}
