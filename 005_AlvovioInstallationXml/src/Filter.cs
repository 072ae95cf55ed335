using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A named filter within a filter category; products list the filters they belong to.
    /// Filters are equal when their keys (category and name) are.
    /// </summary>
    [Serializable]
    public class Filter
    {
        private static readonly Filter _default = new Filter(FilterCategory.Default, "All");

        internal Filter(FilterCategory category, string name)
        {
            Category = category;
            Name = name;
        }

        /// <summary>
        /// The filter that lets every product through.
        /// </summary>
        public static Filter Default
        {
            get { return _default; }
        }

        public FilterCategory Category { get; private set; }

        public string Name { get; private set; }

        public string Key
        {
            get { return Category.Name + "/" + Name; }
        }

        public bool IsDefaultFilter
        {
            get { return ReferenceEquals(this, _default); }
        }

        public override bool Equals(object obj)
        {
            Filter other = obj as Filter;
            return other != null && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
