namespace Alvovio.Installation
{
    /// <summary>
    /// The outcome of downloading one file (or of connecting to its repository).
    /// </summary>
    public enum FileDownloadResult
    {
        Success,
        Failure,
        Retry,
        Busy,
        UserCanceled,
        AccessDenied,
        Unauthorized,
        FileNotFound,
        DiskFull,
        NoNetworkConnection,
        ProxyCredentials,
        RepositoryCredentials
    }
}
