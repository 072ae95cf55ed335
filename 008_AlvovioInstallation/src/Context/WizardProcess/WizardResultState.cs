namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The state of a product or package in the results report of a wizard session.
    /// </summary>
    public enum WizardResultState
    {
        NotInstalled,
        Installed,
        InstalledAndConfigured,
        NotCompressedAndPackaged,
        CompressedAndPackaged
    }
}
