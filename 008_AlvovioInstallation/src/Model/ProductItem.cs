/*
 * Presents a Product as a selectable WPF list item, copying its name, type text, version and
 * description and building a BitmapSource icon. The product's own image is used, or the bundled
 * BrarezaProduct24 resource when there is none. User changes to Selected go through an optional
 * parent callback that can veto them. The parent can set state directly with SetProductSelected,
 * which skips that callback, and then call TriggerItemSelectionStateChange so bindings reread
 * Selected and SelectionAllowed. Neither setter raises change notifications itself.
 */
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Interop;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Properties;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Model
{
    public class ProductItem : INotifyPropertyChanged
    {
        public Product AssociatedProduct { get; private set; }

        private readonly ItemSelectionHandler _itemSelectionHandler;
        private bool _selected;
        /// <summary>
        /// The parent returns true to accept the requested selection state for the product, or
        /// false to reject it.
        /// </summary>
        public delegate bool ItemSelectionHandler(Product product, bool selected);

        public ProductItem(Product product, bool selectionState, ItemSelectionHandler handler)
        {
            _itemSelectionHandler = handler;
            _selected = selectionState;
            AssociatedProduct = product;
            ProductName = product.Name;
            ProductTypeString = Utils.GetProductTypeString(product);
            ProductVersion = product.Version;
            ProductDescription = product.Description;
            // The fallback resource is used when the product has no icon object or that icon has
            // no image.
            var icon = (product.Icon != null && product.Icon.Image != null) ? product.Icon.Image : Properties.Resources.BrarezaProduct24;
            // A GDI+ bitmap is turned into a native HBITMAP handle because that is what
            // Imaging.CreateBitmapSourceFromHBitmap accepts.
            var productIcon = new System.Drawing.Bitmap(icon).GetHbitmap();
            BitmapSizeOptions options = BitmapSizeOptions.FromEmptyOptions();
            // A zero palette handle and Int32Rect.Empty convert the whole bitmap with no palette.
            ProductIcon = Imaging.CreateBitmapSourceFromHBitmap(productIcon, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, options);
        }
        public string ProductName { get; private set; }
        public string ProductDescription { get; private set; }
        public string ProductVersion { get; private set; }
        public string ProductTypeString { get; private set; }

        public bool Selected
        {
            get { return _selected; }
            // A rejected change leaves _selected as it was and raises no event, so a bound
            // checkbox can show a stale value until TriggerItemSelectionStateChange runs.
            set
            {

                // call up if there is a method associated with item
                if (_itemSelectionHandler != null)
                {
                    // only set local value if approved by the parent
                    if (_itemSelectionHandler(AssociatedProduct, value))
                    {
                        _selected = value;
                    }
                }
                else
                {
                    _selected = value;
                }
            }
        }

        public bool SelectionAllowed { get; set; }
       public BitmapSource ProductIcon { get; private set; }

        /// <summary>
        /// This bypasses the parent callback so the parent can change selection without being
        /// called back into.
        /// </summary>
        internal void SetProductSelected(bool selected)
        {
            _selected = selected;
        }

        /// <summary>
        /// Both names are announced together because the parent may change selection and permission
        /// in one pass.
        /// </summary>
        internal void TriggerItemSelectionStateChange()
        {
            OnPropertyChanged("Selected");
            OnPropertyChanged("SelectionAllowed");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
