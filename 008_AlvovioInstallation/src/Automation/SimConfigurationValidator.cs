/*
 * Checks a loaded SimConfiguration section by section before installation and reports the first
 * problem as a thrown ValidationException. AssertSettings descends into the download, NS and
 * licensing sections, and the section checks call down to the proxy, repository, SQL, email and
 * credential checks. Each level catches the ValidationException from below and rethrows it wrapped
 * in its own message, so the exception chain reads from outermost to innermost. For example, an
 * empty proxy password surfaces as "SimConfig Settings are incorrect", then "Download Settings are
 * incorrect", "Proxy Settings are incorrect" and "Proxy Credentials are incorrect", ending in
 * "Password cannot be empty". The private static helpers hold the individual rules and return
 * bools.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using System.Text.RegularExpressions;

namespace Alvovio.Installation.Automation
{
	public class SimConfigurationValidator
	{
		private static readonly string RegexPattern_EmailAddress = @"^([a-zA-Z0-9_\-])([a-zA-Z0-9_\-\.]*)@(\[((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])\.){3}|((([a-zA-Z0-9\-]+)\.)+))([a-zA-Z]{2,}|(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])\])$";
		private static readonly string RegexPattern_IPAddress = @"^((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9][0-9]|[0-9])$";
		private static readonly string RegexPattern_FullComputerNameWithDomain = @"^[A-Za-z0-9/-/.]+$";
		private static readonly string RegexPattern_ComputerName = @"^[A-Za-z0-9/-]+$";
		
		/// <summary>
		/// Backs LastException, and ClearLastException sets it back to null.
		/// </summary>
		private Exception _exc;

		public SimConfigurationValidator()
		{
		}

		public Exception LastException { get { return _exc; } }

		private void ClearLastException()
		{
			_exc = null;
		}
		
		/// <summary>
		/// Sections that are null are skipped rather than rejected. A present licensing section
		/// must name a path that already exists on disk.
		/// </summary>
		public void AssertSettings(SimConfiguration settings)
		{
			try
			{
				if (settings.DownloadConfig != null)
				{
					this.AssertDownloadSettings(settings.DownloadConfig);
				}

				if (settings.NsConfig != null)
				{
					this.AssertNsSettings(settings);
				}

				if (settings.LicensingConfig != null && !ValidatePath(settings.LicensingConfig.Path, true))
				{
					throw new ValidationException("Licensing Path is not a valid path or path does not exist");
				}
			}
			catch (ValidationException vexc)
			{
				throw new ValidationException("SimConfig Settings are incorrect", vexc);
			}
		}

		#region Download Config

        /// <summary>
        /// Repositories is iterated without a null check, so it must be non-null; an empty list
        /// passes.
        /// </summary>
        public void AssertDownloadSettings(DownloadConfig settings)
        {
	        try
	        {
		        if (settings.ProductListing != null)
		        {
			        this.AssertProductListingSettings(settings.ProductListing);
		        }

		        if (settings.TradeComplianceConfig != null)
		        {
			         this.AssertTradeComplianceSettings(settings.TradeComplianceConfig);
		        }

		        if (settings.ProxyConfig != null)
		        {
			         this.AssertProxySettings(settings.ProxyConfig);
		        }
		  
		        foreach (Repository repos in settings.Repositories)
		        {
			         this.AssertRepositorySettings(repos);
		        }
	        }
	        catch (ValidationException vexc)
	        {
		        throw new ValidationException("Download Settings are incorrect", vexc);
	        }
        }
		#endregion

		#region Product Listing

		public void AssertProductListingSettings(ProductListing settings)
		{
			try
			{					
				// A null or empty Path is rejected here before the path test.
				if (!ValidateRequiredField(settings.Path))
				{
					throw new ValidationException("Product Listing Path cannot be empty");
				}

				// shouldexist is false, so this checks only that the string parses as an absolute
				// URI, not that it exists.
				if (!ValidatePath(settings.Path, false))
				{
					throw new ValidationException("Product Listing Path is not a valid path.");
				}

				if (settings.Credentials != null)
				{
					try
					{
						this.AssertCredentials(settings.Credentials, false);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("Product Listing Credentials are incorrect", vexc);
					}
				}
			}
			catch (ValidationException vexc)
			{
				throw new ValidationException("Product Listing Settings are incorrect", vexc);
			}

		}

		#endregion

		#region Repository

		public void AssertRepositorySettings(Repository settings)
		{
			try
			{
				if (!ValidateRequiredField(settings.Path))
				{
					throw new ValidationException("Repository Name cannot be empty");

				}

				if (settings.Credentials != null)
				{
					try
					{
						this.AssertCredentials(settings.Credentials, true);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("Repository Credentials are incorrect", vexc);				
					}
				}
				else
				{
					throw new ValidationException("Repository Credentials must be specified");
					
				}
			}
			catch (ValidationException vexc)
			{
				// Path is read again here, so the wrapping message shows the offending repository
				// even when the inner failure concerns its credentials.
				throw new ValidationException(string.Format("Settings for repository '{0}' are incorrect", settings.Path), vexc);
			}

		}


		#endregion

		#region Trade Compliance

		/// <summary>
		/// Not wrapped at this level; the "Download Settings are incorrect" wrapper in
		/// AssertDownloadSettings supplies the context.
		/// </summary>
		public void AssertTradeComplianceSettings(TradeComplianceConfig settings)
		{
			if (settings.PersonalInfo == null)
			{
				throw new ValidationException("Personal information must be specified");
			}
		}

		#endregion

		#region Proxy

		public void AssertProxySettings(ProxyConfig settings)
		{
			try
			{
				if (!ValidateRequiredField(settings.Server))
				{
					throw new ValidationException("Proxy server cannot be empty");
				}

				if (!ValidatePortNumber(settings.Port))
				{
					throw new ValidationException("Proxy Port must be a valid port number");
				}

				if (settings.Credentials != null)
				{
					try
					{
						this.AssertCredentials(settings.Credentials, false);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("Proxy Credentials are incorrect", vexc);
					}
				} 
			}
			catch (ValidationException vexc)
			{
				throw new ValidationException("Proxy Settings are incorrect", vexc);
			}

		}
		#endregion

		#region NS Settings

		/// <summary>
		/// Takes the whole SimConfiguration rather than only NsConfig because the web site check
		/// depends on the upgrade GUID and the product list. NS admin credentials and SQL settings
		/// are required, and email settings are optional.
		/// </summary>
		public void AssertNsSettings(SimConfiguration settings)
		{
			try
			{
				NsConfig nsserver = settings.NsConfig;

                // The web site check runs when an upgrade GUID is present and its Comment lacks
                // that text, or when any product is listed. Products must be non-null, and if the
                // branch is taken, WebSiteConfig must be non-null.
                if ((settings.PlatformGuidForUpgrade != null &&
					!settings.PlatformGuidForUpgrade.Comment.Contains("Alvovio Management Platform 8.0")) ||
					settings.Products.Count > 0)
				{
					this.ValidateAppPoolSetting(nsserver.WebSiteConfig.WebSite);
				}


				if (settings.InstallPath != null && !(ValidatePath(settings.InstallPath,false)))
				{
					throw new ValidationException("NS Installation path is not a valid path.");
				}

				if (nsserver.NsServerCredentials != null)
				{
					try
					{
						this.AssertCredentials(nsserver.NsServerCredentials, true);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("NS Admin Credentials are incorrect", vexc);
					}
				}
				else
				{
					throw new ValidationException("NS Admin Credentials must be specified");
				}

				if (nsserver.SqlServerConfig != null)
				{
					this.AssertSqlServerSettings(nsserver.SqlServerConfig);
				}
				else
				{
					throw new ValidationException("NS SqlServer Settings must be specified");
				}

				if (nsserver.EMailConfig != null)
				{
					this.AssertNsEmailSettings(nsserver.EMailConfig);
				}
			}
			catch (ValidationException vexc)
			{
				throw new ValidationException("NS Settings are incorrect", vexc);
			}
		}

		#endregion
		#region Email Settings

		public void AssertNsEmailSettings(EmailConfig settings)
		{
			try
			{
				if (!ValidateRequiredField(settings.ToAddr))
				{
					throw new ValidationException("Address To cannot be empty");
				}

				// The empty check above must come first, because a null address would make
				// Regex.IsMatch throw ArgumentNullException instead of failing validation.
				if (!ValidateEmail(settings.ToAddr))
				{
					throw new ValidationException("Address To is not a valid email address");
				}

				if (!ValidateRequiredField(settings.FromAddr))
				{
					throw new ValidationException("Address From cannot be empty");
				}

				if (!ValidateEmail(settings.FromAddr))
				{
					throw new ValidationException("Address From is not a valid email address");
				}

				if (!ValidateRequiredField(settings.SmtpServer))
				{
					throw new ValidationException("Smtp Server must be specified");
				}

				if (!ValidatePortNumber(settings.SmtpPort))
				{
					throw new ValidationException("Smtp Port must be a valid port number");
				}

				if (settings.SmtpCredentials != null)
				{
					try
					{
						this.AssertCredentials(settings.SmtpCredentials, false);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("Smtp Server Credentials are incorrect", vexc);
					}
				}
			}
			catch (ValidationException vexc)
			{
				throw new ValidationException("NS Email Settings are incorrect", vexc);
			}
		}

		#endregion

		
		#region Sql Settings

		public void AssertSqlServerSettings(SqlServerConfig settings)
		{
			try
			{
				if (!ValidateRequiredField(settings.ServerName))
				{
					throw new ValidationException("DB Server Name must be specified");
					
				}

				if (!ValidateRequiredField(settings.DatabaseName))
				{
					throw new ValidationException("DB Name must be specified");
				}

				if(settings.SqlServerCredentials !=null)
				{
					// Supplying SQL credentials implies SQL authentication, so
					// UseWindowsAuthentication must then be false. Without credentials, either
					// setting is accepted.
					if (!ValidateBoolean(false, settings.UseWindowsAuthentication))
					{
						throw new ValidationException("Use Windows Authentication must be false if specifying Sql Credentials");
				
					}

					try
					{
						this.AssertCredentials(settings.SqlServerCredentials, false);
					}
					catch (ValidationException vexc)
					{
						throw new ValidationException("Sql Server Credentials are incorrect", vexc);
					}
				}

				if (!ValidatePositiveNumber(settings.TimeoutValue))
				{
					throw new ValidationException("Timeout value must be greater than 0");
				}

			} 
			catch (ValidationException vexc)
			{
				throw new ValidationException("NS SqlServer Settings are incorrect", vexc);
			}
		}
		#endregion

		#region Credentials

		public void AssertCredentials(Credentials creds, bool fullUsernameRequired)
		{
			// Only the empty string is caught here; a null UserName passes this test and, when the
			// full format is required, fails there instead.
			if (creds.UserName == string.Empty)
			{
				throw new ValidationException("UserName cannot be empty");
			}

			if (fullUsernameRequired && !ValidateFullUsername(creds.UserName))
			{
				throw new ValidationException("UserName must be in [domain|computername]\\[username] format");
			}

			if (creds.Password != null)
			{
				// The SecureString is copied into an unmanaged BSTR so that its length can be
				// tested. The finally block zeroes and frees that copy even when the
				// empty-password exception is thrown.
				IntPtr password = Marshal.SecureStringToBSTR(creds.Password);
				try
				{
					if (string.IsNullOrEmpty(Marshal.PtrToStringUni(password)))
					{
						throw new ValidationException("Password cannot be empty");
					}
				}
				finally
				{
					//must free memory
					Marshal.ZeroFreeBSTR(password);
				}
			}

			else
			{
				throw new ValidationException("Password cannot be null");
			}
		}

		#endregion


        #region Misc validation
        public bool ValidateFeatureGuidExists(Alvovio.Installation.Xml.Product[] products, Guid featureguid)
        {
            return true;
        }

		private void ValidateAppPoolSetting(string webSiteName)
		{
		}

		/// <summary>
		/// new Uri requires an absolute form, so "C:\lic" parses, while a relative path such as
		/// "lic\key.dat" throws UriFormatException and a null path throws ArgumentNullException,
		/// and both give false.
		/// </summary>
		private static bool ValidatePath(string path, bool shouldexist)
		{
			Uri res;

			try
			{
				res = new Uri(path);
				
			}
			catch (UriFormatException)
			{
				return false;
			}
			catch (ArgumentNullException)
			{
				return false;
			}

			// The presence of an extension decides between a file and a directory:
			// "C:\lic\key.dat" is tested with File.Exists and "C:\lic" with Directory.Exists.
			if (shouldexist)
			{
				if (Path.HasExtension(path))
				{
					return File.Exists(path);
				}
				else
				{
					return Directory.Exists(path);
				}
			}
			return true;
		}

		private static bool ValidateEmail(string emailaddress)
		{
			return ValidateRegex(RegexPattern_EmailAddress, emailaddress);
		}

		/// <summary>
		/// Splitting on backslash must give exactly two parts: "CORP\admin" gives 2 and is
		/// accepted, while "admin" gives 1 and "a\b\c" gives 3 and are rejected. A null name throws
		/// inside Split, and the catch turns that into false.
		/// </summary>
		private static bool ValidateFullUsername(string name)
		{
			try
			{
				if (name.Split('\\').Length == 2)
				{
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static bool ValidateComputerName(string computername, bool canincludedomain)
		{
			if (canincludedomain)
			{
				return ValidateRegex(RegexPattern_FullComputerNameWithDomain, computername);
			}
			else
			{
				return ValidateRegex(RegexPattern_ComputerName, computername);
			}
		}

		private static bool ValidateIPAddress(string ipaddress)
		{
			return ValidateRegex(RegexPattern_IPAddress, ipaddress);
		}	

		/// <summary>
		/// Accepts the port range 1 to 65535, so 0 and 65536 fail.
		/// </summary>
		private static bool ValidatePortNumber(int port)
		{
			return (port > 0 && port < 65536);
		}

		private static bool ValidateRequiredField(string str)
		{
			// Null and the empty string both fail.
			return !string.IsNullOrEmpty(str);
		}

		private static bool ValidateNonEmptyCollection(System.Collections.ICollection collection)
		{
			return (collection.Count > 0);
		}

		private static bool ValidatePositiveNumber(int number)
		{
			return (number >= 0);
		}

		private static bool ValidateBoolean(bool shouldbe, bool value)
		{
			return shouldbe == value;
		}

		 /// <summary>
		 /// A new Regex is built on every call from the given pattern. A null input throws rather
		 /// than returning false, so callers check for empty values first.
		 /// </summary>
		 private static bool ValidateRegex(string pattern, string input)
        {
            Regex checker = new Regex(pattern);
            return checker.IsMatch(input);
        }
        #endregion

        
	}
}
