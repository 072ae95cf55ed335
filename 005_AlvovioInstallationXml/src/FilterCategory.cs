using System;
using System.Collections.Generic;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A group of filters offered together (for example "Solutions").
    /// </summary>
    [Serializable]
    public class FilterCategory
    {
        private static readonly FilterCategory _default = new FilterCategory("All");
        private readonly Dictionary<string, Filter> _filters = new Dictionary<string, Filter>(StringComparer.OrdinalIgnoreCase);

        internal FilterCategory(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The category that holds no filters and stands for "no filtering".
        /// </summary>
        public static FilterCategory Default
        {
            get { return _default; }
        }

        public string Name { get; private set; }

        internal IDictionary<string, Filter> Filters
        {
            get { return _filters; }
        }
    }
}
