// Stands in for a SQL Server Reporting Services report server (ReportService2005.asmx, SOAP 1.1) that
// 008's ReportServerConfiguration configures for IT Analytics. Listens on 127.0.0.1 (port and the
// server's edition, version and roles from ReportServer.exe.config; --port N overrides the port) and
// keeps in memory the folders and shared data sources it is given. Answers ListChildren, FindItems,
// CreateFolder, ListRoles, CreateDataSource, GetDataSourceContents and SetDataSourceContents, each
// answer with a ServerInfoHeader; an item that is missing or already there gives a SOAP fault, as the
// real server does.
using System.Configuration;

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

            SoapHost.Serve("http://127.0.0.1:" + port + "/ReportServer/", "http://127.0.0.1:" + port + "/ReportServer/ReportService2005.asmx", service.Handle);
            return 0;
        }
    }
}
