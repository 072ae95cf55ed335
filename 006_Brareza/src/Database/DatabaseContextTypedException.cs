/*
 * An exception that carries a DatabaseExceptionType classification next to its message. The
 * classification survives binary serialization because GetObjectData and the serialization
 * constructor store and read it under the same key.
 */
using System;
using System.Runtime;
using System.Runtime.Serialization;

namespace Brareza.Database
{
    [Serializable]
    public class DatabaseContextTypedException : Exception
    {
        public DatabaseContextTypedException(string message, DatabaseExceptionType type)
            : base(message)
        {
            Type = type;
        }
        public DatabaseContextTypedException(string message, DatabaseExceptionType type, Exception inner)
            : base(message, inner)
        {
            Type = type;
        }
        protected DatabaseContextTypedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the value that GetObjectData wrote; the key "det" must match in both
            // places.
            Type = (DatabaseExceptionType) info.GetValue("det", typeof(DatabaseExceptionType));
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The base data is written first so the standard Exception fields stay intact.
            info.AddValue("det", Type);
        }
        public DatabaseExceptionType Type { get; protected set; }
    }
}
