// Stands in for Microsoft.Web.Administration.BindingCollection: a site's <binding> elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class BindingCollection : IEnumerable<Binding>
    {
        private readonly XElement _bindings;

        internal BindingCollection(XElement bindings)
        {
            _bindings = bindings;
        }

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            var element = new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation));
            _bindings.Add(element);
            return new Binding(element);
        }

        /// <summary>Adds an https binding using the certificate of that hash in the named store.</summary>
        public Binding Add(string bindingInformation, byte[] certificateHash, string certificateStoreName)
        {
            Binding binding = Add(bindingInformation, "https");
            binding.CertificateHash = certificateHash;
            binding.CertificateStoreName = certificateStoreName;
            return binding;
        }

        public void Remove(Binding element)
        {
            _bindings.Elements("binding").Where(e => e == element.Element).Remove();
        }

        public IEnumerator<Binding> GetEnumerator()
        {
            return _bindings.Elements("binding").Select(e => new Binding(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
