using System;
using System.Linq;
using System.Windows;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.ViewModel;

namespace Alvovio.Installation.WPF.View
{
    /// <summary>
    /// Base of the WPF pages. The XAML sets no DataContext: the page creates its view model
    /// (the IViewModel&lt;T&gt; named after the page, e.g. WpfSummaryView - SummaryViewModel,
    /// PFListView - PFListViewModel), hands it the navigation callback (Init), and passes the
    /// page type on every Loaded; Unloaded follows the page's own.
    /// </summary>
    public class SIMView<T> : SIMBaseView
    {
        private T _type;

        public SIMView(T type, string helpText, string pageTitle)
        {
            _type = type;
            HelpText = helpText;
            PageTitle = pageTitle;

            IViewModel<T> viewModel = CreateViewModel();
            DataContext = viewModel;
            viewModel.Init(OnWizardNavigate);
            Loaded += async (sender, e) => await viewModel.Loaded(_type);
            Unloaded += async (sender, e) => await viewModel.Unloaded();
        }

        /// <summary>
        /// Shows the page again for another type; a page already on screen reloads at once.
        /// </summary>
        public void ResetView(T type, string helpText, string pageTitle)
        {
            _type = type;
            HelpText = helpText;
            PageTitle = pageTitle;
            if (IsLoaded)
            {
                ((IViewModel<T>)DataContext).Loaded(_type);
            }
        }

        private IViewModel<T> CreateViewModel()
        {
            string name = GetType().Name;
            if (name.StartsWith("Wpf", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(3);
            }
            if (name.EndsWith("View", StringComparison.Ordinal))
            {
                name = name.Substring(0, name.Length - 4);
            }
            name += "ViewModel";

            Type viewModelType = GetType().Assembly.GetTypes().First(t => t.Name == name && typeof(IViewModel<T>).IsAssignableFrom(t));
            return (IViewModel<T>)Activator.CreateInstance(viewModelType, true);
        }
    }
}
