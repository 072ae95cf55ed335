// Stands in for the NS licensing web service (/Brareza/NS/Services/LicensingWebService.asmx) that
// 008's LicensingWebServiceProxy asks for the licence state of the products; the proxy calls the NS
// web site of the NS configuration (NsWebSiteHost, NsWebSitePort). Listens on 127.0.0.1 (--port,
// default 8091) and refuses every request with a SOAP fault (HTTP 500): it grants, confirms and
// reports no licence, so the installer goes on to its other licence sources or ends where its code
// says.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LicensingServer
{
    internal static class Program
    {
        private const string Fault =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
            "<faultcode>soap:Client</faultcode><faultstring>The licensing service refused the request.</faultstring>" +
            "</soap:Fault></soap:Body></soap:Envelope>";

        private static int Main(string[] args)
        {
            int port = 8091;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Refusing licensing requests on http://127.0.0.1:" + port + "/");
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + context.Request.Headers["SOAPAction"] + ": refused");
                    reader.ReadToEnd();
                }
                byte[] reply = Encoding.UTF8.GetBytes(Fault);
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }
    }
}
