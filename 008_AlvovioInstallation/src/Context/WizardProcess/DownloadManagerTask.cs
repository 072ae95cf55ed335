namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The task of the download manager.
    /// </summary>
    public enum DownloadManagerTask
    {
        DownloadAndValidateFiles
    }
}
