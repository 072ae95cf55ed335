using System.Threading.Tasks;
using Alvovio.Installation.Model;

namespace Alvovio.Installation.Helpers
{
    /// <summary>
    /// Progress helpers of the wizard pages that fill their lists asynchronously.
    /// </summary>
    public static class ProgressExtensions
    {
        /// <summary>
        /// Moves the progress one step on and lets the UI thread show it before the work goes on.
        /// </summary>
        public static async Task IncrementAsync(this IProgress progress)
        {
            progress.Increment();
            await Task.Yield();
        }
    }
}
