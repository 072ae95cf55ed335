namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// The installer's exit codes, as the automation console wrapper reads them.
    /// </summary>
    public enum ApplicationReturnReason
    {
        Success = 0,
        Failure = 1,
        Canceled = 2,
        SIMUpgrade = 3,
        MajorUpgrade = 4
    }
}
