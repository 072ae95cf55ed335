// Stands in for Microsoft.Web.Administration.ApplicationPoolCollection: the pools of applicationHost.config.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ApplicationPoolCollection
    {
        private readonly ServerManager _manager;
        private readonly XElement _section;

        internal ApplicationPoolCollection(ServerManager manager, XElement section)
        {
            _manager = manager;
            _section = section;
        }

        /// <summary>The pool of that name (case-insensitive, as IIS), or null.</summary>
        public ApplicationPool this[string name]
        {
            get
            {
                XElement element = Find(_section, name);
                return element == null ? null : new ApplicationPool(_manager, element);
            }
        }

        internal static XElement Find(XElement section, string name)
        {
            return section == null ? null : section.Elements("add").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
