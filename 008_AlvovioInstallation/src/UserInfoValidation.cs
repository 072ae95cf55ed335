using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Net; // Dns.GetHostname : need to resolve localhost

namespace Alvovio.Installation
{
    public class UserInfoValidation
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern unsafe int FormatMessage(int dwFlags, ref IntPtr lpSource,
           int dwMessageId, int dwLanguageId, ref String lpBuffer, int nSize,
           IntPtr* Arguments);


        public UserInfoValidation()
        {
            // Empty constructor
        }

        /// <summary>
        /// Requests the system message for nErrorCode in the default language, with inserts
        /// ignored; a zero return from FormatMessage throws instead of returning an empty string.
        /// </summary>
        private static unsafe string GetErrorMessage(int nErrorCode)
        {
            int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
            int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
            int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
            int nMsgLen = 255;
            String sRetMsg = "";
            int dwFlags = FORMAT_MESSAGE_ALLOCATE_BUFFER |
                          FORMAT_MESSAGE_FROM_SYSTEM |
                          FORMAT_MESSAGE_IGNORE_INSERTS;
            IntPtr ptrlpSource = new IntPtr();
            IntPtr prtArguments = new IntPtr();


            if (FormatMessage(dwFlags, ref ptrlpSource, nErrorCode, 0, ref sRetMsg,
               nMsgLen, &prtArguments) == 0)
            {
                throw new Exception("Failed to format message for the error code " +
                         nErrorCode.ToString() + ". ");
            }
            return sRetMsg;
        }
        /// <summary>
        /// Set by the three-argument ValidateCredentials before impersonation, so it holds the
        /// resolved name even when validation then fails; it stays unchanged when Domain or
        /// Username is empty.
        /// </summary>
        private String _domUserName;

        public String ResolvedDomainUserName
        {
            get { return _domUserName; }
        }

        public CredentialValidationResult ValidateCredentials(string Username, SecureString Password, string Domain)
        {
            if (String.IsNullOrEmpty(Domain) || String.IsNullOrEmpty(Username))
                return CredentialValidationResult.InvalidCredentials;

            String strResolvedDomName = String.Empty;
            Boolean bIsLocalLogon = false;

            // LocalHost or "." as Domain is resolved to the Host Name.

            String strHostName = Dns.GetHostName();
            // "localhost" is compared ignoring case and "." exactly; both count as a local logon,
            // as does a domain equal to the host name ignoring case, such as "MYPC" on host
            // "mypc".
            if (String.Compare(Domain, "localhost", true) == 0
                || String.Compare(Domain, ".") == 0)
            {
                strResolvedDomName = strHostName;
                bIsLocalLogon = true;
            }
            else
            {
                strResolvedDomName = Domain;
                if (String.Compare(strResolvedDomName, strHostName, true) == 0)
                    bIsLocalLogon = true;
            }

            // Store the output...
            this._domUserName = strResolvedDomName + @"\" + Username;

            //
            // Check the user priviledges, if user is Administrator.
            //

            try
            {
                Impersonation impUser = null;
                // Domain accounts are impersonated with the resolved domain, and local accounts
                // with only the user name and password.
                if (!bIsLocalLogon) // domain logon
                    impUser = Impersonation.Impersonate(Username, strResolvedDomName, Password);
                else // local logon
                    impUser = Impersonation.Impersonate(Username, Password);

                // Disposing the impersonation object ends impersonation after the role check
                // inside the block has run.
                using (impUser)
                {
                    // GetCurrent returns the impersonated identity here, so the role check applies
                    // to the supplied account and not to the caller.
                    bool varRetVal = (new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent())
                         .IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator));

                    if (varRetVal)
                    {
                        // Local administrators get ValidLocalAdminCredentials and domain
                        // administrators get ValidCredentials.
                        if (bIsLocalLogon)
                            return CredentialValidationResult.ValidLocalAdminCredentials;
                        else
                            return CredentialValidationResult.ValidCredentials;
                    }
                    else
                        return CredentialValidationResult.NonAdminCredentials;
                }
            }
            catch (System.ComponentModel.Win32Exception w32ex)
            {
                // Any Win32 error during impersonation or the role check is logged and mapped to
                // InvalidCredentials.
                Alvovio.Installation.Logging.LogActivity.ReportException("Win32 Exception occurred while impersonating user", w32ex);
                return CredentialValidationResult.InvalidCredentials;
            }
            catch (Exception ex)
            {
                Alvovio.Installation.Logging.LogActivity.ReportException("Exception occurred while impersonating user", ex);
                return CredentialValidationResult.InvalidCredentials;
            }
        }


        public CredentialValidationResult ValidateCredentials(string Username, SecureString Password)
        {
            if (String.IsNullOrEmpty(Username))
                return CredentialValidationResult.InvalidCredentials;

            int idx = -1;
            // Only the first backslash splits the name, so "dom\a\b" gives domain "dom" and user
            // "a\b"; an empty part on either side is rejected by the three-argument overload.
            idx = Username.IndexOf(@"\"); // expects "domain\user"
            if (-1 == idx)
                return CredentialValidationResult.InvalidCredentials;
            
            string strDomain, strUserName;
            strDomain = Username.Substring(0, idx);
            strUserName = Username.Substring(idx + 1);
            
            return ValidateCredentials(strUserName, Password, strDomain);
        }

        public enum CredentialValidationResult
        {
            ValidCredentials,
            InvalidCredentials,
            NonAdminCredentials,
            ValidLocalAdminCredentials,
			NonValidForSQLAccess,
        }
    }

    /// <summary>
    /// To user's exceptions
    /// </summary>
    public class UserInfoValidationException : Exception
    {
        string m_strErr;

        public UserInfoValidationException(string strErr)
        {
            m_strErr = strErr;
        }

        /// <summary>
        /// Returns the text given to the constructor instead of the base exception message.
        /// </summary>
        public override string Message
        {
            get { return m_strErr; }
        }
    }
}
