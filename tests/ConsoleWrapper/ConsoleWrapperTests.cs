/*
 * Runs the console wrapper executable in a fresh sandbox folder, beside a console compiled at test
 * time from ChildSource, and checks what the wrapper relays. Each test sets the LaunchAppCmd
 * registry value to a console name, or leaves it unset, then runs the wrapper and asserts on its
 * output and exit code. The child echoes its arguments on both streams, so the output shows which
 * arguments reached it and how many times it ran.
 */
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.ConsoleWrapper
{
    public class ConsoleWrapperTests
    {
        /// <summary>
        /// Tests set LaunchAppCmd under this key, and the child reads and writes ProductVersion
        /// under the same path in LocalMachine.
        /// </summary>
        private const string AimKey = @"SOFTWARE\Brareza\AIM";
        private const string WrapperName = "AlvovioInstallationAutomationCon.exe";

        // The console the wrapper launches: echoes its arguments on both streams; "upgrade" plays a
        // self-upgrade that writes a new ProductVersion and exits 3 once, any other run exits 7.
        private const string ChildSource = @"
using System;
using Microsoft.Win32;
class Child
{
    static int Main(string[] args)
    {
        Console.WriteLine(""0 out "" + string.Join(""|"", args));
        Console.Error.WriteLine(""1 err"");
        if (args.Length > 0 && args[0] == ""upgrade"")
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@""SOFTWARE\Brareza\AIM""))
            {
                if (key.GetValue(""ProductVersion"") != null) return 0;
                key.SetValue(""ProductVersion"", ""8.0.0"");
            }
            return 3;
        }
        return 7;
    }
}";

        /// <summary>A sandbox with the wrapper and the child, named <paramref name="childFile"/>, beside it.</summary>
        private static ProcessRun Sandbox(string childFile)
        {
            var run = new ProcessRun();
            File.Copy(Path.Combine(ProcessRun.BinDir, WrapperName), Path.Combine(run.Dir, WrapperName));
            // GenerateExecutable builds an executable even when childFile ends in .dll, so the
            // cases differ only by file name.
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, childFile) };
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, ChildSource);
            // Joining the compiler errors into the message makes a failed build report its errors
            // instead of failing later on a missing file.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            return run;
        }

        [Fact]
        public void RelaysTheConsolesOutputAndExitCode()
        {
            var run = Sandbox("Console.exe");
            run.SetRegistryValue(AimKey, "LaunchAppCmd", "Console.exe");

            run.Run(Path.Combine(run.Dir, WrapperName), "install \"two words\"");

            // The child exits 7 on any run that is not "upgrade", so this shows the wrapper
            // returns the child's exit code.
            Assert.Equal(7, run.ExitCode);
            Assert.Contains("[Launching '" + Path.Combine(run.Dir, "Console.exe") + "']", run.Output);
            // The quoted "two words" has to reach the child as one argument, which the child joins
            // with "|" to give install|two words.
            Assert.Contains("0 out install|two words", run.Output);
            Assert.Contains("1 err", run.Output);
            Assert.Contains("Process exiting in 10 sec", run.Output);
        }

        [Fact]
        public void FindsTheConsoleUnderEachFileNameItMayHave()
        {
            // The last one is started from another folder: the names are looked for beside the wrapper.
            var runs = new[] { ("Sim.dll", false), ("Sim.exe", false), ("Sim.dll.exe", false), ("Sim.exe", true) }.Select(c =>
            {
                var (file, elsewhere) = c;
                var run = Sandbox(file);
                // LaunchAppCmd names the other extension on purpose. For example, the registry
                // says Sim.dll but only Sim.dll.exe exists, and the launch line must still name
                // Sim.dll.exe.
                run.SetRegistryValue(AimKey, "LaunchAppCmd", file == "Sim.dll" ? "Sim.exe" : "Sim.dll");
                // Every case is started before any is waited on. The last case passes run.Temp so
                // that it starts from another folder.
                return (file, run, process: run.Start(Path.Combine(run.Dir, WrapperName), "x", elsewhere ? run.Temp : null));
            }).ToList();

            foreach (var (file, run, process) in runs)
            {
                run.Wait(process);
                Assert.Contains("[Launching '" + Path.Combine(run.Dir, file) + "']", run.Output);
                Assert.Equal(7, run.ExitCode);
            }
        }

        [Fact]
        public void MissingConsoleEndsWithFailure()
        {
            var run = Sandbox("Other.exe");
            run.SetRegistryValue(AimKey, "LaunchAppCmd", "Absent.dll");

            run.Run(Path.Combine(run.Dir, WrapperName), "");

            // With no matching file in the sandbox, the wrapper must end with exit code 1 and its
            // failure text.
            Assert.Equal(1, run.ExitCode);
            Assert.Contains("Application terminated.  Failed to properly execute process", run.Output);
        }

        [Fact]
        public void RelaunchesTheDefaultConsoleAfterItsUpgrade()
        {
            // No LaunchAppCmd is set, so the wrapper has to fall back to its default console name.
            var run = Sandbox("SimConsole.exe");

            run.Run(Path.Combine(run.Dir, WrapperName), "upgrade");

            Assert.Contains("LorneNia is currently upgrading", run.Output);
            Assert.Contains("SIM will now re-launch", run.Output);
            // Two echo lines mean the child ran twice. The first run writes ProductVersion and
            // exits 3, and the relaunch finds that value and exits 0, which becomes the wrapper's
            // exit code.
            Assert.Equal(2, run.Output.Split('\n').Count(l => l.StartsWith("0 out upgrade")));
            Assert.Equal(0, run.ExitCode);
        }
    }
}
