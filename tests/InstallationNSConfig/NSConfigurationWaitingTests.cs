/*
 * Adds to NSConfigurationTests a WebServices helper, which runs the NS configuration services stub
 * with its state in a sandbox folder. The tests use it to run the uninstall task, the full
 * ConfigureNS sequence and the services manager through the probe program. The stub writes each
 * call it receives to calls.log, which the tests read through Calls after the probe has finished.
 * ConfigureNSRun is one probe body, filled by string.Format, and is shared by the success and
 * failure runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Alvovio.Tests.InstallationNSConfig
{
    public partial class NSConfigurationTests
    {
        /// <summary>The NS configuration web services stand-in, keeping its state in a folder of the sandbox.</summary>
        private sealed class WebServices : IDisposable
        {
            private readonly Process _process;
            public readonly string RootUrl, Dir;

            /// <summary>
            /// Picks a free port and keeps the stub's state under nsconfig in the sandbox. It waits
            /// for the Listening line before returning, so the probe never calls the stub before it
            /// is ready.
            /// </summary>
            public WebServices(ProcessRun sandbox)
            {
                int port = FreePort();
                Dir = Path.Combine(sandbox.Dir, "nsconfig");
                RootUrl = "http://127.0.0.1:" + port;
                _process = sandbox.Start(StandIn("NSConfigurationServer", "NSConfigurationServer.exe"), "--port " + port + " --dir " + Dir);
                Assert.StartsWith("Listening", _process.StandardOutput.ReadLine());
            }

            /// <summary>
            /// Rereads calls.log on each access, one line per recorded call; File.ReadAllLines
            /// throws FileNotFoundException if the file is absent.
            /// </summary>
            public string[] Calls => File.ReadAllLines(Path.Combine(Dir, "calls.log"));

            /// <summary>
            /// Kill and wait, so the stub has exited by the time the using block ends.
            /// </summary>
            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }

        [Fact]
        public void UnconfigTaskRemovesTheProductConfigurationOnTheServer()
        {
            var run = Sandbox();
            // A minimal product configuration for the product Inventory, with empty classes and
            // policies sections.
            File.WriteAllText(Path.Combine(run.Dir, "Inventory.config"), "<item><name>Inventory</name><classes /><policies /></item>");
            using (var services = new WebServices(run))
            {
                // Settings are initialized and an uninstall wizard context is created before the
                // task. The task takes the services root URL, the configuration's full path and a
                // timestamp.
                RunProgram(run, @"
        new SimRegistry().InitializeSettings();
        CreateWizardContext(WizardMode.Uninstall);
        var task = (ITask)Make(""Alvovio.Installation.UnconfigTask"", """ + services.RootUrl + @""", Path.GetFullPath(""Inventory.config""), DateTime.Now);
        Exception error = RunTask(task);
        Console.WriteLine(""error="" + (error == null ? ""none"" : error.Message));");
                Assert.True(run.ExitCode == 0, run.Output);
                Assert.Contains("error=none", run.Output);
                // The first status update, at progress 0, names the product and its classes
                // section.
                Assert.Contains("status=0|Unconfigure Inventory - classes", run.Output);
                // The stub records the unconfigure call with the configuration's full path at the
                // end of the line.
                Assert.Contains(services.Calls, c => c.StartsWith("Unconfigured ") && c.EndsWith("Inventory.config"));
            }
        }

        /// <summary>
        /// ConfigureNS for ReconfigureDatabase: services, database, SQL, licence check, the product configuration,
        /// restart of services, agent registration, in that order. The service control stand-in knows no W3SVC in
        /// this sandbox, so the final IIS restart fails and the run ends with ConfigureFailedEvent once every task
        /// has completed.
        /// </summary>
        private const string ConfigureNSRun = @"
        new SimRegistry().InitializeSettings();
        SimApplicationContext.Current.InteractivityMode = InteractivityMode.{0};
        CreateWizardContext(WizardMode.ReconfigureDatabase);
        Environment.SetEnvironmentVariable(""ALVOVIO_IIS_CONFIG"", Path.GetFullPath(""applicationHost.config""));
        var parameters = new NsConfigureParameters {{ NsWebSiteHost = ""127.0.0.1"", NsWebSitePort = {1}, NsUserName = ""LAB\\svc-ns"", NsPassword = Secure(""pw""),
            SqlServerName = ""sql01"", DatabaseName = ""Symantec_CMDB"", UseWindowsAuthentication = true }};
        var configure = (ConfigureNS)Make(""Alvovio.Installation.ConfigureNS"");
        configure.ConfigParams = parameters;
        configure.ConfigurePlatform = true;
        Set(configure, ""AllowedConfigTasks"", Enum.ToObject(configure.GetType().GetNestedType(""AllowedConfigurationTasks"", System.Reflection.BindingFlags.NonPublic), 16 | 4 | 1));
        configure.Configurations.Add(new ConfigurationInfo(Path.GetFullPath(""{2}""), ConfigurationType.Install));
        configure.ConfigureProgressEvent += (s, e) => Console.WriteLine(""progress="" + e.Message);
        configure.ConfigureCompleteEvent += (s, e) => Console.WriteLine(""complete"");
        configure.ConfigureFailedEvent += (s, e) => Console.WriteLine(""failed="" + e.Message);
        Call(configure, ""Configure"");";

        [Fact]
        public void ConfigureNSRunsItsTaskListInOrderAgainstTheServer()
        {
            var run = Sandbox();
            File.WriteAllText(Path.Combine(run.Dir, "Inventory.config"), "<item><name>Inventory</name><classes /></item>");
            using (var services = new WebServices(run))
            {
                // Fills ConfigureNSRun: {0} is the InteractivityMode member name, {1} the stub's
                // port as NsWebSitePort and {2} the configuration file. The doubled braces in the
                // template come out of Format as the object initializer's single braces.
                RunProgram(run, string.Format(ConfigureNSRun, "Unattended", new Uri(services.RootUrl).Port, "Inventory.config"));
                Assert.True(run.ExitCode == 0, run.Output);
                // Progress events can repeat a message, so duplicates are dropped and order is
                // compared by first occurrence.
                var progress = run.Output.Split('\n').Where(l => l.StartsWith("progress=")).Distinct().ToList();
                Assert.True(progress.IndexOf("progress=Database configuration") < progress.IndexOf("progress=Configure Inventory..."), run.Output);
                Assert.Contains("progress=Restarting IIS", progress);
                // The configuration reached the stub as a Configured call that ends in its full
                // path.
                Assert.Contains(services.Calls, c => c.StartsWith("Configured ") && c.EndsWith("Inventory.config"));
            }
        }

        [Fact]
        public void AProductConfigurationFailingOnTheServerStopsTheRun()
        {
            var run = Sandbox();
            File.WriteAllText(Path.Combine(run.Dir, "Broken.config"), "<config />");
            using (var services = new WebServices(run))
            {
                // Runs in Silent mode with the allowed task flags narrowed from 16 | 4 | 1 to 4
                // alone, against a configuration holding only an empty root element.
                RunProgram(run, string.Format(ConfigureNSRun, "Silent", new Uri(services.RootUrl).Port, "Broken.config").Replace("16 | 4 | 1", "4"));
                Assert.True(run.ExitCode == 0, run.Output);
                // The failure surfaces through ConfigureFailedEvent, and the run stops before
                // services are restarted.
                Assert.Contains("failed=Configuration failed", run.Output);
                Assert.DoesNotContain("progress=Restarting services", run.Output);
                // Three attempts: the first and its two retries.
                Assert.Equal(3, services.Calls.Count(c => c.StartsWith("ProductConfigurationWebService.ConfigureProduct")));
            }
        }

        [Fact]
        public void ServicesManagerStopsAndStartsTheInstalledServicesAndSkipsTheOthers()
        {
            var run = Sandbox();
            // Writes services\aexsvc holding Running. The asserts expect AeXSvc to count as
            // installed and running because of this file, and W3SVC, which has no such file, to
            // count as absent.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.Dir, "services")).FullName, "aexsvc"), "Running");
            RunProgram(run, @"
        var watch = System.Diagnostics.Stopwatch.StartNew();
        ServicesManager.StopITMSServices();
        Console.WriteLine(""stopped="" + ServicesManager.IsServiceRunning(ServicesManager.Service.AeXSvc));
        ServicesManager.StartITMSServices();
        Console.WriteLine(""running="" + ServicesManager.IsServiceRunning(ServicesManager.Service.AeXSvc) + ""|"" + ServicesManager.ServiceExists(ServicesManager.Service.W3SVC));
        Console.WriteLine(""quick="" + (watch.Elapsed.TotalSeconds < 20));");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("stopped=False", run.Output);
            // StopITMSServices left AeXSvc stopped, StartITMSServices ran it again, and W3SVC is
            // reported as not existing.
            Assert.Contains("running=True|False", run.Output);
            // Every stop and start, including those for services that are not installed, finishes
            // within 20 seconds.
            Assert.Contains("quick=True", run.Output);
        }
    }
}
