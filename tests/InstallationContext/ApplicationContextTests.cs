/*
 * Checks the installer's application context end to end by generating a C# probe program,
 * compiling it with CodeDom against installer assemblies copied into a per-test ProcessRun
 * directory, running it, and asserting on its console output, log files or uploaded data.
 * RunProgram always puts the same setup at the top of the probe's Main: it points the simulated
 * install directory and default listing source at the sandbox, initializes settings, sets
 * signature checking on listing 0, and puts the context in unattended mode. Each test's body
 * follows that setup. Two tests serve data over loopback, one from an HttpListener and one from a
 * separate telemetry server process.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationContext
{
    /// <summary>
    /// The installer's application context, product listings and statistics, driven by a small program
    /// built against LorneNia.exe and run in a sandbox of its own (Mono's file registry, TEMP).
    /// </summary>
    public class ApplicationContextTests
    {
        /// <summary>
        /// Prefers the test's own output directory when LorneNia.exe is present there, and
        /// otherwise falls back to the installer project's Debug net48 build inside the repository.
        /// </summary>
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        /// <summary>
        /// Sample listing with seven products, as the before= and loaded= assertions expect; it is
        /// used as a file source and is also served over HTTP.
        /// </summary>
        private static string SampleListing =>
            Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing", "alvovio_sample.pl.xml");

        /// <summary>Sets up the installer's registry in the sandbox, then runs <paramref name="body"/> as Main of a probe program.</summary>
        private static ProcessRun RunProgram(ProcessRun run, string listingSource, string body, bool ignoreSignature = true)
        {
            // Copies every DLL and the installer executable into the sandbox, overwriting any file
            // already there, so the probe is compiled against these copies and loads them from its
            // own folder.
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)), true);
            // the WPF stand-in the installer's prompts need under Mono
            var wpf = new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(run.Dir, "PresentationFramework.dll") },
                Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs"));
            // Fails with every compiler error listed if the WPF assembly does not build, before
            // any probe is compiled into the folder.
            Assert.False(wpf.Errors.HasErrors, string.Join("\n", wpf.Errors.Cast<CompilerError>()));
            // The probe source is built by splicing strings: the sandbox path and listing source
            // go inside verbatim strings, so they must not contain a double quote. The
            // ignoreSignature flag becomes 1 or 0 in the IgnoreSignatureCheck assignment, and the
            // test body is pasted in after the common setup. Register writes a DisplayVersion
            // under the Uninstall key for a product code, which makes the installer see that
            // product as installed.
            var source = @"
using System; using System.IO; using System.Linq; using System.Collections.Generic; using Microsoft.Win32;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.Managers;
class Program
{
    static void Register(string productCode, string version)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"" + productCode))
            key.SetValue(""DisplayVersion"", version);
    }
    static void Main()
    {
        SimRegistry.SetSimSetting(SimSetting.InstallDir, @""" + Path.Combine(run.Dir, "sim") + @"\"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""" + listingSource + @""");
        new SimRegistry().InitializeSettings();
        var pl = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pl.IgnoreSignatureCheck = " + (ignoreSignature ? 1 : 0) + @";
        SimRegistry.SimProductListings.SetItem(""0"", pl);
        var context = SimApplicationContext.Current;
        context.InteractivityMode = InteractivityMode.Unattended;
" + body + @"
    }
}";
            // Builds an executable named Probe.exe in the sandbox so its references resolve beside
            // it.
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Windows.Forms.dll" });
            // Installer assemblies are referenced by their sandbox copies, so the probe runs
            // against exactly the files copied above.
            options.ReferencedAssemblies.AddRange(new[] { "LorneNia.exe", "Alvovio.Installation.Xml.dll", "Alvovio.Telemetry.dll" }.Select(d => Path.Combine(run.Dir, d)).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            // A nonzero exit code fails the test with the probe's whole output as the message.
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        /// <summary>
        /// Product codes the sample listing gives to platform 8.1.0 and to 8.1 Update 1 (8.1.1), as
        /// the assertions that read their names back show.
        /// </summary>
        private const string Platform810 = "{B1D626C9-13C6-4422-A16F-B0AE6F37D012}";
        private const string Platform811 = "{BFD71C20-9FE2-476F-AB1E-DA0DD13EEEAF}";

        [Fact]
        public void ContextLoadsTheSampleListingAndAnswersWhichProductsAreInstalled()
        {
            // Before anything is registered, all seven listed products load, the platform is not
            // installed and no product is. SetInstalledProducts(0) must be called again after
            // Register to rescan the registry, after which only platform 8.1.0 shows as installed.
            var run = RunProgram(new ProcessRun(), SampleListing, @"
        context.Initialized += (s, e) => Console.WriteLine(""initialized"");
        context.Initialize();
        var plm = context.ProductListingManager;
        Console.WriteLine(""before="" + plm.ProductListing.Products.Count + ""|"" + plm.PlatformInstalled + ""|"" + plm.GetInstalledProducts().Count);
        Register(""" + Platform810 + @""", ""8.1.0"");
        plm.SetInstalledProducts(0);
        Console.WriteLine(""after="" + plm.PlatformInstalled + ""|"" + string.Join("","", plm.GetInstalledProducts().Values.Select(p => p.NameAndVersion)));
        Console.WriteLine(""platform="" + ProductListingManager.GetPlatform(new Alvovio.Installation.Xml.Product[0]).NameAndVersion + ""|"" + plm.GetPlatfromVersion(plm.GetProducts(true)));
        Console.WriteLine(""copy="" + File.Exists(Path.Combine(plm.LocalRepositoryPath, ""alvovio_sample.pl.xml"")));");
            Assert.Contains("initialized", run.Output);
            Assert.Contains("before=7|False|0", run.Output);
            Assert.Contains("after=True|Alvovio Platform 8.1.0", run.Output);
            // GetPlatform with an empty product array still names platform 8.1.0, while
            // GetPlatfromVersion over the listing's products gives 8.2.0.
            Assert.Contains("platform=Alvovio Platform 8.1.0|8.2.0", run.Output);
            // Initialization also copies the listing into the local repository under its own file
            // name.
            Assert.Contains("copy=True", run.Output);
        }

        [Fact]
        public void ListingFromAnHttpUrlIsDownloadedAndLoaded()
        {
            // Binds port 0 so the system picks a free loopback port, reads that port, then
            // releases it so HttpListener can claim the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                // Serves exactly one request, whatever its path, with the bytes of the sample
                // listing; the probe asks for /pl/alvovio_sample.pl.xml.
                server.BeginGetContext(result =>
                {
                    var context = server.EndGetContext(result);
                    byte[] listing = File.ReadAllBytes(SampleListing);
                    context.Response.OutputStream.Write(listing, 0, listing.Length);
                    context.Response.Close();
                }, null);
                var run = RunProgram(new ProcessRun(), "http://127.0.0.1:" + port + "/pl/alvovio_sample.pl.xml", @"
        context.Initialize();
        var plm = context.ProductListingManager;
        Console.WriteLine(""loaded="" + plm.ProductListing.Products.Count + ""|"" + File.Exists(Path.Combine(plm.LocalRepositoryPath, ""alvovio_sample.pl.xml"")));");
                // Seven products plus a local copy named after the URL's last segment show that
                // the HTTP source was downloaded, saved and loaded.
                Assert.Contains("loaded=7|True", run.Output);
            }
        }

        [Fact]
        public void CriticalUpdateIsRequiredUntilTheNewerCriticalProductIsInstalled()
        {
            // Registering 8.1.0 before Initialize makes the listing require a critical update to
            // 8.1 Update 1, and in unattended mode PromptUserForCriticalUpdate returns True for
            // install mode. Once 8.1.1 is registered and the installed products are rescanned,
            // CriticalUpdateRequired turns False.
            var run = RunProgram(new ProcessRun(), SampleListing, @"
        Register(""" + Platform810 + @""", ""8.1.0"");
        context.Initialize();
        var plm = context.ProductListingManager;
        Console.WriteLine(""critical="" + plm.CriticalUpdateRequired + ""|"" + plm.CriticalInstallProduct.NameAndVersion + ""|"" + plm.PromptUserForCriticalUpdate(Alvovio.Installation.Context.WizardProcess.WizardMode.Install));
        Register(""" + Platform811 + @""", ""8.1.1"");
        plm.SetInstalledProducts(0);
        Console.WriteLine(""installed="" + plm.CriticalUpdateRequired);");
            Assert.Contains("critical=True|Alvovio Platform 8.1 Update 1 8.1.1|True", run.Output);
            Assert.Contains("installed=False", run.Output);
        }

        [Fact]
        public void ListingThatCannotBeUsedRaisesInitializationFailure()
        {
            // Shared body that prints which of the two events fires; on failure, CompleteEventArgs
            // carries the user-facing message and the Result.
            const string body = @"
        context.Initialized += (s, e) => Console.WriteLine(""initialized"");
        context.InitializationFailure += (s, e) => Console.WriteLine(""failure="" + ((CompleteEventArgs)e).Message + ""|"" + ((CompleteEventArgs)e).Result);
        context.Initialize();";
            // Expected messages come from the UI string resource, so the assertion follows its
            // current text.
            var resx = XDocument.Load(Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "src", "UI", "Strings", "UIStrings.resx"));
            // Looks up a data entry by name; Single throws if the name is absent or appears twice.
            string Text(string name) => resx.Root.Elements("data").Single(d => (string)d.Attribute("name") == name).Element("value").Value;

            // a source that does not exist
            var run = new ProcessRun();
            // The listing source is a path in the sandbox that is never created.
            RunProgram(run, Path.Combine(run.Dir, "missing.pl.xml"), body);
            Assert.Contains("failure=" + Text("Product_Listing_Invalid") + "|CompletedFailed", run.Output);
            // Initialized must not fire once initialization has failed.
            Assert.DoesNotContain("initialized", run.Output);

            // an unsigned listing goes to the signing problem dialog, which (WPF) cannot open under Mono
            run = RunProgram(new ProcessRun(), SampleListing, body, ignoreSignature: false);
            Assert.Contains("|CompletedFailed", run.Output);
            // The reason is found in the installer logs under the sandbox TEMP, by joining the
            // text of every file in the SIM Logs folder.
            Assert.Contains("signature check: kNoSignature", string.Concat(Directory.GetFiles(Path.Combine(run.Temp, "SIM Logs")).Select(File.ReadAllText)));
            Assert.DoesNotContain("initialized", run.Output);
        }

        [Fact]
        public void StatisticsAreWrittenUploadedToTheTelemetryServerAndTheFileRenamed()
        {
            var run = new ProcessRun();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string received = Path.Combine(run.Dir, "received");
            // The telemetry server executable is taken from beside the tests if present, else from
            // the repository's stub build.
            string exe = Path.Combine(ProcessRun.BinDir, "TelemetryServer.exe");
            if (!File.Exists(exe))
                exe = Path.Combine(ProcessRun.RepoDir, "stubs", "TelemetryServer", "bin", "Debug", "net48", "TelemetryServer.exe");
            // The server gets the port and a folder where it stores each upload and a
            // requests.log.
            Process server = run.Start(exe, "--port " + port + " --dir " + received);
            try
            {
                // Reading the first line waits until the server listens, so the probe never
                // uploads too early.
                Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                // The probe sets the telemetry URL in the registry and writes one leftover report
                // with a license serial. It then adds DownloadTimes twice under the same key; the
                // second value, with two instances, is the one uploaded. ReadExistingFileAndUpload
                // sends everything and leaves StatisticValues empty.
                RunProgram(run, SampleListing, @"
        Registry.SetValue(@""HKEY_LOCAL_MACHINE\"" + SimRegistry.AimConfigurationKey, ""TelemetryServerUrl"", ""http://127.0.0.1:" + port + @"/mdmtel"");
        // a report an earlier run wrote and did not upload
        StatUploader.WriteStatisticsToFile(new List<IStatisticValue> { new StatisticValue(""LicenseSerialNumbers"", null, SimApplicationContext.SIMUpgradeCode, new List<NamedValue> { new NamedValue { Name = ""serial"", Value = ""M123"" } }) });
        var telemetry = new SIMTelemetryManager();
        telemetry.AddUpdateStatisticValue(""DownloadTimes"", new StatisticValue(""DownloadTimes"", null, SimApplicationContext.SIMUpgradeCode, new List<NamedValue> { new NamedValue { Name = ""a.msi"", Value = ""12"" } }), false);
        telemetry.AddUpdateStatisticValue(""DownloadTimes"", new StatisticValue(""DownloadTimes"", null, SimApplicationContext.SIMUpgradeCode, new List<NamedValue> { new NamedValue { Name = ""a.msi"", Value = ""12"" }, new NamedValue { Name = ""b.msi"", Value = ""7"" } }), false);
        telemetry.ReadExistingFileAndUpload();
        Console.WriteLine(""left="" + telemetry.StatisticValues.Count);");
                Assert.Contains("left=0", run.Output);
                // the report file is kept under a new, time-stamped name; its .gz is gone
                var kept = Directory.GetFiles(Path.Combine(run.Dir, "sim", "SIMTelemetry")).Select(Path.GetFileName).ToArray();
                Assert.Single(kept);
                // Kept name: a 36-character GUID, an underscore, a 14-digit timestamp and .xml.
                Assert.Matches(@"^[0-9a-f-]{36}_\d{14}\.xml$", kept[0]);
                // requests.log holds one tab-separated line: field 1 is the method, and field 5 is
                // the stored file name, whose text after the first hyphen must be the kept GUID
                // plus .xml.gz.
                var request = File.ReadAllLines(Path.Combine(received, "requests.log")).Single().Split('\t');
                Assert.Equal("POST", request[1]);
                Assert.Equal(kept[0].Substring(0, 36) + ".xml.gz", request[5].Substring(request[5].IndexOf('-') + 1));
                // Decompresses the stored upload and maps each statistic name to its state and
                // name=value instances, checking both the leftover report and the live statistic.
                using (var gz = new GZipStream(File.OpenRead(Path.Combine(received, request[5])), CompressionMode.Decompress))
                {
                    var xml = XDocument.Load(gz);
                    var statistics = xml.Root.Element("collector").Elements("statistic").ToDictionary(e => (string)e.Attribute("name"),
                        e => (string)e.Attribute("state") + ":" + string.Join(",", e.Element("value").Elements("instance").Select(i => (string)i.Attribute("name") + "=" + (string)i.Attribute("value"))));
                    Assert.Equal("available:a.msi=12,b.msi=7", statistics["DownloadTimes"]);
                    Assert.Equal("available:serial=M123", statistics["LicenseSerialNumbers"]);
                }
            }
            finally
            {
                // Killed in finally so a failed assertion never leaves the server running;
                // WaitForExit holds until it has actually ended.
                server.Kill();
                server.WaitForExit();
            }
        }
    }
}
