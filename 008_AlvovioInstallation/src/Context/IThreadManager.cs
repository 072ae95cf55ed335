namespace Alvovio.Installation.Context
{
    /// <summary>
    /// A manager running work on threads of its own; SimContext aborts them when it is freed.
    /// </summary>
    public interface IThreadManager
    {
        void AbortRunningThreads();
    }
}
