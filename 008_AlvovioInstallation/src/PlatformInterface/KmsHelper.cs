using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Alvovio.Installation.PlatformInterface
{
    /// <summary>
    /// Checks KMS key files against their password before a restore. A key file is what the NS
    /// writes when it exports its KMS keys (ReflectionProxy ExportKMSKeys): the mark "KMSKEYS1", a
    /// 16-byte salt, then the keys (a &lt;keys&gt; document) encrypted with AES, its key and IV
    /// derived from the password and the salt (PBKDF2, 10000 rounds). An ADB key store holds its
    /// keys the same way.
    /// </summary>
    internal static class KmsHelper
    {
        private static readonly byte[] KmsFileMark = Encoding.ASCII.GetBytes("KMSKEYS1");

        private const int SaltLength = 16;

        /// <summary>
        /// True when the file is a KMS key file and the password opens it.
        /// </summary>
        internal static bool ValidateKMSFile(string path, string password)
        {
            return OpensWith(path, password);
        }

        /// <summary>
        /// True when the file is an ADB key store and the password opens it.
        /// </summary>
        internal static bool ValidateADBFile(string path, string password)
        {
            return OpensWith(path, password);
        }

        private static bool OpensWith(string path, string password)
        {
            if (string.IsNullOrEmpty(password) || !File.Exists(path))
            {
                return false;
            }

            byte[] data = File.ReadAllBytes(path);
            int start = KmsFileMark.Length + SaltLength;
            if (data.Length <= start || !data.Take(KmsFileMark.Length).SequenceEqual(KmsFileMark))
            {
                return false;
            }

            try
            {
                using (var derive = new Rfc2898DeriveBytes(password, data.Skip(KmsFileMark.Length).Take(SaltLength).ToArray(), 10000))
                using (var aes = Aes.Create())
                {
                    aes.Key = derive.GetBytes(32);
                    aes.IV = derive.GetBytes(16);
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, start, data.Length - start);
                        return XDocument.Parse(Encoding.UTF8.GetString(plain)).Root.Name == "keys";
                    }
                }
            }
            catch (CryptographicException)
            {
                // A wrong password leaves the padding unreadable.
                return false;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }
    }
}
