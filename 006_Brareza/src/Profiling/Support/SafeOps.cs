using System;
namespace Brareza.Profiling.Support
{
    /// <summary>
    /// Define solid and safe rules, suggested to complete things if client don't care everything to id better.
    /// </summary>
    public static class SafeOps
    {
        /// <summary>
        /// We had this multiple times, dispose and set null. But we have it 
        /// just different with a parentheses.
        /// </summary>
        /// <typeparam name="T">The interface of <see cref="IDisposable"/></typeparam>
        /// <param name="ctx">This variable will be striped to null</param>
        public static T SafeDispose<T>(ref T ctx)
            where T: class
        {
            // Returns early on null, so nothing is disposed and ctx stays null.
            if (Equals(ctx, null)) return default(T);
            // Dispose exceptions are swallowed, and the finally always clears the caller's
            // reference, so a failing Dispose still leaves ctx null.
            try
            {
                if (ctx is IDisposable idx)
                {
                    idx.Dispose();
                }
            }
            catch { }
            finally
            {
                ctx = default(T);
            }
            // Always null, which lets callers write x = SafeDispose(ref y).
            return default(T);
        }
    }
}
