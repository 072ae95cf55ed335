/*
 * Extends a readiness check with a fix step for its warning, which takes string resources in a
 * Hashtable.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace AIM_InstallReadinessCheck
{
    [CLSCompliant(true)]
    public interface IInstallReadinessFixableWarningCheck : IInstallReadinessCheck
    {
        /// <summary>
        /// The outcome is one of InstallReadinessFixResult's None, Success or Failure.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Internal Code")]
        InstallReadinessFixResult RunInstallReadinessWarningFix(Hashtable stringResources);
    }
}
