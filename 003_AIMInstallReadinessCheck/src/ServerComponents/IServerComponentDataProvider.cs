/*
 * Supplies the installed server components as a read-only map keyed by int.
 */
using System.Collections.Generic;

namespace AIM_InstallReadinessCheck.ServerComponents
{
    internal interface IServerComponentDataProvider
    {
        IReadOnlyDictionary<int, ServerComponentData> GetInstalledComponents();
    }
}
