// Stands in for Microsoft.Web.Administration.Binding: protocol, "ip:port:host" binding information and,
// for https, the certificate hash and store name.
using System;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class Binding
    {
        internal Binding(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        /// <summary>
        /// Protocol and BindingInformation are read-only here, while Microsoft.Web.Administration
        /// also lets both be set.
        /// </summary>
        public string Protocol
        {
            get { return (string)Element.Attribute("protocol"); }
        }

        public string BindingInformation
        {
            get { return (string)Element.Attribute("bindingInformation"); }
        }

        /// <summary>The address and port of the binding; "*" stands for any address.</summary>
        public IPEndPoint EndPoint
        {
            get
            {
                string address = Part(0);
                int port;
                if (!int.TryParse(Part(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
                    return null;
                return new IPEndPoint(string.IsNullOrEmpty(address) || address == "*" ? IPAddress.Any : IPAddress.Parse(address), port);
            }
        }

        public byte[] CertificateHash
        {
            get
            {
                string hex = (string)Element.Attribute("certificateHash");
                if (string.IsNullOrEmpty(hex))
                    return null;
                var hash = new byte[hex.Length / 2];
                for (int i = 0; i < hash.Length; i++)
                    hash[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return hash;
            }
            set { Element.SetAttributeValue("certificateHash", value == null ? null : BitConverter.ToString(value).Replace("-", string.Empty)); }
        }

        public string CertificateStoreName
        {
            get { return (string)Element.Attribute("certificateStoreName"); }
            set { Element.SetAttributeValue("certificateStoreName", value); }
        }

        private string Part(int index)
        {
            string[] parts = (BindingInformation ?? string.Empty).Split(':');
            return index < parts.Length ? parts[index] : string.Empty;
        }
    }
}
