/*
 * Tests Utils in two ways: probe programs that run against the installer in a ProcessRun
 * directory, and direct calls in this process. RunProbe copies the installer assemblies and
 * compiles a Main that loads the sample listing into the simulated registry and initializes the
 * application context. It then appends the test's body, runs the program and returns everything it
 * printed. Tests match key=value fragments in that text. The web-site, port and dialog tests need
 * no probe.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alvovio.Installation;
using Alvovio.Installation.InstallClasses.Utils;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationUtils
{
    /// <summary>
    /// The rules of InstallClasses.Utils.Utils: the installed platform's version and point fixes
    /// (a probe program over the sample listing in a sandbox registry), the NS web site port, ports
    /// and dialogs on an STA thread.
    /// </summary>
    public partial class UtilsTests
    {
        /// <summary>
        /// Only the .exe is checked here. When it is absent from the test output folder, the
        /// installer project's Debug net48 build folder is used.
        /// </summary>
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        /// <summary>
        /// Upgrade code written into simulated uninstall keys. The tests expect Utils to treat an
        /// entry carrying it as an installed platform.
        /// </summary>
        private const string PlatformUpgradeCode = "{FF86FB5D-3B82-441A-9594-BD8CEE00CDC3}";

        /// <summary>Runs body as Main of a probe program once the sample listing is loaded.</summary>
        private static string RunProbe(string body)
        {
            var run = new ProcessRun();
            // Copies all DLLs plus the installer executable. File.Copy throws if LorneNia.exe is
            // absent from InstallerBin.
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)), true);
            string listing = Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing", "alvovio_sample.pl.xml");
            // Register writes UpgradeCode and DisplayVersion under an uninstall key named by the
            // product code. The test's body is pasted after context.Initialize, so it can use
            // context, Register and the probe's usings.
            var source = @"
using System; using System.IO; using System.Linq; using Microsoft.Win32;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.InstallClasses.Utils;
class Program
{
    static void Register(string productCode, string upgradeCode, string version)
    {
        using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"" + productCode))
        {
            key.SetValue(""UpgradeCode"", upgradeCode);
            key.SetValue(""DisplayVersion"", version);
        }
    }
    static void Main()
    {
        SimRegistry.SetSimSetting(SimSetting.InstallDir, @""" + Path.Combine(run.Dir, "sim") + @"\"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""" + listing + @""");
        new SimRegistry().InitializeSettings();
        var pl = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pl.IgnoreSignatureCheck = 1;
        SimRegistry.SimProductListings.SetItem(""0"", pl);
        var context = SimApplicationContext.Current;
        context.InteractivityMode = InteractivityMode.Unattended;
        context.Initialize();
" + body + @"
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll" });
            // Only the System, System.Core, installer and Xml assemblies are referenced, so bodies
            // must stay within what these provide.
            options.ReferencedAssemblies.AddRange(new[] { "LorneNia.exe", "Alvovio.Installation.Xml.dll" }.Select(d => Path.Combine(run.Dir, d)).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            // The assertion message is the probe's output, which includes any exception it printed
            // on failing.
            Assert.True(run.ExitCode == 0, run.Output);
            return run.Output;
        }

        [Fact]
        public void InstalledPlatformVersionIsTheRegisteredOneWhenAHigherVersionThanTheListingsIsInstalled()
        {
            // The first line is printed before anything is registered. The platform is then
            // registered at 8.2.0, and SetInstalledProducts(0) runs before the next query. Two
            // point-fix keys are written afterwards, and the report prints each as
            // Solution@yyyy-MM-dd.
            string output = RunProbe(@"
        Console.WriteLine(""none="" + (Utils.GetInstalledPlatformVersion(true) == null));
        Register(""{9D3F0E8A-7B61-4C2E-8F0D-5A1B2C3D4E5F}"", """ + PlatformUpgradeCode + @""", ""8.2.0"");
        context.ProductListingManager.SetInstalledProducts(0);
        Console.WriteLine(""listed="" + (Utils.GetInstalledPlatformVersion(false) == null) + ""|higher="" + Utils.GetInstalledPlatformVersion(true));
        foreach (var pf in new[] { ""8.2.0"", ""8.1.0"" })
            using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\eXpress\Notification Server\PointFixes\PF"" + pf))
            {
                key.SetValue(""Version"", pf);
                key.SetValue(""Solution"", ""Asset "" + pf);
                key.SetValue(""InstallDate"", ""2026-05-01"");
            }
        Console.WriteLine(""pfs="" + string.Join("","", Utils.GetPFInstalledForCurrentVersion().Select(p => p.Solution + ""@"" + p.InstallDate.ToString(""yyyy-MM-dd""))));");
            Assert.Contains("none=True", output);
            // With false the registered platform is not reported. With true it is, as 8.2.0.
            Assert.Contains("listed=True|higher=8.2.0", output);
            // Only the point fix whose version matches the installed 8.2.0 is returned; the 8.1.0
            // key is left out.
            Assert.Contains("pfs=Asset 8.2.0@2026-05-01", output);
        }

        [Fact]
        public void RegistrySettingsAreBackedUpNextToTheLog()
        {
            // Single fails unless exactly one SIM_registry_*.reg file lies in the log file's
            // folder.
            string output = RunProbe(@"
        Utils.RegistrySettingsInitializeAndBackup();
        string backup = Directory.GetFiles(Path.GetDirectoryName(Alvovio.Installation.Logging.LogActivity.LogFile), ""SIM_registry_*.reg"").Single();
        Console.WriteLine(""backup="" + File.ReadAllText(backup).Contains(@""[HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\AIM]""));");
            Assert.Contains("backup=True", output);
        }

        [Fact]
        public void WebSiteSettingsFollowTheSitesHttpsPortOnlyWhenTheyUseSsl()
        {
            // The file is uniquely named in the temp folder. Its site has an http binding on 80
            // and an https binding on 8443.
            string config = Path.Combine(Path.GetTempPath(), "alvovio-iis-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<configuration><system.applicationHost><sites><site name=\"NS Site\" id=\"1\"><bindings>" +
                "<binding protocol=\"http\" bindingInformation=\"*:80:\" /><binding protocol=\"https\" bindingInformation=\"*:8443:\" />" +
                "</bindings></site></sites></system.applicationHost></configuration>");
            // Utils reads the site bindings from the file this variable names.
            Environment.SetEnvironmentVariable("ALVOVIO_IIS_CONFIG", config);
            try
            {
                var plain = new NsConfigureParameters { NsWebSite = "NS Site", NsWebSitePort = 80 };
                // Without SSL nothing is updated: the call returns false and the port stays 80.
                Assert.False(Utils.UpdateAlvovioWebSiteSettings(plain));
                Assert.Equal(80, plain.NsWebSitePort);

                var ssl = new NsConfigureParameters { NsWebSite = "NS Site", NsWebSiteSSL = true, NsWebSitePort = 443 };
                Assert.True(Utils.UpdateAlvovioWebSiteSettings(ssl));
                // With SSL the port is taken from the https binding, 443 becomes 8443, and the
                // call returns true.
                Assert.Equal(8443, ssl.NsWebSitePort);
                // A second call finds the port already matching and reports no change.
                Assert.False(Utils.UpdateAlvovioWebSiteSettings(ssl));
            }
            finally
            {
                // Cleared and deleted in finally so later tests never see this configuration.
                Environment.SetEnvironmentVariable("ALVOVIO_IIS_CONFIG", null);
                File.Delete(config);
            }
        }

        [Fact]
        public void APortSomeoneListensOnIsNotAvailable()
        {
            // Port 0 lets the operating system pick a free port, read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Any, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Assert.False(Utils.CheckPortAvailabilityStatus(port));
            listener.Stop();
            // After Stop the same port is reported free again.
            Assert.True(Utils.CheckPortAvailabilityStatus(port));
        }

        [Fact]
        public void DialogRunsOnAnStaThreadAndItsExceptionReachesTheCaller()
        {
            ApartmentState state = ApartmentState.Unknown;
            Exception error = null;
            // The calls run on a thread started as MTA. That way a captured state of STA can only
            // come from the thread LaunchDialogInSTA runs the action on.
            var caller = new Thread(() =>
            {
                Utils.LaunchDialogInSTA(() => state = Thread.CurrentThread.GetApartmentState());
                try
                {
                    Utils.LaunchDialogInSTA(() => { throw new InvalidOperationException("closed"); });
                }
                catch (Exception ex)
                {
                    // Catching here shows the action's exception reaches the caller, and the later
                    // assertion checks it keeps its type.
                    error = ex;
                }
            });
            caller.SetApartmentState(ApartmentState.MTA);
            caller.Start();
            // Join before asserting, so both captured variables are written.
            caller.Join();
            Assert.Equal(ApartmentState.STA, state);
            Assert.IsType<InvalidOperationException>(error);
        }
    }
}
