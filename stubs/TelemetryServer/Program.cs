// Stands in for the telemetry server (https://telemetry.example/...) that 007's StatUploader and
// 008's SIMTelemetryManager post statistics to. Listens on 127.0.0.1, answers 200 to every request
// and keeps what it received in a folder: <n>.json (JSON bodies), <n>.form (form-encoded bodies),
// <n>-<filename> (each file of a multipart upload) and one line per request in requests.log.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TelemetryServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 8089;
            string dir = "received";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--dir") dir = args[i + 1];
            }
            Directory.CreateDirectory(dir);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/, keeping requests in " + Path.GetFullPath(dir));
            Console.Out.Flush();

            for (int n = 1; ; n++)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Keep(context.Request, dir, n);
                    context.Response.StatusCode = 200;
                    byte[] reply = Encoding.ASCII.GetBytes("OK");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Request " + n + " failed: " + e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Keep(HttpListenerRequest request, string dir, int n)
        {
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }

            string contentType = request.ContentType ?? string.Empty;
            string kept;
            if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                kept = string.Join(",", KeepFiles(body, contentType, dir, n));
            }
            else if (body.Length > 0)
            {
                kept = n + (contentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase) ? ".json" : ".form");
                File.WriteAllBytes(Path.Combine(dir, kept), body);
            }
            else
            {
                kept = "-";
            }

            string headers = string.Join(" ", request.Headers.AllKeys.Where(k => k.StartsWith("X-", StringComparison.OrdinalIgnoreCase)).Select(k => k + "=" + request.Headers[k]));
            string line = string.Join("\t", n, request.HttpMethod, request.RawUrl, contentType, body.Length, kept, headers);
            File.AppendAllText(Path.Combine(dir, "requests.log"), line + Environment.NewLine);
            Console.WriteLine(line);
        }

        /// <summary>
        /// Saves every part of a multipart body that carries a filename; returns the names kept.
        /// </summary>
        private static string[] KeepFiles(byte[] body, string contentType, string dir, int n)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim())
                .First(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase)).Substring(9).Trim('"');
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var kept = new System.Collections.Generic.List<string>();

            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0) break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                string partHeaders = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
                int marker = partHeaders.IndexOf("filename=\"", StringComparison.OrdinalIgnoreCase);
                if (marker >= 0)
                {
                    string fileName = partHeaders.Substring(marker + 10);
                    fileName = Path.GetFileName(fileName.Substring(0, fileName.IndexOf('"')).Replace('\\', '/'));
                    int contentStart = headerEnd + 4;
                    int contentLength = next - 2 - contentStart;
                    string name = n + "-" + fileName;
                    using (var file = File.Create(Path.Combine(dir, name)))
                    {
                        file.Write(body, contentStart, contentLength);
                    }
                    kept.Add(name);
                }
                start = next;
            }
            return kept.ToArray();
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
