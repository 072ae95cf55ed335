/*
 * Runs the CTDataLoad service under mono-service and checks it together with its Object Host
 * watchdog, the installer's service settings and the interop event. Each test points the service
 * state folder and the log file at its own ProcessRun directory through environment variables that
 * started programs inherit. Service state lives in one file per service name under that folder, so
 * the tests read and seed it with State and SetState. Programs are started through RunService,
 * which drives the running process through a callback and then waits for it to exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Brareza.DotNetLib;
using Brareza.TaskManagement.Common;
using CTDataLoad;
using Xunit;

namespace Alvovio.Tests.CTDataLoad
{
    // The service-manager stand-in and the log file are named by environment variables, which the
    // programs started here inherit; the tests of this class run one after another.
    public class CTDataLoadTests
    {
        /// <summary>
        /// mono-service.exe is looked up beside the assembly that defines object, in the runtime's
        /// own library folder.
        /// </summary>
        private static readonly string MonoService = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "mono-service.exe");

        /// <summary>
        /// Every path below is rooted at this run's Dir: the services folder, the log file and the
        /// mono-service lock file.
        /// </summary>
        private readonly ProcessRun _run = new ProcessRun();
        private string Services => Path.Combine(_run.Dir, "services");
        private string LogFile => Path.Combine(_run.Dir, "service.log");

        public CTDataLoadTests()
        {
            // These are set per test instance, so each test's child processes use that test's
            // folders rather than a previous test's.
            Environment.SetEnvironmentVariable("BRAREZA_SERVICES_DIR", Services);
            Environment.SetEnvironmentVariable("BRAREZA_LOG_FILE", LogFile);
        }

        /// <summary>
        /// A service with no state file has never been touched by the service manager and yields
        /// null, not "Stopped".
        /// </summary>
        private string State(string service)
        {
            var file = Path.Combine(Services, service);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        private void SetState(string service, string state)
        {
            // The folder may not exist yet when a test seeds state before any service has run.
            Directory.CreateDirectory(Services);
            File.WriteAllText(Path.Combine(Services, service), state);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 300 times with 100 ms sleeps, about 30 seconds. The final assert
            // checks once more, so a condition that becomes true on the last poll still passes and
            // a timeout fails the test.
            for (var i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        // mono-service installs its SIGTERM handler only after OnStart returns; a SIGTERM before that kills the process.
        private static bool CatchesSigterm(Process process) => File.ReadAllLines("/proc/" + process.Id + "/status")
            .Any(line => line.StartsWith("SigCgt:") && (Convert.ToUInt64(line.Substring(7).Trim(), 16) & 0x4000) != 0);

        /// <summary>
        /// A missing log reads as empty, so Contains assertions fail with a message instead of
        /// throwing.
        /// </summary>
        private string Log() => File.Exists(LogFile) ? File.ReadAllText(LogFile) : "";

        private ProcessRun RunService(string exe, Action<Process> whileRunning)
        {
            // The lock file is kept inside the test directory, and the program path is quoted so a
            // path with spaces stays one argument.
            var process = _run.Start(MonoService, "-l:" + Path.Combine(_run.Dir, "service.lock") + " \"" + exe + "\"");
            whileRunning(process);
            // The callback must have made the service end, by a signal or by a failed start,
            // within 60 seconds.
            Assert.True(process.WaitForExit(60000));
            return _run.Wait(process);
        }

        [Fact]
        public void MonoServiceStartsTheServiceAndItsWatchdogAndSigtermStopsBoth()
        {
            // Seeding Stopped makes the watchdog find the Object Host down and start it, which
            // produces the "not running, starting" log line.
            SetState("atrshost", "Stopped");

            RunService(Path.Combine(ProcessRun.BinDir, "CTDataLoad.exe"), process =>
            {
                WaitFor(() => State("atrshost") == "Running");
                // Without this wait the SIGTERM could arrive before OnStart returns and kill the
                // process, so the stop path that sets both services to Stopped would never run.
                WaitFor(() => CatchesSigterm(process));
                Assert.Equal("Running", State("ctdataloader"));
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            });

            // Both states are Stopped only if the stop path stopped the watchdog's Object Host as
            // well as the service itself.
            Assert.Equal("Stopped", State("atrshost"));
            Assert.Equal("Stopped", State("ctdataloader"));
            var log = Log();
            Assert.Contains("Brareza Client Task Data Loader is started", log);
            Assert.Contains("The service Brareza Object Host Service is not running, starting...", log);
            Assert.Contains("The service Brareza Object Host Service is running, stopping it ...", log);
        }

        [Fact]
        public void HostedTypeThatDoesNotExistFailsTheStart()
        {
            // The program is copied to its own folder so its configuration can be changed without
            // touching the build output.
            var program = Directory.CreateDirectory(Path.Combine(_run.Dir, "program")).FullName;
            foreach (var file in new[] { "CTDataLoad.exe", "Brareza.DotNetLib.dll", "Brareza.TaskManagement.dll" })
                File.Copy(Path.Combine(ProcessRun.BinDir, file), Path.Combine(program, file));
            // Renaming the hosted type in the configuration makes the lookup fail with
            // TypeLoadException during start.
            File.WriteAllText(Path.Combine(program, "CTDataLoadConfiguration.xml"),
                File.ReadAllText(Path.Combine(ProcessRun.BinDir, "CTDataLoadConfiguration.xml")).Replace("AtrsHostWatchDog", "NoWatchDog"));

            // Nothing is done while running: the failed start alone must end the process within
            // RunService's 60 seconds.
            RunService(Path.Combine(program, "CTDataLoad.exe"), process => { });

            Assert.Contains("Failed to start the service CTDataLoader", _run.Output);
            Assert.Contains("TypeLoadException: The hosted object type 'CTDataLoad.NoWatchDog, CTDataLoad' was not found.", _run.Output);
            Assert.DoesNotContain("is started", _run.Output);
            Assert.Equal("Stopped", State("ctdataloader"));
        }

        [Fact]
        public void WatchdogOutlivesAFailedStartAndStopsTheObjectHostAtShutdown()
        {
            // The Object Host is unknown to the service manager at first, so starting it fails.
            var watchDog = new AtrsHostWatchDog();
            // Started in the test process with no service host around it. Because the Object Host
            // has no state file, each start attempt fails and is retried.
            watchDog.Start(null);
            WaitFor(() => Log().Contains("Failed to start service Brareza Object Host Service, will try again later."));

            // Marking the host Running before Stop means Stop has something to shut down, and the
            // last assert shows that it did.
            SetState("atrshost", "Running");
            var stopping = Stopwatch.StartNew();
            watchDog.Stop();

            // Stop must not wait out the watchdog's retry delay.
            Assert.True(stopping.Elapsed < TimeSpan.FromSeconds(10));
            Assert.Equal("Stopped", State("atrshost"));
        }

        [Fact]
        public void InstallerOfARemoteTaskServerRunsTheAgentUtilityOnFailures()
        {
            // By reflection: the tests project does not reference System.ServiceProcess and System.Configuration.Install.
            // The test runner's registry has no Notification Server key: a remote task server.
            Func<object, string, object> get = (o, name) => o.GetType().GetProperty(name).GetValue(o);
            // ProjectInstaller is created through its type name in the CTDataLoad assembly and its
            // Installers collection is read by reflection.
            var installers = (IEnumerable)get(Activator.CreateInstance(typeof(AtrsHostWatchDog).Assembly.GetType("CTDataLoad.ProjectInstaller")), "Installers");
            var installer = installers.Cast<object>().Single(i => i.GetType().Name == "ServiceInstallerEx");

            Assert.Equal("CTDataLoader", get(installer, "ServiceName"));
            Assert.Equal("Brareza Client Task Data Loader", get(installer, "DisplayName"));
            Assert.Equal("Automatic", get(installer, "StartType").ToString());
            var actions = (List<FailureAction>)get(installer, "FailureActions");
            // Delays are in milliseconds: 60000 is one minute, 180000 three minutes and 14400000
            // four hours.
            Assert.Equal(new[] { 60000, 180000, 14400000 }, actions.Select(a => a.Delay));
            Assert.All(actions, a => Assert.Equal(RecoverAction.RunCommand, a.Type));
            // Only the end of the command is fixed, because the part before the closing quote
            // depends on where the agent utility is installed.
            Assert.EndsWith("\" /recoverservice=ctdataloader /fail=%1%", (string)get(installer, "FailRunCommand"));
        }

        [Fact]
        public void InteropRaisesAgentStateWithTheGivenStatus()
        {
            // AgentState is static, so the handler is removed in finally to keep it from seeing
            // events raised by other tests.
            var interop = new CTDataLoadInterop();
            object sender = null;
            AgentStateEventArgs args = null;
            AgentStateChangedEventHandler handler = (s, e) => { sender = s; args = e; };
            CTDataLoadInterop.AgentState += handler;
            try
            {
                // The value is beyond the Int32 range, so the equality check below shows it
                // reaches the event arguments with no narrowing.
                interop.OnClientRegistrationStatusChanged(5000000000);
            }
            finally
            {
                CTDataLoadInterop.AgentState -= handler;
            }

            // The sender must be the interop instance that received the call, not null or another
            // object.
            Assert.Same(interop, sender);
            Assert.Equal((ClientRegistrationStatus)5000000000, args.AgentState);
        }
    }
}
