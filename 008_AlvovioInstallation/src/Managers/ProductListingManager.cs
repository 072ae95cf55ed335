using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Managers
{
	/// <summary>
	/// Loads the current product listing (a file path or an http URL named by the registry's
	/// product-listing entries), keeps a copy in the local repository and answers which of its
	/// products and packages are installed, as the Windows Installer registrations in the
	/// registry tell.
	/// </summary>
	[Serializable]
	public class ProductListingManager : ManagerBase<ProductListingManagerTask>
	{
		#region Nested Types
		/// <summary>
		/// What SetInstalledProducts reads besides the installer registrations.
		/// </summary>
		[Flags]
		public enum get_installed_flags
		{
			/// <summary>Then a critical update found is offered (PromptForCriticalUpdateEvent).</summary>
			Refresh = 1,
			/// <summary>The configured state too (here it follows the installed state).</summary>
			Configured = 4,
			/// <summary>The installed and configured state.</summary>
			All_if_not_upgrading_sim_then_installed = Configured
		}
		#endregion

		#region private declarations
		private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		private static readonly Guid ITAProductGuid = new Guid("95CDA654-89CF-4012-82B5-00C899290082");

		private static readonly Dictionary<Guid, Guid> _configuredProducts = new Dictionary<Guid, Guid>();

		private PartialProductListing _productListing;
		private string _localListingPath;
		private Product _criticalInstallProduct;
		private readonly List<Product> _platformUpdateAvailable = new List<Product>();
		private ProductsCollection _installedProducts = new ProductsCollection();
		private List<RepositorySettings> _repositoryCredentials;
		private Thread _verifythread;
		#endregion

		#region Events
		public event EventHandler<ProgressEventArgs> LoadProductListingProgressEvent;
		public event EventHandler<CompleteEventArgs> LoadProductListingCompleteEvent;
		public event EventHandler<ProductProgressEventArgs> VerifyLocalProductsProgressEvent;
		public event EventHandler<CompleteEventArgs> ReduceProductListingToLocalCompleteEvent;
		public event EventHandler<CompleteEventArgs> VerifyProductListingCompleteEvent;
		public event EventHandler<CriticalUpdateEventArgs> PromptForCriticalUpdateEvent;
		#endregion

		#region Constructor
		public ProductListingManager(SimContext context)
			: base(context)
		{
			PlatformFilter = (Environment.Is64BitOperatingSystem ? ProcessorType.X64 | ProcessorType.X86 : ProcessorType.X86) | ProcessorType.Any;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The loaded listing; null until a listing has been loaded.
		/// </summary>
		public ProductListing ProductListing { get { return _productListing; } }

		/// <summary>
		/// The registry entry of the current listing (ProductListings\&lt;Current&gt;).
		/// </summary>
		public ProductListingInfo CurrentProductListingInfo
		{
			get
			{
				object current = SimRegistry.GetSimSetting(SimProductListingsSetting.Current);
				return (ProductListingInfo)SimRegistry.SimProductListings.GetItem(current == null ? "0" : current.ToString());
			}
		}

		/// <summary>
		/// Where the copy of the current listing is kept (ProductListings Destination).
		/// </summary>
		public string LocalRepositoryPath
		{
			get { return (string)SimRegistry.GetSimSetting(SimProductListingsSetting.Destination); }
		}

		/// <summary>
		/// Where packages are downloaded to (PackageRepositoryPath).
		/// </summary>
		public string PackageRepositoryPath
		{
			get { return (string)SimRegistry.GetSimSetting(SimSetting.PackageRepositoryPath); }
			set { SimRegistry.SetSimSetting(SimSetting.PackageRepositoryPath, value); }
		}

		public ProxySettings OverrideProxySettings { get; set; }

		/// <summary>
		/// The current user's repository accounts, read from the registry on first use.
		/// </summary>
		public List<RepositorySettings> RepositoryCredentials
		{
			get
			{
				if (_repositoryCredentials == null)
					_repositoryCredentials = RepositorySettings.LoadRepositories().Values.ToList();
				return _repositoryCredentials;
			}
		}

		/// <summary>
		/// The architectures whose packages this machine installs.
		/// </summary>
		public ProcessorType PlatformFilter { get; set; }

		/// <summary>
		/// The installed products, as SetInstalledProducts last read them.
		/// </summary>
		public ProductsCollection InstalledProducts { get { return _installedProducts; } }

		public bool PlatformInstalled
		{
			get { return GetInstalledProducts().Values.Any(p => p.IsPlatform); }
		}

		public bool PlatformInstalledAndConfigured
		{
			get { return GetInstalledProducts(InstallState.Completed).Values.Any(p => p.IsPlatform); }
		}

		/// <summary>
		/// Platform products of the listing newer than the installed platform.
		/// </summary>
		public List<Product> PlatformUpdateAvailable { get { return _platformUpdateAvailable; } }

		/// <summary>
		/// True when the listing holds a critical update for an installed product that is not
		/// installed yet.
		/// </summary>
		public bool CriticalUpdateRequired { get { return _criticalInstallProduct != null; } }

		/// <summary>
		/// The critical update to install, or null.
		/// </summary>
		public Product CriticalInstallProduct { get { return _criticalInstallProduct; } }

		/// <summary>
		/// True when IT Analytics is installed.
		/// </summary>
		public bool IsITAInstalled
		{
			get { return InstalledITAVersion != null; }
		}

		/// <summary>
		/// The installed IT Analytics version as major.minor (e.g. "7.5"), null when not installed.
		/// </summary>
		public string InstalledITAVersion
		{
			get
			{
				Product ita = GetInstalledProducts().Values.Where(p => p.ProductGuid == ITAProductGuid).OrderByDescending(p => p.VersionValue).FirstOrDefault();
				return ita == null ? null : string.Format("{0}.{1}", ita.VersionMajor, ita.VersionMinor);
			}
		}

		/// <summary>
		/// True when the readiness checks found the platform in a replicating hierarchy
		/// (HierarchyReplicationEnabled).
		/// </summary>
		public bool IsHierarchyExist
		{
			get { return bool.TrueString.Equals(SimRegistry.GetSimSetting(SimSetting.HierarchyReplicationEnabled) as string, StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>
		/// In a replicating hierarchy (IsHierarchyExist, found with the platform's database set up by
		/// the readiness checks): whether this server has a parent, or children.
		/// </summary>
		internal bool IsChildSMPEnvironmentExist
		{
			get { return IsHierarchyExist && PlatformInterface.HierarchyHelper.IsChildSMP(); }
		}

		internal bool IsParentSMPEnvironemtExist
		{
			get { return IsHierarchyExist && PlatformInterface.HierarchyHelper.IsParentSMP(); }
		}

		/// <summary>
		/// The listing's products that upgrade what is installed (the update page's list).
		/// </summary>
		internal ProductFilter ProductsToUpgradeFilter
		{
			get { return ProductFilter.GetCurrentlyUpgradeForInstalledVersion(ProductListing.Products.Values, InstalledProducts); }
		}

		/// <summary>
		/// The configured state is not read from the database here, so it is never reported as
		/// inaccessible.
		/// </summary>
		public bool DatabaseIsNotAccessible { get; private set; }
		#endregion

		#region Loading
		/// <summary>
		/// Loads the current listing: copies it from its source (file path or http URL) into the
		/// local repository, checks its signature, reads it (a downloaded listing from its copy),
		/// reduces it to the products at hand when it is a local listing, reads the installed
		/// products and looks for critical updates.
		/// </summary>
		public CompleteEventArgs LoadProductListing()
		{
			SetTaskState(ProductListingManagerTask.LoadProductListing, ManagerTaskState.Running);
			CompleteEventArgs result;
			ProductListingInfo info = CurrentProductListingInfo;
			try
			{
				LoadProductListingProgressEvent?.Invoke(this, new ProgressEventArgs(0, info == null ? null : info.Source));
				string message;
				string localPath = FetchProductListing(info, LocalRepositoryPath, out message);
				if (localPath == null)
				{
					result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, info, message);
				}
				else if (!VerifySignature(localPath, info, out message))
				{
					result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, info, message);
				}
				else
				{
					// A local listing is read where it lies, so that its relative repository paths
					// name the folders beside it.
					_productListing = ProductListing.Load(IsUrl(info.Source) ? localPath : info.Source);
					_localListingPath = localPath;
					LogActivity.ReportInfo(string.Format("Product listing '{0}' loaded with {1} products", info.Source, _productListing.Products.Count));
					if (!IsUrl(info.Source))
						ReduceProductListingToLocal();
					SetInstalledProducts(0);
					result = new CompleteEventArgs(ManagerTaskState.CompletedSuccess, _productListing);
				}
			}
			catch (Exception ex)
			{
				LogActivity.ReportException(string.Format("Failed to load product listing '{0}'", info == null ? null : info.Source), ex);
				result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, ex, UIStrings.Product_Listing_Invalid);
			}
			SetTaskState(ProductListingManagerTask.LoadProductListing, result.Result);
			LoadProductListingCompleteEvent?.Invoke(this, result);
			return result;
		}

		/// <summary>
		/// Loads the current listing again, as the scheduled refresh does.
		/// </summary>
		public void LoadAndUpdateProductListings()
		{
			SetTaskState(ProductListingManagerTask.LoadAndUpdateProductListing, ManagerTaskState.Running);
			CompleteEventArgs result = LoadProductListing();
			SetTaskState(ProductListingManagerTask.LoadAndUpdateProductListing, result.Result);
		}

		/// <summary>
		/// Checks on a thread of its own that the listing at path can be fetched, is signed as
		/// required and reads; VerifyProductListingCompleteEvent gives a ProductListingInfo for it.
		/// </summary>
		public void BeginVerifyProductListing(string path, IWin32Window owner)
		{
			_verifythread = new Thread(() =>
			{
				CompleteEventArgs result;
				try
				{
					ProductListingInfo info = new ProductListingInfo { Source = path, Name = Path.GetFileName(path) };
					string message;
					string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
					string localPath = FetchProductListing(info, folder + Path.DirectorySeparatorChar, out message);
					if (localPath != null && VerifySignature(localPath, info, out message))
					{
						ProductListing.Load(localPath);
						result = new CompleteEventArgs(ManagerTaskState.CompletedSuccess, info);
					}
					else
					{
						result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, info, message);
					}
				}
				catch (Exception ex)
				{
					LogActivity.ReportException(string.Format("Failed to verify product listing '{0}'", path), ex);
					result = new CompleteEventArgs(ManagerTaskState.CompletedFailed, ex, UIStrings.Product_Listing_Invalid);
				}
				VerifyProductListingCompleteEvent?.Invoke(this, result);
			}) { Name = "VerifyProductListing" };
			_verifythread.Start();
		}

		/// <summary>
		/// Copies the local copy of the current listing to destination.
		/// </summary>
		public void CopyCurrentProductListing(string destination)
		{
			File.Copy(_localListingPath, destination, true);
		}

		/// <summary>
		/// Writes the installed products (or the given ones) with a copy of the current listing to
		/// the install history.
		/// </summary>
		public void CreateHistoryPL(IEnumerable<Product> products)
		{
			SetTaskState(ProductListingManagerTask.UpdateHistoryProductListing, ManagerTaskState.Running);
			HistoryData history = new HistoryData();
			string plFile = history.CreatePlHistoryFile();
			foreach (Product product in products ?? GetInstalledProducts().Values)
				history.WriteProduct(product, plFile, HistoryData.ActionType.install);
			history.Save();
			SetTaskState(ProductListingManagerTask.UpdateHistoryProductListing, ManagerTaskState.CompletedSuccess);
		}

		private static bool IsUrl(string source)
		{
			return source.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Copies or downloads the listing into folder and returns the copy's path; null with a
		/// message when the source cannot be read.
		/// </summary>
		private string FetchProductListing(ProductListingInfo info, string folder, out string message)
		{
			message = null;
			if (info == null || string.IsNullOrEmpty(info.Source))
			{
				message = UIStrings.Product_Listing_Invalid;
				LogActivity.ReportError("No current product listing is registered");
				return null;
			}
			Directory.CreateDirectory(folder);
			string localPath = Path.Combine(folder, Path.GetFileName(IsUrl(info.Source) ? new Uri(info.Source).AbsolutePath : info.Source));
			try
			{
				if (IsUrl(info.Source))
				{
					using (WebClient client = new WebClient())
					{
						if (!string.IsNullOrEmpty(info.Username))
							client.Credentials = new NetworkCredential(info.Username, info.Password);
						client.DownloadFile(info.Source, localPath);
					}
				}
				else if (!string.Equals(Path.GetFullPath(info.Source), Path.GetFullPath(localPath), StringComparison.OrdinalIgnoreCase))
				{
					File.Copy(info.Source, localPath, true);
				}
				return localPath;
			}
			catch (Exception ex)
			{
				LogActivity.ReportException(string.Format("Product listing '{0}' cannot be read", info.Source), ex);
				message = UIStrings.Product_Listing_Invalid;
				return null;
			}
		}

		/// <summary>
		/// A listing that is not validly signed is used only when its entry says to ignore the
		/// signature check or when the user accepts it.
		/// </summary>
		private bool VerifySignature(string localPath, ProductListingInfo info, out string message)
		{
			message = null;
			if (info.IgnoreSignatureCheck != 0)
				return true;

			XmlDocument document = new XmlDocument { PreserveWhitespace = true };
			using (Stream stream = File.OpenRead(localPath))
			{
				if (localPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
				{
					using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read))
					using (Stream entry = zip.Entries.First(e => e.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).Open())
						document.Load(entry);
				}
				else
				{
					document.Load(stream);
				}
			}

			X509Certificate2 certificate;
			XMLSignatureProblem problem = XMLSigningManager.VerifyXmlFileSignature(document, true, out certificate);
			if (problem == XMLSignatureProblem.kSignatureOK)
				return true;

			LogActivity.ReportWarning(string.Format("Product listing '{0}' signature check: {1}", info.Source, problem));
			if (WPFUtils.ShowPLSignatureErrorDlg(problem, certificate, info.Source) == DialogResult.OK)
				return true;

			message = UIStrings.PLSigning;
			return false;
		}

		/// <summary>
		/// Drops the products of a local listing whose package files are not at hand, unless
		/// they are installed.
		/// </summary>
		private void ReduceProductListingToLocal()
		{
			int index = 0;
			foreach (Product product in _productListing.Products.Values.ToList())
			{
				VerifyLocalProductsProgressEvent?.Invoke(this, new ProductProgressEventArgs(100 * index++ / _productListing.Products.Count, product.NameAndVersion, product));
				bool local = product.ProductComponents.OfType<ProductComponentPackage>().Select(c => c.GetEntity()).All(p => p == null || File.Exists(PackageFilePath(p)));
				if (!local && GetProductInstallState(product) == InstallState.NotInstalled)
				{
					LogActivity.ReportInfo(string.Format("Product '{0}' is not available locally; removed from the listing", product.NameAndVersion));
					_productListing.Products.Remove(product.ProductInstallGuid);
				}
			}
			ReduceProductListingToLocalCompleteEvent?.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
		}

		private static string PackageFilePath(Package package)
		{
			string folder = string.IsNullOrEmpty(package.PackageLocation) ? package.Repository : package.PackageLocation;
			return Path.Combine(folder ?? string.Empty, package.FileName);
		}
		#endregion

		#region Installed products
		/// <summary>
		/// Reads again which products are installed, from the installer registrations in the
		/// registry, and looks for critical and platform updates. The configured state is not read
		/// from the NS here: an installed product counts as configured.
		/// </summary>
		public void SetInstalledProducts(int flags)
		{
			if (_productListing == null)
				return;
			foreach (Product product in _productListing.Products.Values)
			{
				product.InstallState = GetProductInstallState(product);
				product.Configured = product.InstallState == InstallState.Installed;
			}
			ProductsCollection installed = new ProductsCollection();
			foreach (Product product in _productListing.Products.Values.Where(p => p.Installed))
				installed.Add(product);
			_installedProducts = installed;
			_configuredProducts.Clear();
			foreach (Package package in _productListing.Products.Values.Where(p => p.Configured)
				.SelectMany(p => p.ProductComponents.OfType<ProductComponentPackage>()).Select(c => c.GetEntity()).Where(p => p != null))
				_configuredProducts[package.ProductCode] = package.ProductGuid;
			FindUpdates();
			if ((flags & (int)get_installed_flags.Refresh) != 0 && CriticalUpdateRequired)
				PromptForCriticalUpdateEvent?.Invoke(this, new CriticalUpdateEventArgs(WizardMode.CriticalUpdate));
		}

		public void SetInstalledProducts(get_installed_flags flags)
		{
			SetInstalledProducts((int)flags);
		}

		/// <summary>
		/// Product codes (key) and product GUIDs of the configured packages.
		/// </summary>
		public static Dictionary<Guid, Guid> GetConfiguredProducts()
		{
			return new Dictionary<Guid, Guid>(_configuredProducts);
		}

		/// <summary>
		/// The install state of a package: Installed when the installer registered its product
		/// code, HigherVersion when a higher version of the same upgrade code is registered.
		/// </summary>
		public InstallState PackageInstalled(Package package, Product product = null, bool checkHigherVersion = true)
		{
			using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
			{
				if (uninstall == null)
					return InstallState.NotInstalled;
				using (RegistryKey key = uninstall.OpenSubKey(package.ProductCode.ToString("B").ToUpperInvariant()))
				{
					if (key != null)
						return InstallState.Installed;
				}
				if (checkHigherVersion)
				{
					Version version = new Version(package.Version);
					foreach (string name in uninstall.GetSubKeyNames())
					{
						using (RegistryKey key = uninstall.OpenSubKey(name))
						{
							Guid upgradeCode;
							Version registered;
							if (key != null && Guid.TryParse(key.GetValue("UpgradeCode") as string, out upgradeCode) && upgradeCode == package.UpgradeCode
								&& Version.TryParse(key.GetValue("DisplayVersion") as string, out registered) && registered > version)
								return InstallState.HigherVersion;
						}
					}
				}
			}
			return InstallState.NotInstalled;
		}

		public bool PackageConfigured(Package package)
		{
			return _configuredProducts.ContainsKey(package.ProductCode);
		}

		/// <summary>
		/// A product is installed when all its packages for this machine's architecture are.
		/// </summary>
		private InstallState GetProductInstallState(Product product)
		{
			List<Package> packages = product.ProductComponents.OfType<ProductComponentPackage>().Select(c => c.GetEntity())
				.Where(p => p != null && !p.DoNotExecute && (p.PLArchitecture & PlatformFilter) != 0).ToList();
			if (packages.Count == 0)
				return InstallState.NotInstalled;
			List<InstallState> states = packages.Select(p => PackageInstalled(p, product)).ToList();
			if (states.All(s => s == InstallState.Installed))
				return InstallState.Installed;
			if (states.All(s => s != InstallState.NotInstalled))
				return InstallState.HigherVersion;
			return InstallState.NotInstalled;
		}

		public bool ProductInstalledAndConfigured(Guid productInstallGuid)
		{
			Product product = GetProduct(productInstallGuid);
			return product != null && product.InstalledAndConfigured;
		}

		/// <summary>
		/// Installed products keyed by install GUID. Completed gives the installed and configured
		/// ones, IgnoreVersion also those superseded by an installed product, HigherVersion those
		/// of which a higher version is installed.
		/// </summary>
		public Dictionary<Guid, Product> GetInstalledProducts(InstallState state = InstallState.Installed, bool includeHigherVersion = false)
		{
			Dictionary<Guid, Product> result = new Dictionary<Guid, Product>();
			if (_productListing == null)
				return result;
			foreach (Product product in _productListing.Products.Values)
			{
				bool match;
				switch (state)
				{
					case InstallState.Completed:
						match = product.InstalledAndConfigured;
						break;
					case InstallState.IgnoreVersion:
						match = product.Installed || product.InstallState == InstallState.HigherVersion || product.SupersededBy.Any(p => p.Installed);
						break;
					case InstallState.HigherVersion:
						match = product.InstallState == InstallState.HigherVersion;
						break;
					default:
						match = product.Installed || (includeHigherVersion && product.InstallState == InstallState.HigherVersion);
						break;
				}
				if (match)
					result[product.ProductInstallGuid] = product;
			}
			return result;
		}

		/// <summary>
		/// The products of the listing; with latestOnly the highest version of each product.
		/// </summary>
		public IEnumerable<Product> GetProducts(bool latestOnly)
		{
			if (_productListing == null)
				return Enumerable.Empty<Product>();
			if (!latestOnly)
				return _productListing.Products.Values.ToList();
			return _productListing.Products.Values.GroupBy(p => p.ProductGuid).Select(g => g.OrderByDescending(p => p.VersionValue).First()).ToList();
		}

		public Product GetProduct(Guid productInstallGuid)
		{
			Product product = null;
			if (_productListing != null)
				_productListing.Products.TryGetValue(productInstallGuid, out product);
			return product;
		}

		public void MarkProductAsNotInstalled(Product product)
		{
			product.InstallState = InstallState.NotInstalled;
			product.Configured = false;
		}

		/// <summary>
		/// A product can be repaired when it is installed and the files of its packages are at hand.
		/// </summary>
		public bool CanRepair(Product product)
		{
			return product.Installed && product.ProductComponents.OfType<ProductComponentPackage>().Select(c => c.GetEntity())
				.All(p => p == null || File.Exists(Path.Combine(PackageRepositoryPath ?? string.Empty, p.FileName)) || File.Exists(PackageFilePath(p)));
		}

		public void ResetProductWarnings()
		{
			if (_productListing == null)
				return;
			foreach (Product product in _productListing.Products.Values)
				product.Warnings.Clear();
		}

		/// <summary>
		/// The newest migration wizard of the listing, or null.
		/// </summary>
		public Product GetLatestMigrationProduct()
		{
			return GetProducts(false).Where(p => p.IsMigrationWizard).OrderByDescending(p => p.VersionValue).FirstOrDefault();
		}

		/// <summary>
		/// For an upgrade to the platform platformInstallGuid: that platform and the newest
		/// version of each installed product that depends on it.
		/// </summary>
		public IEnumerable<Product> GetProductsforUpgrade(Guid platformInstallGuid)
		{
			Product platform = GetProduct(platformInstallGuid);
			if (platform == null)
				yield break;
			yield return platform;
			foreach (Product installed in GetInstalledProducts().Values.Where(p => !p.IsPlatform))
			{
				Product upgrade = UpgradeFor(installed, platformInstallGuid);
				if (upgrade != null)
					yield return upgrade;
			}
		}

		/// <summary>
		/// For an upgrade to the platform platformInstallGuid: the installed products that have no
		/// version for that platform.
		/// </summary>
		public IEnumerable<Product> GetProductsforUninstall(Guid platformInstallGuid)
		{
			return GetInstalledProducts().Values.Where(p => !p.IsPlatform && p.Dependencies.Any(d => d.Product != null && d.Product.IsPlatform)
				&& !p.Dependencies.Any(d => d.ProductInstallGuid == platformInstallGuid) && UpgradeFor(p, platformInstallGuid) == null).ToList();
		}

		private Product UpgradeFor(Product installed, Guid platformInstallGuid)
		{
			return _productListing.Products.Values
				.Where(p => p.ProductGuid == installed.ProductGuid && p.VersionValue > installed.VersionValue && p.Dependencies.Any(d => d.ProductInstallGuid == platformInstallGuid))
				.OrderByDescending(p => p.VersionValue).FirstOrDefault();
		}

		/// <summary>
		/// The platform among products, else (with includeInstalled) the installed platform.
		/// </summary>
		public static Product GetPlatform(IEnumerable<Product> products, bool includeInstalled = true)
		{
			Product platform = products.Where(p => p.IsPlatform).OrderByDescending(p => p.VersionValue).FirstOrDefault();
			if (platform == null && includeInstalled)
				platform = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values.Where(p => p.IsPlatform).OrderByDescending(p => p.VersionValue).FirstOrDefault();
			return platform;
		}

		/// <summary>
		/// The version of the platform GetPlatform finds; 0.0 when there is none.
		/// </summary>
		public Version GetPlatfromVersion(IEnumerable<Product> products, bool includeInstalled = true)
		{
			Product platform = GetPlatform(products, includeInstalled);
			return platform == null ? new Version(0, 0) : platform.VersionValue;
		}

		public Version GetPlatfromVersion(Product product)
		{
			return GetPlatfromVersion(new[] { product });
		}

		/// <summary>
		/// The version of the product productGuid among products, else of its installed version;
		/// 0.0 when neither has it.
		/// </summary>
		public Version GetProductVersion(IEnumerable<Product> products, Guid productGuid)
		{
			Product product = products.Where(p => p.ProductGuid == productGuid).OrderByDescending(p => p.VersionValue).FirstOrDefault()
				?? GetInstalledProducts().Values.Where(p => p.ProductGuid == productGuid).OrderByDescending(p => p.VersionValue).FirstOrDefault();
			return product == null ? new Version(0, 0) : product.VersionValue;
		}
		#endregion

		#region Critical updates
		/// <summary>
		/// Finds the critical update of an installed product that is not installed yet, and the
		/// platforms newer than the installed one.
		/// </summary>
		private void FindUpdates()
		{
			_criticalInstallProduct = _productListing.Products.Values
				.Where(p => p.InstallState == InstallState.NotInstalled
					&& p.Updates.Any(u => u.UpdatePriority == ProductUpdatePriority.Critical && u.Product != null && u.Product.Installed && p.VersionValue > u.Product.VersionValue))
				.OrderByDescending(p => p.VersionValue).FirstOrDefault();
			if (_criticalInstallProduct != null)
				LogActivity.ReportInfo(string.Format("Critical update '{0}' is required", _criticalInstallProduct.NameAndVersion));

			_platformUpdateAvailable.Clear();
			Product installedPlatform = GetInstalledProducts().Values.Where(p => p.IsPlatform).OrderByDescending(p => p.VersionValue).FirstOrDefault();
			if (installedPlatform != null)
				_platformUpdateAvailable.AddRange(_productListing.Products.Values.Where(p => p.IsPlatform && p.VersionValue > installedPlatform.VersionValue));
		}

		/// <summary>
		/// Asks whether to install the critical update before the operation in mode; an
		/// unattended context takes Yes.
		/// </summary>
		public bool PromptUserForCriticalUpdate(WizardMode mode)
		{
			if (!CriticalUpdateRequired)
				return false;
			return DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(DialogResult.Yes,
				string.Format("{0}{1}{1}{2}", UIStrings.Critical_Explanation, Environment.NewLine, _criticalInstallProduct.NameAndVersion),
				UIStrings.App_Name, MessageBoxButtons.YesNo, MessageBoxIcon.Warning));
		}
		#endregion
	}
}
