using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Brareza.Database
{
    /// <summary>
    /// Base type for errors about an unusable database context; DeadDatabaseContextException
    /// derives from it, so a catch of this type also catches dead-context errors.
    /// </summary>
    [Serializable]
    public class InvalidDatabaseContextException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the InvalidDatabaseContextException class
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public InvalidDatabaseContextException() { }

        /// <summary>
        /// Initializes a new instance of the InvalidDatabaseContextException class with a specified error message
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public InvalidDatabaseContextException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the InvalidDatabaseContextException class with a specified error message and a reference to the inner exception that is the cause of this exception
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param> 
        /// <param name="innerException">The exception that is the cause of the current exception. If the  innerException parameter is not a null reference, the current exception is raised in a   catch block that handles the inner exception</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public InvalidDatabaseContextException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Serves as a constructor for serialiation
        /// </summary>
        /// <param name="info">Serialization information</param>
        /// <param name="context">Streaming context</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        protected InvalidDatabaseContextException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
