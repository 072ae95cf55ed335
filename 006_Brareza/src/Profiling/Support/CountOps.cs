using System;
using System.Collections;
using System.Collections.Generic;

namespace Brareza.Profiling.Support
{
    /// <summary>
    /// Lets types that are not collections expose a count that PeekCount can read without
    /// enumerating.
    /// </summary>
    public interface ICounted { int Count { get; } }

    /// <summary>
    /// Support to check <see cref="ICollection.Count"/> or simulate <see cref="ICounted.Count"/> directly from
    /// any <see cref="IEnumerable"/> type instance.
    /// </summary>
    public static class CountOps
    {
        /// <summary>
        /// Will check type <see cref="ICollection`1"/>, <see cref="ICollection"/> and <see cref="ICounted"/>, and finnaly the <paramref name="def"/>
        /// to see if the count is availiable. Note it is unsafe to call the interface <see cref="ICounted"/> directly because it is not
        /// a part of <see cref="IEnumerable"/>.
        /// </summary>
        public static Int32 PeekCount<T>(IEnumerable<T> enu, Int32 def)
        {
            // Reads the count without enumerating, so lazy sequences are never consumed; only def
            // is returned for them.
            if (enu is ICollection li1) return li1.Count;
            if (enu is ICollection<T> li2) return li2.Count;
            if (enu is ICounted li3) return li3.Count;
            return def;
        }
        /// <summary>
        /// Will check type <see cref="ICollection"/> and <see cref="ICounted"/>, and finnaly the <paramref name="def"/>
        /// to see if the count is availiable. Note it is unsafe to call the interface <see cref="ICounted"/> directly because it is not
        /// a part of <see cref="IEnumerable"/>.
        /// </summary>
        public static Int32 PeekCount(IEnumerable li, Int32 def)
        {
            // Non-generic form; it cannot see ICollection<T>, so a generic-only collection returns
            // def here.
            if (li is ICollection) return ((ICollection)li).Count;
            if (li is ICounted) return ((ICounted)li).Count;
            return def;
        }
    }
}
