// The installer's Brareza.NS.Installation.InstallationCredential (008) as it travels to the stand-in server:
// a serializable type with the same name, namespace and fields.
using System;

namespace Brareza.NS.Installation
{
    [Serializable]
    public class InstallationCredential
    {
        private string domainField;
        private string userNameField;
        private string passwordField;

        public string Domain { get { return domainField; } set { domainField = value; } }
        public string UserName { get { return userNameField; } set { userNameField = value; } }
        public string Password { get { return passwordField; } set { passwordField = value; } }

        /// <summary>domain\user, or the user alone; never the password.</summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(Domain) ? UserName ?? string.Empty : Domain + "\\" + UserName;
        }
    }
}
