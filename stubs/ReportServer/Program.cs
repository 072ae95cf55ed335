// Stands in for a SQL Server Reporting Services report server (ReportService2005.asmx, SOAP 1.1) that
// 008's ReportServerConfiguration configures for IT Analytics. Listens on 127.0.0.1 (port and the
// server's edition, version and roles from ReportServer.exe.config; --port N overrides the port) and
// keeps in memory the folders and shared data sources it is given. Answers ListChildren, FindItems,
// CreateFolder, ListRoles, CreateDataSource, GetDataSourceContents and SetDataSourceContents, each
// answer with a ServerInfoHeader; an item that is missing or already there gives a SOAP fault, as the
// real server does.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ReportServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = int.Parse(ConfigurationManager.AppSettings["Port"] ?? "8096");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            var service = new ReportService(
                ConfigurationManager.AppSettings["ReportServerEdition"],
                ConfigurationManager.AppSettings["ReportServerVersion"],
                ConfigurationManager.AppSettings["CatalogRoles"],
                ConfigurationManager.AppSettings["SystemRoles"]);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/ReportServer/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/ReportServer/ReportService2005.asmx");
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                try
                {
                    if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/ReportServer/ReportService2005.asmx", StringComparison.OrdinalIgnoreCase))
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
