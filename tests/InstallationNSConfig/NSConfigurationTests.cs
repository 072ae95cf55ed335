/*
 * Each test builds a sandbox with Sandbox, then passes RunProgram a snippet that becomes Main of
 * Probe.exe. The probe is compiled against LorneNia.exe and a few installer libraries and run
 * inside that sandbox. It reaches internal types through Make, Set and Call, runs tasks
 * synchronously through RunTask and prints key=value lines that the tests search the output for.
 * Sandbox only records an address for the reflection proxy and starts nothing there itself. Log
 * gathers the log files the run left in the sandbox temp folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.CSharp;
using Xunit;

namespace Alvovio.Tests.InstallationNSConfig
{
    /// <summary>
    /// The NS configuration tasks run by a small program built against LorneNia.exe in a sandbox of its own, against
    /// the stand-ins: the NS configuration web services (stubs/NSConfigurationServer), the reflection proxy server
    /// (stubs/ReflectionProxyServer) and IIS (stubs/Microsoft.Web.Administration).
    /// </summary>
    public partial class NSConfigurationTests
    {
        private static string InstallerBin =>
            File.Exists(Path.Combine(ProcessRun.BinDir, "LorneNia.exe")) ? ProcessRun.BinDir
                : Path.Combine(ProcessRun.RepoDir, "008_AlvovioInstallation", "bin", "Debug", "net48");

        /// <summary>
        /// The copy in the test binaries folder wins; the stub project's build output is the
        /// fallback.
        /// </summary>
        private static string StandIn(string project, string exe)
        {
            var path = Path.Combine(ProcessRun.BinDir, exe);
            return File.Exists(path) ? path : Path.Combine(ProcessRun.RepoDir, "stubs", project, "bin", "Debug", "net48", exe);
        }

        /// <summary>
        /// Asks the OS for an unused loopback port, then releases it for whichever process binds it
        /// next.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A sandbox holding the installer's assemblies, the reflection proxy server and an IIS configuration.</summary>
        private static ProcessRun Sandbox()
        {
            var run = new ProcessRun();
            // The sandbox folder is new, so File.Copy needs no overwrite; only .dll files and
            // LorneNia.exe are taken from the installer folder.
            foreach (var dll in Directory.GetFiles(InstallerBin, "*.dll").Append(Path.Combine(InstallerBin, "LorneNia.exe")))
                File.Copy(dll, Path.Combine(run.Dir, Path.GetFileName(dll)));
            File.Copy(StandIn("ReflectionProxyServer", "ReflectionProxy.exe"), Path.Combine(run.Dir, "ReflectionProxy.exe"));
            new CSharpCodeProvider().CompileAssemblyFromFile(new CompilerParameters { OutputAssembly = Path.Combine(run.Dir, "PresentationFramework.dll") },
                Path.Combine(ProcessRun.RepoDir, "stubs", "PresentationFramework", "Window.cs"));
            // The port is free at this moment, and the address is saved as the
            // ReflectionProxyAddress registry value through the sandbox run.
            run.SetRegistryValue(@"SOFTWARE\Brareza\Aim", "ReflectionProxyAddress", "http://127.0.0.1:" + FreePort() + "/ReflectionProxy");
            // Tests that need IIS point ALVOVIO_IIS_CONFIG at this file from inside the probe; SMP
            // Server AppPool starts out stopped here.
            File.WriteAllText(Path.Combine(run.Dir, "applicationHost.config"),
                "<configuration><system.applicationHost><applicationPools>" +
                "<add name=\"SMP Server AppPool\" state=\"Stopped\" /><add name=\"Classic .NET AppPool\" state=\"Started\" />" +
                "</applicationPools></system.applicationHost></configuration>");
            return run;
        }

        /// <summary>Builds <paramref name="body"/> into Main of a program in the sandbox and runs it there.</summary>
        private static ProcessRun RunProgram(ProcessRun run, string body)
        {
            // Make creates a LorneNia type by name, public or not, with constructor arguments. Set
            // and Call reach non-public properties and methods by name. CreateWizardContext stores
            // a ConsoleEvents object under console_events in the application context's non-public
            // Properties before it creates the wizard context.
            var source = @"
using System; using System.IO; using System.Linq; using System.Security; using System.Threading;
using Alvovio.Installation; using Alvovio.Installation.Context; using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.NSConfiguration; using Alvovio.Installation.NSConfiguration.Tasks;
class Program
{
    static SecureString Secure(string s) { var x = new SecureString(); foreach (var c in s) x.AppendChar(c); return x; }
    static object Make(string type, params object[] args) { return Activator.CreateInstance(Type.GetType(type + "", LorneNia""), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null); }
    static void Set(object target, string name, object value) { var p = target.GetType().GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic); p.SetValue(target, value, null); }
    static object Call(object target, string name, params object[] args) { return target.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(target, args); }
    static void CreateWizardContext(WizardMode mode)
    {
        ((System.Collections.IDictionary)typeof(SimContext).GetProperty(""Properties"", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(SimApplicationContext.Current, null))
            [""console_events""] = Make(""Alvovio.Installation.Automation.ConsoleEvents"");
        SimWizardContext.CreateContext(mode);
    }
    static Exception RunTask(ITask task)
    {
        var done = new ManualResetEvent(false); Exception error = null;
        task.StatusChanged += (s, e) => Console.WriteLine(""status="" + e.Progress + ""|"" + e.Message);
        task.Completed += (s, e) => { error = e.Exception; done.Set(); };
        task.Start();
        if (!done.WaitOne(120000)) throw new TimeoutException(task.TaskDescription);
        return error;
    }
    static void Main()
    {
" + body + @"
    }
}";
            // RunTask above prints each StatusChanged event as status=progress|message and waits
            // up to 120000 ms, two minutes, for Completed. It returns the task's exception, or
            // null on success; a task that never completes throws TimeoutException with its
            // description.
            var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(run.Dir, "Probe.exe") };
            // References resolve to the sandbox copies, so the probe compiles against the same
            // installer assemblies it runs beside.
            options.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll", "System.ServiceModel.dll", "System.Web.Services.dll",
                Path.Combine(run.Dir, "LorneNia.exe"), Path.Combine(run.Dir, "AIM_InstallReadinessCheck.dll"), Path.Combine(run.Dir, "Brareza.Common.dll") });
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            // The exit code is not checked here; each test asserts it, using the output as the
            // message.
            return run.Run(Path.Combine(run.Dir, "Probe.exe"), "");
        }

        /// <summary>
        /// Concatenates every file under SIM Logs in the run's temp folder, with a newline between
        /// files.
        /// </summary>
        private static string Log(ProcessRun run) =>
            string.Join("\n", Directory.GetFiles(Path.Combine(run.Temp, "SIM Logs")).Select(File.ReadAllText));

        [Fact]
        public void EnsureAppPoolTaskStartsTheStoppedSmpPoolThroughIIS()
        {
            var run = Sandbox();
            // The variable is set inside the probe process, pointing the IIS layer at the
            // sandbox's applicationHost.config, where SMP Server AppPool starts out stopped.
            RunProgram(run, @"
        Environment.SetEnvironmentVariable(""ALVOVIO_IIS_CONFIG"", Path.GetFullPath(""applicationHost.config""));
        var task = (ITask)Make(""Alvovio.Installation.NSConfiguration.Tasks.EnsureleAppPoolTask"");
        Exception error = RunTask(task);
        Console.WriteLine(""error="" + (error == null ? ""none"" : error.Message));
        Console.WriteLine(""state="" + AIM_InstallReadinessCheck.IrcIISManagement.GetAppPoolState(""SMP Server AppPool""));");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("error=none", run.Output);
            Assert.Contains("state=Started", run.Output);
            // The start message is looked for in the log files gathered by Log, not in the probe
            // output.
            Assert.Contains("Starting SMP Server AppPool...", Log(run));
        }

        [Fact]
        public void ReflectionProxyStartsItsServerWhoseStoreKeepsTheCoreSettingsUntilStopped()
        {
            var run = Sandbox();
            // DbServer is first set to sql01, then ConfigureDatabase overwrites it with sql02. A
            // call with no credential and empty names is expected to throw, and its message is
            // printed.
            RunProgram(run, @"
        Alvovio.Installation.ReflectionProxy.Instance.SetCoreSettingString(""DbServer"", ""sql01"");
        Alvovio.Installation.ReflectionProxy.Instance.ConfigureDatabase(new Brareza.NS.Installation.InstallationCredential { Domain = ""LAB"", UserName = ""sa-ns"", Password = ""pw"" }, ""sql02"", ""Symantec_CMDB"", 600);
        try { Alvovio.Installation.ReflectionProxy.Instance.ConfigureDatabase(null, """", """", 600); } catch (Exception ex) { Console.WriteLine(""refused="" + ex.Message); }
        Alvovio.Installation.ReflectionProxy.StopServer();
        var address = new Uri((string)Microsoft.Win32.Registry.GetValue(@""HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim"", ""ReflectionProxyAddress"", null));
        try { new System.Net.Sockets.TcpClient(""127.0.0.1"", address.Port).Close(); Console.WriteLine(""stopped=False""); } catch (System.Net.Sockets.SocketException) { Console.WriteLine(""stopped=True""); }");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("refused=The database server and name are required.", run.Output);
            // After StopServer nothing should accept a TCP connection on the recorded port, so the
            // connect attempt's SocketException prints stopped=True.
            Assert.Contains("stopped=True", run.Output);
            var settings = File.ReadAllText(Path.Combine(run.Dir, "ReflectionProxyStore", "coresettings.xml"));
            Assert.Contains("<setting name=\"DbServer\">sql02</setting>", settings);
            Assert.Contains("<setting name=\"DbUser\">LAB\\sa-ns</setting>", settings);
            Assert.DoesNotContain("pw", settings);
        }
    }
}
