// Stands in for Microsoft.Web.Administration.SiteCollection: the sites of applicationHost.config.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class SiteCollection : IEnumerable<Site>
    {
        private readonly ServerManager _manager;
        private readonly XElement _section;

        internal SiteCollection(ServerManager manager, XElement section)
        {
            _manager = manager;
            _section = section;
        }

        /// <summary>The site of that name (case-insensitive), or null.</summary>
        public Site this[string name]
        {
            get
            {
                XElement element = _section.Elements("site").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
                return element == null ? null : new Site(element);
            }
        }

        public IEnumerator<Site> GetEnumerator()
        {
            return _section.Elements("site").Select(e => new Site(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
