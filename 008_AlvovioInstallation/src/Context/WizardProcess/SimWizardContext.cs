/*
 * Holds the single active wizard context in a static field and connects it to the application
 * context, the license manager and the task managers it creates. CreateContext frees any earlier
 * context, builds a new instance with its managers, records uninstall targets, sets the status to
 * InProgress, applies the loaded automation configuration and registers the instance as a child
 * context. FreeContext runs OnFreeContext on a background thread, which can save the current
 * configuration and results files, logs metrics and unregisters the instance. That thread clears
 * the static field only if it still points at the freed instance, and WaitOnCurrentContext polls
 * until this happens. GetCurrentConfiguration builds the reverse of LoadSimConfigurationSettings,
 * mostly from registry-backed settings and manager state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Security.Cryptography;

using Alvovio.Installation.Model;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;
using Alvovio.Installation;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Xml;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.ErrorHandling;
using Alvovio.Installation.UI;

using Microsoft.Win32;
using System.ServiceProcess;
using MetricCategory = Alvovio.Installation.Logging.MetricCategory;
using ProxySettings = Alvovio.Installation.Helpers.ProxySettings;

namespace Alvovio.Installation.Context.WizardProcess
{
	/// <summary>
	/// SimWizardContext singleton implementation - the sole active instance of this class is a container for
	/// the entire wizard process context and must be created at the start of wizard process execution and freed
	/// at the end of it in order to ensure proper logic flow. There are child (component) singletons that are
	/// involved in the process.
	/// The wizard context is automatically assigned to the the user
	/// interface instance started by a wizard class, and also acts as a container for managers of specific
	/// tasks (such as installation of products, software configuration, etc).
	/// </summary>
	[Serializable]
	public sealed class SimWizardContext : SimContext
	{    
		#region private declarations        
		/// <summary>
		/// The one active context. CreateContext assigns it, and the free thread clears it with a
		/// compare-exchange, so a context created meanwhile is never wiped.
		/// </summary>
		private static SimWizardContext _current;
		private InstallManager _installmgr;
		private UninstallManager _uninstallmgr;
		private PackageBuildManager _pkgmgr;
		private ReadinessCheckManager _rcmgr;        
		private DownloadManager _downloadmgr;
		private WizardManager _wizmgr;

		//Contains the detailed error return from a script
		private string _actionFailureText = string.Empty;
		/// <summary>
		/// Errors gathered during the run. The list reference never changes; callers change its
		/// contents through WizardDetectedErrors.
		/// </summary>
		private readonly List<ProcessError> _detectedErrors = new List<ProcessError>();
		/// <summary>
		/// Starts at the enum's default value and is only ever raised through SetWizardStatus.
		/// </summary>
		private WizardStatus _wizStatus;
		#endregion 

		/// <summary>
		/// Static lock shared by all instances. It serialises additions to and removals from the
		/// application's ChildContexts, and makes AbortRunningThreads and OnFreeContext exclude
		/// each other.
		/// </summary>
		private static object _lockObj = new Object();
		private static object SyncRoot { get { return _lockObj; } }

		//This method retrieves the context and polls it until it gets set to null indicating that the contect has 
		// been freed and all relevant threads have been stopped. 
		public static void WaitOnCurrentContext()
		{
			// Returns at once if no context exists. Otherwise it checks once a second until the
			// free thread clears _current, and it never returns if that never happens. Each check
			// of Current while the field is null writes an info log line.
			while (SimWizardContext.Current != null)
			{
				Thread.Sleep(1000);
			}
		}

		#region Public Properties
		/// <summary>
		/// Delegates to the WizardManager, so it is usable only after the constructor has created
		/// _wizmgr.
		/// </summary>
		public WizardMode CurrentWizardMode { get { return WizardManager.CurrentWizardMode; } }
		/// <summary>
		/// Can return null, for example before CreateContext or after a free has completed. Every
		/// null read is logged.
		/// </summary>
		public static SimWizardContext Current
		{
			get
			{
				if (_current == null)
				{
					LogActivity.ReportInfo("A current SimWizardContext was not initialized.  Instance does not exist.");
				}
				return _current;
			}
		}

		public WizardStatus WizardStatus { get { return _wizStatus; } }
		public void SetWizardStatus(WizardStatus status)
		{
			// Relies on the numeric order of WizardStatus members. A value at or below the current
			// one is ignored, so a status can never be lowered within one context and a repeated
			// value does not rewrite the registry.
			if (status > _wizStatus)
			{
				_wizStatus = status;

				//also set the wizard status in the registry for all customers who want to shortcut logic for their own needs
				string keyPath = "SOFTWARE\\BRAREZA\\Aim\\";
				// Opens the key under HKEY_LOCAL_MACHINE with write access and creates it when it
				// is missing. This needs rights to write that hive; an exception here propagates
				// to the caller, and during CreateContext it lands in its catch block.
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				if (rk == null)
				{
					//subkey does not exist, create it
					rk = Registry.LocalMachine.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
				// Written as a DWORD, so the registry holds the enum's integer value rather than
				// its name.
				rk.SetValue("WizardStatus", _wizStatus, RegistryValueKind.DWord);
			}
		}

		//when an error happens, this is the message we want to save to present to the (possibly UI-less) user
		public string WizardErrorMessage { get { return _actionFailureText; } set { _actionFailureText = value; } }
		/// <summary>
		/// Internal access to the shared error list; callers add to it directly.
		/// </summary>
		internal List<ProcessError> WizardDetectedErrors { get { return _detectedErrors; } }

		//these nested class properties are exposed here for convenience, allowing access to various wizard functions through one object
		public InstallManager InstallManager { get { return _installmgr; } }
		public UninstallManager UninstallManager { get { return _uninstallmgr; } }
		public PackageBuildManager PackageBuildManager { get { return _pkgmgr; } }
		public DownloadManager DownloadManager { get { return _downloadmgr; } }
		public ReadinessCheckManager ReadinessCheckManager { get { return _rcmgr; } }
		public WizardManager WizardManager { get { return _wizmgr; } }
		#endregion   
		#region Public Methods
		/// <summary>
		/// Builds and installs the context in a fixed order. The previous context is freed, the
		/// start is logged, the constructor creates the managers, and the required params are
		/// applied. Then the license manager is hooked up, warnings are reset, the status is set,
		/// configuration is loaded, console events are attached and the instance is registered. Any
		/// failure writes a crash dump, logs and rethrows the original exception. _current is not
		/// reset in the catch, so a failure after construction leaves that instance as Current.
		/// </summary>
		private static SimWizardContext CreateContext(WizardMode mode, bool UI, params object[] modeParams)
		{
			// Creating the context is the first thing our wizard does, so we should have no previous
			// context unless something has gone seriously wrong or a new session has started.
			try
			{
				// FreeContext is asynchronous, so the old context's OnFreeContext may still be
				// running while this one is built. The compare-exchange in the free thread keeps
				// it from nulling the new _current.
				if (_current != null)
				{
					FreeContext();
				}
				StringBuilder sb = new StringBuilder();
				sb.Append(string.Format("Creating SimWizardContext for mode '{0}'", mode));
				// Each param is followed by a comma. For example, two params A and B produce "
				// with params [A,B,]". A null param would throw in ToString and end up in the
				// catch.
				if (modeParams.Length != 0)
				{
					sb.Append(" with params [");
					foreach (var param in modeParams)
					{
						sb.Append(param.ToString());
						sb.Append(",");
					}
					sb.Append("]");
					
				}
				Output.ReportInfo(sb.ToString());
				if (!String.IsNullOrEmpty(SimApplicationContext.Current.ConfigurationSavePath))
				{
					Output.ReportInfo(String.Format("Application Context ConfigurationSavePath '{0}' specified; On FreeContext the current configuration will be saved to the file",
						SimApplicationContext.Current.ConfigurationSavePath));
				}
				
				// _current must be assigned before SetRequiredParams, because that method reaches
				// the uninstall manager through _current rather than this.
				_current = new SimWizardContext(mode, UI);
				_current.SetRequiredParams(modeParams);
				
				// In UpdateLicenses mode the license manager gets no context. The second argument
				// is true only for CreatePackage.
				LicenseManager.Instance.SetContext(_current.CurrentWizardMode == WizardMode.UpdateLicenses ? null : _current,
					_current.CurrentWizardMode == WizardMode.CreatePackage);
	
				SimApplicationContext.Current.ProductListingManager.ResetProductWarnings();                                               
				// This first status change also writes the registry value, as long as InProgress
				// ranks above the default status.
				_current.SetWizardStatus(WizardStatus.InProgress);

				// A null Configuration is allowed; the method then only logs that registry
				// defaults are used.
				_current.LoadSimConfigurationSettings(SimApplicationContext.Current.Configuration);
				((ConsoleEvents)SimApplicationContext.Current.Properties["console_events"]).AddContextEvents(_current);
				
				// Registration happens last, so OnFreeContext, which returns early for
				// unregistered contexts, does nothing for a context whose creation failed before
				// this point.
				lock (SyncRoot)
				{
					SimApplicationContext.Current.ChildContexts.Add(_current);                                
				}
				return _current;
			}
			catch (Exception ex)
			{
				// The crash dump is taken before logging. The bare throw keeps the original stack
				// trace for the caller.
				InstallClasses.Utils.UtilsOps.CreateCrashDump();  
				Output.ReportError("Exception during creation of WizardContext:" + ex);
				throw;
			}
		}

		/// <summary>
		/// Non-interactive entry point: UI is false, so the WizardManager receives true as its
		/// third constructor argument.
		/// </summary>
		public static void CreateContext(WizardMode mode, params object[] modeParams)
		{
			CreateContext(mode, false, modeParams);
		}


		/// <summary>
		/// The form is attached only after CreateContext returns, so during configuration loading
		/// the WizardManager has no form yet.
		/// </summary>
		public static void CreateInteractiveContext(WizardForm form, WizardMode mode, params object[] modeParams)
		{
			CreateContext(mode, true, modeParams);
			_current.WizardManager.WizardForm = form;
		}

		/// <summary>
		/// Used only in Uninstall mode, where every mode param must be a Product; any other type
		/// throws InvalidCastException inside CreateContext. Products whose install GUID is already
		/// in the dictionary are skipped, so the first one with a given GUID wins.
		/// </summary>
		private void SetRequiredParams(object[] modeParams)
		{
			if (CurrentWizardMode == WizardMode.Uninstall)
			{
				foreach (Product product in modeParams)
				{
					if (!_current.UninstallManager.ComponentsToUninstallDictionary.ContainsKey(product.ProductInstallGuid))
					{
						_current.UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
					}
				}
			}
		}

		/// <summary>
		/// CopyNsCredentials runs before any manager exists, and its failures are logged, not
		/// thrown. Every manager receives this instance as its owner. The launch counter is created
		/// at 0 on first use and incremented here, so the first wizard in the process sees 1 and
		/// the next one sees 2.
		/// </summary>
		private SimWizardContext(WizardMode mode, bool UI)
		{
			CopyNsCredentials();
			
			_installmgr = new InstallManager(this);
			_uninstallmgr = new UninstallManager(this);
			_pkgmgr = new PackageBuildManager(this);
			_rcmgr = new ReadinessCheckManager(this);
			_downloadmgr = new DownloadManager(this);
			_wizmgr = new WizardManager(this, mode, !UI);
			
			if (!SimApplicationContext.Current.Properties.ContainsKey("wizard_launch_count"))
				SimApplicationContext.Current.Properties.Add("wizard_launch_count", 0);

			// In these two modes an already known database name marks both the working and the
			// preserved configuration parameters to reuse that database; an empty name leaves both
			// flags unchanged.
			if (mode == WizardMode.ReconfigureDatabase || mode == WizardMode.RepairITMS)
			{
				/* if we don't have a database it means the database has been deleted or we recently upgraded a prior install. We do not 
				 * want to use the existing database name which is picked up by the MD at that point. */
				if (!String.IsNullOrEmpty(_installmgr.ConfigParams.DatabaseName))
				{
					_installmgr.PreserverdConfigParams.UseExisting = true;
					_installmgr.ConfigParams.UseExisting = true;
				}
			}
			// The counter is stored boxed in the Properties bag, so it is unboxed, incremented and
			// stored back.
			var launchCount = (int)SimApplicationContext.Current.Properties["wizard_launch_count"];
			SimApplicationContext.Current.Properties["wizard_launch_count"] = ++launchCount;

			// Pairs with the "Closing" metric written in OnFreeContext.
			SimApplicationContext.Current.MetricsLog.LogMessage(string.Format("Wizard (Mode '{0}') Launched", mode), MetricCategory.SIM);
		}

		/// <summary>
		/// Takes the same static lock as OnFreeContext, so threads are never aborted while a
		/// context is being saved and unregistered.
		/// </summary>
		public override void AbortRunningThreads()
		{
			lock (SyncRoot)
			{
				base.AbortRunningThreads();
			}
		}

		/// <summary>
		/// Searches only the products selected for install. It returns the first one with the given
		/// product GUID that also passes the filter, with a null filter accepting any product, and
		/// null when none match.
		/// </summary>
		public override Product GetProductByProductGuid(Guid productGuid, Func<Product, bool> filter = null)
		{
			return InstallManager.ComponentsToInstall.FirstOrDefault(p => p.ProductGuid == productGuid && (filter == null || filter(p)));
		}

		/// <summary>
		/// releaseDate stays DateTime.MinValue when no platform product is selected. A date from
		/// ReleasedPlatforms, keyed by install GUID, takes precedence over the product's own date,
		/// and only the product's own date is converted to UTC here.
		/// </summary>
		public override Product GetActivePlatformProduct(out DateTime releaseDate)
		{
			releaseDate = DateTime.MinValue;
			Product platform = ProductListingManager.GetPlatform(InstallManager.ComponentsToInstall, false);
			if (platform != null)
			{
				if (SimLicenseContext.ReleasedPlatforms.ContainsKey(platform.ProductInstallGuid))
					releaseDate = SimLicenseContext.ReleasedPlatforms[platform.ProductInstallGuid].PlatformReleaseDate;
				else
					releaseDate = platform.ReleasedDate.ToUniversalTime();
			}
			return platform;
		}

		/// <summary>
		/// Lazy iterator: ComponentsToInstall is read when the caller enumerates, not when the
		/// method is called. The HashSet makes products that share a ProductGuid yield only the
		/// first one found.
		/// </summary>
		public override IEnumerable<Product> GetProductsByLicenseGuid(Guid licenseGuid)
		{
			ProductsCollection products = InstallManager.ComponentsToInstall;
			var playingsSet = new HashSet<Guid>();
			foreach (var product in products.Where(p => p.Licenses.Any(l => l.LicenseGuid == licenseGuid)))
			{
				if (!playingsSet.Contains(product.ProductGuid))
				{
					playingsSet.Add(product.ProductGuid);
					yield return product;
				}
			}
		}

		/// <summary>
		/// Does nothing when no context is active. The instance is captured so the thread frees
		/// that exact context even if _current is replaced meanwhile. The license manager is
		/// detached at once on the calling thread, before the background work ends. If
		/// OnFreeContext throws, the compare-exchange is skipped and _current stays set, so
		/// WaitOnCurrentContext keeps waiting.
		/// </summary>
		public static void FreeContext()
		{
			if (_current != null)
			{
				SimWizardContext contextToFree = _current;
				new Thread(delegate()
				{
					using (Progress.Supress())
					{
						contextToFree.OnFreeContext();
						Interlocked.CompareExchange(ref _current, null, contextToFree);
					}
				}) { Name = "FreeContextThread" }.Start();
				LicenseManager.Instance.SetContext(null, false);
			}
		}

		/// <summary>
		/// The ChildContexts membership check makes a second free of the same instance a no-op.
		/// Configuration and results are saved before base.OnFreeContext runs, while the managers
		/// still hold this run's state, and the instance is removed from ChildContexts last.
		/// </summary>
		protected override void OnFreeContext()
		{
			lock (SyncRoot)
			{
				if (!SimApplicationContext.Current.ChildContexts.Contains(this))
					return;

				if (!String.IsNullOrEmpty(SimApplicationContext.Current.ConfigurationSavePath))
				{
					//saves configuration on context free in order to avoid headaches.
					SimConfiguration currentConfig = GetCurrentConfiguration();
					currentConfig.Save(SimApplicationContext.Current.ConfigurationSavePath);
				}

				if (!String.IsNullOrEmpty(SimApplicationContext.Current.ResultsSavePath))
				{
					SimWizardResults results = GetCurrentWizardResults();
					results.Save(SimApplicationContext.Current.ResultsSavePath);
				}

				SimApplicationContext.Current.MetricsLog.LogMessage(
			   string.Format("Wizard (Mode '{0}') Closing", CurrentWizardMode), MetricCategory.SIM);
				SimApplicationContext.Current.MetricsLog.LogSummary();
				SimApplicationContext.Current.ProductListingManager.ResetProductWarnings();
				base.OnFreeContext();
				SimApplicationContext.Current.ChildContexts.Remove(this);
			}
		}

		#region Private Methods

		/// <summary>
		/// The status is always recorded, but the error message is included only when the status is
		/// Error. In CreatePackage mode, products and packages are reported as
		/// CompressedAndPackaged only if the whole wizard reached Success. In other modes the state
		/// comes from each product's own install and configure flags.
		/// </summary>
		private SimWizardResults GetCurrentWizardResults()
		{
			SimWizardResults results = new SimWizardResults();

			results.WizardStatus = WizardStatus.ToString();
			if (this.WizardStatus == WizardStatus.Error)
			{
				results.WizardErrorMessage = WizardErrorMessage;
			}

			if (CurrentWizardMode == WizardMode.CreatePackage)
			{
				foreach (var product in InstallManager.ComponentsToInstall)
				{
					InstallComponent prodComp = new InstallComponent
					{
						Value = product.ProductInstallGuid,
						Comment = product.NameAndVersion,
						State = WizardResultState.NotCompressedAndPackaged.ToString()
					};
					if (WizardStatus == WizardStatus.Success)
					{
						prodComp.State = WizardResultState.CompressedAndPackaged.ToString();
					}

					results.Products.Add(prodComp);
				}

				foreach (var package in InstallManager.ComponentsToInstall.GetPackages())
				{
					InstallComponent prodComp = new InstallComponent
					{
						Value = package.PackageCode,
						Comment = package.NameAndVersion,
						State = WizardResultState.NotCompressedAndPackaged.ToString()
					};
					if (WizardStatus == WizardStatus.Success)
					{
						prodComp.State = WizardResultState.CompressedAndPackaged.ToString();
					}

					results.Packages.Add(prodComp);
				}
				return results;
			}

			//uninstall passes UninstallManager.ComponentsToInstall with status on the products which are being taken away from install
			var uninstallPreparedComponents = new ProductsCollection(ProductsTree.ReturnMode.Normal);
			// Products queued for uninstall come first, followed by the install selection, so the
			// uninstall result shows the products being removed.
			uninstallPreparedComponents.AddRange(UninstallManager.ComponentsToUninstallDictionary.Values);
			uninstallPreparedComponents.AddRange(InstallManager.ComponentsToInstall);

			foreach (var product in uninstallPreparedComponents)
			{
				InstallComponent prodComp = new InstallComponent
				{
					Value = product.ProductInstallGuid,
					Comment = product.NameAndVersion,
					State = WizardResultState.NotInstalled.ToString()
				};
				// Type is filled in only for installed products; a not-installed entry has State
				// NotInstalled and no Type.
				if (product.Installed)
				{
					prodComp.Type = product.InstallState.ToString();
					prodComp.State = WizardResultState.Installed.ToString();
					if (product.Configured)
					{
						prodComp.State = WizardResultState.InstalledAndConfigured.ToString();
					}
				}

				results.Products.Add(prodComp);
			}
         
			// packages that are part of already installed products are wrong in uninstall scenarios
			foreach (Package package in uninstallPreparedComponents.GetPackages())
			{
				InstallComponent prodComp = new InstallComponent
				{
					Value = package.PackageCode,
					Comment = package.NameAndVersion,
					State = WizardResultState.NotInstalled.ToString()
				};
            
				// A package's state is queried from the product listing manager, not from its
				// owning product. A package counts as configured when the listing manager says so,
				// or whenever the application runs with NoNS set.
				InstallState state = SimApplicationContext.Current.ProductListingManager.PackageInstalled(package);
				if (state != InstallState.NotInstalled)
				{
					prodComp.Type = state.ToString();
					prodComp.State = WizardResultState.Installed.ToString();
					if (SimApplicationContext.Current.ProductListingManager.PackageConfigured(package) || SimApplicationContext.Current.NoNS)
					{
						prodComp.State = WizardResultState.InstalledAndConfigured.ToString();
					}
				}

				results.Packages.Add(prodComp);
			}
			return results;
		}

		/// <summary>
		/// Copies an automation configuration into the managers section by section. Absent sections
		/// leave the managers' current values. Product selection is then applied only when the
		/// interactivity mode is not Normal, or when this is the first wizard launched in the
		/// process.
		/// </summary>
		private void LoadSimConfigurationSettings(SimConfiguration config)
		{
			if (config != null)
			{
				Output.ReportInfo("SimWizardContext using loaded configuration settings");
            
				// DOWNLOAD CONFIG
				if (config.DownloadConfig != null)
				{
					// Trade Compliance
					if (config.DownloadConfig.TradeComplianceConfig != null)
					{
						TradeComplianceConfig tradeCompConfig = config.DownloadConfig.TradeComplianceConfig;
						var personalInfo = new PersonalInformation
						{
							CompanyName = tradeCompConfig.PersonalInfo.CompanyName,
							FirstName = tradeCompConfig.PersonalInfo.FirstName,
							LastName = tradeCompConfig.PersonalInfo.LastName,
							Address1 = tradeCompConfig.PersonalInfo.Address1,
							Address2 = tradeCompConfig.PersonalInfo.Address2,
							Email = tradeCompConfig.PersonalInfo.Email,
							City = tradeCompConfig.PersonalInfo.City,
							StateProvinceName = tradeCompConfig.PersonalInfo.StateProvinceName,
							CountryName = tradeCompConfig.PersonalInfo.CountryName,
							Phone = tradeCompConfig.PersonalInfo.Phone,
							ZipCode = tradeCompConfig.PersonalInfo.ZipCode
						};
						// Only the first and last names from the trade compliance section are
						// written to the log.
						Output.ReportInfo(string.Format("Using personal information for {0} specified in configuration",
							personalInfo.FirstName + " " + personalInfo.LastName));
					}
               
					// License Key Store
					if (config.DownloadConfig.LocalLicenseStorePath != null)
					{
						// A null path leaves the license manager's current store path unchanged.
						LicenseManager.Instance.LocalLicenseStorePath = config.DownloadConfig.LocalLicenseStorePath;
					}
               
					// Proxy & PDC are settings with real persistence and do not need to be overwritten by installed settings.
				}
            
				// NS CONFIG
				if (config.NsConfig != null)
				{
					// ConfigParams is modified in place. When NsConfig is present, its
					// SqlServerConfig and WebSiteConfig are dereferenced without null checks and
					// so must be set.
					NsConfigureParameters ns = InstallManager.ConfigParams;
					ns.InstallPath = config.InstallPath;

					Credentials adminCreds = Credentials.DecryptCredentials(config.NsConfig.NsServerCredentials);
					ns.NsUserName = adminCreds.UserName;
					ns.NsPassword = adminCreds.Password;
               
					// 'SQLSETTING'
					ns.SqlServerName = config.NsConfig.SqlServerConfig.ServerName;
					// Windows authentication is the default and is switched off only when SQL
					// credentials are supplied and decrypted.
					ns.UseWindowsAuthentication = true;
					if (config.NsConfig.SqlServerConfig.SqlServerCredentials != null)
					{
						Credentials sqlCreds = Credentials.DecryptCredentials(config.NsConfig.SqlServerConfig.SqlServerCredentials);
						ns.UseWindowsAuthentication = false;
						ns.SqlUserName = sqlCreds.UserName;
						ns.SqlPassword = sqlCreds.Password;
					}
					ns.DatabaseName = config.NsConfig.SqlServerConfig.DatabaseName;
					ns.DatabaseTimeout = config.NsConfig.SqlServerConfig.TimeoutValue;

					// IF 'EMAIL'
					ns.ConfigEmail = false;
					if (config.NsConfig.EMailConfig != null)
					{
						ns.ConfigEmail = true;
						ns.FromAddress = config.NsConfig.EMailConfig.FromAddr;
						ns.ToAddress = config.NsConfig.EMailConfig.ToAddr;
						ns.SmtpServer = config.NsConfig.EMailConfig.SmtpServer;
						ns.SmtpPort = config.NsConfig.EMailConfig.SmtpPort;
						ns.SmtpEnableSsl = config.NsConfig.EMailConfig.SmtpEnableSsl;
						if (config.NsConfig.EMailConfig.SmtpCredentials != null)
						{
							Credentials smtpCreds = Credentials.DecryptCredentials(config.NsConfig.EMailConfig.SmtpCredentials);
							ns.SmtpUserName = smtpCreds.UserName;
							ns.SmtpPassword = smtpCreds.Password;
						}
					}

					// 'WEB'
					ns.NsWebSiteSSL = config.NsConfig.WebSiteConfig.WebSiteSsl;
					ns.NsWebSiteHost = config.NsConfig.WebSiteConfig.WebSiteHost;
					// An absent custom host falls back to the plain host value.
					ns.NsWebSiteCustomHost = config.NsConfig.WebSiteConfig.WebSiteCustomHost ?? ns.NsWebSiteHost;
					ns.NsWebSitePort = config.NsConfig.WebSiteConfig.WebSitePort;
					ns.NsWebSite = config.NsConfig.WebSiteConfig.WebSite;

					Output.ReportInfo(
						string.Format("Using NS Configuration parameters specified in configuration"));
				}


				// OPTIONAL INSTALLS 
				if (config.OptionalInstalls != null)
				{
					// The Install and Include flags of each optional package are both set from the
					// same configuration value.
					InstallManager.OptionalInstallsSettings.InstallLanguagePacks = config.OptionalInstalls.LanguagePacks;
					InstallManager.OptionalInstallsSettings.InstallDocumentationPacks = config.OptionalInstalls.DocumentationPacks;
					InstallManager.OptionalInstallsSettings.InstallMigrationWizard = config.OptionalInstalls.MigrationWizard;
					InstallManager.OptionalInstallsSettings.IncludeLanguagePacks = config.OptionalInstalls.LanguagePacks;
					InstallManager.OptionalInstallsSettings.IncludeDocumentationPacks = config.OptionalInstalls.DocumentationPacks;
					InstallManager.OptionalInstallsSettings.IncludeMigrationWizard = config.OptionalInstalls.MigrationWizard;
				}

				// GENERAL INSTALLER CONFIG
				string fileReference = string.Empty;
            
				// InstallPath may already have been set in the NS section; a non-null value here
				// sets it again. The log line gets the " specified in configuration" suffix only
				// when the value came from the file.
				if (config.InstallPath != null)
				{
					InstallManager.ConfigParams.InstallPath = config.InstallPath;
					fileReference = " specified in configuration";
				}
				Output.ReportInfo(string.Format(
					 "Using install destination path '{0}'{1}",
					 InstallManager.ConfigParams.InstallPath, fileReference));

				fileReference = string.Empty;
				// The same pattern as for the install path. A null PackageDestinationPath leaves
				// the package manager's path as it was.
				if (config.PackageDestinationPath != null)
				{
					PackageBuildManager.PackagePath = config.PackageDestinationPath;
					fileReference = " specified in configuration";
				}
				Output.ReportInfo(string.Format(
					 "Using package build destination path '{0}'{1}",
					 PackageBuildManager.PackagePath, fileReference));

				// An empty or missing KMS backup path falls back to config.InstallPath, which may
				// itself be null.
				if (config.KmsKeyConfig != null)
				{
					//Use the same install destination as backup path if no backup path is specified

					if (string.IsNullOrEmpty(config.KmsKeyConfig.BackupPath))
					{
						SimApplicationContext.Current.KMSBackupPath = config.InstallPath;
					}
					else
					{
						SimApplicationContext.Current.KMSBackupPath = config.KmsKeyConfig.BackupPath;
					}
                        
					SimApplicationContext.Current.KMSPassword = config.KmsKeyConfig.Password;
					SimApplicationContext.Current.KMSRestorePath = config.KmsKeyConfig.RestorePath;
					SimApplicationContext.Current.KMSRestorePassword = config.KmsKeyConfig.RestorePassword;

					Output.ReportInfo(string.Format("Using KMS keys Configuration parameters specified in configuration"));
				}

				// ITA CONFIG
				if (config.ItaConfig != null)
				{
					// ITAConfigParams is modified in place, like ConfigParams above.
					ITAConfigurationParameters ita = InstallManager.ITAConfigParams;

					ita.ITAAnalysisServerDatabaseName = config.ItaConfig.AnalysisServerDBName;
					ita.ITASQLDBVersion = config.ItaConfig.SQLServerDBVersion;
					ita.ITAAnalysisServerName = config.ItaConfig.AnalysisServerName;
					ita.ITAReportFolderName = config.ItaConfig.ReportFolderName;
					ita.ITAReportServerName = config.ItaConfig.ReportServerName;
					ita.ITAReportServerUseWindowsAuthentication = config.ItaConfig.UseWindowsAuthentication;
					ita.UseExistingITAAnalysisServerDatabase = config.ItaConfig.UseExistingAnlysisDatabase;
					ita.UseExistingITAReportServerFolder = config.ItaConfig.UseExistingReportServerFolder;
					ita.ITARSBrowserRole = config.ItaConfig.ITARSBrowserRole;

					// Report server credentials are read only when Windows authentication is off.
					// The password goes to the ITA configuration manager, not to the ITA parameter
					// object.
					if (!ita.ITAReportServerUseWindowsAuthentication && config.ItaConfig.ReportServerCredentials != null)
					{
						Credentials reportCreds = Credentials.DecryptCredentials(config.ItaConfig.ReportServerCredentials);
						ita.ITAReportServerUserName = reportCreds.UserName;
						InstallManager.ITAConfigurationManager.ITAStoredCredentialPassword = reportCreds.Password;
					}
				}
            
				// The constructor has already incremented the counter, so in Normal mode this
				// block runs only for the first context, whose count is 1. Any other interactivity
				// mode applies the automation operation on every launch.
				if (SimApplicationContext.Current.InteractivityMode != InteractivityMode.Normal ||
					 ((int)SimApplicationContext.Current.Properties["wizard_launch_count"]) <= 1)
				{
               			
					// "AutomationOperation"
					if (config.AutomationOperation != null)
					{
						//we need to wait for the product listing to be loaded before plugging into it...
						ConsoleEvents.WaitForInitialization(25000);

						List<Product> selectedProducts = new List<Product>();
						ProductFilter filter = null;
						// AllProducts is supported only in CreatePackage mode, which selects from
						// the full listing with a package-build filter, and in HotFixes mode,
						// which installs every available hotfix. Every other mode logs a warning
						// and selects nothing.
						if (config.AutomationOperation.Products == AutomationProducts.AllProducts)
						{
							// Populate 'InstallTree' with all components
							if (CurrentWizardMode == WizardMode.CreatePackage)
							{
								// Assumes the product listing is a PartialProductListing; any
								// other type makes the cast throw.
								filter = ProductFilter.CreateFilterForPackageBuildSelection(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values);

								DependencySelector selector = new DependencySelector(filter);
								if (selector.SelectProducts(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, false))
								{
									foreach (Product product in selector.SelectedProducts)
									{
										Output.ReportInfo(string.Format("Adding product to SelectedComponents: '{0}'", product.NameAndVersion));
										InstallManager.ComponentsToInstall.Add(product);
									}
								}
							}
							else if (CurrentWizardMode == WizardMode.HotFixes)
							{
								HotFixesProductsView.InstallHotfixes(HotFixesProductsView.GetHotfixes());
							}
							else
							{
								Output.ReportWarning(string.Format("Product selection mode 'AllProducts' cannot be used with Wizard Mode '{0}' - Skipping product selection", CurrentWizardMode));
							}
						}
						else
						{
							if (CurrentWizardMode == WizardMode.HotFixes)
							{
								// Hotfixes are matched by name against config.ProductNames,
								// ignoring case under the invariant culture.
								HotFixesProductsView.InstallHotfixes(
									HotFixesProductsView.GetHotfixes()
									.Where(h => config.ProductNames.Any(n => n.Equals(h.Name, StringComparison.InvariantCultureIgnoreCase))));
							}
							else
							{
								// Populate 'selectedProducts' with products Guids from config
								foreach (var product in config.Products)
								{
									// Each configured entry is resolved through the listing
									// manager by its Value, and the result is added to
									// selectedProducts.
									Product productInList = SimApplicationContext.Current.ProductListingManager.GetProduct(product.Value);
									Output.ReportInfo(string.Format("Specified product: '{0}'", productInList));
									selectedProducts.Add(productInList);
								}
								// A filter is built only for Install and CreatePackage. Update and
								// Uninstall leave it null, which also skips the optional-install
								// selection further down.
								if (CurrentWizardMode == WizardMode.Install)
								{
									filter = ProductFilter.CreateFilterForInstallSelection(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, SimApplicationContext.Current.ProductListingManager.InstalledProducts);
								}
								else if (CurrentWizardMode == WizardMode.CreatePackage)
								{
									filter = ProductFilter.CreateFilterForPackageBuildSelection(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values);
								}
								if (CurrentWizardMode == WizardMode.Update)
								{
									// Update mode requires PlatformGuidForUpgrade to have a value;
									// reading Value of an empty nullable throws
									// InvalidOperationException. Products returned for uninstall
									// are added only if their install GUID is not yet queued.
									foreach (Product product in SimApplicationContext.Current.ProductListingManager.GetProductsforUpgrade(config.PlatformGuidForUpgrade.Value))
									{
										InstallManager.ComponentsToInstall.Add(product);
										CheckIfITAIsSelectedForInstallation(product);
									}
									foreach (Product product in SimApplicationContext.Current.ProductListingManager.GetProductsforUninstall(config.PlatformGuidForUpgrade.Value))
									{
										if (!UninstallManager.ComponentsToUninstallDictionary.ContainsKey(product.ProductInstallGuid))
										{
											UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
										}
									}
								}
								// Mode = Install; Add all selected products to 'InstallManager.ComponentsToInstall'
								else if (CurrentWizardMode == WizardMode.Install || CurrentWizardMode == WizardMode.CreatePackage)
								{
									// Runs only when nothing is selected yet, so a selection
									// already present in the install manager is kept and the
									// configured products are ignored.
									if (!InstallManager.ComponentsToInstall.Any())
									{
										DependencySelector selector = new DependencySelector(filter);
										// Install mode ignores implicit dependencies.
										// SelectProducts receives true for Install and false for
										// CreatePackage.
										if (CurrentWizardMode == WizardMode.Install)
											selector.SetIgnoreImpliciteDependencies();

										if (selector.SelectProducts(selectedProducts, CurrentWizardMode != WizardMode.CreatePackage))
										{
											foreach (Product product in selector.SelectedProducts)
											{
												Output.ReportInfo(string.Format("Adding to SelectedComponents: '{0}'", product.NameAndVersion));
												InstallManager.ComponentsToInstall.Add(product);
												CheckIfITAIsSelectedForInstallation(product);
											}
										}
									}
								}
								// Mode = 'Uninstall';  Add all selected products to 'UninstallManager.ComponentsToUninstall'
								else if (CurrentWizardMode == WizardMode.Uninstall)
								{
									// Runs only when the dictionary is empty, so products passed
									// to CreateContext through SetRequiredParams take precedence
									// over the configured list.
									if (UninstallManager.ComponentsToUninstallDictionary.Count == 0)
									{
										foreach (Product product in selectedProducts)
										{
											Output.ReportInfo(string.Format("Adding to ComponentsToUninstall: '{0}'", product.NameAndVersion));
											if (!UninstallManager.ComponentsToUninstallDictionary.ContainsKey(product.ProductInstallGuid))
											{
												UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
											}
										}
									}
								}
							}
						}

						// Optional products are added only when a filter was built: AllProducts
						// with CreatePackage, or specified products with Install or CreatePackage.
						if (config.OptionalInstalls != null && filter != null)
						{
							var selector = new OptionalInstallsSelector(filter.Unfiltered.Values, InstallManager.ComponentsToInstall)
							{
								SelectLanguagePacks = config.OptionalInstalls.LanguagePacks,
								SelectDocumentationPacks = config.OptionalInstalls.DocumentationPacks,
								SelectMigrationWizard = config.OptionalInstalls.MigrationWizard
							};
							selector.SelectApplicableOptionalProducts();
						}

						// Results
						if (Current.InstallManager.ComponentsToInstall.Count == 0)
						{
							// The Any check keeps Aggregate from throwing on an empty name list.
							// Names are joined with CRLF.
							Output.ReportInfo("No products to install, specified products:\r\n" +
									((config.ProductNames.Any()) ? (config.ProductNames.Aggregate((a, b) => a + "\r\n" + b)) : string.Empty));
						}
						else
						{
							// Aggregate is safe here because this branch runs only when at least
							// one product is selected.
							Output.ReportInfo("Following products will be installed:\r\n" + Current.InstallManager.ComponentsToInstall.Select(p => p.ToString()).Aggregate((a, b) => a + "\r\n" + b));
						}
					}
				}
			}
			else
			{
				// Reached when no configuration object was loaded; the managers keep their own
				// defaults.
				Output.ReportInfo("SimWizardContext using default (registry) configuration settings");
			}
		}

		/// <summary>
		/// Sets the ITA flag only for one fixed product GUID at version 7.6.0 or higher. For
		/// example, "7.6.1" sets it and "7.5" does not. new Version throws if the product's version
		/// string does not parse.
		/// </summary>
		private void CheckIfITAIsSelectedForInstallation(Xml.Product prod)
		{
			if (prod.ProductGuid == new Guid("95CDA654-89CF-4012-82B5-00C899290082") && (new Version(prod.Version) >= new Version(7, 6, 0)))
			{
				Current.InstallManager.ITAConfigurationManager.IsITASelectedForInstallation = true;
			}
		}

		/// <summary>
		/// Most values come from registry-backed settings and not from the in-memory ConfigParams,
		/// so unsaved edits made during the run are not reflected. Credentials are re-encrypted
		/// with CreateEncryptedCredentials before they are stored in the result.
		/// </summary>
		private SimConfiguration GetCurrentConfiguration()
		{
			//overall wizard automation configuration report - the inverse of LoadSimConfigurationSettings
			var config = new SimConfiguration();

			// DOWNLOAD
			config.DownloadConfig = new DownloadConfig();

			//  - Proxy config -  //
			ProxyConfig proxy = null;
			// A proxy section is written only when proxy settings load and name a server;
			// otherwise ProxyConfig stays null.
			ProxySettings ps = ProxySettings.Load();
			if (ps != null && !string.IsNullOrEmpty(ps.ServerName))
			{
				proxy = new ProxyConfig();
				proxy.Server = ps.ServerName;
				proxy.Port = ps.Port;
				proxy.Credentials = Credentials.CreateEncryptedCredentials(ps.UserName, ps.Password);
			}

			config.DownloadConfig.ProxyConfig = proxy;

			//  - Product Listing Setting  //
			ProductListingInfo settings = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(SimRegistry.GetSimSetting(SimProductListingsSetting.Current).ToString());
			// The product listing is read from the registry entry for the currently selected
			// listing, and credentials are written only when that entry has a user name.
			Automation.ProductListing productListing = new Automation.ProductListing();
			productListing.Path = settings.Source;
			if (!string.IsNullOrEmpty(settings.Username))
			{
				productListing.Credentials = Credentials.CreateEncryptedCredentials(settings.Username, settings.Password);
			}
			config.DownloadConfig.ProductListing = productListing;
			config.DownloadConfig.LocalRepositoryPath = SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath;
			//  - Local license store path setting  //
			config.DownloadConfig.LocalLicenseStorePath = LicenseManager.Instance.LocalLicenseStorePath;
			
			//  - Repositories  //         
			foreach (DictionaryEntry entry in SimRegistry.SimCurrentUserRepositories.GetAllItems())
			{
				// Repository credentials are stored as domain, backslash and user name joined
				// together. For example, domain CORP and user svc become "CORP\svc".
				RepositorySettings repSetting = (RepositorySettings)entry.Value;
				config.DownloadConfig.Repositories.Add(new Repository(repSetting.Host,
					Credentials.CreateEncryptedCredentials(repSetting.Domain + "\\" + repSetting.UserName, repSetting.Password)));
			}

			// NS CONFIG
			NsConfig nsConfig = null;
			// When no NS configuration is stored, NsConfig stays null and InstallPath is not taken
			// from it. The PlatformInstallDir setting below overwrites InstallPath in any case.
			var nsparams = (NsConfigureParameters)SimRegistry.GetSimSetting(SimConfigurationSetting.NsConfiguration);
			if (nsparams != null)
			{
				nsConfig = new NsConfig();

				config.InstallPath = nsparams.InstallPath;

				//  - NsServerCredentials  //               
				nsConfig.NsServerCredentials = Credentials.CreateEncryptedCredentials(nsparams.NsUserName, nsparams.NsPassword);
            
				//  - SqlServer  //                
				
				nsConfig.SqlServerConfig = new SqlServerConfig();
				
				nsConfig.SqlServerConfig.ServerName = nsparams.SqlServerName;

				// UseWindowsAuthentication is written only in the false case; otherwise it keeps
				// SqlServerConfig's default.
				if (!nsparams.UseWindowsAuthentication)
				{
					nsConfig.SqlServerConfig.UseWindowsAuthentication = false;
					nsConfig.SqlServerConfig.SqlServerCredentials = Credentials.CreateEncryptedCredentials(nsparams.SqlUserName, nsparams.SqlPassword);
				}

				nsConfig.SqlServerConfig.DatabaseName = nsparams.DatabaseName;
				nsConfig.SqlServerConfig.TimeoutValue = nsparams.DatabaseTimeout;

				//  - EMail  //
				if (nsparams.ConfigEmail)
				{
					nsConfig.EMailConfig = new EmailConfig();
					nsConfig.EMailConfig.FromAddr = nsparams.FromAddress;
					nsConfig.EMailConfig.ToAddr = nsparams.ToAddress;
					nsConfig.EMailConfig.SmtpServer = nsparams.SmtpServer;
					nsConfig.EMailConfig.SmtpPort = nsparams.SmtpPort;
					nsConfig.EMailConfig.SmtpEnableSsl = nsparams.SmtpEnableSsl;
               
					// SMTP credentials are included only when a user name is set.
					if (!string.IsNullOrEmpty(nsparams.SmtpUserName))
					{
						nsConfig.EMailConfig.SmtpCredentials = Credentials.CreateEncryptedCredentials(nsparams.SmtpUserName, nsparams.SmtpPassword);
					}
				}
            
				//  - Web  //
				nsConfig.WebSiteConfig = new WebConfig();
				nsConfig.WebSiteConfig.WebSiteSsl = nsparams.NsWebSiteSSL;
				nsConfig.WebSiteConfig.WebSiteHost = nsparams.NsWebSiteHost;
				nsConfig.WebSiteConfig.WebSiteCustomHost = nsparams.NsWebSiteCustomHost;
				nsConfig.WebSiteConfig.WebSitePort = nsparams.NsWebSitePort;
				nsConfig.WebSiteConfig.WebSite = nsparams.NsWebSite;
			}

			config.NsConfig = nsConfig;

			// - LICENSING - //
			if (Directory.GetFiles(LicenseManager.Instance.LocalLicenseTempPath).Length > 0)
			{
				// A licensing section appears only when the temporary license folder holds at
				// least one file. It points at the store path, not the temporary path.
				// Directory.GetFiles throws if that folder does not exist.
				config.LicensingConfig = new LicensingConfig();
				config.LicensingConfig.Path = LicenseManager.Instance.LocalLicenseStorePath;
			}
			// - GENERAL INSTALLER CONFIG - //
			config.InstallPath = (string)SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir);
			// These registry values replace any InstallPath taken from the NS settings above.
			config.PackageDestinationPath = (string)SimRegistry.GetSimSetting(SimCurrentUserSetting.PackageBuildDir);

			// - Installation Operation Parameters - //
			config.AutomationOperation = new AutomationOperation();

			// Uninstall lists queued uninstall products, and CreatePackage and Install list
			// selected products except the three excluded product types. Update lists no products
			// and records only the upgrade platform GUID.
			if (CurrentWizardMode == WizardMode.Uninstall)
			{
				config.AutomationOperation.Command = WizardMode.Uninstall;
				config.AutomationOperation.Products = AutomationProducts.SpecifiedProducts;

				foreach (var product in UninstallManager.ComponentsToUninstallDictionary.Values)
				{
					config.Products.Add(new ProductInstallGuid(product.ProductInstallGuid.ToString(), product.NameAndVersion));
				}
			}
			else if (CurrentWizardMode == WizardMode.CreatePackage)
			{
				config.AutomationOperation.Command = WizardMode.CreatePackage;
				config.AutomationOperation.Products = AutomationProducts.SpecifiedProducts;
				foreach (Product product in InstallManager.ComponentsToInstall)
				{
					if ((product.ProductType != ProductType.ManagementPlatformSoftwareAgent) &&
						(product.ProductType != ProductType.ManagementSolution) &&
						(product.ProductType != ProductType.ManagementSolutionPlugin))
					{
						config.Products.Add(new ProductInstallGuid(product.ProductInstallGuid.ToString(), product.NameAndVersion));
					}
				}
				// In CreatePackage, language packs come from the Install flag while documentation
				// and migration come from the Include flags. The other modes use the Install flags
				// for all three.
				config.OptionalInstalls = new OptionalInstalls();
				config.OptionalInstalls.LanguagePacks = InstallManager.OptionalInstallsSettings.InstallLanguagePacks;
				config.OptionalInstalls.DocumentationPacks = InstallManager.OptionalInstallsSettings.IncludeDocumentationPacks;
				config.OptionalInstalls.MigrationWizard = InstallManager.OptionalInstallsSettings.IncludeMigrationWizard;
			}
			else
			{
				if (CurrentWizardMode == WizardMode.Update)
				{
					config.AutomationOperation.Command = WizardMode.Update;
					config.AutomationOperation.Products = AutomationProducts.SpecifiedProducts;

					// The upgrade platform GUID is written only when one is set.
					if (Current.InstallManager.UPgradePlatformGuid != null)
					{
						config.PlatformGuidForUpgrade = Current.InstallManager.UPgradePlatformGuid;
					}
				}
				else
				{
					config.AutomationOperation.Command = WizardMode.Install;
					config.AutomationOperation.Products = AutomationProducts.SpecifiedProducts;
					foreach (Product product in InstallManager.ComponentsToInstall)
					{
						if ((product.ProductType != ProductType.ManagementPlatformSoftwareAgent) &&
							(product.ProductType != ProductType.ManagementSolution) &&
							(product.ProductType != ProductType.ManagementSolutionPlugin))
						{
							config.Products.Add(new ProductInstallGuid(product.ProductInstallGuid.ToString(), product.NameAndVersion));
						}
					}
				}
				config.OptionalInstalls = new OptionalInstalls();
				config.OptionalInstalls.LanguagePacks = InstallManager.OptionalInstallsSettings.InstallLanguagePacks;
				config.OptionalInstalls.DocumentationPacks = InstallManager.OptionalInstallsSettings.InstallDocumentationPacks;
				config.OptionalInstalls.MigrationWizard = InstallManager.OptionalInstallsSettings.InstallMigrationWizard;
			}

			// An empty KMS backup path falls back to the NS install path, or to an empty string
			// when no NS settings exist, mirroring the fallback applied when loading.
			var kmsconfig = new KmsKeyConfig();

			if (string.IsNullOrEmpty(SimApplicationContext.Current.KMSBackupPath))
			{
				if (nsparams != null)
				{
					kmsconfig.BackupPath = nsparams.InstallPath;
				}
				else
				{
					kmsconfig.BackupPath = string.Empty;
				}
			}
			else
			{
				kmsconfig.BackupPath = SimApplicationContext.Current.KMSBackupPath;
			}

			kmsconfig.Password = SimApplicationContext.Current.KMSPassword;
			kmsconfig.RestorePath = SimApplicationContext.Current.KMSRestorePath;
			kmsconfig.RestorePassword = SimApplicationContext.Current.KMSRestorePassword;
			config.KmsKeyConfig = kmsconfig;
			// - ITA Configuration - //
			ITAConfig itaConfig = null;
			// ITA settings are read from the registry. Report server credentials are written only
			// when Windows authentication is off, taking the password from the ITA configuration
			// manager.
			var itaparams = (ITAConfigurationParameters)SimRegistry.GetSimSetting(SimConfigurationSetting.ITAConfiguration);
			if (itaparams != null)
			{
				itaConfig = new ITAConfig();

				itaConfig.AnalysisServerName = itaparams.ITAAnalysisServerName;
				itaConfig.AnalysisServerDBName = itaparams.ITAAnalysisServerDatabaseName;
				itaConfig.SQLServerDBVersion = itaparams.ITASQLDBVersion;
				itaConfig.ReportServerName = itaparams.ITAReportServerName;
				itaConfig.ReportFolderName = itaparams.ITAReportFolderName;
				itaConfig.LocalizeReportParameters = itaparams.LocalizeReportParamters;
				itaConfig.UseExistingAnlysisDatabase = itaparams.UseExistingITAAnalysisServerDatabase;
				itaConfig.UseExistingReportServerFolder = itaparams.UseExistingITAReportServerFolder;
				itaConfig.UseWindowsAuthentication = itaparams.ITAReportServerUseWindowsAuthentication;
				itaConfig.ITARSBrowserRole = itaparams.ITARSBrowserRole;
				if (!itaparams.ITAReportServerUseWindowsAuthentication)
				{
					itaConfig.ReportServerCredentials = Credentials.CreateEncryptedCredentials(itaparams.ITAReportServerUserName, Current.InstallManager.ITAConfigurationManager.ITAStoredCredentialPassword);
				}
			}
			config.ItaConfig = itaConfig;

			return config;
		}

		#region Copy NS CredentialsHelpers

		/// <summary>
		/// Any exception is logged and swallowed, so a credential problem never stops the
		/// constructor. The helper is called with a null argument.
		/// </summary>
		private void CopyNsCredentials()
		{
			try
			{
				//Process any NS credentials coming from the Automater .xml                 
				var keysHelper = new ExportKeysHelper();
				keysHelper.GetCurrentNSCredentials(null);
			   
				LogActivity.ReportInfo("CopyNsCredentials - completed ");
			}
			catch (Exception ex)
			{
				LogActivity.ReportException("Failed in CopyNsCredentials.", ex);
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
