using System;
using System.Collections.Generic;

namespace Brareza.Common.Collections.Generic
{
    /// <summary>
    /// A list of Guids.
    /// </summary>
    public class GuidCollection : List<Guid>
    {
        /// <summary>
        /// Initializes a new <see cref="GuidCollection"/> instance with the specified capacity.
        /// </summary>
        /// <param name="capacity">The number of elements the new list can initially store.</param>
        public GuidCollection( int capacity )
            : base( capacity ) { }
    }
}
