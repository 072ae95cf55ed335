using System;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// A configuration file setting that fails validation.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
