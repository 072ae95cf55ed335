// Stands in for Microsoft.Web.Administration.Site: a site's name, id and bindings.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class Site
    {
        private readonly XElement _element;

        internal Site(XElement element)
        {
            _element = element;
        }

        public string Name
        {
            get { return (string)_element.Attribute("name"); }
        }

        public BindingCollection Bindings
        {
            get
            {
                XElement bindings = _element.Element("bindings");
                if (bindings == null)
                    _element.Add(bindings = new XElement("bindings"));
                return new BindingCollection(bindings);
            }
        }
    }
}
