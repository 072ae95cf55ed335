/*
 * Saves a SimConfiguration for a platform install to a temporary file and loads it back. The tests
 * check that credentials are written encrypted and come back as the same account. They also check
 * that an empty proxy server makes Load return null even though Save succeeded.
 */
using System.IO;
using System.Security;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Context.WizardProcess;
using Xunit;

namespace Alvovio.Tests.Installation
{
    public class SimConfigurationTests
    {
        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text) secure.AppendChar(c);
            return secure;
        }

        /// <summary>
        /// Credentials are encrypted with CreateEncryptedCredentials before they are placed in the
        /// configuration, so Save writes only the encrypted form.
        /// </summary>
        private static SimConfiguration PlatformInstall()
        {
            var config = new SimConfiguration { AutomationOperation = new AutomationOperation { Command = WizardMode.Install } };
            config.NsConfig = new NsConfig { NsServerCredentials = Credentials.CreateEncryptedCredentials(@"corp\admin", Secure("Adm1n!")) };
            config.NsConfig.SqlServerConfig = new SqlServerConfig { ServerName = "127.0.0.1", DatabaseName = "Symantec_CMDB", TimeoutValue = 600 };
            config.NsConfig.WebSiteConfig = new WebConfig { WebSite = "Default Web Site", WebSitePort = 80 };
            config.DownloadConfig = new DownloadConfig { ProductListing = new ProductListing { Path = Path.GetTempPath() } };
            config.DownloadConfig.ProxyConfig = new ProxyConfig { Server = "proxy.lab", Port = 8080 };
            return config;
        }

        [Fact]
        public void ConfigurationSavedWithEncryptedCredentialsLoadsBack()
        {
            var file = Path.GetTempFileName();
            Assert.True(PlatformInstall().Save(file));
            var text = File.ReadAllText(file);
            Assert.Contains("<!-- The NS application identity credentials (required for nsConfig) -->", text);
            // The password must not appear as text anywhere in the saved file.
            Assert.DoesNotContain("Adm1n!", text);

            var loaded = SimConfiguration.Load(file);
            var admin = Credentials.DecryptCredentials(loaded.NsConfig.NsServerCredentials);
            Assert.Equal(@"corp\admin", admin.UserName);
            // The decrypted SecureString is read back through NetworkCredential to compare it with
            // the original password.
            Assert.Equal("Adm1n!", new System.Net.NetworkCredential("", admin.Password).Password);
        }

        [Fact]
        public void ConfigurationWithAnEmptyProxyServerLoadsAsNull()
        {
            var file = Path.GetTempFileName();
            var config = PlatformInstall();
            // Save still returns true with the empty server; only Load refuses the file, and it
            // returns null rather than throwing.
            config.DownloadConfig.ProxyConfig.Server = "";
            Assert.True(config.Save(file));
            Assert.Null(SimConfiguration.Load(file));
        }
    }
}
