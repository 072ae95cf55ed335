/*
 * A child row bound to one Content object: Selected reads and writes Content.Selected directly,
 * and each write is reported to the parent row's callback with the parent as argument.
 */
using System.ComponentModel;
using Alvovio.Installation.Annotations;

namespace Alvovio.Installation.Model
{
    public class BackupRestoreItemContent : INotifyPropertyChanged
    {
        public delegate bool ItemSelectionHandler(BackupRestoreItem item, bool selected);

        private readonly ItemSelectionHandler _itemSelectionHandler;
        private readonly Content _contentItem;

        public BackupRestoreItemContent(Content content, bool selected, bool selctionAllowed,
            ItemSelectionHandler handler)
        {
            _contentItem = content;
            // Writes the initial state into the shared Content, overwriting whatever selection it
            // held before.
            _contentItem.Selected = selected;
            _itemSelectionHandler = handler;
            SelectionAllowed = selctionAllowed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public BackupRestoreItem AssociatedItem { private get; set; }

        public string Name => _contentItem.ContentData.ContentDescriptionShort;

        internal void UpdateControls()
        {
            OnPropertyChanged("Selected");
            OnPropertyChanged("SelectionAllowed");
            OnPropertyChanged("Name");
        }

        public bool Selected
        {
            get { return _contentItem.Selected; }
            // Content is updated before the callback runs, so the parent's scan of its children
            // sees the new value. No PropertyChanged is raised here; UpdateControls does that.
            set
            {
                _contentItem.Selected = value;
                _itemSelectionHandler?.Invoke(AssociatedItem, value);
            }
        }

        public bool SelectionAllowed { get; set; }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
