using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation.Helpers
{
    /// <summary>
    /// The proxy the current user set for downloads, kept under the user's Proxy key
    /// (SimRegistry.AimCurrentUserProxyKey); the account is protected per Windows user.
    /// </summary>
    [RegistryObject(EncryptionScope = DataProtectionScope.CurrentUser)]
    public class ProxySettings
    {
        [RegistryValue("AutoDetect", RegistryValueKind.String)]
        public bool AutoDetect { get; set; }

        [RegistryValue("ServerName", RegistryValueKind.String)]
        public string ServerName { get; set; }

        [RegistryValue("Port", RegistryValueKind.DWord)]
        public int Port { get; set; }

        [RegistryValue("UserName", Encrypt = true)]
        public string UserName { get; set; }

        [RegistryValue("Password", Encrypt = true)]
        public SecureString Password { get; set; }

        /// <summary>
        /// The saved settings, or null when the user has saved none.
        /// </summary>
        public static ProxySettings Load()
        {
            RegistryHelper registry = new RegistryHelper(SimRegistry.BaseKey);
            return registry.ReadRegistryItem(SimRegistry.AimCurrentUserKey, "Proxy") as ProxySettings;
        }
    }
}
