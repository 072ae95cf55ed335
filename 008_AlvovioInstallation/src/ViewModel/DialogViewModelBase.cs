/*
 * Base for dialog view models: it holds the dialog result and content control, leaves change
 * notification and the Init, Loaded and Unloaded steps to subclasses, and asks the host to close
 * through RequestClose.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Controls;

namespace Alvovio.Installation.ViewModel
{
    internal abstract class DialogViewModelBase : IDialogViewModel, INotifyPropertyChanged
    {
        public DialogResult DialogResult { get; set; }

        public event Action RequestClose;

        public System.Windows.Controls.UserControl DialogContent { get; set; }

        public abstract event PropertyChangedEventHandler PropertyChanged;

        public abstract Task Init();

        public abstract Task Loaded();

        public abstract Task Unloaded();

        protected virtual void Close()
        {
            // With no subscriber, Close does nothing.
            if (RequestClose != null)
            {
                RequestClose();
            }
        }
    }
}
