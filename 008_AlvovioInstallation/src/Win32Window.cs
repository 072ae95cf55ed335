using System;
using System.Windows.Forms;

namespace Alvovio.Installation
{
    public class Win32Window: IWin32Window
    {
        #region Attributes

        /// <summary>
        /// Set only in the constructor. No ownership of the handle is taken and it is never
        /// released here.
        /// </summary>
        private IntPtr _hwnd;

        #endregion

        #region Property

        /// <summary>
        /// Handle property.  
        /// </summary>
        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Wraps a windows HWND into IWin32Window, providing the prompt manager the means to properly
        /// return the topmost window back to the caller.
        /// </summary>
        /// <param name="handle"></param>
        public Win32Window(IntPtr handle)
        {
            _hwnd = handle;
        }

        #endregion
    }
}
