using System;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// The cleanup steps a product remover runs when its removal is finalized.
    /// </summary>
    [Flags]
    internal enum SupportedOperations
    {
        kNone = 0,
        kTrashFilesCleanup = 1,
        kEmptyFoldersCleanup = 2,
        kRegistryCleanup = 4,
        kServicesCleanup = 8
    }
}
