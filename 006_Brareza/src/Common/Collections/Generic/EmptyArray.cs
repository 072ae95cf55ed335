using System;

namespace Brareza.Common.Collections.Generic
{
    /// <summary>
    /// Returns an empty array you can be sure is a T[].
    /// </summary>
    /// <remarks>
    /// See also <c>Array.Empty{T}()</c> available in the .NET Framework as of version 4.6
    /// </remarks>
    public static class EmptyArray<T>
    {
        private static T[] _instance;

        /// <summary>
        /// Returns an empty array you can be sure is a T[].
        /// </summary>
        public static T[] Instance
        {
            // Lazily cached per T. A race may build two arrays, but both are empty and
            // interchangeable.
            get { return _instance ?? (_instance = new T[0]); }
        }
    }
}
