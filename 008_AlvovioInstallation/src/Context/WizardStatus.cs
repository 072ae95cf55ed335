namespace Alvovio.Installation.Context
{
    /// <summary>
    /// The outcome of a wizard session, written as a DWORD to the registry (WizardStatus).
    /// </summary>
    public enum WizardStatus
    {
        InProgress,
        Success,
        Error
    }
}
