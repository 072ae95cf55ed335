/*
 * Runs the automation console end to end, through the wrapper or directly, in a sandbox. Each
 * sandbox holds a copy of the console's output folder, the sample product listing, and a Mono file
 * registry pointing the installer at these folders and at the telemetry program. Each test writes
 * a simConfig file with an operation and products, runs it, and checks the exit code and output.
 * It also checks the effects left in the sandbox: Uninstall registry keys, installed files,
 * service state files, result files or the files written by the server programs. The telemetry
 * program is started per test instance and killed in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Alvovio.Tests.InstallationConsole
{
    /// <summary>
    /// The automation console (SimConsole.exe) launched by the console wrapper (002) in a sandbox: the
    /// console's output folder copied, Mono's registry pointing the installer at the sample listing.
    /// </summary>
    public class SimConsoleTests : IDisposable
    {
        private const string Wrapper = "AlvovioInstallationAutomationCon.exe";
        /// <summary>
        /// Appending a product code in braces to this path gives the Uninstall key that the
        /// installer writes for that product.
        /// </summary>
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string PlatformCode = "{B1D626C9-13C6-4422-A16F-B0AE6F37D012}";
        private const string SolutionCode = "{4D8CD7D8-2941-44DF-82E4-30A6AB0FA53E}";
        /// <summary>The Asset Solution 8.1.0 (by name the listing gives its newest version, 8.2.0).</summary>
        private const string Solution810 = "<productInstallGuid>8c019aee-df4a-4221-ad8e-e7bbbbacf12d</productInstallGuid>";

        private const string ITAnalytics = "<productInstallGuid>e1e7116b-2faa-42db-b469-39fad72264f4</productInstallGuid>";
        private const string ITAnalyticsCode = "{2C5F8F15-C27E-40AA-A05C-1D9CB67BD087}";

        /// <summary>
        /// The port is chosen before the constructor runs, so the telemetry program and the
        /// registry's TelemetryServerUrl use the same number.
        /// </summary>
        private readonly int _telemetryPort = FreePort();
        private readonly Process _telemetry;

        /// <summary>The telemetry stand-in the installer uploads its statistics to.</summary>
        public SimConsoleTests()
        {
            // Started through a ProcessRun of its own, so what it receives goes to that run's
            // "received" folder and not into a test's sandbox.
            _telemetry = new ProcessRun().Start(Path.Combine(ProcessRun.BinDir, "TelemetryServer.exe"), "--port " + _telemetryPort + " --dir received");
        }

        public void Dispose() => _telemetry.Kill();

        private static int FreePort()
        {
            // Binding port 0 makes the operating system pick an unused loopback port. The listener
            // is stopped at once so the port can be given to a server program.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string ConsoleBin => Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "SimConsole", "bin", "Debug", "net48");

        /// <summary>A copy of the console beside the wrapper, the sample listing in <c>listing/</c>, and the installer's registry.</summary>
        private ProcessRun Sandbox()
        {
            var run = new ProcessRun();
            // The package repository folder must exist before the console runs, since
            // PackageRepositoryPath points at it.
            Directory.CreateDirectory(Path.Combine(run.Dir, "repo"));
            foreach (var file in Directory.GetFiles(ConsoleBin))
                File.Copy(file, Path.Combine(run.Dir, Path.GetFileName(file)));
            var listing = Directory.CreateDirectory(Path.Combine(run.Dir, "listing")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing")))
                File.Copy(file, Path.Combine(listing, Path.GetFileName(file)));
            // The folders end with "/" because the installer is given them as directory prefixes.
            SetValues(run, @"SOFTWARE\Brareza\AIM", "string", ("InstallDir", run.Dir + "/sim/"), ("DefaultPlSource", listing + "/alvovio_sample.pl.xml"),
                ("PlatformInstallDir", run.Dir + "/ns/"), ("PackageRepositoryPath", run.Dir + "/repo/"));
            SetValues(run, @"SOFTWARE\Brareza\AIM\Configuration", "string", ("TelemetryServerUrl", "http://127.0.0.1:" + _telemetryPort + "/mdmtel"));
            // Signature checks are turned off for listing "0", the sample listing, which is not
            // signed.
            SetValues(run, @"SOFTWARE\Brareza\AIM\Configuration\ProductListings\0", "int", ("IgnoreSignatureCheck", "1"));
            SetValues(run, @"SOFTWARE\Brareza\AIM\InstallReadinessCheck", "int", ("AllowTextChecks", "1"));
            return run;
        }

        private static void SetValues(ProcessRun run, string hklmKey, string type, params (string name, string value)[] values)
        {
            // Mono's file registry keeps each key as a lowercase folder under LocalMachine, with
            // its values in values.xml.
            var dir = Directory.CreateDirectory(Path.Combine(run.Registry, "LocalMachine", hklmKey.Replace('\\', '/').ToLowerInvariant())).FullName;
            // The whole values.xml is rewritten, so a second call for the same key replaces the
            // values of the first. All values of one call share the given type.
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>" + string.Concat(values.Select(v =>
                $"<value name=\"{v.name}\" type=\"{type}\">{v.value}</value>")) + "</values>");
        }

        /// <summary>Writes a configuration file naming the operation and products, and runs the wrapper with it.</summary>
        private static ProcessRun RunConfig(ProcessRun run, string operation, string products, string extra = "", string options = "/nons", string program = Wrapper)
        {
            // The file is named after the operation, so Install and Uninstall runs in one sandbox
            // keep separate configuration files.
            var config = Path.Combine(run.Dir, operation + ".xml");
            File.WriteAllText(config, "<simConfig><operation>" + operation + "</operation><products>" + products + "</products>"
                + "<downloadConfig><productListing><path>" + run.Dir + "/listing/alvovio_sample.pl.xml</path></productListing></downloadConfig>"
                + extra + "</simConfig>");
            // Options default to /nons, and program defaults to the wrapper, so most tests go
            // through the wrapper.
            return run.Run(Path.Combine(run.Dir, program), "/config:" + config + " " + options, run.Dir);
        }

        [Fact]
        public void InstallsTheSampleSolutionWithItsPlatformAndUninstallsItWhereIISIs()
        {
            var run = Sandbox();
            var solutionFile = Path.Combine(run.Dir, "ns", "Asset Solution", "bin", "Alvovio.Asset.dll");

            // /saveresults makes the console write per-product states and the overall result to
            // results.xml.
            RunConfig(run, "Install", Solution810, options: "/nons /saveresults:" + run.Dir + "/results.xml");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("Wizard mode: Install - Executing step PerformInstallAndConfig", run.Output);
            // Both keys must exist: installing the solution also installed the platform it needs.
            Assert.True(run.RegistryKeyExists(UninstallKey + PlatformCode) && run.RegistryKeyExists(UninstallKey + SolutionCode), run.Output);
            Assert.True(File.Exists(solutionFile));
            Assert.Contains("state=\"InstalledAndConfigured\" type=\"Install\" comment=\"Alvovio Asset Solution 8.1.0\"", File.ReadAllText(Path.Combine(run.Dir, "results.xml")));
            Assert.Contains("<result>Success</result>", File.ReadAllText(Path.Combine(run.Dir, "results.xml")));

            // No IIS (no InetStp key): the uninstall stops before removing anything, with the code's message.
            RunConfig(run, "Uninstall", Solution810);
            Assert.True(run.ExitCode == 1, run.Output);
            Assert.Contains("Uninstall failed: Install failed no IIS", run.Output);
            Assert.True(run.RegistryKeyExists(UninstallKey + SolutionCode) && File.Exists(solutionFile), run.Output);

            // IIS installed (its version in the registry, W3SVC in the service manager): the solution goes, the platform stays.
            SetValues(run, @"SOFTWARE\Microsoft\InetStp", "int", ("MajorVersion", "10"), ("MinorVersion", "0"));
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "services")).FullName, "w3svc"), "Stopped");
            RunConfig(run, "Uninstall", Solution810);
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.False(run.RegistryKeyExists(UninstallKey + SolutionCode) || File.Exists(solutionFile), run.Output);
            Assert.True(run.RegistryKeyExists(UninstallKey + PlatformCode));
            // After the uninstall, w3svc is Running, so the uninstall started the web service.
            Assert.Equal("Running", File.ReadAllText(Path.Combine(run.Dir, "services", "w3svc")));
        }

        [Fact]
        public void InstallWithoutThePlatformConfiguresTheProductsOnTheNSServer()
        {
            var run = Sandbox();
            SetValues(run, @"SOFTWARE\Microsoft\InetStp", "int", ("MajorVersion", "10"), ("MinorVersion", "0"));
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "services")).FullName, "w3svc"), "Stopped");
            int port = FreePort();
            // The NS configuration server takes the free port, and the configuration below names
            // it as webSitePort.
            var ns = run.Start(Path.Combine(ProcessRun.RepoDir, "stubs", "NSConfigurationServer", "bin", "Debug", "net48", "NSConfigurationServer.exe"), "--port " + port + " --dir nsconfig");
            try
            {
                // Reading "Listening" first ensures the server accepts connections before the
                // console connects.
                Assert.StartsWith("Listening", ns.StandardOutput.ReadLine());
                RunConfig(run, "Install", "<productInstallGuid name=\"AlvovioAssetSolution\"/>", "<installPath>" + run.Dir + "/ns/</installPath><nsConfig>"
                    + "<nsServerCredentials encryptedPassword=\"false\"><userName>HOST\\admin</userName><password>pw</password></nsServerCredentials>"
                    + "<sqlServer><serverName>127.0.0.1</serverName><databaseName>NS</databaseName></sqlServer><webConfig><webSite>Default Web Site</webSite>"
                    + "<webSiteHost>127.0.0.1</webSiteHost><webSitePort>" + port + "</webSitePort></webConfig></nsConfig>", "/silent /saveresults:" + run.Dir + "/results.xml");
            }
            finally
            {
                // Killed in finally so a failed install does not leave the server running.
                ns.Kill();
            }

            Assert.True(run.ExitCode == 0, run.Output);
            // Installing onto an existing NS makes the wizard run in PlatformInstall mode rather
            // than Install.
            Assert.Contains("Wizard mode: PlatformInstall - Executing step PerformInstallAndConfig", run.Output);
            Assert.Contains("<result>Success</result>", File.ReadAllText(Path.Combine(run.Dir, "results.xml")));
            // The server records the configured files in order, platform first and then solution.
            // The paths join the install path's "/" with Windows "\" separators.
            Assert.Equal(new[] { "AlvovioPlatform.config", "AlvovioAssetSolution.config" }.Select(f => run.Dir + @"/ns/Notification Server\Config\" + f),
                File.ReadAllLines(Path.Combine(run.Dir, "nsconfig", "configured.txt")));
        }

        [Fact]
        public void InstallOfAPackageWithAnotherHashFails()
        {
            var run = Sandbox();
            // Appending bytes changes the file's hash, so it no longer matches the listing's
            // value.
            File.AppendAllText(Path.Combine(run.Dir, "listing", "AlvovioAssetSolution_8_1_0.msi"), "changed");

            RunConfig(run, "Install", Solution810);

            Assert.Equal(1, run.ExitCode);
            Assert.Contains("File validation failure: \n, file://" + run.Dir + "/listing/AlvovioAssetSolution_8_1_0.msi", run.Output);
            Assert.Matches(@"1: \d\d:\d\d:\d\d: Fail install", run.Output);
            // The failed validation must stop the install before the solution is registered.
            Assert.False(run.RegistryKeyExists(UninstallKey + SolutionCode));
        }

        [Fact]
        public void CreatePackageWritesThePackageOfTheSelectedProductsWithTheInstaller()
        {
            var run = Sandbox();
            // SMAPackager.exe is copied from the console's output into Data under InstallDir.
            File.Copy(Path.Combine(run.Dir, "SMAPackager.exe"), Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "sim", "Data")).FullName, "SMAPackager.exe"));

            RunConfig(run, "CreatePackage", "<productInstallGuid name=\"AlvovioAssetSolution\"/>", "<packageDestinationPath>" + run.Dir + "/package</packageDestinationPath>");

            Assert.True(run.ExitCode == 0, run.Output);
            // Exactly one .exe is written; it is opened as a zip archive to list the packaged
            // installers.
            var package = Directory.GetFiles(Path.Combine(run.Dir, "package"), "*.exe").Single();
            using (var archive = ZipFile.OpenRead(package))
                Assert.Equal(new[] { "AlvovioAssetSolution_8_2_0.msi", "AlvovioInstallationManager_8_1_0.msi", "AlvovioPlatform_8_2_0.msi" },
                    archive.Entries.Select(entry => entry.FullName).OrderBy(name => name));
        }

        [Fact]
        public void UpdateUpgradesThePlatformAndTheSolutionToTheNewRelease()
        {
            var run = Sandbox();
            RunConfig(run, "Install", Solution810);
            Assert.True(run.ExitCode == 0 && run.RegistryKeyExists(UninstallKey + PlatformCode) && run.RegistryKeyExists(UninstallKey + SolutionCode), run.Output);

            // No products are named; the platform upgrade is given by its install GUID and the
            // solution follows it.
            RunConfig(run, "Update", "", "<UpgradePlatform comment=\"Alvovio Platform 8.2.0\">58c6bb9f-8db1-4bbb-a75e-3fb03aced901</UpgradePlatform>");

            Assert.True(run.ExitCode == 0, run.Output);
            // Only these two Uninstall keys remain, so the 8.1.0 platform and solution codes were
            // removed by the upgrade.
            Assert.Equal(new[] { "{931ea91a-608a-4b35-9437-0ef6c1691a50}", "{c5bbe5b9-c315-456b-a133-70357e7af3b0}" },
                Directory.GetDirectories(Path.Combine(run.Registry, "LocalMachine", UninstallKey.Replace('\\', '/').ToLowerInvariant())).Select(Path.GetFileName).OrderBy(code => code));
        }

        /// <summary>UpgradeSIM: the console ends with 3 (002 would wait for the new version) and msiexec /i registers the installer.</summary>
        [Fact]
        public void InstallOfTheInstallerUpgradesItThroughMsiexec()
        {
            var run = Sandbox();
            var installer = UninstallKey + "{9F4E1A62-7C3B-4D85-A0E2-6B18D3C5F7A1}";

            // SimConsole.exe is run directly, so its own exit code is seen rather than the
            // wrapper's handling of it.
            RunConfig(run, "Install", "<productInstallGuid name=\"AlvovioInstallationManager\"/>", program: "SimConsole.exe");

            Assert.True(run.ExitCode == 3, run.Output);
            // msiexec registers the installer after the console has exited, so the key is polled
            // up to 20 times every 500 ms, about 10 seconds.
            for (int i = 0; i < 20 && !run.RegistryKeyExists(installer); i++)
                System.Threading.Thread.Sleep(500);
            Assert.True(run.RegistryKeyExists(installer), run.Output);
        }

        /// <summary>
        /// Install of IT Analytics with its settings: a new database (with its role) on the analysis server stand-in, a new
        /// folder with the data source on the report server stand-in. Another machine naming the same database as new is
        /// told it exists, and its install goes on.
        /// </summary>
        [Fact]
        public void InstallOfITAnalyticsCreatesItsDatabaseAndReportFolder()
        {
            int asPort = FreePort(), rsPort = FreePort();
            // Each server gets its own free port; the analysis server port also goes into
            // analysisServerName as host:port.
            var servers = new[] { ("AnalysisServer.exe", asPort), ("ReportServer.exe", rsPort) }.Select(s => new ProcessRun().Start(Path.Combine(ProcessRun.BinDir, s.Item1), "--port " + s.Item2)).ToList();
            try
            {
                // Both servers must report Listening before any install starts.
                Assert.All(servers, server => Assert.StartsWith("Listening", server.StandardOutput.ReadLine()));
                string reportServer = "http://127.0.0.1:" + rsPort + "/ReportServer/";
                // Only the report folder differs between the two installs; both name the same
                // analysis database "ITA Cubes".
                Func<string, string> settings = folder => "<nsConfig><nsServerCredentials encryptedPassword=\"false\"><userName>HOST\\admin</userName><password>pw</password></nsServerCredentials>"
                    + "<sqlServer><serverName>127.0.0.1</serverName><databaseName>NS</databaseName></sqlServer><webConfig><webSite>Default Web Site</webSite></webConfig></nsConfig>"
                    + "<itaConfig><analysisServerName>127.0.0.1:" + asPort + "</analysisServerName><analysisServerDBName>ITA Cubes</analysisServerDBName>"
                    + "<reportServerName>" + reportServer + "</reportServerName><reportFolderName>" + folder + "</reportFolderName></itaConfig>";

                var run = Sandbox();
                RunConfig(run, "Install", ITAnalytics, settings("IT Analytics"));
                Assert.True(run.ExitCode == 0 && run.RegistryKeyExists(UninstallKey + ITAnalyticsCode), run.Output);
                // The database's metadata is read back over ADOMD to check that the install
                // created the "IT Analytics Users" role.
                using (var connection = new Microsoft.AnalysisServices.AdomdClient.AdomdConnection { ConnectionString = "Data Source=127.0.0.1:" + asPort })
                {
                    connection.Open();
                    var restrictions = new Microsoft.AnalysisServices.AdomdClient.AdomdRestrictionCollection();
                    restrictions.Add("DatabaseID", "ITA Cubes");
                    Assert.Contains("<Name>IT Analytics Users</Name>", connection.GetSchemaDataSet("DISCOVER_XML_METADATA", restrictions).Tables[0].Rows[0][0].ToString());
                }
                // Connected with the same account as the install, to check the report folder the
                // install created.
                var report = new Alvovio.Installation.ITAConfiguration.ReportServerConfiguration(reportServer, "HOST\\admin", new NetworkCredential("", "pw").SecurePassword);
                Assert.True(report.VerifyConnection() && report.IsFolderExists("IT Analytics"), run.Output);

                // A second sandbox acts as another machine; it names the same database as new,
                // against the same servers.
                var second = Sandbox();
                RunConfig(second, "Install", ITAnalytics, settings("IT Analytics 2"));
                Assert.True(second.ExitCode == 0 && second.RegistryKeyExists(UninstallKey + ITAnalyticsCode), second.Output);
                // The second install still succeeds, and the existing database is only reported in
                // its single SIM log file.
                Assert.Contains("Database with the same name already exists on the Analysis Server", File.ReadAllText(Directory.GetFiles(Path.Combine(second.Temp, "SIM Logs")).Single()));
                // When the database already exists, the second install creates no report folder.
                Assert.False(report.IsFolderExists("IT Analytics 2"));
            }
            finally
            {
                // Both servers are killed even if an assertion fails, so their ports and processes
                // do not outlive the test.
                servers.ForEach(server => server.Kill());
            }
        }

        [Fact]
        public void ConfigurationWithAnUnknownOperationIsRefused()
        {
            var run = Sandbox();

            // Repair is not an operation the configuration accepts.
            RunConfig(run, "Repair", "");

            Assert.Equal(1, run.ExitCode);
            Assert.Contains("Failed to load SimConfiguration", run.Output);
            // Loading fails before the wizard context is created, so no step runs.
            Assert.DoesNotContain("Creating SimWizardContext", run.Output);
        }
    }
}
