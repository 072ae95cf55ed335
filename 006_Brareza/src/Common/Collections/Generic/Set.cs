/*
 * Provides a hash-based set type, HashSet<T> under a separate name.
 */
using System.Collections.Generic;

namespace Brareza.Common.Collections.Generic
{
    public class Set<T> : HashSet<T>
    {   
        public Set( int capacity )
        {
            
        }
    }
}
