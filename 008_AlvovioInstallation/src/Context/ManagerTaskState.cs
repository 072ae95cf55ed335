namespace Alvovio.Installation.Context
{
    /// <summary>
    /// The state of a manager's task, kept per task by ManagerBase.
    /// </summary>
    public enum ManagerTaskState
    {
        NotStarted,
        NeedsToRun = NotStarted,
        Running,
        CompletedSuccess,
        CompletedFailed
    }
}
