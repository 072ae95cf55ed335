using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.ReadinessCheck
{
    /// <summary>
    /// The wizard's readiness check pass (ReadinessCheckManager) over the sample listing's two text
    /// (unencrypted) checks, in a program built against LorneNia.exe and run in a sandbox of its own.
    /// </summary>
    public class ReadinessCheckManagerTests
    {
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        private static string SampleListing => Path.Combine(ProcessRun.RepoDir, "005_AlvovioInstallationXml", "SampleListing");

        /// <summary>
        /// Neither sample check's digest is on the allowlist: without AllowTextChecks both are refused
        /// (no result), with it both run.
        /// </summary>
        [Fact]
        public void TextChecksRunOnlyWhenTheRegistryAllowsThem()
        {
            var run = new ProcessRun();
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)));
            new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(run.Dir, "PresentationFramework.dll") },
                Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs"));
            var source = @"
using System; using System.IO; using System.Linq; using System.Reflection; using Microsoft.Win32;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.Context.WizardProcess;
class Program
{
    static void Main()
    {
        string dir = Directory.GetCurrentDirectory();
        SimRegistry.SetSimSetting(SimSetting.InstallDir, dir + ""/sim/"");
        SimRegistry.SetSimSetting(SimSetting.DefaultPlSource, @""" + Path.Combine(SampleListing, "alvovio_sample.pl.xml") + @""");
        new SimRegistry().InitializeSettings();
        var pli = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        pli.IgnoreSignatureCheck = 1;
        SimRegistry.SimProductListings.SetItem(""0"", pli);
        var context = SimApplicationContext.Current;
        context.InteractivityMode = InteractivityMode.Unattended;
        context.Initialize();
        ((System.Collections.IDictionary)typeof(SimContext).GetProperty(""Properties"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context, null))
            [""console_events""] = Activator.CreateInstance(typeof(SimApplicationContext).Assembly.GetType(""Alvovio.Installation.Automation.ConsoleEvents""), true);
        SimWizardContext.CreateContext(WizardMode.Install);
        var plm = context.ProductListingManager;
        SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(plm.GetProduct(new Guid(""a0c2faf7-ee6d-48d5-87e9-990f0b5f69c0"")));
        SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(plm.GetProduct(new Guid(""8c019aee-df4a-4221-ad8e-e7bbbbacf12d"")));
        var checks = SimWizardContext.Current.ReadinessCheckManager;
        checks.PerformInstallReadinessCheck();
        Console.WriteLine(""refused="" + checks.Results.Count + ""|"" + checks.InstallationAllowed);
        Registry.SetValue(@""HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\InstallReadinessCheck"", ""AllowTextChecks"", 1);
        checks.PerformInstallReadinessCheck();
        Console.WriteLine(""allowed="" + string.Join("","", checks.Results.Select(r => r.Name).OrderBy(n => n)));
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll" }
                .Concat(new[] { "LorneNia.exe", "Alvovio.Installation.Xml.dll", "AIM_InstallReadinessCheck.dll" }.Select(d => Path.Combine(run.Dir, d))).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");

            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("refused=0|True", run.Output);
            Assert.Contains("allowed=FreeDiskSpace,InstallerLogFolder", run.Output);
        }
    }
}
