namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// Enum for the results of a install readiness fix
    /// </summary>
    [System.CLSCompliant(true)]
    public enum InstallReadinessFixResult
    {
        /// <summary>The default value, indicating that we have not performed the fix.</summary>
        None = 0,
        /// <summary>The fix was successful.</summary>
        Success = 1,
        /// <summary>The fix failed, there was a problem with remedying the issue.</summary>
        Failure = 2
    }
}
