/*
 * Holds the credentials for one repository, stored under a canonical host string. The attributes
 * map each property to a registry value, with the user name and password encrypted under
 * current-user data protection. Constructors canonicalize the location so that IsMatchingHost can
 * compare like with like. LoadRepositories reads every saved entry into a dictionary, and Save
 * adds this instance to the store and returns the key the store assigns.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation
{
       [RegistryObject(EncryptionScope = System.Security.Cryptography.DataProtectionScope.CurrentUser)]
    public class RepositorySettings
    {
        string _host = String.Empty;
        string _domain = String.Empty;
        string _userName = string.Empty;
        SecureString _password = new SecureString();
        bool _persist = true;

        public RepositorySettings()
        {
        }

        public RepositorySettings(string host, string domain, string userName, SecureString password)
        {
            try
            {
                // If the text is not a parsable absolute URI, the catch keeps it verbatim. Such a
                // host is later compared as-is against canonicalized URIs.
                Uri uriHost = new Uri(host);
                _host = CanonicalizeRepositoryCredentialPath(uriHost);
            }
            catch
            {
                _host = host;
            }
            _domain = domain;
            _userName = userName;
            _password = password;
        }

        public RepositorySettings(Uri repository, string domain, string userName, SecureString password)
        {
            _host = CanonicalizeRepositoryCredentialPath(repository);
            _domain = domain;
            _userName = userName;
            _password = password;
        }

        public bool IsMatchingHost(Uri repository)
        {
            return CanonicalizeRepositoryCredentialPath(repository) == _host;
        }

        [RegistryValue("Repository", RegistryValueKind.String)]
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        public static string CanonicalizeRepositoryCredentialPath(Uri source)
        {
            // A file or UNC URI reduces to its parent folder; for example,
            // \\server\share\repo\index.xml gives \\server\share\repo. A drive root has no parent,
            // so its LocalPath is kept.
            if(source.IsFile || source.IsUnc)
            {
                string directoryPath = System.IO.Path.GetDirectoryName(source.LocalPath);

                if(!string.IsNullOrEmpty(directoryPath))
                    return directoryPath; 
                
                return source.LocalPath;
            }
            // For other schemes only the host name is used, so different paths or ports on one
            // host share a credential.
            return source.Host;
        }

        [RegistryValue("Domain", RegistryValueKind.String)]
        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        [RegistryValue("UserName", Encrypt = true)]
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        [RegistryValue("Password", Encrypt = true)]
        public SecureString Password
        {
            get { return _password; }
            set { _password = value; }
        }


        /// <summary>
        /// Unlike the stored properties, this has no RegistryValue attribute; it defaults to true.
        /// </summary>
        public bool Persist
        {
            get { return _persist; }
            set { _persist = value; }
        }
        public static IDictionary<string, RepositorySettings> LoadRepositories()
        {
            Dictionary<string, RepositorySettings> repositories = new Dictionary<string, RepositorySettings>();
            IList<DictionaryEntry> items = SimRegistry.SimCurrentUserRepositories.GetAllItems();
            if (items != null)
            {
                foreach (DictionaryEntry de in items)
                {
                    // Dictionary.Add throws on a repeated key, and the casts expect string keys
                    // and RepositorySettings values. If the store returns null, the result is an
                    // empty dictionary.
                    repositories.Add((string)de.Key, (RepositorySettings)de.Value);
                }
            }
            return repositories;
        }

        public string Save()
        {
            string target = SimRegistry.SimCurrentUserRepositories.AddItem(this);
            return target;
        }
    }
}
