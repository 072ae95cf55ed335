using System;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// Process error information
    /// </summary>
    class ProcessError
    {
        /// <summary>
        /// Type of error which determines further actions: Fatal error will cause installation process termination
        /// </summary>
        internal ProcessErrorType ErrorType { get; set; }
        
        /// <summary>
        /// Error description to be displayed and written into log
        /// </summary>
        internal string ErrorDescription { get; set; }

        /// <summary>
        /// Error debug information to be written into log (Stack trace for exception, SQL for SQL error, etc)
        /// </summary>
        internal string ErrorContent { get; set; }

        /// <summary>
        /// User actions that possibly will help to resolve the error
        /// </summary>
        internal string SolutionHint { get; set; }

        /// <summary>
        /// The severity decides the flow, and only kFatalError stops the installation.
        /// </summary>
        internal enum ProcessErrorType
        {
            kInformational,
            kWarning,
            /// <summary>
            /// Keep the members in order from least to most severe.
            /// </summary>
            kFatalError
        }
    }
}
