using System;
using System.Security;
using Alvovio.Installation.InstallClasses;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation
{
	/// <summary>
	/// RegistryObject that contains all of the configuration parameters
	/// required by the Notification server installation.
	/// </summary>
	[Serializable]
	[RegistryObject( EncryptionScope = System.Security.Cryptography.DataProtectionScope.LocalMachine )]
	public class NsConfigureParameters
	{
		/// <summary>
		/// With EncryptionScope LocalMachine, the fields marked Encrypt are protected by the
		/// machine, so any account on the same machine can decrypt them, but no other machine can.
		/// </summary>
		[RegistryValue("InstallPath", RegistryValueKind.String)]
		public string InstallPath;

		/// <summary>
		/// The user name used to access Notification Server.
		/// </summary>
		[RegistryValue("NsUserName", Encrypt=true)]
		public string NsUserName = string.Empty;

		/// <summary>
		/// The password used to access Notification Server.
		/// </summary>
		[RegistryValue("NsPassword", Encrypt=true)]
		public SecureString NsPassword = new SecureString();

		[RegistryValue("NsWebSite", RegistryValueKind.String)]
		public string NsWebSite = string.Empty;

		[RegistryValue("NsWebSitePort", RegistryValueKind.DWord)]
		public Int32 NsWebSitePort = 80;

		[RegistryValue("NsWebSiteHost", RegistryValueKind.String)]
		public string NsWebSiteHost = "localhost";

		[RegistryValue("NsWebSiteCustomHost", RegistryValueKind.String)]
		public string NsWebSiteCustomHost = "localhost";

		/// <summary>
		/// The bool is stored under the String value kind.
		/// </summary>
		[RegistryValue("NsWebSiteSSL", RegistryValueKind.String)]
		public bool NsWebSiteSSL = false;
		
		[RegistryValue("ToAddress", RegistryValueKind.String)]
		public string ToAddress = string.Empty;
		
		[RegistryValue("FromAddress", RegistryValueKind.String)]
		public string FromAddress = string.Empty;

		[RegistryValue("ConfigEmail", RegistryValueKind.String)]
		public bool ConfigEmail = false;

		[RegistryValue("SmtpServer", RegistryValueKind.String)]
		public string SmtpServer = string.Empty;

		[RegistryValue("SmtpPort", RegistryValueKind.DWord)]
		public Int32 SmtpPort = 25;

		[RegistryValue("SmtpEnableSsl", RegistryValueKind.String)]
		public bool SmtpEnableSsl = false;

		[RegistryValue("SmtpUserName", Encrypt = true)]
		public string SmtpUserName = string.Empty;

		[RegistryValue("SmtpPassword", Encrypt = true)]
		public SecureString SmtpPassword = new SecureString();

		[RegistryValue("SqlServerName", RegistryValueKind.String)]
		public string SqlServerName = string.Empty;

		[RegistryValue("UseWindowsAuthentication", RegistryValueKind.DWord)]
		public bool UseWindowsAuthentication = true;

		/// <summary>
		/// User that the product will use for its database requests. This user only needs
		/// simple access.
		/// </summary>
		[RegistryValue("SqlUserName", Encrypt = true)]
		public string SqlUserName = string.Empty;

		/// <summary>
		/// The password for the database user
		/// </summary>
		[RegistryValue("SqlPassword", Encrypt = true)]
		public SecureString SqlPassword = new SecureString();

		/// <summary>
		/// The Name of the database instance that will be used.
		/// </summary>
		[RegistryValue("DatabaseName", RegistryValueKind.String)]
        public string DatabaseName = string.Format(UIStrings.Default_Database_Name, SimSkin.Current.BrandName);

		[RegistryValue("DatabaseTimeout", RegistryValueKind.DWord)]
		public int DatabaseTimeout = 1600; // seconds

		/// <summary>
		/// [True] if the user wants to use an existing database. If this is true,
		/// the SqlUserName and SqlPassword must be populated and valid
		/// </summary>
		[RegistryValue( "UseExisting", RegistryValueKind.DWord )]
		public bool UseExisting = false;


		/// <summary>
		/// Gets or sets the version of the preexisting database.
		/// </summary>
		/// <value>The version of the preexisting database.</value>
		public Version ExistingDBVersion { get; set; }

	   
		/// <summary>
		/// Gets or sets the licenses which are stored in the preexisting database.
		/// </summary>
		/// <value>The preexisting db lics.</value>
		public List<LicenseDbInfo> ExistingLicenses { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the database is empty.
		/// </summary>
		/// <value><c>true</c> if [existing DB is empty]; otherwise, <c>false</c>.</value>
		public bool ExistingDBIsEmpty { get; set; }

		/// <summary>
		/// Loads a previously saved NsConfigureParameters from the registry
		/// </summary>
		/// <returns>The Settings that were saved</returns>
		public static NsConfigureParameters Load()
		{
			return (NsConfigureParameters)SimRegistry.GetSimSetting( SimConfigurationSetting.NsConfiguration );
		}

		/// <summary>
		/// Saves the settings in the current object to the registry
		/// </summary>
		public void Save()
		{
			SimRegistry.SetSimSetting( SimConfigurationSetting.NsConfiguration, this );
		}

		internal bool ForceSolutionsReconfiguration { get; set; }


		/// <summary>
		/// sql must not be null; server names are compared without regard to case.
		/// </summary>
		internal static bool SQLServerDiffers(string sql, NsConfigureParameters preservedParams)
		{
			return !sql.Equals(preservedParams.SqlServerName, StringComparison.InvariantCultureIgnoreCase);
		}

		internal static bool DatabaseDiffers(string database, NsConfigureParameters preservedParams)
		{
			return !database.Equals(preservedParams.DatabaseName, StringComparison.InvariantCultureIgnoreCase);
		}

		internal bool NewSQLOrDatabaseCreation(NsConfigureParameters preservedParams)
		{
			return SQLServerDiffers(SqlServerName, preservedParams) || DatabaseDiffers(DatabaseName, preservedParams);
		}

		/// <summary>
		/// Server, database, authentication mode or timeout changes always count; user name and
		/// password are only compared under SQL authentication.
		/// </summary>
		internal bool DatabaseSettingsChanged(NsConfigureParameters preservedParams)
		{
			if(NewSQLOrDatabaseCreation( preservedParams))
			{
				return true;
			}

			if(this.UseWindowsAuthentication	!= preservedParams.UseWindowsAuthentication ||
				this.DatabaseTimeout			!= preservedParams.DatabaseTimeout)
			{
				return true;
			}

			// User names are compared without regard to case, passwords exactly.
			return !this.UseWindowsAuthentication &&
				( !SqlUserName.Equals( preservedParams.SqlUserName, StringComparison.InvariantCultureIgnoreCase )
				|| !ComparePasswords( SqlPassword, preservedParams.SqlPassword ) );
		}

		/// <summary>
		/// Returns true when both strings are null or both hold the same characters; a null against
		/// a non-null, a different length or an exception gives false.
		/// </summary>
		internal static unsafe bool ComparePasswords(SecureString str1, SecureString str2)
		{
			if( str1 == null && str2 == null )
			{
				return true;
			}
			if( str1 == null )
			{
				return false;
			}
			if( str2 == null )
			{
				return false;
			}

			// Lengths are checked first, so the loop below, which stops at the first null
			// character, covers the whole string whenever neither string contains one.
			if( str2.Length != str1.Length )
			{
				return false;
			}

			IntPtr bstr1 = IntPtr.Zero, bstr2 = IntPtr.Zero;
            try
            {
                bstr1 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(str1);
                char* p1 = (char*)bstr1.ToPointer();
                bstr2 = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(str2);
                char* p2 = (char*)bstr2.ToPointer();

                for (; *p1 != '\0' && *p2 != '\0'; p1++, p2++)
                {
                    if (*p1 != *p2)
                        return false;
                }
                return true;
            }
            catch(System.Exception e)
            {
                LogActivity.ReportError("Exception occured in function :: ComparePasswords()", e.Message);
            }
            finally
            {
                // ZeroFreeBSTR clears the plain-text copies before freeing them, even after an
                // early return.
                if (IntPtr.Zero != bstr1)
                    System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr1);
                if (IntPtr.Zero != bstr2)
                    System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(bstr2);
            }
            return false;
		}

		#region settings sync.

		/// <summary>
		/// All three values are needed before the saved settings count as available.
		/// </summary>
		public bool DetectSettingsAvailability()
		{
			return ( !string.IsNullOrEmpty( this.NsUserName ) && !string.IsNullOrEmpty( this.DatabaseName ) && !string.IsNullOrEmpty( this.SqlServerName ) );
		}

		/// <summary>
		/// Does nothing when both the database and the server name are already set; otherwise it
		/// reads the DSN, user id and timeout that Notification Server stored in the registry.
		/// </summary>
		public void RecoverDatabaseSettingsFromNSRegistry()
		{
			if( !string.IsNullOrEmpty( this.DatabaseName ) && !string.IsNullOrEmpty( this.SqlServerName ) )
			{
				return;
			}
			string dsn;
			Utils.GetRegistryValue<string>( Microsoft.Win32.RegistryHive.LocalMachine, "Software\\Brareza\\eXpress\\Notification Server", "DBDsn", Microsoft.Win32.RegistryValueKind.String, out dsn );

			if(!string.IsNullOrEmpty(dsn))
			{
				// For example, a DSN of "SERVER=db1;DATABASE=Main" gives the server "db1" and the
				// database "Main".
				this.SqlServerName = GetConnectionParam(dsn, "SERVER");
				this.DatabaseName = GetConnectionParam(dsn, "DATABASE");
			}

			// UseExisting is set to true whether or not a DSN was found.
			UseExisting = true;
			Utils.GetRegistryValue<string>( Microsoft.Win32.RegistryHive.LocalMachine, "Software\\Brareza\\eXpress\\Notification Server", "DBUserId", Microsoft.Win32.RegistryValueKind.String, out this.SqlUserName );
			// An empty or missing DBUserId means Windows authentication is used.
			UseWindowsAuthentication = string.IsNullOrEmpty(SqlUserName);
			Utils.GetRegistryValue<int>( Microsoft.Win32.RegistryHive.LocalMachine, "Software\\Brareza\\eXpress\\Notification Server", "DBTimeout", Microsoft.Win32.RegistryValueKind.DWord, out this.DatabaseTimeout );
		}

		/// <summary>
		/// param has to be upper case, because keys are upper-cased before the comparison; a part
		/// whose value itself contains '=' is skipped, and null is returned when no key matches.
		/// </summary>
		private static string GetConnectionParam( string dbdsn, string param )
		{
			if( dbdsn == null )
			{
				return null;
			}

			return dbdsn.Split( ';' ).Select( connectionStringComponent => connectionStringComponent.Split( '=' ) ).
				Where( keyValuePair => keyValuePair.Length == 2 ).Where( keyValuePair => keyValuePair[ 0 ].ToUpperInvariant( ) == param ).
				Select( keyValuePair => keyValuePair[ 1 ] ).FirstOrDefault( );

		}


		#endregion settings sync.

        public string GetNsRootUrl()
        {
            return string.Format("{0}://{1}:{2}", NsWebSiteSSL ? "https" : "http", NsWebSiteHost, NsWebSitePort);
        }
    }
}
