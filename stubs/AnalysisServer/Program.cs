// Stands in for a SQL Server Analysis Services server that 008's AnalysisServerConfiguration configures
// for IT Analytics: XMLA (SOAP) over HTTP, as the ADOMD.NET stand-in (stubs/AdomdClient) sends it.
// Listens on http://127.0.0.1:<port>/ (port, the server's version and edition from
// AnalysisServer.exe.config; --port N overrides the port) and keeps in memory the databases it is
// given, with their roles and database permissions. Answers Discover DISCOVER_PROPERTIES,
// DISCOVER_XML_METADATA and DBSCHEMA_CATALOGS, and Execute of Create and Alter; an error gives a
// SOAP fault.
using System.Configuration;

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

            ReportServer.SoapHost.Serve("http://127.0.0.1:" + port + "/", "http://127.0.0.1:" + port + "/", service.Handle);
            return 0;
        }
    }
}
