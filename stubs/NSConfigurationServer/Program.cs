// Stands in for the NS server's configuration web services under
// http://<host>:<port>/Brareza/NS/Services/ (NSConfigurationWebService.asmx, ProductConfigurationWebService.asmx,
// ServiceConfigurationWebService.asmx), which the installer calls with SOAP 1.1 (namespace
// http://www.brareza.com/XmlWebServices). Listens on 127.0.0.1 (--port, default 8090) and keeps its state in a
// folder (--dir, default "nsconfig"): settings.xml holds what the Configure* calls set, configured.txt the product
// configuration files configured now, calls.log one line per call in the order received. A GET of a service answers
// 200 with its page. Product jobs run in the background: Acquired with progress, then Complete, or Error when the
// file is no product configuration (no <item> root). A call the server cannot carry out answers a SOAP fault.
// Writes "Listening on ..." as its first output line once it accepts requests.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace NSConfigurationServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 8090;
            string dir = "nsconfig";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--dir") dir = args[i + 1];
            }
            var services = new ConfigurationServices(Directory.CreateDirectory(dir).FullName);

            var listener = new HttpListener();
            string prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix + "Brareza/NS/Services/, keeping state in " + Path.GetFullPath(dir));
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(services, context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { context.Response.Abort(); } catch { }
                }
            }
        }

        private static void Handle(ConfigurationServices services, HttpListenerContext context)
        {
            string service = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath);
            if (!context.Request.Url.AbsolutePath.StartsWith("/Brareza/NS/Services/", StringComparison.OrdinalIgnoreCase) || !services.Knows(service))
            {
                Reply(context, 404, "text/plain", "Not found");
                return;
            }
            if (context.Request.HttpMethod == "GET")
            {
                Reply(context, 200, "text/html", "<html><body><h1>" + service + "</h1></body></html>");
                return;
            }

            XDocument request;
            using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                request = XDocument.Parse(reader.ReadToEnd());
            XElement call = First(request.Root.Element(Soap.Envelope + "Body"));
            try
            {
                XElement result = services.Invoke(service, call);
                Reply(context, 200, "text/xml; charset=utf-8", Soap.Response(call.Name.LocalName, result));
            }
            catch (Exception ex)
            {
                Reply(context, 500, "text/xml; charset=utf-8", Soap.Fault(ex.Message));
            }
        }

        private static XElement First(XElement body)
        {
            foreach (XElement element in body.Elements())
                return element;
            throw new InvalidDataException("Empty SOAP body.");
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
