using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Brareza.Database
{
    /// <summary>
    /// A dead context is a special case of an invalid one and also implements
    /// IDeadDatabaseContextException, so it can be caught either by class or by that interface.
    /// </summary>
    [Serializable]
    public class DeadDatabaseContextException : InvalidDatabaseContextException, IDeadDatabaseContextException
    {
        /// <summary>
        /// Initializes a new instance of the DeadDatabaseContextException class
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public DeadDatabaseContextException() { }

        /// <summary>
        /// Initializes a new instance of the DeadDatabaseContextException class with a specified error message
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public DeadDatabaseContextException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the DeadDatabaseContextException class with a specified error message and a reference to the inner exception that is the cause of this exception
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param> 
        /// <param name="inner">The exception that is the cause of the current exception. If the  innerException parameter is not a null reference, the current exception is raised in a   catch block that handles the inner exception</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public DeadDatabaseContextException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Serves as a constructor for serialiation
        /// </summary>
        /// <param name="info">Serialization information</param>
        /// <param name="context">Streaming context</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        protected DeadDatabaseContextException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
