using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Microsoft.Web.Administration;
using Binding = Microsoft.Web.Administration.Binding;
using CredentialValidationResult = Alvovio.Installation.UserInfoValidation.CredentialValidationResult;

namespace Alvovio.Installation.Model
{
    /// <summary>
    /// The NS web site page's model: the IIS sites with their http/https bindings, the server
    /// certificates of the local machine store, and binding a certificate to the site's https port.
    /// </summary>
    internal class NSSettingsManager
    {
        internal class WebSite
        {
            internal string FriendlyName { get; set; }
            internal string FQDN { get; set; }
            internal string IpBinding { get; set; }
            internal int HttpPort { get; set; }
            internal int HttpsPort { get; set; }
            internal bool? RequireSSL { get; set; }
        }

        private const string StoreName = "My";
        private const int DefaultHttpsPort = 443;

        private readonly List<WebSite> _webSites = new List<WebSite>();

        /// <summary>
        /// The valid certificates found by GetValidCertificates, by serial number.
        /// </summary>
        internal Dictionary<string, X509Certificate2> Certificates { get; } = new Dictionary<string, X509Certificate2>();

        internal IEnumerable<WebSite> WebSites
        {
            get { return _webSites; }
        }

        /// <summary>
        /// Reads the sites and their bindings from IIS.
        /// </summary>
        internal void LoadLocalWebSiteInfo()
        {
            _webSites.Clear();
            using (ServerManager serverManager = new ServerManager())
            {
                foreach (Site site in serverManager.Sites)
                {
                    Binding http = site.Bindings.FirstOrDefault(b => string.Equals(b.Protocol, "http", StringComparison.OrdinalIgnoreCase));
                    Binding https = site.Bindings.FirstOrDefault(b => string.Equals(b.Protocol, "https", StringComparison.OrdinalIgnoreCase));
                    string[] parts = (http ?? https)?.BindingInformation?.Split(':') ?? new string[0];
                    _webSites.Add(new WebSite
                    {
                        FriendlyName = site.Name,
                        IpBinding = parts.Length > 0 && parts[0] != "*" && parts[0] != string.Empty ? parts[0] : GetLocalAddress(),
                        FQDN = parts.Length > 2 ? parts[2] : string.Empty,
                        HttpPort = http != null && http.EndPoint != null ? http.EndPoint.Port : 80,
                        HttpsPort = https != null && https.EndPoint != null ? https.EndPoint.Port : DefaultHttpsPort
                    });
                }
            }
        }

        /// <summary>
        /// The site of that name; throws for an unknown name.
        /// </summary>
        internal WebSite GetWebSite(string name)
        {
            WebSite site = _webSites.FirstOrDefault(s => string.Equals(s.FriendlyName, name, StringComparison.OrdinalIgnoreCase));
            if (site == null)
            {
                throw new ArgumentException(string.Format(UIStrings.WebsiteNotFoundInIIS, name), "name");
            }
            return site;
        }

        /// <summary>
        /// True when the site exists in IIS; the application name is the NS application the site
        /// is to host.
        /// </summary>
        internal bool ValidateWeb(string application, string siteName)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                if (serverManager.Sites[siteName] != null)
                {
                    return true;
                }
            }
            LogActivity.ReportWarning(string.Format("Web site {0} for {1} not found in IIS.", siteName, application));
            return false;
        }

        internal X509Certificate2 GetSiteCertificate(string siteName)
        {
            IrcIISManagement.IssSiteConfig config = IrcIISManagement.DetectWebSiteConfiguration(siteName);
            return config == null ? null : config.Certificate;
        }

        /// <summary>
        /// Whether the site is to require https: the user's choice when made, else whether it has an
        /// https binding.
        /// </summary>
        internal bool CheckRequireSSL(string siteName)
        {
            WebSite site = _webSites.FirstOrDefault(s => s.FriendlyName == siteName);
            if (site != null && site.RequireSSL.HasValue)
            {
                return site.RequireSSL.Value;
            }
            IrcIISManagement.IssSiteConfig config = IrcIISManagement.DetectWebSiteConfiguration(siteName);
            return config != null && config.HttpsBindingConfigured;
        }

        internal void SetRequireSSL(bool requireSSL, string siteName)
        {
            WebSite site = _webSites.FirstOrDefault(s => s.FriendlyName == siteName);
            if (site != null)
            {
                site.RequireSSL = requireSSL;
            }
        }

        /// <summary>
        /// An https site needs its own SSL port: an empty one becomes 443; one equal to the http
        /// port is refused.
        /// </summary>
        internal bool EnsureSSLPortSpecified(string siteName, string httpPort, ref string sslPort, ref bool requireHttps)
        {
            if (!requireHttps)
            {
                return true;
            }
            if (string.IsNullOrEmpty(sslPort))
            {
                sslPort = DefaultHttpsPort.ToString();
            }
            if (sslPort == httpPort)
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.WebSite_Binding_SSLPort_And_Certificate, siteName, sslPort), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills Certificates with the local machine's certificates that are valid now, have a
        /// private key and, when a host is given, are issued to it.
        /// </summary>
        internal void GetValidCertificates(string fqdn)
        {
            Certificates.Clear();
            X509Store store = new X509Store(StoreName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey && IsTimeValid(certificate) && (string.IsNullOrEmpty(fqdn) || IsIssuedTo(certificate, fqdn)))
                    {
                        Certificates[certificate.SerialNumber] = certificate;
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Lets the user pick a certificate file (.pfx, .cer) and puts it in the local machine
        /// store; null when cancelled or unreadable.
        /// </summary>
        internal X509Certificate2 ImportCertificate()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Certificates (*.pfx;*.p12;*.cer)|*.pfx;*.p12;*.cer" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                try
                {
                    X509Certificate2 certificate = new X509Certificate2(dialog.FileName, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                    AddToStore(certificate);
                    return certificate;
                }
                catch (CryptographicException e)
                {
                    LogActivity.ReportException("Failed to import certificate " + dialog.FileName, e);
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CertificateProblem_NotValid, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return null;
                }
            }
        }

        /// <summary>
        /// A certificate chosen from the store or imported must be valid now; the "create new"
        /// entry (no certificate) always passes.
        /// </summary>
        internal bool CheckCertificateValidity(CertificateItem item, string siteName)
        {
            X509Certificate2 certificate = FindCertificate(item);
            if (certificate == null || IsTimeValid(certificate))
            {
                return true;
            }
            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CertificateProblem_Expired, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
            return false;
        }

        /// <summary>
        /// When the site is to require https, binds its SSL port to the chosen certificate, or to a
        /// new self-signed one for the "create new" entry (also when the current one is invalid).
        /// </summary>
        internal bool BeginVerifyAndSetCertificate(CertificateItem item, string siteName, string httpPort, string sslPort, bool currentCertificateInvalid, string fqdn, out string error)
        {
            error = string.Empty;
            if (!CheckRequireSSL(siteName))
            {
                return true;
            }
            try
            {
                X509Certificate2 certificate = FindCertificate(item);
                if (certificate == null)
                {
                    X509Certificate2 current = GetSiteCertificate(siteName);
                    certificate = current != null && !currentCertificateInvalid ? current : CreateCertificate(string.IsNullOrEmpty(fqdn) ? GetWebSite(siteName).IpBinding : fqdn);
                }
                IrcIISManagement.SetPortBinding(siteName, "https", int.Parse(sslPort), certificate, StoreName);
                GetWebSite(siteName).HttpsPort = int.Parse(sslPort);
                return true;
            }
            catch (Exception e)
            {
                LogActivity.ReportException("Failed to set the web site certificate.", e);
                error = string.Format(UIStrings.WebSite_Binding_SSLPort_And_Certificate, sslPort, e.Message);
                return false;
            }
        }

        internal static string GetCertificateDisplayName(X509Certificate2 certificate)
        {
            return !string.IsNullOrEmpty(certificate.FriendlyName) ? certificate.FriendlyName : certificate.GetNameInfo(X509NameType.SimpleName, false) ?? string.Empty;
        }

        internal static string GetCertificateDetails(X509Certificate2 certificate)
        {
            return string.Format("{0}{1}{2}{1}{3:d} - {4:d}", certificate.Subject, Environment.NewLine, certificate.Issuer, certificate.NotBefore, certificate.NotAfter);
        }

        /// <summary>
        /// Checks a "DOMAIN\user" account; resolvedUserName is the account name to store.
        /// </summary>
        internal static CredentialValidationResult ValidateCredentials(string userName, SecureString password, bool reconfigure, out string resolvedUserName)
        {
            UserInfoValidation validation = new UserInfoValidation();
            CredentialValidationResult result = validation.ValidateCredentials(userName, password);
            resolvedUserName = validation.ResolvedDomainUserName ?? userName;
            return result;
        }

        /// <summary>
        /// The site's current certificate is usable when valid now and issued to the host.
        /// </summary>
        internal static bool ValidateCurrentCertificate(X509Certificate2 certificate, string host)
        {
            return IsTimeValid(certificate) && IsIssuedTo(certificate, host);
        }

        /// <summary>
        /// The update distribution port must differ from the site's ports and be free.
        /// </summary>
        internal static bool ValidateUHSPort(int uhsPort, int sslPort, int httpPort)
        {
            if (uhsPort == sslPort || uhsPort == httpPort)
            {
                return false;
            }
            try
            {
                TcpListener listener = new TcpListener(IPAddress.Any, uhsPort);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private X509Certificate2 FindCertificate(CertificateItem item)
        {
            X509Certificate2 certificate;
            return item.Certificate ?? (Certificates.TryGetValue(item.Key, out certificate) ? certificate : null);
        }

        private static bool IsTimeValid(X509Certificate2 certificate)
        {
            return certificate.NotBefore <= DateTime.Now && DateTime.Now <= certificate.NotAfter;
        }

        private static bool IsIssuedTo(X509Certificate2 certificate, string host)
        {
            return string.Equals(certificate.GetNameInfo(X509NameType.DnsName, false), host, StringComparison.OrdinalIgnoreCase)
                || string.Equals(certificate.GetNameInfo(X509NameType.SimpleName, false), host, StringComparison.OrdinalIgnoreCase);
        }

        private static X509Certificate2 CreateCertificate(string host)
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(2));
                X509Certificate2 certificate = new X509Certificate2(created.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                AddToStore(certificate);
                return certificate;
            }
        }

        private static void AddToStore(X509Certificate2 certificate)
        {
            X509Store store = new X509Store(StoreName, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
        }

        private static string GetLocalAddress()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address != null ? address.ToString() : "localhost";
        }
    }
}
