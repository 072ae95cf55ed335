using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;

namespace AIM_InstallReadinessCheck
{
    /// <summary>
    /// IIS operations the readiness checks and the NS configuration share: application pool state,
    /// start and recycle, and a site's https binding.
    /// </summary>
    public static class IrcIISManagement
    {
        /// <summary>
        /// The runtime state of an application pool; Unknown also stands for a pool that does not
        /// exist.
        /// </summary>
        public enum AppPoolState
        {
            Starting,
            Started,
            Stopping,
            Stopped,
            Unknown
        }

        /// <summary>
        /// A site's https binding: its port (-1 when there is none) and certificate (null when
        /// there is none or it is not in its store).
        /// </summary>
        public class IssSiteConfig
        {
            public int HttpsPort { get; set; }
            public bool HttpsBindingConfigured { get; set; }
            public X509Certificate2 Certificate { get; set; }
        }

        public static AppPoolState GetAppPoolState(string appPoolName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                ApplicationPool appPool = serverManager.ApplicationPools[appPoolName];
                if (appPool == null)
                    return AppPoolState.Unknown;
                switch (appPool.State)
                {
                    case ObjectState.Starting:
                        return AppPoolState.Starting;
                    case ObjectState.Started:
                        return AppPoolState.Started;
                    case ObjectState.Stopping:
                        return AppPoolState.Stopping;
                    case ObjectState.Stopped:
                        return AppPoolState.Stopped;
                    default:
                        return AppPoolState.Unknown;
                }
            }
        }

        public static void StartAppPool(string appPoolName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                GetAppPool(serverManager, appPoolName).Start();
            }
        }

        /// <summary>
        /// Recycles a running pool; a pool that is not running is started, which gives it a fresh
        /// worker process as a recycle would.
        /// </summary>
        public static void RecycleAppPool(string appPoolName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                ApplicationPool appPool = GetAppPool(serverManager, appPoolName);
                if (appPool.State == ObjectState.Started)
                    appPool.Recycle();
                else
                    appPool.Start();
            }
        }

        /// <summary>
        /// The https binding of the named site, or null when there is no such site.
        /// </summary>
        public static IssSiteConfig DetectWebSiteConfiguration(string webSiteName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[webSiteName];
                if (site == null)
                    return null;

                var config = new IssSiteConfig { HttpsPort = -1 };
                Binding https = site.Bindings.FirstOrDefault(b => string.Equals(b.Protocol, "https", StringComparison.OrdinalIgnoreCase));
                if (https != null)
                {
                    config.HttpsBindingConfigured = true;
                    config.HttpsPort = https.EndPoint != null ? https.EndPoint.Port : -1;
                    config.Certificate = FindCertificate(https.CertificateHash, https.CertificateStoreName);
                }
                return config;
            }
        }

        /// <summary>
        /// Binds the site to the port for the protocol (replacing its bindings of that protocol),
        /// with the certificate from the named local machine store for https.
        /// </summary>
        public static void SetPortBinding(string webSiteName, string protocol, int port, X509Certificate2 certificate, string storeName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites[webSiteName];
                if (site == null)
                    throw new ArgumentException("Web site '" + webSiteName + "' does not exist.", "webSiteName");

                foreach (Binding binding in site.Bindings.Where(b => string.Equals(b.Protocol, protocol, StringComparison.OrdinalIgnoreCase)).ToList())
                    site.Bindings.Remove(binding);

                string bindingInformation = "*:" + port + ":";
                if (certificate != null)
                    site.Bindings.Add(bindingInformation, certificate.GetCertHash(), storeName);
                else
                    site.Bindings.Add(bindingInformation, protocol);
                serverManager.CommitChanges();
            }
        }

        private static ApplicationPool GetAppPool(ServerManager serverManager, string appPoolName)
        {
            ApplicationPool appPool = serverManager.ApplicationPools[appPoolName];
            if (appPool == null)
                throw new ArgumentException("Application pool '" + appPoolName + "' does not exist.", "appPoolName");
            return appPool;
        }

        private static X509Certificate2 FindCertificate(byte[] hash, string storeName)
        {
            if (hash == null || hash.Length == 0)
                return null;

            var store = new X509Store(string.IsNullOrEmpty(storeName) ? StoreName.My.ToString() : storeName, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                string thumbprint = BitConverter.ToString(hash).Replace("-", string.Empty);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                return found.Count > 0 ? found[0] : null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}
