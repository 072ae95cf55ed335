// Part of the report server stand-in, also compiled into the analysis server stand-in: the HTTP side of a
// stand-in SOAP server on 127.0.0.1. Each POST to the endpoint goes to the service's handler, one at a
// time; anything else is answered 404, and a request that fails is answered 500 with its message.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ReportServer
{
    /// <summary>A service's answer to one SOAP request, with its HTTP status.</summary>
    internal delegate XDocument SoapHandler(XDocument request, out int status);

    internal static class SoapHost
    {
        /// <summary>Listens on <paramref name="prefix"/> and serves requests to <paramref name="endpoint"/> (below it) for ever.</summary>
        public static void Serve(string prefix, string endpoint, SoapHandler handle)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + endpoint);
            Console.Out.Flush();
            string path = new Uri(endpoint).AbsolutePath;

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerResponse response = context.Response;
                try
                {
                    if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith(path, StringComparison.OrdinalIgnoreCase))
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
                    XDocument answer = handle(request, out status);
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
