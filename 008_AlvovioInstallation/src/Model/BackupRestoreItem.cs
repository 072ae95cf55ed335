/*
 * Wraps a backup entity as a bindable row with one child row per content entry, and keeps their
 * selection in step through a caller-supplied handler. Toggling the row reports the change with
 * processAll true. A child toggle reaches OnContentItemSelectionChanged, which reports with
 * processAll false, and only when the row's state no longer matches its children. None of the
 * setters raise PropertyChanged, so bindings refresh only when UpdateControls is called.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Media.Imaging;
using Alvovio.Installation.Annotations;

namespace Alvovio.Installation.Model
{
    /// <summary>
    ///     One entry in the backup list. Represents an item to backup or restore.
    /// </summary>
    public sealed class BackupRestoreItem : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the entity and the requested state. The last flag is true when the row itself was
        /// toggled and false when a child entry caused the request. Callers in this class ignore
        /// the returned bool.
        /// </summary>
        public delegate bool ItemSelectionHandler(BackupRestoreEntity item, bool selected, bool processAll);

        private readonly ItemSelectionHandler _itemSelectionHandler;

        private bool _selected;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="item">entity for which to create this item</param>
        /// <param name="selectionState">true if enitity should start as selected</param>
        /// <param name="handler">handler called when items' status has changed</param>
        /// <param name="selectionAllowed">if true allows selection changes</param>
        public BackupRestoreItem(BackupRestoreEntity item, bool selectionState, ItemSelectionHandler handler,
            bool selectionAllowed)
        {
            // Save data and init selection for the item.
            _itemSelectionHandler = handler;
            _selected = selectionState;
            Icon = item.Icon;
            AssociatedItem = item;
            SelectionAllowed = selectionAllowed;
            // Create contenc sub entries.
            foreach (Content content in item.ContentList)
            {
                // Each child starts with the row's selection state and permission. AssociatedItem
                // is assigned by the initializer after the child's constructor has run, so it is
                // null inside that constructor.
                ContentEntries.Add(new BackupRestoreItemContent(content, selectionState, SelectionAllowed,
                    OnContentItemSelectionChanged) {AssociatedItem = this});
            }
        }

        public BackupRestoreEntity AssociatedItem { get; private set; }

        public string Name => AssociatedItem.Name;

        public ObservableCollection<BackupRestoreItemContent> ContentEntries { get; } =
            new ObservableCollection<BackupRestoreItemContent>();

        public string Tooltip => GenerateDescription();

        /// <summary>
        /// The stored time is converted to local time and formatted with the current culture's
        /// default pattern.
        /// </summary>
        public string CreationTime
            => AssociatedItem.CreationTime.ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentCulture);

        public bool Selected
        {
            get { return _selected; }

            set
            {
                _selected = value;
                if (_itemSelectionHandler != null) _itemSelectionHandler(AssociatedItem, value, true);
            }
        }

        public bool SelectionAllowed { get; set; }

        public BitmapSource Icon { get; private set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changes the row state without calling the handler, so the handler is not triggered again
        /// by this write.
        /// </summary>
        internal void SetEntrySelected(bool selected)
        {
            _selected = selected;
        }

        internal void SetSelectionAllowed(bool allowed)
        {
            SelectionAllowed = allowed;
            foreach (BackupRestoreItemContent content in ContentEntries)
            {
                content.SelectionAllowed = allowed;
            }
        }

        /// <summary>
        /// Cascades to every child so the row and its children refresh together.
        /// </summary>
        internal void UpdateControls()
        {
            OnPropertyChanged(nameof(Selected));
            OnPropertyChanged(nameof(SelectionAllowed));
            OnPropertyChanged("DateVisibility");
            OnPropertyChanged(nameof(Tooltip));
            foreach (BackupRestoreItemContent item in ContentEntries)
            {
                item.UpdateControls();
            }
        }

        private bool OnContentItemSelectionChanged(BackupRestoreItem item, bool selected)
        {
            // item select/deselect -> select/deselect content
            // content select -> set item selected if not selected.
            // content deselect -> deselect item, unless another content item has been selected

            bool contentIsSelected = selected;
            // The child's setter updates Content.Selected before this callback, so this scan sees
            // the new state. For example, with entries A and B selected, deselecting A still finds
            // B and no request is made. Deselecting B afterwards finds none selected and asks to
            // deselect the row.
            foreach (BackupRestoreItemContent content in ContentEntries)
            {
                if (content.Selected)
                {
                    contentIsSelected = true;
                    break;
                }
            }

            if (Selected && !contentIsSelected)
            {
                _itemSelectionHandler?.Invoke(AssociatedItem, false, false);
            }

            if (!Selected & contentIsSelected)
            {
                _itemSelectionHandler?.Invoke(AssociatedItem, true, false);
            }
            return true;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds the tooltip from each content's summaries as a ❏-marked title line followed by
        /// its values, one per line. Returns an empty string when no entity is attached, and
        /// UIStrings.NoTooltip when no summary text was produced.
        /// </summary>
        private string GenerateDescription()
        {
            if (AssociatedItem == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            foreach (Content c in AssociatedItem.ContentList)
            {
                foreach (
                    Brareza.NS.StandardItems.Backup.Common.ProviderContent.Summary summary in c.ContentData
                        .ContentSummary)
                {
                    sb.Append($"{"❏"}{summary.Title}{Environment.NewLine}{"\r     " /* indent the secondary lines */}");
                    foreach (string str in summary.Values)
                        sb.Append($"{str}{Environment.NewLine}");
                }
            }

            if (!string.IsNullOrEmpty(sb.ToString()))
                return sb.ToString();

            return UIStrings.NoTooltip;
        }
    }
}
