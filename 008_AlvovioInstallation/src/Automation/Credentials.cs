using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Alvovio.Installation.Automation
{
    /// <summary>
    /// An account in a configuration file. The password is kept as written in the file: protected
    /// for this machine (base64) when encryptedPassword is true, clear text otherwise.
    /// DecryptCredentials gives the account with the clear password.
    /// </summary>
    [Serializable]
    public class Credentials
    {
        public Credentials()
        {
            EncryptedPassword = true;
        }

        [XmlAttribute("encryptedPassword")]
        public bool EncryptedPassword { get; set; }

        [XmlElement("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// The password text as stored in the file.
        /// </summary>
        [XmlElement("password")]
        public string StoredPassword { get; set; }

        /// <summary>
        /// The stored password (still protected while EncryptedPassword is true), or null.
        /// </summary>
        [XmlIgnore]
        public SecureString Password
        {
            get { return StoredPassword == null ? null : ToSecureString(StoredPassword); }
        }

        /// <summary>
        /// Credentials whose password is protected with the machine's data protection key.
        /// </summary>
        public static Credentials CreateEncryptedCredentials(string userName, SecureString password)
        {
            Credentials credentials = new Credentials();
            credentials.UserName = userName;
            credentials.EncryptedPassword = true;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(InstallClasses.Utils.Utils.GetPassword(password)), null, DataProtectionScope.LocalMachine);
            credentials.StoredPassword = Convert.ToBase64String(data);
            return credentials;
        }

        /// <summary>
        /// The same account with its password in clear; clear credentials are copied as they are.
        /// </summary>
        public static Credentials DecryptCredentials(Credentials credentials)
        {
            Credentials clear = new Credentials();
            clear.UserName = credentials.UserName;
            clear.EncryptedPassword = false;
            clear.StoredPassword = credentials.StoredPassword;
            if (credentials.EncryptedPassword && credentials.StoredPassword != null)
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(credentials.StoredPassword), null, DataProtectionScope.LocalMachine);
                clear.StoredPassword = Encoding.UTF8.GetString(data);
            }
            return clear;
        }

        private static SecureString ToSecureString(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text)
                secure.AppendChar(c);
            return secure;
        }
    }
}
