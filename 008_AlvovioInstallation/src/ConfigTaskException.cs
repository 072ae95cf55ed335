using System;

namespace Alvovio.Installation
{
    /// <summary>
    /// This class represents the exceptions thrown by Config Tasks
    /// </summary>
    public class ConfigTaskException : Exception
    {
        public ConfigTaskException()
        {
        }
        /// <summary>
        /// Chains to the two-argument constructor with no inner exception, so InnerException stays
        /// null.
        /// </summary>
        public ConfigTaskException(String message)
            : this(message, null)
        {
        }

        public ConfigTaskException(String message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
