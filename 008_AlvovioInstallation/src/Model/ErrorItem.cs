/*
 * Turns a ProcessError into a read-only list row. The constructor copies the error's description,
 * content and solution hint, and picks an icon from the error type. It converts that icon from a
 * GDI bitmap to a WPF BitmapSource so it can be bound. The source error stays reachable through
 * AssociatedError for code in the same assembly.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.InstallClasses.ErrorHandling;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.Model
{
    /// <summary>
    ///     One entry in the error messages list.
    /// </summary>
    public class ErrorItem : INotifyPropertyChanged
    {
        #region Properties and Variables

        internal ErrorItem(ProcessError errorObject)
        {
            AssociatedError = errorObject;
            ErrorDescription = errorObject.ErrorDescription;
            ErrorContent = errorObject.ErrorContent;
            ErrorHint = errorObject.SolutionHint;
            Bitmap bmp;

            // Warnings and fatal errors each get their own icon; every other type falls back to
            // the information icon.
            switch (errorObject.ErrorType)
            {
                case ProcessError.ProcessErrorType.kWarning:
                    bmp = Properties.Resources.warning16;
                    break;
                case ProcessError.ProcessErrorType.kFatalError:
                    bmp = Properties.Resources.critical16;
                    break;
                default:
                    bmp = Properties.Resources.Information_16;
                    break;
            }

            // The WPF image is built from a native HBITMAP handle. Int32Rect.Empty takes the whole
            // bitmap, and the zero palette handle means no palette is supplied.
            System.IntPtr hBitmap = bmp.GetHbitmap();

            BitmapSizeOptions sizeOptions = BitmapSizeOptions.FromEmptyOptions();

            ErrorIcon = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, Int32Rect.Empty, sizeOptions);
        }

        internal ProcessError AssociatedError { get; private set; }

        public string ErrorDescription { get; private set; }

        public string ErrorContent { get; private set; }

        public string ErrorHint { get; private set; }

        public BitmapSource ErrorIcon { get; private set; }

        #endregion

        #region Methods

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
