// SOAP 1.1 envelopes of the NS configuration web services stand-in (document/literal, wrapped).
using System.Security;
using System.Xml.Linq;

namespace NSConfigurationServer
{
    internal static class Soap
    {
        public static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace Service = "http://www.brareza.com/XmlWebServices";

        /// <summary>The wrapped response of an operation; result (may be null) becomes &lt;op&gt;Result.</summary>
        public static string Response(string operation, XElement result)
        {
            var response = new XElement(Service + (operation + "Response"));
            if (result != null)
            {
                result.Name = Service + (operation + "Result");
                response.Add(result);
            }
            return Wrap(response);
        }

        public static string Fault(string message)
        {
            return Wrap(new XElement(Envelope + "Fault",
                new XElement("faultcode", "soap:Server"),
                new XElement("faultstring", message),
                new XElement("detail")));
        }

        private static string Wrap(XElement content)
        {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Envelope),
                    new XElement(Envelope + "Body", content)));
            return document.Declaration + document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
