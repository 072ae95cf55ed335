// Stands in for the reflection proxy server, ReflectionProxy.exe: the separate process that the installer's
// ReflectionProxy class starts (with --address <url>) to reach the NS platform. It serves IReflectionProxy with
// WCF (basic HTTP) at the address (default http://127.0.0.1:8735/ReflectionProxy) and keeps the NS state it is
// given in a store folder (--dir, default ReflectionProxyStore): coresettings.xml (core settings, also those the
// Configure* calls set), sqlinstalled.txt (configuration files whose SQL was installed, in order), kms.xml (the
// KMS keys; one is made on first use) and backupproviders.xml (returned as it is, when present). It reports no
// installed licence.
// Writes "Listening on ..." as its first output line once it accepts calls; runs until killed.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace ReflectionProxyServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string address = "http://127.0.0.1:8735/ReflectionProxy";
            string dir = "ReflectionProxyStore";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--address") address = args[i + 1];
                else if (args[i] == "--dir") dir = args[i + 1];
            }

            var service = new ReflectionProxyService(Directory.CreateDirectory(dir).FullName);
            var host = new ServiceHost(service, new Uri(address));
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            host.AddServiceEndpoint(typeof(ReflectionProxy.IReflectionProxy), binding, string.Empty);
            host.Open();
            Console.WriteLine("Listening on " + address + ", keeping the store in " + Path.GetFullPath(dir));
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
