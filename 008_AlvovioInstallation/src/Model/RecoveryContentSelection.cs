/*
 * Describes one recovery choice: repository, selection-manager mode, access password, group id,
 * chosen provider ids and content items, and a provider name.
 */
using System;
using System.Collections.Generic;
using System.Security;

namespace Alvovio.Installation.Model
{
    internal class RecoveryContentSelection
    {
        internal string Repository { get; set; }

        internal BackupRestoreSelectionManager.ManagerMode Mode { get; set; }

        internal SecureString AccessPassword { get; set; }

        internal Guid GroupGuid { get; set; }

        internal List<Guid> Providers { get; set; }

        internal List<Content> ContentList { get; set; }

        internal string ProviderName { get; set; }
    }
}
