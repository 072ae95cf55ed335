/*
 * Mirrors the selection state of a ProductSelectionManager into a list of bindable items: Loaded
 * initializes the manager and builds one item per product it offers, with the manager's current
 * selection and whether the item may be changed. Every toggle goes back to the manager through
 * OnProductSelectionChanged, which then re-reads the state of all items, so the manager holds the
 * selection and the items only show it. Next finalizes the manager's selection before the wizard
 * moves on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Xml;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// Products to uninstall or repair: lists the products the selection manager offers, keeps
    /// the user's choice in it, and finalizes the choice on Next.
    /// </summary>
    public sealed class ProductSelectionViewModel : IViewModel<ProductSelectionViewModelType>
    {
        private readonly ProductSelectionManager _selectionManager = new ProductSelectionManager();
        private Action<WizardStepEventArgs> _navigateWizard;

        public ProductSelectionViewModel()
        {
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
        }

        public SIMCommand NextCommand { get; private set; }

        public SIMCommand BackCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        public ObservableCollection<ProductItem> Products { get; } = new ObservableCollection<ProductItem>();

        /// <summary>
        /// Computed from the manager on each read, so it has to be raised after any change to the
        /// selection.
        /// </summary>
        public bool NextEnabled
        {
            get { return _selectionManager.IsAnyProductSelected(); }
        }

        /// <summary>
        /// Uninstall gets the uninstall title and help; every other mode gets the repair ones.
        /// </summary>
        public static void GetWizardStrings(ProductSelectionViewModelType mode, out string pageTitle, out string helpText)
        {
            if (mode == ProductSelectionViewModelType.Uninstall)
            {
                pageTitle = UIStrings.Uninstall_Components;
                helpText = UIStrings.Review_UnInstall_Help;
            }
            else
            {
                pageTitle = UIStrings.Repair_Components;
                helpText = UIStrings.Review_Repair_Help;
            }
        }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(ProductSelectionViewModelType type)
        {
            // The manager is initialized before it is asked for products, and the item list is
            // rebuilt from scratch on every load.
            _selectionManager.Initialize();
            Products.Clear();
            foreach (Product product in _selectionManager.GetFilteredProducts())
            {
                Products.Add(new ProductItem(product, _selectionManager.IsProductSelected(product), OnProductSelectionChanged)
                {
                    SelectionAllowed = _selectionManager.IsProductSelectionEnabled(product)
                });
            }
            OnPropertyChanged("NextEnabled");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Callback each item invokes when the user toggles it. After the manager is updated every
        /// item is refreshed, not only the one toggled, so all of them show the manager's state
        /// after the change. Always returns true.
        /// </summary>
        private bool OnProductSelectionChanged(Product product, bool selected)
        {
            if (selected)
            {
                _selectionManager.ProductSelected(product);
            }
            else
            {
                _selectionManager.ProductUnSelected(product);
            }
            foreach (ProductItem item in Products)
            {
                item.SetProductSelected(_selectionManager.IsProductSelected(item.AssociatedProduct));
                item.SelectionAllowed = _selectionManager.IsProductSelectionEnabled(item.AssociatedProduct);
                item.TriggerItemSelectionStateChange();
            }
            OnPropertyChanged("NextEnabled");
            return true;
        }

        public async Task Next()
        {
            // The selection is finalized before navigation so the following steps act on it.
            _selectionManager.FinalizeSelection();
            // Navigation runs on a thread-pool thread.
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
        }

        public async Task Back()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Back));
        }

        public async Task Cancel()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
