using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

using Alvovio.Installation.Automation;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Context
{
	/// <summary>
	/// The context of the whole application: the product listing and its installed products,
	/// package copies, metrics and telemetry, the automation configuration and how the user is
	/// asked. Wizard contexts run as its children.
	/// </summary>
	[Serializable]
	public sealed class SimApplicationContext : SimContext
	{
		#region private declarations
		private static SimApplicationContext _current;
		private static readonly object _lockObj = new Object();

		private ProductListingManager _plmgr;
		private PackageBuildManager _pkgmgr;
		private MetricsLogManager _metricslog;
		private SIMTelemetryManager _telemetrymgr;
		private Thread _initthread;
		#endregion

		#region Static Properties
		/// <summary>
		/// Upgrade code of the installer's own package (SIM); it also names the installer as the
		/// collector of its statistics.
		/// </summary>
		public static readonly Guid SIMUpgradeCode = new Guid("6C3D7F4A-2B8E-4E1D-9A56-0F3B8C21D7E4");

		/// <summary>
		/// Upgrade code of the platform (NS) package.
		/// </summary>
		public static readonly Guid NSUpgradeCode = new Guid("CD5A2A3A-55A9-4386-8674-D141EDA5B6E0");

		/// <summary>
		/// The application context, created on first use.
		/// </summary>
		public static SimApplicationContext Current
		{
			get
			{
				lock (_lockObj)
				{
					if (_current == null)
					{
						_current = new SimApplicationContext();
					}
					return _current;
				}
			}
		}

		/// <summary>
		/// The folder of the installer's log files.
		/// </summary>
		public static string LogFilesLocation
		{
			get { return Path.GetDirectoryName(LogActivity.LogFile); }
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised when the current product listing has been loaded.
		/// </summary>
		public event EventHandler Initialized;

		/// <summary>
		/// Raised with a failed CompleteEventArgs when the context could not load its listing.
		/// </summary>
		public event EventHandler InitializationFailure;

		/// <summary>
		/// Raised after each prompt with the result given.
		/// </summary>
		public event EventHandler<PromptEventArgs> UserPromptResultEvent;
		#endregion

		#region Public Properties
		public ProductListingManager ProductListingManager { get { return _plmgr; } }
		public PackageBuildManager PackageBuildManager { get { return _pkgmgr; } }
		public MetricsLogManager MetricsLog { get { return _metricslog; } }
		public SIMTelemetryManager SIMTelemetryManager { get { return _telemetrymgr; } }

		/// <summary>
		/// The automation configuration the application runs with, null when interactive.
		/// </summary>
		public SimConfiguration Configuration { get; set; }
		public string ConfigurationSavePath { get; set; }
		public string ResultsSavePath { get; set; }
		public InteractivityMode InteractivityMode { get; set; }
		public bool NoNS { get; set; }
		public bool EnablePrePostConfiguration { get; set; }
		public bool EnableVerboseLogging { get; set; }
		public string InstallListFileName { get; set; }
		public string KMSBackupPath { get; set; }
		public string KMSPassword { get; set; }
		public string KMSRestorePath { get; set; }
		public string KMSRestorePassword { get; set; }

		/// <summary>
		/// Milliseconds to wait for a UI application domain to unload (registry UIAppDomainTimeout).
		/// </summary>
		public int UIAppDomainTimeoutValue
		{
			get
			{
				object value = SimRegistry.GetSimSetting(SimSetting.UIAppDomainTimeout);
				return value is int ? (int)value : 2 * 60 * 1000;
			}
		}
		#endregion

		#region Constructor
		private SimApplicationContext()
		{
			InstallListFileName = string.Empty;
			InteractivityMode = InteractivityMode.Normal;

			object enabled = SimRegistry.GetSimSetting(SimConfigurationSetting.EnablePerformanceLogging);
			object purgeDays = SimRegistry.GetSimSetting(SimConfigurationSetting.PerformanceLogPurgeDays);
			_metricslog = new MetricsLogManager("SIM_Metrics", LogFilesLocation + Path.DirectorySeparatorChar,
				enabled != null && Convert.ToBoolean(enabled), purgeDays is int ? (int)purgeDays : 30);
			_telemetrymgr = new SIMTelemetryManager();
			_plmgr = new ProductListingManager(this);
			_pkgmgr = new PackageBuildManager(this);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Starts the initialization on a thread of its own; Initialized or InitializationFailure
		/// tells when it is done.
		/// </summary>
		public void BeginInitialize()
		{
			_initthread = new Thread(Initialize) { Name = "SimApplicationContext.Initialize" };
			_initthread.Start();
		}

		/// <summary>
		/// Ensures the registry settings and loads the current product listing with the installed
		/// products; raises Initialized, or InitializationFailure with the reason.
		/// </summary>
		public void Initialize()
		{
			CompleteEventArgs result;
			try
			{
				new SimRegistry().InitializeSettings();
				_metricslog.LogMessage("Application Context Initializing", MetricCategory.SIM);
				result = _plmgr.LoadProductListing();
			}
			catch (Exception ex)
			{
				LogActivity.ReportException("Application context failed to initialize", ex);
				result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, ex, ex.Message);
			}

			if (result.Result == ManagerTaskState.CompletedSuccess)
			{
				LogActivity.ReportInfo("Application context initialized");
				Initialized?.Invoke(this, result);
			}
			else
			{
				LogActivity.ReportError("Application context failed to initialize: " + result.Message);
				InitializationFailure?.Invoke(this, result);
			}
		}

		/// <summary>
		/// Shows the dialog when the application is interactive; otherwise answers with the default
		/// result. UserPromptResultEvent tells the answer either way.
		/// </summary>
		public DialogResult PromptUser(IPromptDialog dialog)
		{
			return PromptUser(dialog, dialog.DialogResult, null, null);
		}

		public DialogResult PromptUser(IPromptDialog dialog, DialogResult defaultResult)
		{
			return PromptUser(dialog, defaultResult, null, null);
		}

		public DialogResult PromptUser(IPromptDialog dialog, DialogResult defaultResult, IWin32Window win32Parent, Window wpfParent = null)
		{
			PromptEventArgs args;
			if (InteractivityMode == InteractivityMode.Normal)
			{
				args = new PromptEventArgs(dialog, defaultResult, true, win32Parent, wpfParent);
				args.Result = dialog.ShowDialog(win32Parent);
			}
			else
			{
				args = new PromptEventArgs(dialog, defaultResult, false, win32Parent, wpfParent);
				args.Result = defaultResult;
			}
			UserPromptResultEvent?.Invoke(this, args);
			return args.Result;
		}

		/// <summary>
		/// Frees the wizard contexts and stops the application's threads.
		/// </summary>
		public static void FreeContext()
		{
			lock (_lockObj)
			{
				if (_current != null)
				{
					_current.OnFreeContext();
					_current = null;
				}
			}
		}

		public override Product GetProductByProductGuid(Guid productGuid, Func<Product, bool> filter = null)
		{
			return _plmgr.ProductListing == null ? null : _plmgr.ProductListing.Products.Values
				.Where(p => p.ProductGuid == productGuid && (filter == null || filter(p)))
				.OrderByDescending(p => p.VersionValue).FirstOrDefault();
		}

		public override IEnumerable<Product> GetProductsByLicenseGuid(Guid licenseGuid)
		{
			if (_plmgr.ProductListing == null)
				return Enumerable.Empty<Product>();
			return _plmgr.ProductListing.Products.Values.Where(p => p.Licenses.Any(l => l.LicenseGuid == licenseGuid));
		}

		public override Product GetActivePlatformProduct(out DateTime releaseDate)
		{
			Product platform = _plmgr.GetInstalledProducts().Values.Where(p => p.IsPlatform).OrderByDescending(p => p.VersionValue).FirstOrDefault();
			releaseDate = platform == null ? DateTime.MinValue : platform.ReleasedDate.ToUniversalTime();
			return platform;
		}
		#endregion
	}
}
