/*
 * Adds to LicensingTests a backup-and-restore check of the KMS key store, run inside the compiled
 * probe program, which talks to the reflection proxy server. WithReflectionProxy is handed to
 * RunProgram as its setUp step. The proxy executable and its address are therefore in place in the
 * sandbox before the probe is built and started.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Alvovio.Tests.InstallationLicensing
{
    public partial class LicensingTests
    {
        /// <summary>
        /// The probe reaches KMSManager by reflection. call picks the one non-public instance
        /// method with the given name and argument count, and key reads the key element of
        /// ReflectionProxyStore\kms.xml.
        /// </summary>
        [Fact]
        public void KmsKeysBackedUpRestoreOnlyWithTheirPassword()
        {
            // The keys are zipped from the reflection proxy stand-in, its key store is lost, then
            // the backup is restored with a wrong password and with the right one.
            var run = RunProgram(@"
        var kms = typeof(SimRegistry).Assembly.GetType(""Alvovio.Installation.Model.KMSManager"");
        var manager = Activator.CreateInstance(kms, true);
        Func<string, object[], object> call = (name, args) => kms.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            .Single(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(manager, args);
        Func<string> key = () => XDocument.Load(Path.Combine(""ReflectionProxyStore"", ""kms.xml"")).Root.Element(""key"").Value;
        try
        {
            var backup = new object[] { Path.GetFullPath(""backup""), Secure(""Kms-Pass1""), null };
            Console.WriteLine(""backup="" + call(""PerformBackup"", backup) + ""|"" + Path.GetFileName((string)backup[2]));
            string saved = key();
            File.Delete(Path.Combine(""ReflectionProxyStore"", ""kms.xml""));
            foreach (var password in new[] { ""wrong-pass"", ""Kms-Pass1"" })
            {
                var restore = new object[] { backup[2], false, Secure(password), null };
                Console.WriteLine(""restore "" + password + ""="" + call(""PerformRestore"", restore) + ""|"" + restore[3]);
            }
            Console.WriteLine(""key back="" + (key() == saved));
        }
        finally
        {
            Alvovio.Installation.ReflectionProxy.StopServer();
        }", WithReflectionProxy);
            // Each probe line reads result|out value: PerformBackup wrote the package path into
            // backup[2], and each PerformRestore wrote its message into restore[3].
            Assert.Contains("backup=True|Package_", run.Output);
            Assert.Contains("restore wrong-pass=False|Invalid KMS store", run.Output);
            Assert.Contains("restore Kms-Pass1=True|KMS restore completed", run.Output);
            // The key restored with the right password equals the one read before kms.xml was
            // deleted.
            Assert.Contains("key back=True", run.Output);
        }

        /// <summary>The reflection proxy stand-in beside the program, on a free port.</summary>
        private static void WithReflectionProxy(ProcessRun run)
        {
            File.Copy(Path.Combine(ProcessRun.RepoDir, "stubs", "ReflectionProxyServer", "bin", "Debug", "net48", "ReflectionProxy.exe"), Path.Combine(run.Dir, "ReflectionProxy.exe"));
            // The proxy is not started here. The listener only picks a free port for the address
            // recorded as ReflectionProxyAddress, and it is stopped so that port is free again.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            run.SetRegistryValue(@"SOFTWARE\Brareza\Aim", "ReflectionProxyAddress", "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/ReflectionProxy");
            free.Stop();
        }
    }
}
