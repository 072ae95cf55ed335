// The operations of the reflection proxy stand-in over its store folder (see Program.cs).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using Brareza.NS.Installation;

namespace ReflectionProxyServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    internal sealed class ReflectionProxyService : ReflectionProxy.IReflectionProxy
    {
        private static readonly byte[] KmsFileMagic = Encoding.ASCII.GetBytes("KMSKEYS1");
        private readonly string _dir;

        public ReflectionProxyService(string dir)
        {
            _dir = dir;
        }

        /// <summary>
        /// The licence state of the NS: no licence is installed here.
        /// </summary>
        public string GetLicenses()
        {
            return "<licenses />";
        }

        public void ReinitLicenes()
        {
            Console.WriteLine("Licences reloaded.");
        }

        public void SetCoreSettingString(string settingName, string value)
        {
            if (string.IsNullOrEmpty(settingName))
                throw new FaultException("A core setting needs a name.");
            XDocument settings = LoadSettings();
            settings.Root.Elements("setting").Where(e => (string)e.Attribute("name") == settingName).Remove();
            settings.Root.Add(new XElement("setting", new XAttribute("name", settingName), value ?? string.Empty));
            settings.Save(Path.Combine(_dir, "coresettings.xml"));
        }

        public void ConfigureServices(InstallationCredential credentials)
        {
            if (credentials == null || string.IsNullOrEmpty(credentials.UserName))
                throw new FaultException("The application identity needs a user name.");
            SetCoreSettingString("AppIdentity", credentials.ToString());
        }

        public void ConfigureDatabase(InstallationCredential credentials, string server, string dbname, int timeout)
        {
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(dbname))
                throw new FaultException("The database server and name are required.");
            SetCoreSettingString("DbServer", server);
            SetCoreSettingString("DbName", dbname);
            SetCoreSettingString("DbTimeout", timeout.ToString());
            SetCoreSettingString("DbUser", credentials == null ? string.Empty : credentials.ToString());
        }

        /// <summary>Without a server or name, the database the NS is configured with is used.</summary>
        public void ConfigureDatabaseReporting(InstallationCredential credentials, string server, string dbname)
        {
            server = string.IsNullOrEmpty(server) ? GetCoreSetting("DbServer") : server;
            dbname = string.IsNullOrEmpty(dbname) ? GetCoreSetting("DbName") : dbname;
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(dbname))
                throw new FaultException("The database is not configured.");
            SetCoreSettingString("ReportingDatabase", server + "\\" + dbname);
            SetCoreSettingString("ReportingUser", credentials == null ? string.Empty : credentials.ToString());
        }

        /// <summary>
        /// Installs the SQL of a product configuration file: it must be a product configuration
        /// (an &lt;item&gt; root); the file is then added to sqlinstalled.txt with the class flag.
        /// </summary>
        public void InstallSqlClassNodes(string configFile, bool installClasses)
        {
            XElement item;
            try
            {
                item = XDocument.Load(configFile).Root;
            }
            catch (Exception ex)
            {
                throw new FaultException("Cannot read " + configFile + ": " + ex.Message);
            }
            if (item.Name.LocalName != "item")
                throw new FaultException("No product configuration (item) in " + configFile);
            File.AppendAllText(Path.Combine(_dir, "sqlinstalled.txt"), configFile + (installClasses ? " +classes" : string.Empty) + Environment.NewLine);
        }

        public string GetNSDataToRestore(string backupFile, string password)
        {
            if (!File.Exists(backupFile))
                throw new FaultException("Backup file not found: " + backupFile);
            return File.ReadAllText(backupFile);
        }

        public string GetAvailableBackupProviders()
        {
            return ReadStoreFile("backupproviders.xml");
        }

        public string GetCurrentRepositoryPath()
        {
            return GetCoreSetting("RepositoryPath") ?? string.Empty;
        }

        /// <summary>
        /// Writes the store's KMS keys to the file, encrypted with the password; returns how many.
        /// </summary>
        public int ExportKMSKeys(string path, string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new FaultException("A password is required to export the KMS keys.");
            XDocument keys = LoadKeys();
            byte[] plain = Encoding.UTF8.GetBytes(keys.ToString());
            byte[] salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            using (var aes = CreateAes(password, salt))
            using (var output = File.Create(path))
            {
                output.Write(KmsFileMagic, 0, KmsFileMagic.Length);
                output.Write(salt, 0, salt.Length);
                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    output.Write(cipher, 0, cipher.Length);
                }
            }
            return keys.Root.Elements("key").Count();
        }

        /// <summary>
        /// Reads the keys of an exported file with its password into the store; returns how many.
        /// A wrong password or another file is refused.
        /// </summary>
        public int ImportKMSKeys(string path, string password)
        {
            byte[] data = File.ReadAllBytes(path);
            if (data.Length < KmsFileMagic.Length + 16 || !data.Take(KmsFileMagic.Length).SequenceEqual(KmsFileMagic))
                throw new FaultException("The file holds no KMS keys: " + path);
            byte[] salt = data.Skip(KmsFileMagic.Length).Take(16).ToArray();
            XDocument imported;
            try
            {
                using (var aes = CreateAes(password ?? string.Empty, salt))
                using (var decryptor = aes.CreateDecryptor())
                {
                    int start = KmsFileMagic.Length + 16;
                    byte[] plain = decryptor.TransformFinalBlock(data, start, data.Length - start);
                    imported = XDocument.Parse(Encoding.UTF8.GetString(plain));
                }
            }
            catch (Exception)
            {
                throw new FaultException("The password does not open the KMS key file.");
            }

            XDocument keys = LoadKeys();
            foreach (XElement key in imported.Root.Elements("key"))
            {
                keys.Root.Elements("key").Where(e => (string)e.Attribute("name") == (string)key.Attribute("name")).Remove();
                keys.Root.Add(key);
            }
            keys.Save(Path.Combine(_dir, "kms.xml"));
            return imported.Root.Elements("key").Count();
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }

        private XDocument LoadKeys()
        {
            string file = Path.Combine(_dir, "kms.xml");
            if (File.Exists(file))
                return XDocument.Load(file);
            byte[] key = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(key);
            var keys = new XDocument(new XElement("keys", new XElement("key", new XAttribute("name", "NS"), Convert.ToBase64String(key))));
            keys.Save(file);
            return keys;
        }

        private XDocument LoadSettings()
        {
            string file = Path.Combine(_dir, "coresettings.xml");
            return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("coreSettings"));
        }

        private string GetCoreSetting(string name)
        {
            return LoadSettings().Root.Elements("setting").Where(e => (string)e.Attribute("name") == name).Select(e => e.Value).FirstOrDefault();
        }

        private string ReadStoreFile(string name)
        {
            string file = Path.Combine(_dir, name);
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }
    }
}
