using System;
using System.Collections;
using System.Collections.Generic;

namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// The contract every install readiness check implements: it inspects the machine for the
    /// products selected for install and reports its result, using the string resources of the check.
    /// </summary>
    [CLSCompliant(true)]
    public interface IInstallReadinessCheck
    {
        InstallReadinessCheckResult RunInstallReadinessCheck(Hashtable stringResources, IList<Guid> productGuids);
    }
}
