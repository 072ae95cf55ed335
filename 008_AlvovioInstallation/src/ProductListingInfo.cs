using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation
{
    /// <summary>
    /// A product listing entry kept under ProductListings\N (SimRegistry.SimProductListings):
    /// where the listing comes from, how often it is refreshed and the account to fetch it with.
    /// </summary>
    [RegistryObject(EncryptionScope = DataProtectionScope.LocalMachine)]
    public class ProductListingInfo
    {
        [RegistryValue("Name", RegistryValueKind.String)]
        public string Name { get; set; }

        [RegistryValue("Source", RegistryValueKind.String)]
        public string Source { get; set; }

        [RegistryValue("Version", RegistryValueKind.String)]
        public string Version { get; set; }

        /// <summary>
        /// Minutes between two refreshes of the listing.
        /// </summary>
        [RegistryValue("RefreshIntervalMinutes", RegistryValueKind.DWord)]
        public int RefreshInterval { get; set; }

        /// <summary>
        /// Local time of the next refresh, in the current culture's format.
        /// </summary>
        [RegistryValue("NextPlUpdateTime", RegistryValueKind.String)]
        public string NextPlUpdateTime { get; set; }

        [RegistryValue("IgnoreSignatureCheck", RegistryValueKind.DWord)]
        public int IgnoreSignatureCheck { get; set; }

        [RegistryValue("Username", Encrypt = true)]
        public string Username { get; set; }

        [RegistryValue("Password", Encrypt = true)]
        public SecureString Password { get; set; }
    }
}
