using System.Collections.Generic;

namespace Brareza.Common.Collections.Generic
{
    /// <summary>
    /// Return an empty list (IList) that is read-only
    /// </summary>
    public static class EmptyList<T>
    {
        private static IList<T> _instance;

        /// <summary>
        /// Return an empty read-only IList
        /// </summary>
        public static IList<T> Instance
        {
            // An array seen as IList<T> reports IsReadOnly true, and Add or Remove throw
            // NotSupportedException.
            get { return _instance ?? (_instance = new T[0]); }
        }
    }
}
