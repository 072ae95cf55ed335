/*
 * Supplies the image shown beside the page. MainImageSource converts the skin's GDI+ bitmap to a
 * WPF BitmapSource on every read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Alvovio.Installation.WPF.Dialog.SkinnedTemplate
{
    /// <summary>
    /// The skinned dialog's frame: the picture beside the page (the skin's main image unless a caller
    /// sets another).
    /// </summary>
    public class SkinnedTemplateViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A skin image that is not a Bitmap gives null, and then no image is shown.
        /// </summary>
        private Bitmap _mainImage = SimSkin.Current.MainImage as Bitmap;

        public event PropertyChangedEventHandler PropertyChanged;

        public Bitmap MainImage
        {
            get { return _mainImage; }
            set
            {
                _mainImage = value;
                // Only MainImageSource is announced, because it is derived from this field and has
                // no setter of its own.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MainImageSource"));
            }
        }

        public BitmapSource MainImageSource
        {
            get
            {
                return _mainImage == null ? null : Imaging.CreateBitmapSourceFromHBitmap(_mainImage.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
