/*
 * Runs the Uninstaller executable end to end through ProcessRun and checks what it leaves behind.
 * Each test sets up fake uninstall registry entries and an install directory, writes an XML
 * product list, and runs the executable quietly. It then checks the registry keys, the directories
 * and the dated log. The product codes in Config must match the keys that Registered creates.
 */
using System;
using System.IO;
using Xunit;

namespace Alvovio.Tests.Uninstaller
{
    public class UninstallerTests
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
        private static readonly string Exe = Path.Combine(ProcessRun.BinDir, "Uninstaller.exe");

        private static ProcessRun Registered(out string installDir)
        {
            var run = new ProcessRun();
            // installDir is the TaskServer folder, the parent of bin, so the directory check
            // covers the whole tree, including the dll written next.
            installDir = Directory.CreateDirectory(Path.Combine(run.Dir, "TaskServer", "bin")).Parent.FullName;
            File.WriteAllText(Path.Combine(installDir, "bin", "a.dll"), "x");
            run.SetRegistryValue(UninstallKey + "{AAAA-1111}", "InstallLocation", installDir);
            run.SetRegistryValue(UninstallKey + "{BBBB-2222}", "DisplayName", "Old Agent");
            return run;
        }

        /// <summary>
        /// By default the package entry has both a product code and a name. The CCCC entry has no
        /// registry key, so it must never reach the log. The doubled braces in the interpolated
        /// part produce single braces.
        /// </summary>
        private static string Config(string packageAttributes = "msiProductCode=\"{AAAA-1111}\" name=\"Task Server\"") =>
            "<files><deprecatedFiles><msiFile msiProductCode=\"{BBBB-2222}\" name=\"Old Agent\"/></deprecatedFiles>" +
            $"<packageFiles><msiFile {packageAttributes}/><msiFile msiProductCode=\"{{CCCC-3333}}\" name=\"Absent\"/></packageFiles>" +
            "<NSCAPFiles/></files>";

        /// <summary>
        /// The log file is named TSU plus today's date as eight digits, and it sits in the run's
        /// Temp folder.
        /// </summary>
        private static string Log(ProcessRun run) =>
            File.ReadAllText(Path.Combine(run.Temp, "TSU" + DateTime.Now.ToString("yyyyMMdd") + ".log"));

        [Fact]
        public void QuietRunUninstallsConfiguredProductsAndCleansUp()
        {
            var run = Registered(out var installDir);
            var config = Path.Combine(run.Dir, "products.xml");
            File.WriteAllText(config, Config());

            // The -f flag is joined to the path with no space between them.
            Assert.Equal(0, run.Run(Exe, "-q -f" + config).ExitCode);

            Assert.False(run.RegistryKeyExists(UninstallKey + "{AAAA-1111}"));
            Assert.False(run.RegistryKeyExists(UninstallKey + "{BBBB-2222}"));
            Assert.False(Directory.Exists(installDir));
            var log = Log(run);
            Assert.Contains("MSI uninstalled: Task Server, {AAAA-1111}", log);
            Assert.Contains("MSI uninstalled: Old Agent, {BBBB-2222}", log);
            Assert.Contains("Cleaning up directory: " + installDir, log);
            Assert.DoesNotContain("CCCC", log);

            // a second run finds nothing left to remove and appends to the same day's log
            run.Run(Exe, "-q -f" + config);
            // Substring drops the first run's text, leaving only the lines the second run
            // appended.
            var second = Log(run).Substring(log.Length);
            Assert.Contains("Loading configuration file", second);
            Assert.DoesNotContain("MSI uninstalled", second);
        }

        [Fact]
        public void BareConfigNameIsResolvedBesideTheExecutable()
        {
            var run = Registered(out var installDir);
            var exeDir = Directory.CreateDirectory(Path.Combine(run.Dir, "program")).FullName;
            File.Copy(Exe, Path.Combine(exeDir, "Uninstaller.exe"));
            File.WriteAllText(Path.Combine(exeDir, "ConfigFull.xml"), Config());

            // Without -f, the executable falls back to ConfigFull.xml in its own directory.
            run.Run(Path.Combine(exeDir, "Uninstaller.exe"), "-q", run.Temp);

            Assert.Contains("Loading configuration file: " + Path.Combine(exeDir, "ConfigFull.xml"), Log(run));
            Assert.False(run.RegistryKeyExists(UninstallKey + "{AAAA-1111}"));
        }

        [Fact]
        public void NodeMissingAnAttributeEndsTheRunBeforeAnyUninstall()
        {
            var run = Registered(out var installDir);
            var config = Path.Combine(run.Dir, "products.xml");
            // This package node lacks msiProductCode. The test expects a NullReferenceException
            // and no removal at all, not even of the deprecated BBBB entry.
            File.WriteAllText(config, Config("name=\"Task Server\""));

            run.Run(Exe, "-q -f" + config);

            var log = Log(run);
            Assert.Contains("Error: System.NullReferenceException", log);
            Assert.DoesNotContain("MSI uninstalled", log);
            Assert.True(run.RegistryKeyExists(UninstallKey + "{BBBB-2222}"));
            Assert.True(Directory.Exists(installDir));
        }
    }
}
