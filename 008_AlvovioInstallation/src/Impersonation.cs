#region using directives

using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using System.Text;
using Microsoft.Win32;

using Alvovio.Installation.Logging;

#endregion

namespace Alvovio.Installation
{
	/// <summary>
	/// Specialized class used to perform impersonation.
	/// </summary>
	public class Impersonation : IDisposable
	{
		#region Constants

		/// <summary>
		/// Success error code for Win32 API calls that return a DWORD.
		/// </summary>
		private const int NO_ERROR = 0x00;
		/// <summary>
		/// Error code for insufficient memory in Win32 API calls that return a DWORD.
		/// </summary>
		private const int ERROR_INSUFFICIENT_BUFFER = 0x7A;

		/// <summary>
		/// LogonUser logon type that keeps the name and password in the authentication package.
		/// </summary>
		private static readonly int LOGON32_LOGON_NETWORK_CLEARTEXT = 8;
		/// <summary>
		/// Use the standard logon provider for the system. For LogonUser API.
		/// </summary>
		private const long LOGON32_PROVIDER_DEFAULT = 0;
		/// <summary>
		/// Use the Windows 2000 logon provider.
		/// </summary>
		private const long LOGON32_PROVIDER_WINNT50 = 3;
		/// <summary>
		/// Use the NT 4.0 logon provider.
		/// </summary>
		private const long LOGON32_PROVIDER_WINNT40 = 2;
		/// <summary>
		/// Use the NT 3.5 logon provider.
		/// </summary>
		private const long LOGON32_PROVIDER_WINNT35 = 1;
		/// <summary>
		/// Duplicate token level for impersonation.
		/// </summary>
		private const int SECURITY_IMPERSONATION = 0x0002;

		#endregion

		#region Private Vars

		/// <summary>
		/// Impersonation context of the impersonated user.
		/// </summary>
		private WindowsImpersonationContext _impersonatedUser;
		/// <summary>
		/// Shared by all instances, so only one Impersonate call at a time runs the lookup, logon
		/// and token setup.
		/// </summary>
		private static object _lockobj = new object();
		#endregion

		#region Win32 Imports

		/// <summary>
		/// See http://msdn.microsoft.com/library/en-us/security/security/lookupaccountname.asp
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern bool LookupAccountName(
			string lpSystemName,
			string lpAccountName,
			[MarshalAs(UnmanagedType.LPArray)]byte[] Sid,
			ref uint cbSid,
			StringBuilder ReferencedDomainName,
			ref uint cchReferencedDomainName,
			out SID_NAME_USE peUse);

		/// <summary>
		/// The LogonUser function attempts to log a user on to the local computer.
		/// See http://msdn.microsoft.com/library/en-us/security/security/logonuser.asp
		/// </summary>
		/// <param name="lpszUsername">User name to be logged on.</param>
		/// <param name="lpszDomain">User domain name.</param>
		/// <param name="lpszPassword">Password to be used.</param>
		/// <param name="dwLogonType">Logon type to perform.</param>
		/// <param name="dwLogonProvider">Logon provider to use.</param>
		/// <param name="phToken">Token handle that represents the security context of the user logged.</param>
		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool LogonUser(
			string lpszUsername,
			string lpszDomain,
			string lpszPassword,
			int dwLogonType,
			int dwLogonProvider,
			out IntPtr phToken);

		/// <summary>
		/// See http://msdn.microsoft.com/library/en-us/properties/base/duplicatetoken.asp
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public extern static bool DuplicateToken(
			IntPtr ExistingTokenHandle,
			int SECURITY_IMPERSONATION_LEVEL,
			out IntPtr DuplicateTokenHandle);

		/// <summary>
		/// See http://msdn.microsoft.com/library/en-us/kernbase/base/closehandle.asp
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public extern static bool CloseHandle(IntPtr handle);

		/// <summary>
		/// See http://msdn.microsoft.com/library/en-us/kernbase/kernel/formatmessage.asp
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern unsafe int FormatMessage(
			int dwFlags,
			ref IntPtr lpSource,
			int dwMessageId,
			int dwLanguageId,
			ref string lpBuffer,
			int nSize,
			IntPtr* Arguments);
		#endregion

		/// <summary>
		/// Both handles stay open for the whole impersonation and are closed only by Undo or
		/// Dispose.
		/// </summary>
		IntPtr _tokenHandle = IntPtr.Zero;
		IntPtr _dupeTokenHandle = IntPtr.Zero;

		/// <summary>
		/// Private constructor.
		/// </summary>
		private Impersonation() { }

		/// <summary>
		/// Undo the impersonation.
		/// </summary>
		public void Undo()
		{
			// Null when logon or token duplication failed, so there is no context to revert.
			if (_impersonatedUser != null) //If impersonation was successful then undo.
			{
				// Reverting before closing the handles keeps the thread from running on a token
				// whose handles are already closed.
				_impersonatedUser.Undo(); //Stop impersonating the user.
				_impersonatedUser.Dispose();
				_impersonatedUser = null;
			}

			//Close the token handles
			if (_tokenHandle != IntPtr.Zero)
			{
				CloseHandle(_tokenHandle);
				_tokenHandle = IntPtr.Zero;
			}
			if (_dupeTokenHandle != IntPtr.Zero)
			{
				CloseHandle(_dupeTokenHandle);
				_dupeTokenHandle = IntPtr.Zero;
			}

			// Logs the identity the thread runs as once the impersonation is reverted.
			LogActivity.ReportInfo(String.Format("Windows impersonation undone - using current user ({0}) login identity", WindowsIdentity.GetCurrent().Name));
		}

		/// <summary>
		/// Impersonates a user based on the user name and password passed in. Splits a domain off the
		/// user name if one is given as "domain\user" and then calls the other overload.
		/// </summary>
		/// <param name="username">String User name.</param>
		/// <param name="password">String Password.</param>
		/// <returns>The impersonation object that undoes the impersonation when disposed.</returns>
		public static Impersonation Impersonate(string username, SecureString password)
		{
			// An empty domain is passed on when the name holds no backslash.
			string domain = String.Empty; //To be passed in Impersonate function
			string tempUsername = username;

			if (username.Contains("\\")) //if domain name is passed in user name
			{
				string[] tempSplit = username.Split('\\');
				// Only the first two parts are used: "CORP\\svc\\x" gives domain "CORP" and user
				// "svc".
				if (tempSplit.Length >= 2)
				{
					domain = tempSplit[0];
					tempUsername = tempSplit[1];
				}
			}
			return Impersonate(tempUsername, domain, password); //Call the actual impersonation function.
		}

		/// <summary>
		/// Actual impersonation function. Contains the actual impersonation logic.
		/// </summary>
		/// <param name="username">String.User name to be impersonated.</param>
		/// <param name="domain">String.User domain to be impersonated.</param>
		/// <param name="password">String.password of impersonated user.</param>
		/// <returns>The impersonation object that undoes the impersonation when disposed.</returns>
		public static Impersonation Impersonate(string username, string domain, SecureString password)
		{
			// The lock covers the whole logon, so concurrent callers are served one after another.
			lock (_lockobj)
			{


				Impersonation impersonatedUser = new Impersonation();
				string userNameToImpersonate = String.Format("{0}\\{1}", domain, username);
				byte[] sidToImpersonate = null; //To hold security id.
				uint cbSidToImpersonate = 0; //To hold size of sid.
				StringBuilder referencedDomainName = new StringBuilder(); //To hold domain name.
				// The first lookup passes a null SID buffer and zero size on purpose, so the call
				// fails and reports the sizes it needs.
				uint cbReferenceDomainName = (uint)referencedDomainName.Capacity; //Get the capacity of the string builder class.
				SID_NAME_USE peUse;
				int err = 0;

				//Get sid of user.
				if (!LookupAccountName(null, userNameToImpersonate, sidToImpersonate,
					ref cbSidToImpersonate, referencedDomainName, ref cbReferenceDomainName, out peUse))
				{
					//Get error code.
					err = Marshal.GetLastWin32Error();
					//Insufficient memory error.
					if (err == ERROR_INSUFFICIENT_BUFFER)
					{
						// The second lookup uses the sizes reported by the first; any error other
						// than a too-small buffer is left in err and raised below.
						sidToImpersonate = new byte[(int)cbSidToImpersonate]; //Increase SID memory to specified size.
						referencedDomainName.EnsureCapacity((int)cbReferenceDomainName); //Allocate bytes form heap.
						//Reset error to zero.
						err = 0;
						if (!LookupAccountName(null, userNameToImpersonate, sidToImpersonate,
							ref cbSidToImpersonate, referencedDomainName, ref cbReferenceDomainName, out peUse))
						{
							//An error has occured.
							err = Marshal.GetLastWin32Error();
						}
					}
				}
				//An error has occured.
				if (err != 0)
				{
					// The lookup only checks that the account resolves; the SID found here is not
					// used for the logon.
					throw new Win32Exception(String.Format("LookupAccountName returned Win32 Error {0}", err));
				}
				IntPtr lToken;
				bool returnValue;

				if (password != null)
				{
					// The password is turned into an unmanaged BSTR only for the logon call, and
					// the finally block zeroes and frees it even if LogonUser throws.
					IntPtr passwordPtr = Marshal.SecureStringToBSTR(password);
					try
					{
						//Call LogonUser to obtain a handle to an access token.
						returnValue = LogonUser(username, domain, Marshal.PtrToStringBSTR(passwordPtr), LOGON32_LOGON_NETWORK_CLEARTEXT, (int)LOGON32_PROVIDER_DEFAULT, out lToken);
					}
					finally
					{
						Marshal.ZeroFreeBSTR(passwordPtr);
					}
				}
				else
				{
					// A null password is passed to LogonUser as is.
					returnValue = LogonUser(username, domain, null, LOGON32_LOGON_NETWORK_CLEARTEXT, (int)LOGON32_PROVIDER_DEFAULT, out lToken);
				}

				// A network-cleartext logon keeps the credentials in the authentication package,
				// so the impersonated user can reach other network resources.
				if (returnValue)
				{
					IntPtr hUserToken;
					//Use the token handle returned by LogonUser.
					if (!DuplicateToken(lToken, SECURITY_IMPERSONATION, out hUserToken))
					{
						//Close the handle from LogonUser.
						CloseHandle(lToken);
						// Only the LogonUser handle exists at this point, so it is the only one
						// closed before the throw.
						throw new Win32Exception(String.Format("DuplicateToken returned false; Could not duplicate user token for impersonation"));
					}
					//Begin impersonation by using the WindowsIdentity constructor that takes a token.
					WindowsIdentity wi = new WindowsIdentity(hUserToken);
					//Set these handles in instance variables to close later upon Dispose()
					impersonatedUser._tokenHandle = lToken;
					// Handles are stored before Impersonate runs, so a later Undo closes them even
					// if impersonation failed.
					impersonatedUser._dupeTokenHandle = hUserToken;
					//Impersonate.
					impersonatedUser._impersonatedUser = wi.Impersonate();

					LogActivity.ReportInfo(String.Format("Impersonating windows user {0}", userNameToImpersonate));
				}
				else
				{
					//Get the last error.
					int lastError = Marshal.GetLastWin32Error();
					// No handle needs closing here because LogonUser returned no token.
					throw new Win32Exception(String.Format("LogonUser returned Win32 Error {0}", lastError));
				}

				// The caller owns the result and must dispose it to revert the identity and close
				// both handles.
				return impersonatedUser;
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Calls Undo; handles already closed are not closed again.
		/// </summary>
		public void Dispose()
		{
			Undo();
		}

		#endregion

		/// <summary>
		/// Values start at 1 to match the SID_NAME_USE codes returned by LookupAccountName.
		/// </summary>
		private enum SID_NAME_USE
		{
			SidTypeUser = 1,
			SidTypeGroup,
			SidTypeDomain,
			SidTypeAlias,
			SidTypeWellKnownGroup,
			SidTypeDeletedAccount,
			SidTypeInvalid,
			SidTypeUnknown,
			SidTypeComputer
		}
	}
}
