/*
 * Compiles a throwaway console program, Probe.exe, against the installer's assemblies in a fresh
 * sandbox, runs it and checks the lines it prints. RunProgram copies the installer binaries and
 * builds a small PresentationFramework.dll from a stub source for the probe to reference. It then
 * wraps each test's body in Main, beside helpers for secure strings, relative dates and the sample
 * product. Both tests build licence XML with dates relative to today, so their outcomes do not
 * depend on the day they run.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationLicensing
{
    /// <summary>
    /// The installer's licensing model over licence files read by the NS platform stand-in, driven by
    /// a small program built against LorneNia.exe and run in a sandbox of its own.
    /// </summary>
    public partial class LicensingTests
    {
        /// <summary>
        /// Licence GUID under which every licence XML here is issued, and the one the probe's Asset
        /// helper looks for in the sample listing.
        /// </summary>
        private const string AssetLicence = "a1cd8e08-18e1-4b50-bb7d-45a602c65f27";

        /// <summary>
        /// A LorneNia.exe in the test binaries folder marks that folder as holding the installer;
        /// otherwise the installer's own build output is used.
        /// </summary>
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe"))
                ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        /// <summary>Builds <paramref name="body"/> into Main of a program beside the installer's assemblies and runs it.</summary>
        private static ProcessRun RunProgram(string body, Action<ProcessRun> setUp = null)
        {
            var run = new ProcessRun();
            // setUp runs before the copy and the copy overwrites, so an installer binary replaces
            // any file of the same name that setUp placed.
            setUp?.Invoke(run);
            foreach (var file in Directory.GetFiles(InstallerBin).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(file, Path.Combine(run.Dir, Path.GetFileName(file)), true);
            // The probe references this locally built PresentationFramework.dll instead of the
            // framework's own assembly.
            new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(run.Dir, "PresentationFramework.dll") },
                Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs"));
            // In this verbatim string a doubled quote is one quote in the probe source. Asset
            // returns the first sample-listing product that carries the AssetLicence GUID, and
            // Day(n) formats today plus n days as yyyy-MM-dd; for example, Day(-30) is thirty days
            // back.
            var source = @"
using System; using System.IO; using System.Linq; using System.Reflection; using System.Security; using System.Xml; using System.Xml.Linq;
using Alvovio.Installation; using Alvovio.Installation.Model; using Brareza.NS.Licensing;
class Program
{
    static SecureString Secure(string s) { var x = new SecureString(); foreach (var c in s) x.AppendChar(c); return x; }
    static string Day(int days) { return DateTime.Today.AddDays(days).ToString(""yyyy-MM-dd""); }
    static Alvovio.Installation.Xml.Product Asset()
    {
        var listing = Alvovio.Installation.Xml.ProductListing.Load(@""" + Path.Combine(InstallerBin, "SampleListing", "alvovio_sample.pl.xml") + @""");
        return listing.Products.Values.First(p => p.Licenses.Any(l => l.LicenseGuid == new Guid(""" + AssetLicence + @""")));
    }
    static void Main()
    {
" + body + @"
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.Xml.Linq.dll", "System.Windows.Forms.dll" }
                .Concat(new[] { "LorneNia.exe", "Brareza.NS.dll", "Alvovio.Installation.Xml.dll", "PresentationFramework.dll" }.Select(d => Path.Combine(run.Dir, d))).ToArray());
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            // Compile errors become the assertion message, one per line.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            // A non-zero exit, such as an unhandled exception in the probe, fails here with the
            // probe's output as the message.
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        [Fact]
        public void AupLicenceCoversOnlyProductsReleasedBeforeItsAupDate()
        {
            // A platform released 30 days ago; AUP dates before it, after it but passed, and to come.
            var run = RunProgram(@"
        foreach (var aup in new[] { -60, -10, 365 })
        {
            var grants = LicenseUtil.GetLicenses(""<license guid='" + AssetLicence + @"' name='Asset' type='Aup' issued='"" + Day(-400) + ""' aup='"" + Day(aup) + ""'><instance id='A"" + aup + ""' serial='S"" + aup + ""' count='10' /></license>"");
            var license = new ProductLicense(Asset(), new License(grants[0].LicenseGuid, grants), DateTime.Today.AddDays(-30).ToUniversalTime());
            Console.WriteLine(""aup"" + aup + ""="" + license.AllowProductUpgrade + ""|"" + license.Expired + ""|"" + license.Status + ""|"" + license.Count);
        }");
            // The release is 30 days back. An AUP date 60 days back predates it, so there is no
            // upgrade right and the licence is expired. An AUP date 10 days back still follows the
            // release, so the upgrade is allowed although the licence has expired. An AUP date a
            // year ahead leaves the licence enabled. The count is the instance's 10 in each case.
            Assert.Contains("aup-60=False|True|Expired|10", run.Output);
            Assert.Contains("aup-10=True|True|Expired|10", run.Output);
            Assert.Contains("aup365=True|False|Enabled|10", run.Output);
        }

        [Fact]
        public void SeatsInUseFillTheLongestLastingGrantsAndSkipEndedOnes()
        {
            // 7 computers over grants of 5: the grant ending last takes 5, the next 2, the ended one none.
            var run = RunProgram(@"
        var grants = LicenseUtil.GetLicenses(""<license guid='" + AssetLicence + @"' name='Asset' type='Normal' count='5'>"" +
            ""<instance id='G1' serial='S1' issued='"" + Day(-300) + ""' expires='"" + Day(100) + ""' />"" +
            ""<instance id='G2' serial='S2' issued='"" + Day(-200) + ""' expires='"" + Day(400) + ""' />"" +
            ""<instance id='G3' serial='S3' issued='"" + Day(-100) + ""' expires='"" + Day(-5) + ""' /></license>"");
        var node = new XmlDocument();
        node.LoadXml(""<productLicenseInfo productGuid='"" + Asset().ProductGuid + ""' licensingPolicyGuid='"" + Asset().ProductGuid + ""' licenseGuid='" + AssetLicence + @"' type='Normal' issuedCount='15' inUseCount='7' />"");
        var info = LicensingPolicy.ProductLicenseInfo.DeserializeFromXml(node.DocumentElement, g => new License(g, grants));
        var license = new ProductLicense(Asset(), info, DateTime.MinValue);
        Console.WriteLine(""seats="" + string.Join("","", license.LicenseInstances.Select(i => i.InstanceId + "":"" + i.InUse)) + ""|"" + license.InUse);");
            // G2 ends in 400 days and G1 in 100, so the 7 seats in use fill G2 to its count of 5
            // and put the remaining 2 on G1. G3 ended 5 days ago and gets none, and the total
            // stays 7.
            Assert.Contains("seats=G1:2,G2:5,G3:0|7", run.Output);
        }
    }
}
