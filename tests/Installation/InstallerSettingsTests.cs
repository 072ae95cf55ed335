/*
 * Checks the installer's registry settings, repository credentials and log. Each test compiles a
 * snippet into Main of Probe.exe, built against LorneNia.exe and its libraries, and runs it in a
 * ProcessRun sandbox. The probe prints the values it reads as key=value lines on standard output.
 * The test then asserts on those lines and, where storage matters, on the sandbox's registry files
 * or log file.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.Installation
{
    /// <summary>
    /// The installer's registry settings and log, driven by a small program built against LorneNia.exe
    /// and run in a sandbox of its own (Mono's file registry in MONO_REGISTRY_PATH, TEMP).
    /// </summary>
    public class InstallerSettingsTests
    {
        /// <summary>
        /// The test output folder is used when LorneNia.exe was copied there; otherwise the
        /// installer project's own Debug net48 output.
        /// </summary>
        private static string InstallerBin
        {
            get
            {
                if (File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")))
                    return ProcessRun.BinDir;
                return Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");
            }
        }

        /// <summary>Builds <paramref name="body"/> into Main of a program beside the installer's assemblies and runs it.</summary>
        private static ProcessRun RunProgram(string body)
        {
            var run = new ProcessRun();
            // LorneNia.exe and every DLL beside it are copied next to Probe.exe, so the probe
            // loads them from its own folder.
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)));
            // Secure builds a SecureString from text, and Plain reads one back through
            // NetworkCredential.Password, so snippets can print passwords for comparison.
            var source = @"
using System; using System.Collections; using System.IO; using System.Linq; using System.Security;
using Alvovio.Installation; using Alvovio.Installation.Logging;
class Program
{
    static SecureString Secure(string s) { var x = new SecureString(); foreach (var c in s) x.AppendChar(c); return x; }
    static string Plain(SecureString s) { return new System.Net.NetworkCredential("""", s).Password; }
    static void Main()
    {
" + body + @"
    }
}";
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            // Only these assemblies are referenced, so a snippet can use only their types and the
            // namespaces imported in the template.
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", Path.Combine(run.Dir, "LorneNia.exe"), Path.Combine(run.Dir, "Brareza.Common.dll") });
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            // A snippet that does not compile fails here, with the compiler errors in the message.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
            // An exception thrown in Main gives a nonzero exit code, and its text in Output
            // becomes the failure message.
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        [Fact]
        public void ProductListingsAreAddedReadAndReplacedThroughSimRegistry()
        {
            // Reads the default listing "0", adds one, reads it back, then replaces its source and
            // clears its password through SetItem under the same key.
            var run = RunProgram(@"
        new SimRegistry().InitializeSettings();
        var first = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(""0"");
        Console.WriteLine(""default="" + first.Name + ""|"" + first.RefreshInterval);
        string key = SimRegistry.SimProductListings.AddItem(new ProductListingInfo { Name = ""lab.pl.xml"", Source = ""http://127.0.0.1/lab.pl.xml"", Username = ""lab\\builder"", Password = Secure(""s3cret-pw"") });
        var added = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(key);
        Console.WriteLine(""added="" + key + ""|"" + added.Source + ""|"" + added.Username + ""|"" + Plain(added.Password));
        added.Source = ""http://127.0.0.1/other.pl.xml"";
        added.Password = null;
        SimRegistry.SimProductListings.SetItem(key, added);
        var replaced = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(key);
        Console.WriteLine(""replaced="" + replaced.Source + ""|"" + (replaced.Password == null) + ""|"" + SimRegistry.SimProductListings.GetAllItems().Count);
        Console.WriteLine(""current="" + SimRegistry.GetSimSetting(SimProductListingsSetting.Current).GetType().Name);");
            // Item "0" must exist right after InitializeSettings, holding the default listing and
            // its interval of 1440.
            Assert.Contains("default=alvovio_v2.pl.xml.zip|1440", run.Output);
            // AddItem returns the next key after the default, "1", and the password comes back as
            // the same text.
            Assert.Contains(@"added=1|http://127.0.0.1/lab.pl.xml|lab\builder|s3cret-pw", run.Output);
            // A null password stays null after SetItem. A count of 2, the default plus one, shows
            // SetItem replaced the item instead of adding another.
            Assert.Contains("replaced=http://127.0.0.1/other.pl.xml|True|2", run.Output);
            Assert.Contains("current=Int32", run.Output);
            // The account is kept protected, never as text, in the registry files.
            var stored = Directory.GetFiles(run.Registry, "*.xml", SearchOption.AllDirectories).Select(File.ReadAllText);
            // Both the password and the user name must be absent from every registry file in the
            // sandbox.
            Assert.DoesNotContain(stored, text => text.Contains("s3cret-pw") || text.Contains("builder"));
        }

        [Fact]
        public void RepositoryCredentialsAreKeptOncePerHost()
        {
            // Two saves name the same host repo.lab with different paths; the third names another
            // host.
            var run = RunProgram(@"
        new RepositorySettings(""http://repo.lab/packages/"", ""lab"", ""first"", Secure(""one"")).Save();
        new RepositorySettings(""http://repo.lab/other/"", ""lab"", ""second"", Secure(""two"")).Save();
        new RepositorySettings(""http://mirror.lab/"", ""lab"", ""third"", Secure(""three"")).Save();
        foreach (var entry in RepositorySettings.LoadRepositories())
            Console.WriteLine(""repo="" + entry.Key + ""|"" + entry.Value.UserName + ""|"" + Plain(entry.Value.Password));");
            Assert.Contains("repo=repo.lab|second|two", run.Output);
            Assert.Contains("repo=mirror.lab|third|three", run.Output);
            // Exactly two entries: the second save for repo.lab replaced the first, leaving user
            // "second" and password "two".
            Assert.Equal(2, run.Output.Split('\n').Count(line => line.StartsWith("repo=")));
        }

        [Fact]
        public void ReportsOfTheInstallerAndOfEventLogAreWrittenToTheLogFile()
        {
            // Two reports go through LogActivity directly; then EventLog's logger is pointed at
            // LogActivityEventLog so its report goes to the same file.
            var run = RunProgram(@"
        LogActivity.ReportWarning(""Disk space is low"", ""Download"");
        LogActivity.ReportException(LogActivity.SEVERITY_PROFILE, ""Probe failed"", new InvalidOperationException(""no answer""));
        Brareza.Diagnostics.Logging.EventLog.Logger = new LogActivityEventLog();
        Brareza.Diagnostics.Logging.EventLog.ReportInfo(""Catalog imported"", ""ItemManagement"");
        Console.WriteLine(""log="" + LogActivity.LogFile);");
            // The probe prints the log path after the reports; Substring(4) drops the "log="
            // prefix.
            var logFile = run.Output.Split('\n').Single(line => line.StartsWith("log=")).Substring(4).Trim();
            // The log is created under the sandbox's TEMP, in its "SIM Logs" folder.
            Assert.StartsWith(Path.Combine(run.Temp, "SIM Logs"), logFile);
            var lines = File.ReadAllLines(logFile);
            // Fields are tab-separated: timestamp, severity, a third field checked only against
            // the last line, category, then message.
            var warning = lines[0].Split('\t');
            Assert.True(DateTime.TryParse(warning[0], out _), lines[0]);
            Assert.Equal(new[] { "Warning", "Download", "Disk space is low" }, new[] { warning[1], warning[3], warning[4] });
            // The exception report spans two lines: its header with severity and message, then the
            // exception text.
            Assert.Contains("\tProfile\t", lines[1]);
            Assert.EndsWith("\tProbe failed", lines[1]);
            Assert.Contains("System.InvalidOperationException: no answer", lines[2]);
            // The platform library's EventLog reports land in the same log.
            Assert.EndsWith("\tInformation\t" + warning[2] + "\tItemManagement\tCatalog imported", lines.Last());
        }
    }
}
