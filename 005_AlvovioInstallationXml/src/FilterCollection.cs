using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// The filter categories of a listing and the filters in each, looked up by name.
    /// </summary>
    [Serializable]
    public class FilterCollection
    {
        private readonly Dictionary<string, FilterCategory> _categories = new Dictionary<string, FilterCategory>(StringComparer.OrdinalIgnoreCase);

        public IDictionary<string, FilterCategory> FilterCategories
        {
            get { return _categories; }
        }

        /// <summary>
        /// The filters of the named category; none for the default or an unknown category.
        /// </summary>
        public IEnumerable<Filter> GetFiltersByName(string categoryName)
        {
            FilterCategory category;
            if (categoryName != null && _categories.TryGetValue(categoryName, out category))
            {
                return category.Filters.Values.ToList();
            }
            return new Filter[0];
        }

        /// <summary>
        /// The named filter of the named category; Filter.Default when there is no such filter.
        /// </summary>
        public Filter GetFilterByName(string categoryName, string filterName)
        {
            FilterCategory category;
            Filter filter;
            if (categoryName != null && filterName != null &&
                _categories.TryGetValue(categoryName, out category) &&
                category.Filters.TryGetValue(filterName, out filter))
            {
                return filter;
            }
            return Filter.Default;
        }

        /// <summary>
        /// The filter with this category and name, created when the listing names it first.
        /// </summary>
        internal Filter GetOrAdd(string categoryName, string filterName)
        {
            FilterCategory category;
            if (!_categories.TryGetValue(categoryName, out category))
            {
                category = new FilterCategory(categoryName);
                _categories.Add(categoryName, category);
            }
            Filter filter;
            if (!category.Filters.TryGetValue(filterName, out filter))
            {
                filter = new Filter(category, filterName);
                category.Filters.Add(filterName, filter);
            }
            return filter;
        }
    }
}
