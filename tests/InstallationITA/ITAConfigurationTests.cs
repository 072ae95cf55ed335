/*
 * Starts a stub report server process for each test instance on a free loopback port, then drives
 * ReportServerConfiguration and AnalysisServerConfiguration against it. The constructor waits for
 * the server's first output line before any test sends a request. Dispose kills the server, and
 * xUnit makes a new instance per test, so every test gets a fresh server. DataSource reads back
 * what the configuration wrote by posting its own SOAP request. Message rebuilds the expected
 * error text from the same resource strings the configuration uses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Security;
using System.Xml.Linq;
using Alvovio.Installation.ITAConfiguration;
using Xunit;

namespace Alvovio.Tests.InstallationITA
{
    /// <summary>
    /// IT Analytics configuration: the report server pages' work on the report server stand-in
    /// (stubs/ReportServer) and the analysis server's failure path when no server answers.
    /// </summary>
    public class ITAConfigurationTests : IDisposable
    {
        /// <summary>
        /// SOAP namespace of the report service endpoint; it prefixes both the SOAPAction header
        /// and every request and response element that DataSource builds or reads.
        /// </summary>
        private static readonly XNamespace Rs = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
        private readonly ProcessRun _sandbox = new ProcessRun();
        private readonly Process _server;
        private readonly string _url;

        public ITAConfigurationTests()
        {
            // The stub project's own build output is preferred; the test binaries folder is the
            // fallback when that build is absent.
            string exe = Path.Combine(ProcessRun.RepoDir, "stubs", "ReportServer", "bin", "Debug", "net48", "ReportServer.exe");
            if (!File.Exists(exe))
                exe = Path.Combine(ProcessRun.BinDir, "ReportServer.exe");
            int port = FreePort();
            _server = _sandbox.Start(exe, "--port " + port);
            // Blocks on the first line the stub prints, so no request goes out before it listens;
            // any other first line fails the constructor.
            Assert.StartsWith("Listening", _server.StandardOutput.ReadLine());
            // The trailing slash matters: DataSource appends ReportService2005.asmx straight onto
            // this URL, and the wrong-URL test replaces this exact /ReportServer/ segment.
            _url = "http://127.0.0.1:" + port + "/ReportServer/";
        }

        public void Dispose()
        {
            // Kill followed by WaitForExit makes sure the process has ended before the next test
            // starts its own server.
            _server.Kill();
            _server.WaitForExit();
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port; the listener is stopped at once
            // so the child process can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (char c in text) secure.AppendChar(c);
            return secure;
        }

        private static string Message(string key, string value) =>
            string.Format(new ResourceManager("Alvovio.Installation.UI.Strings.UIStrings", typeof(ReportServerConfiguration).Assembly).GetString(key), value);

        /// <summary>Reads a shared data source back from the report server with a plain SOAP call.</summary>
        private XElement DataSource(string path)
        {
            using (var client = new WebClient())
            {
                client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = Rs.NamespaceName + "/GetDataSourceContents";
                var request = new XElement(XName.Get("Envelope", "http://schemas.xmlsoap.org/soap/envelope/"),
                    new XElement(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/"),
                        new XElement(Rs + "GetDataSourceContents", new XElement(Rs + "DataSource", path))));
                // If the Body, response or Definition element is missing, the chained Element call
                // returns null and the next one throws, so an unexpected reply fails the test with
                // a NullReferenceException.
                return XElement.Parse(client.UploadString(_url + "ReportService2005.asmx", request.ToString())).Element(XName.Get("Body", "http://schemas.xmlsoap.org/soap/envelope/"))
                    .Element(Rs + "GetDataSourceContentsResponse").Element(Rs + "Definition");
            }
        }

        [Fact]
        public void ReportServerGetsTheFolderAndItsDataSourceAndTellsItsBrowserRole()
        {
            var config = new ReportServerConfiguration(_url, "ita", Secure("pw"));
            Assert.True(config.VerifyConnection());
            Assert.Equal(new[] { "Standard", "2008", "Browser" }, new[] { config.ReportServerEdition, config.ReportServerVersion, config.RSBrowserRole });
            Assert.Empty(config.ReportServerFolders);

            // Arguments are folder, integrated-security flag, account, password, analysis server
            // and catalog; the data source lands at /folder/catalog, as the read-back below shows.
            Assert.True(config.SetDataSource("IT Analytics", false, @"CORP\ita", Secure("secret"), "asserver", "ITAnalytics"));
            Assert.True(config.IsFolderExists("IT Analytics"));
            // CreateFolder returns false here because SetDataSource has already created the
            // folder.
            Assert.False(config.CreateFolder("IT Analytics"));
            XElement stored = DataSource("/IT Analytics/ITAnalytics");
            // With an account given, the definition stores credentials, keeps the user name and
            // marks it as Windows credentials; the connect string quotes the catalog.
            Assert.Equal(new[] { "OLEDB-MD", "Data Source=asserver;Initial Catalog=\"ITAnalytics\"", "Store", @"CORP\ita", "true" },
                new[] { "Extension", "ConnectString", "CredentialRetrieval", "UserName", "WindowsCredentials" }.Select(n => (string)stored.Element(Rs + n)));

            // A second run updates the data source in place: integrated security, no stored account.
            Assert.True(config.SetDataSource("IT Analytics", true, "", new SecureString(), "asserver2", "ITAnalytics"));
            // Same path as before, so the assertions below see the updated definition rather than
            // a second data source.
            stored = DataSource("/IT Analytics/ITAnalytics");
            Assert.Equal("Integrated", (string)stored.Element(Rs + "CredentialRetrieval"));
            Assert.Null(stored.Element(Rs + "UserName"));
            Assert.Equal("Data Source=asserver2;Initial Catalog=\"ITAnalytics\"", (string)stored.Element(Rs + "ConnectString"));

            // VerifyConnection runs again before the folder list is checked, so the list reflects
            // the folder created above.
            Assert.True(config.VerifyConnection());
            Assert.Equal(new[] { "IT Analytics" }, config.ReportServerFolders.ToArray());
        }

        [Fact]
        public void AWrongReportServerUrlEndsInTheWebErrorMessage()
        {
            // The server is live but the path is wrong, and the configuration reports this as a
            // web error that carries the URL.
            string url = _url.Replace("/ReportServer/", "/Reports/");
            var config = new ReportServerConfiguration(url, "ita", Secure("pw"));
            Assert.False(config.VerifyConnection());
            Assert.Equal(Message("WebExceptionMsg", url), config.ErrorMessage);
            Assert.False(config.IsReportServerExist);
            // Once verification has failed, SetDataSource also returns false.
            Assert.False(config.SetDataSource("IT Analytics", true, "", new SecureString(), "asserver", "ITAnalytics"));
        }

        [Fact]
        public void AnAnalysisServerThatDoesNotAnswerEndsInTheConnectionErrorMessage()
        {
            // A port just released by FreePort has no listener, so the analysis server connection
            // cannot succeed.
            string server = "127.0.0.1:" + FreePort();
            var config = new AnalysisServerConfiguration(server, "ita", Secure("pw"));
            Assert.False(config.VerifyConnection());
            Assert.Equal(Message("AdomdConnectionExceptionMsg", server), config.ErrorMessage);
            Assert.False(config.IsAnalysisServerExist);
            Assert.False(config.CreateDatabase("ITA Cubes"));
        }
    }
}
