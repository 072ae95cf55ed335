using System;
using System.Windows;
using System.Windows.Forms;

namespace Alvovio.Installation
{
    /// <summary>
    /// Custom event args for the event that is raised when prompting occurs.  Passed to registered handlers
    /// when they're invoked via PromptEvent.
    /// </summary>
    public class PromptEventArgs : EventArgs
    {
        #region Attributes

        private readonly DialogResult _defaultResult;

        #endregion

        #region Property

        /// <summary>
        /// The parent Win32 window that would show the prompt once the event is successfully handled.
        /// Defaults to an empty value if not specified in the PromptManager.ShowPrompt() call.
        /// </summary>
        public IWin32Window ParentWin32 { get; private set; }

        /// <summary>
        /// The parent WPF window that would show the prompt once the event is successfully handled.
        /// Defaults to an empty value if not specified in the PromptManager.ShowPrompt() call.
        /// </summary>
        public Window ParentWPF { get; private set; }

        /// <summary>
        /// This must be non-null, because the constructor reads its DialogResult.
        /// </summary>
        public IPromptDialog Dialog { get; private set; }
        /// <summary>
        /// This is fixed at construction and cannot be changed by handlers.
        /// </summary>
        public bool EventHandled { get; private set; }

        /// <summary>
        /// The default result that's returned by Dialog.ShowDialog() (aka PromptManager.ShowPrompt())
        /// when the PromptEvent is not handled by any registered delegates.
        /// </summary>
        public DialogResult DefaultResult { get { return _defaultResult; } }

        /// <summary>
        /// The resulting value returned from Dialog.ShowDialog() (aka PromptManager.ShowPrompt())
        /// This value is set to the value of <code>Dialog.DialogResult</code> before the PromptEvent is raised.  Handlers can set this to
        /// a customized DialogResult value.
        /// </summary>
        public DialogResult Result { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Custom event args for the event that is raised when prompting occurs.  Passed to registered handlers
        /// when they're invoked via PromptEvent.
        /// </summary>
        /// <param name="dialog">Instance of the IPromptDialog that will be shown by the prompting manager</param>
        /// <param name="defaultResult">Default DialogResult that would be associated with the dialog before any handler execution</param>
        /// <param name="eventHandled">Indicates whether the prompt event is considered handled</param>
        /// <param name="win32Parent">[optional] A Win32 IWin32Window window that should be the parent of the dialog that's shown due to the event.</param>
        /// <param name="wpfParent">[optional] A Windows (WPF) Window window that should be the parent of the dialog that's shown due to the event</param>
        public PromptEventArgs(IPromptDialog dialog, DialogResult defaultResult, bool eventHandled, IWin32Window win32Parent = null, Window wpfParent = null)
        {
            ParentWPF = wpfParent;
            ParentWin32 = win32Parent;
            Dialog = dialog;
            // Result starts from the dialog's current DialogResult, not from defaultResult. The
            // two can differ until a handler sets Result.
            Result = Dialog.DialogResult;
            _defaultResult = defaultResult;
            EventHandled = eventHandled;
        }

        #endregion
    }
}
