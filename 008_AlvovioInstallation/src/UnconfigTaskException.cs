using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// Thrown by UnconfigTask when a product's unconfiguration does not complete.
    /// </summary>
    public class UnconfigTaskException : Exception
    {
        public UnconfigTaskException(String message)
            : base(message)
        {
        }
    }
}
