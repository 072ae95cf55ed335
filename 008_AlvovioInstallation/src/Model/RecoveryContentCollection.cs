/*
 * Keeps recovery selections grouped by GroupGuid. Adding a selection does one of three things:
 * stores it, merges its providers and content into the stored selection with the same group, or
 * does nothing when that stored selection already covers it. The collection interfaces are
 * implemented over one private list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alvovio.Installation.Model
{
    internal class RecoveryContentCollection : ICollection<RecoveryContentSelection>, IReadOnlyCollection<RecoveryContentSelection>
    {
        private readonly List<RecoveryContentSelection> _recoveryContent = new List<RecoveryContentSelection>();

        /// <summary>
        /// Reads the mode of the first stored selection only; First throws
        /// InvalidOperationException when the collection is empty.
        /// </summary>
        public bool IsBackupCollection => _recoveryContent.First().Mode == BackupRestoreSelectionManager.ManagerMode.kBackup;
        public int Count => _recoveryContent.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// A stored selection contains the argument when it has the same group and holds every
        /// provider id and every content id the argument lists. An argument with both lists empty
        /// therefore matches any stored selection of its group.
        /// </summary>
        public bool Contains(RecoveryContentSelection content)
        {
            if (content == null)
                return false;

            // The provider and content checks are separate, so the content list is checked even
            // when there are no providers.
            return _recoveryContent.Any(x => x.GroupGuid == content.GroupGuid
                                            && content.Providers.All(prov => x.Providers.Contains(prov))
                                            && content.ContentList.All(cnt => x.ContentList.Select(c => c.ContentData.ContentId).Contains(cnt.ContentData.ContentId)));
        }

        public void Add(RecoveryContentSelection item)
        {
            if (item == null)
                return;

            if(Contains(item))
                return; 
            
            // A group holds at most one stored selection. A new group is stored as the given
            // object itself, so later merges change that caller's instance.
            var existingItem = _recoveryContent.FirstOrDefault(x => x.GroupGuid == item.GroupGuid);
            if (existingItem == null)
            {
                _recoveryContent.Add(item);
                return;
            }

            existingItem.Providers.AddRange(item.Providers.Where(x => !existingItem.Providers.Contains(x)));
            // Content is deduplicated here by reference, not by ContentId as in Contains, so a
            // different Content object carrying an existing id is appended.
            existingItem.ContentList.AddRange(item.ContentList.Where(x => !existingItem.ContentList.Contains(x)));
        }

        public void Clear() => _recoveryContent.Clear();

        /// <summary>
        /// Removes by reference equality of the selection object.
        /// </summary>
        public bool Remove(RecoveryContentSelection item) => _recoveryContent.Remove(item);

        public IEnumerator<RecoveryContentSelection> GetEnumerator() => _recoveryContent.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _recoveryContent.GetEnumerator();

        public void CopyTo(RecoveryContentSelection[] array, int arrayIndex) => _recoveryContent.ToArray().CopyTo(array, arrayIndex);
    }
}
