using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Brareza.Common.Collections.Generic
{
    /// <summary>
    /// A dictionary that a nulls of values. It will reduce the size used when a large number of keys have null values.
    /// Additionally when you try to add a null value, it will just remove the key from the dictionary if it existed.
    /// </summary>
    /// <example>
    /// <code>
    /// NullableDictionary{string, string} d = new NullableDictionary{string, string}();
    /// d["test"] = null;  // This will not add the key "test"
    /// d["test"] = "world";
    /// d["test"] = null; // This will remove the key, since it already existed
    /// </code>
    /// </example>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    [Serializable]
    public class NullableDictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// Initializes a new instance of the NullableDictionary class that is empty, has the default initial capacity, and uses the default equality comparer for the key type. 
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public NullableDictionary()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NullableDictionary class that is empty, has the specified initial capacity, and uses the default equality comparer for the key type.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public NullableDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the NullableDictionary class that is empty, has the specified initial capacity, and uses the specified System.Collections.Generic.IEqualityComparer.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [TargetedPatchingOptOut("Performance critical")]
        public NullableDictionary(int capacity, System.Collections.Generic.IEqualityComparer<TKey> comparer)
            : base(capacity, comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the NullableDictionary class with serialized data.
        /// </summary>
        protected NullableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// If the key is not in the dictionary, this returns null; otherwise it returns the value of the key
        /// </summary>
        public new TValue this[TKey key]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            [TargetedPatchingOptOut("Performance critical")]
            get 
            {
                TValue v;
                // A missing key reads as null instead of throwing KeyNotFoundException, so a read
                // cannot tell an absent key from one set to null.
                return (base.TryGetValue(key, out v)) ? v : null;
            }
            set
            {
                // Assigning null removes the key, so Count covers only non-null entries; removing
                // an absent key does nothing. This indexer hides the base one with new, so calls
                // made through a Dictionary reference or Add bypass the rule.
                if (value != null)
                    base[key] = value;
                else
                    base.Remove(key);
            }
        }
    }
}
