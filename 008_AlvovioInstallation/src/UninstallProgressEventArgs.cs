namespace Alvovio.Installation
{
    /// <summary>
    /// Progress of an uninstall: the overall step, the component being processed out of all of
    /// them, its percentage and the component's own message (its name).
    /// </summary>
    public class UninstallProgressEventArgs : InstallProgressEventArgs
    {
        public UninstallProgressEventArgs(string overallMessage, int currentComponent, int totalComponents, double percentComplete, string message)
            : base(overallMessage, currentComponent, totalComponents, percentComplete, message)
        {
        }
    }
}
