namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// Enum for the results of a install readiness check
    /// </summary>
    [System.CLSCompliant(true)]
    public enum InstallReadinessCheckResult
    {
        /// <summary>The default value, indicating that the test failed to return a result.</summary>
        None = 0,
        /// <summary>The check was successful, indicating the resulting test is ideal.</summary>
        Okay = 1,
        /// <summary>The check returned information, should not prevent installation.</summary>
        Information = 2,
        /// <summary>The check returned a result but is not necessarily an error.</summary>
        Warning = 3,
        /// <summary>The check was not successful, indicating that the test failed and the installation can not continue.</summary>
        Failure = 4,
        /// <summary>The check failed and blocks the installation; its dependent checks are skipped.</summary>
        CriticalCheckFailed = 5,
        /// <summary>No result: the check was not run.</summary>
        NA = None,
        /// <summary>Same as Warning.</summary>
        WARN = Warning,
        /// <summary>Same as Failure.</summary>
        FAIL = Failure
    }
}
