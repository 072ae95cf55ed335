// Stands in for Microsoft.AnalysisServices.AdomdClient.AdomdRestrictionCollection (ADOMD.NET): the
// restrictions of a schema rowset request, sent as the RestrictionList of an XMLA Discover.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AdomdRestrictionCollection : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _restrictions = new List<KeyValuePair<string, object>>();

        public void Add(string name, object value)
        {
            _restrictions.Add(new KeyValuePair<string, object>(name, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _restrictions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
