// Part of the ADOMD.NET stand-in (Microsoft.AnalysisServices.AdomdClient): sends XMLA Discover and
// Execute requests as SOAP over HTTP and turns the answers into rowsets or errors: an unreachable
// server gives AdomdConnectionException, a SOAP fault or XMLA error AdomdErrorResponseException, an
// answer that is not XMLA AdomdUnknownResponseException.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal static class XmlaClient
    {
        internal static readonly XNamespace Xmla = "urn:schemas-microsoft-com:xml-analysis";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Rowset = "urn:schemas-microsoft-com:xml-analysis:rowset";
        private static readonly XNamespace Exception = "urn:schemas-microsoft-com:xml-analysis:exception";

        internal static DataSet Discover(AdomdConnection connection, string requestType, AdomdRestrictionCollection restrictions, int timeout)
        {
            var request = new XElement(Xmla + "Discover",
                new XElement(Xmla + "RequestType", requestType),
                new XElement(Xmla + "Restrictions", new XElement(Xmla + "RestrictionList",
                    (restrictions ?? new AdomdRestrictionCollection()).Select(r => new XElement(Xmla + r.Key, r.Value)))),
                new XElement(Xmla + "Properties", new XElement(Xmla + "PropertyList", connection.CatalogProperty())));
            XElement root = Send(connection, "Discover", request, timeout);

            var table = new DataTable(requestType);
            foreach (XElement row in root.Elements(Rowset + "row"))
            {
                foreach (XElement cell in row.Elements().Where(c => !table.Columns.Contains(c.Name.LocalName)))
                {
                    table.Columns.Add(cell.Name.LocalName, typeof(string));
                }
                DataRow dataRow = table.NewRow();
                foreach (XElement cell in row.Elements())
                {
                    // A cell holding XML (the metadata of DISCOVER_XML_METADATA) is kept as its text.
                    dataRow[cell.Name.LocalName] = cell.HasElements ? string.Concat(cell.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting))) : cell.Value;
                }
                table.Rows.Add(dataRow);
            }
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        internal static void Execute(AdomdConnection connection, XElement command, int timeout)
        {
            Send(connection, "Execute", new XElement(Xmla + "Execute", command,
                new XElement(Xmla + "Properties", new XElement(Xmla + "PropertyList", connection.CatalogProperty()))), timeout);
        }

        /// <summary>Posts one request and returns the root element of its result.</summary>
        private static XElement Send(AdomdConnection connection, string method, XElement request, int timeout)
        {
            var envelope = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", request)));
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));

            var http = (HttpWebRequest)WebRequest.Create(connection.Endpoint);
            http.Method = "POST";
            http.ContentType = "text/xml; charset=utf-8";
            http.Headers["SOAPAction"] = "\"urn:schemas-microsoft-com:xml-analysis:" + method + "\"";
            http.Credentials = connection.Credentials;
            http.Timeout = timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite;

            string answer;
            try
            {
                using (Stream stream = http.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (var response = (HttpWebResponse)http.GetResponse())
                {
                    answer = Read(response);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    throw new AdomdConnectionException(string.Format("A connection cannot be made to {0}: {1}", connection.Endpoint, ex.Message), ex);
                }
                answer = Read(response);
                if (!answer.Contains(Soap.NamespaceName))
                {
                    throw new AdomdConnectionException(string.Format("The server at {0} answered {1} {2}.", connection.Endpoint, (int)response.StatusCode, response.StatusDescription), ex);
                }
            }

            XDocument document;
            try
            {
                document = XDocument.Parse(answer);
            }
            catch (XmlException ex)
            {
                throw new AdomdUnknownResponseException("The server's answer is not XML: " + ex.Message, ex);
            }
            XElement soapBody = document.Root == null ? null : document.Root.Element(Soap + "Body");
            if (soapBody == null)
            {
                throw new AdomdUnknownResponseException("The server's answer is not a SOAP envelope.");
            }
            XElement fault = soapBody.Element(Soap + "Fault");
            if (fault != null)
            {
                throw new AdomdErrorResponseException((string)fault.Element("faultstring") ?? fault.Value);
            }
            XElement root = soapBody.Elements(Xmla + method + "Response").Elements(Xmla + "return").Elements().FirstOrDefault();
            if (root == null)
            {
                throw new AdomdUnknownResponseException("The server's answer holds no " + method + " result.");
            }
            XElement error = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "Error" && e.Attribute("Description") != null);
            if (root.Element(Exception + "Exception") != null || error != null)
            {
                throw new AdomdErrorResponseException(error != null ? (string)error.Attribute("Description") : "The server reported an error.");
            }
            return root;
        }

        private static string Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
