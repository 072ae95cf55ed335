// Stands in for a SQL Server Analysis Services server that 008's AnalysisServerConfiguration configures
// for IT Analytics: XMLA (SOAP) over HTTP, as the ADOMD.NET stand-in (stubs/AdomdClient) sends it.
// Listens on http://127.0.0.1:<port>/ (port, the server's version and edition from
// AnalysisServer.exe.config; --port N overrides the port) and keeps in memory the databases it is
// given, with their roles and database permissions. Answers Discover DISCOVER_PROPERTIES,
// DISCOVER_XML_METADATA and DBSCHEMA_CATALOGS, and Execute of Create and Alter; an error gives a
// SOAP fault.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace AnalysisServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = int.Parse(ConfigurationManager.AppSettings["Port"] ?? "2383");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            var service = new AnalysisService(ConfigurationManager.AppSettings["ServerVersion"], ConfigurationManager.AppSettings["ServerEdition"]);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/");
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                try
                {
                    if (context.Request.HttpMethod != "POST")
                    {
                        Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> 404");
                        Reply(response, 404, "text/plain", "Not found");
                        continue;
                    }
                    XDocument request;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        request = XDocument.Parse(reader.ReadToEnd());
                    }
                    int status;
                    XDocument answer = service.Handle(request, out status);
                    Reply(response, status, "text/xml; charset=utf-8", answer.Declaration + answer.ToString(SaveOptions.DisableFormatting));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Request failed: " + e);
                    Reply(response, 500, "text/plain", e.Message);
                }
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
