using System.Threading.Tasks;

namespace Alvovio.Installation.Helpers
{
    /// <summary>
    /// Task helpers for work that finishes at once.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// A task that has already run to completion.
        /// </summary>
        public static Task Completed()
        {
            return Task.FromResult(0);
        }
    }
}
