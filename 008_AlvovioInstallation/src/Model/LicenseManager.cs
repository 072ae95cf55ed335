/*
 * Loads, installs and removes product license certificates for the installer, and keeps a cached
 * map of product licenses keyed by licensing policy GUID. RefreshLicenses fills that map through
 * LoadLicenses, which reads license files from a temp folder when licenses are redirected there;
 * otherwise it tries a web service, then ReflectionProxy, then the local certificate store, and
 * each result passes through AddLicense. InstallLicense either copies a file into the temp folder
 * or installs its text and records any legacy serial number, which
 * AddOldCertificateSerialNumbersToTelemtry later sends to telemetry and clears. Callers registered
 * with Subscribe share one background refresh task that waits half a minute, reloads and then
 * calls each of them; Unsubscribe and SetContext stop them.
 */
namespace Alvovio.Installation.Model
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Security.Cryptography;
  using System.ServiceProcess;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows.Documents;
  using System.Xml;

  using Brareza.NS.Licensing;
  using static Brareza.NS.Licensing.LicensingPolicy;

  using Alvovio.Installation;
  using Alvovio.Installation.Context;
  using Alvovio.Installation.Helpers;
  using Alvovio.Installation.InstallClasses.Utils;
  using Alvovio.Installation.Logging;
  using Alvovio.Installation.Managers;
  using Alvovio.Installation.NSConfiguration;
  using Alvovio.Installation.WPF;
  using Alvovio.Installation.Xml;
  using UniqueIdHelper = Alvovio.Telemetry.Helpers.UniqueIdHelper;

  /// <summary>
  /// Singleton reached through Instance; the private constructor keeps other code from creating
  /// more. Cached licenses are tied to the context current at load time, so SetContext and Dirty
  /// decide when they must be reloaded.
  /// </summary>
  public sealed class LicenseManager
  {
    #region Constant & Read-Only Fields

    /// <summary>
    /// Shared empty read-only map, used both as the starting value of Licenses and as the result of
    /// LoadLicenses when all of its loading methods throw.
    /// </summary>
    private static readonly IReadOnlyDictionary<Guid, ProductLicense> _emptyLicenses =
      new ReadOnlyDictionary<Guid, ProductLicense>(new Dictionary<Guid, ProductLicense>());

    /// <summary>
    /// 0.5 minutes, so each background refresh waits 30 seconds before reloading; this also sets
    /// the pace at which subscribers are called.
    /// </summary>
    private static readonly TimeSpan _delay = TimeSpan.FromMinutes(0.5f);

    #endregion

    #region Static Fields

    private static LicenseManager _instance;

    #endregion

    #region Fields

    /// <summary>
    /// Context whose products the licenses are matched against; it starts as the application's
    /// current context and changes only through SetContext.
    /// </summary>
    private ISimContext _context = SimApplicationContext.Current;

    /// <summary>
    /// Context that was active at the last successful RefreshLicenses; Dirty compares it with
    /// _context so that a context switch marks the cache stale.
    /// </summary>
    private ISimContext _licensesOwner;
    /// <summary>
    /// Replaced as a whole by RefreshLicenses rather than edited, so readers holding the old map
    /// keep a consistent snapshot.
    /// </summary>
    private IReadOnlyDictionary<Guid, ProductLicense> _licenses = _emptyLicenses;
    private bool _drMode = false;
    /// <summary>
    /// Cache for LocalLicenseStorePath; an empty value means the path has not been read from the
    /// settings yet.
    /// </summary>
    private string _locallicensestore = string.Empty;
    /// <summary>
    /// Empty until LocalLicenseTempPath first creates a folder; after that the same folder is used
    /// for the rest of the instance's life.
    /// </summary>
    private string _tempPath = string.Empty;
    /// <summary>
    /// Serial numbers taken from installed legacy certificates, each paired with the installation
    /// id, waiting to be sent to telemetry and then cleared.
    /// </summary>
    private List<NamedValue> _licenseSerailNumberNameValueList = new List<NamedValue>();

    private bool _isDirty;

    /// <summary>
    /// Cancellation source shared by background refresh tasks; it is recreated when null or
    /// cancelled, and is cancelled and set to null when the last subscriber leaves.
    /// </summary>
    private CancellationTokenSource _cancelRefresh = null;
    /// <summary>
    /// Current or most recent background refresh task; every subscriber awaits this same task
    /// instead of starting its own.
    /// </summary>
    private Task _task = null;
    /// <summary>
    /// Maps each subscriber action to the source that ends its loop in Subscribe; TryAdd rejects an
    /// action that is already subscribed.
    /// </summary>
    private readonly ConcurrentDictionary<Action, CancellationTokenSource> _subscribers =
      new ConcurrentDictionary<Action, CancellationTokenSource>();

    /// <summary>
    /// Guards the creation of _task and the replacement or cancellation of _cancelRefresh.
    /// </summary>
    private readonly object _taskSync = new object();
    #endregion

    #region Constructors

    private LicenseManager()
    {
    }

    #endregion

    #region Properties

    public static LicenseManager Instance
    {
      // Created on first access; this check is not synchronised.
      get { return _instance ?? (_instance = new LicenseManager()); }
    }

    public bool Dirty
    {
      // True when the cached licenses were loaded for a different context than the current one, or
      // when SetDirty was called after the last refresh. For example, after SetContext switches to
      // a new context, Dirty stays true until RefreshLicenses succeeds.
      get { return _licensesOwner != _context || _isDirty; }
    }

    public IReadOnlyDictionary<Guid, ProductLicense> Licenses
    {
      get { return _licenses; }
    }

    public string LocalLicenseTempPath
    {
      get
      {
        if (_tempPath == string.Empty)
        {
          // Path.GetTempPath ends with a separator, so this gives a new randomly named folder
          // directly under the temp directory, with a trailing backslash added for later
          // Path.Combine calls.
          _tempPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
          if (!Directory.Exists(_tempPath))
          {
            Directory.CreateDirectory(_tempPath);
          } 
        }
        return _tempPath;
      }
    }

    /// <summary>
    /// Flag to indicate if licenses are directed to a temp folder from where they should be picked up and then installed.
    /// This will be found true when the script runs SIM in DR Mode or SIM.exe /SkipLicenses is run from the command line.
    /// Set this variable appropriately false when licenses are not to be stored in a temp folder but become a part of the packages.  
    /// </summary>
    public Boolean LicensesDirectedToTempFolder
    {
      get; set;
    }

    /// <summary>
    /// The setter also sets LicensesDirectedToTempFolder to the same value, so turning this mode on
    /// sends installs to the temp folder and turning it off stops that.
    /// </summary>
    public bool DisasterRecoveryMode
    {
      get { return _drMode; }
      set
      {
        this.LicensesDirectedToTempFolder = value;
        _drMode = value;
      }
    }

    /// <summary>
    /// Gets or sets the local license store path which contains all the applicable licenses 
    /// required at any given point in DR.
    /// </summary>
    public string LocalLicenseStorePath
    {
      get
      {
        if (string.IsNullOrEmpty(_locallicensestore))
        {
          // If local license store path is empty then string is loaded from simsettings and is set
          // Else it just returns the value of _licensestore
          _locallicensestore = GetSavedLicenseStorePath();
        }
        return _locallicensestore;
      }

      set
      {
        // Assigning null or an empty string makes the next get read the saved path again.
        _locallicensestore = value;
      }
    }

    #endregion

    #region Logic
    /// <summary>
    /// Keeps Dirty true until the next successful RefreshLicenses.
    /// </summary>
    public void SetDirty()
    {
      _isDirty = true;
    }

    /// <summary>
    /// Returns the previous context, or null when the requested context is already active and
    /// nothing changed; a null argument means the application's current context.
    /// </summary>
    public ISimContext SetContext(ISimContext context, bool temp)
    {
      if (context == null)
      {
        context = SimApplicationContext.Current;
      }

      if (_context == context)
      {
        return null;
      }
      // Stops every subscriber loop and the shared refresh, since their results would belong to
      // the old context.
      UnsubscribeAll();
      var old = _context;
      _context = context;
      // Must come before the next line: the DisasterRecoveryMode setter also resets
      // LicensesDirectedToTempFolder to false, and the next line then applies the caller's temp
      // choice.
      this.DisasterRecoveryMode = false;
      LicensesDirectedToTempFolder = temp;
      return old;
    }

    /// <summary>
    /// Installs every file inside a busy dialog, sends the collected serial numbers to telemetry,
    /// and when restartServices is set, makes sure the services are running and reinitialises
    /// licensing. The outer progress has four steps, which the branches below increment by
    /// different amounts.
    /// </summary>
    public async Task InstallLicenses(ICollection<string> files, bool restartServices)
    {
      using (var bd = BusyDialog.Get(UIStrings.LicenseInstall_Status_Running, BusyDialogType.Default))
      {
        using (var p = Progress.GetProgress())
        {
          const int steps = 4;
          p.SetStepsCount(steps);

          await bd.Execute(
            () =>
            {
              using (var pp = Progress.GetProgress())
              {
                pp.SetStepsCount(files.Count);
                foreach (var file in files)
                {
                  // With checkExist false, a missing file is not skipped up front; reading it
                  // fails inside InstallLicense, which logs the error and moves on.
                  Instance.InstallLicense(file, checkExist: false);
                  pp.Increment();
                }
                //Before File cleanup call telemetry to store certificate serial no.
                Instance.AddOldCertificateSerialNumbersToTelemtry();

                pp.SetMessage(UIStrings.LicenseInstall_Status_Complete);
              }
            }
          );

          bool servicesRestarted = false;
          if (restartServices)
          {
            var servicesAvailable = ServicesManager.ServiceExists(ServicesManager.Service.AeXSvc);

            // A service that exists but is stopped counts as unavailable unless the user agrees to
            // a restart and the restart succeeds. A service that is running or not installed skips
            // the question, and servicesAvailable keeps the existence result.
            if (servicesAvailable && !ServicesManager.IsServiceRunning(ServicesManager.Service.AeXSvc))
            {
              servicesAvailable = false;
              if (SIMServices.ShowMessageBox(string.Format(UIStrings.ApplyLicensesServiceRestart, SimSkin.Current.AppServerName), SIMServices.MessageBoxType.Question))
              {
                servicesRestarted = true;
                await bd.Execute(
                  () =>
                    {
                      servicesAvailable = ServicesManager.RestartITMSServices();
                    },
                  UIStrings.Restarting_Services_For_Licensing);
              }
            }
            else
            {
              p.Increment();
            }

            if (servicesAvailable)
            {
              await bd.Execute(
                () =>
                {
                  using (var pp = Progress.GetProgress())
                  {
                    // Calls ReinitLicenes through ReflectionProxy, then adds ten pauses of 100 ms
                    // so the progress bar runs for about one second afterwards.
                    pp.SetCurrent(5);

                    ReflectionProxy.Instance.ReinitLicenes();

                    pp.SetCurrent(50);

                    pp.SetStepsCount(10);
                    for (int i = 0; i < 10; i++)
                    {
                      Thread.Sleep(100);
                      pp.Increment();
                    }
                  }
                },
                UIStrings.Restarting_Core_Services);
            }
            else
            {
              // The warning appears only when the user agreed to a restart and it failed; a
              // declined prompt or a missing service passes silently.
              if (servicesRestarted)
              {
                SIMServices.ShowMessageBox(UIStrings.Restart_Services_Failed, SIMServices.MessageBoxType.Warning);

                p.Increment();
              }
            }
          }
          else
          {
            // Skips the two service steps when no restart was requested.
            p.Increment(2);
          }
        }
      }

    }

    public void RefreshLicenses(bool force, bool tryAllMethods = false)
    {
      // Entries whose Count is 0 are dropped and the rest are sorted by product name before they
      // form the new map. Any exception is logged and leaves the previous map, owner and dirty
      // flag unchanged.
      try
      {
        // Load and sort licenses
        var licenses = LoadLicenses(tryAllMethods)
          .Where(k => k.Value.Count > 0)
          .OrderBy(k => k.Value.ProductName)
          .ToDictionary(k => k.Key, v => v.Value);

        lock (_licenses)
        {
          _licenses = licenses;
        }

        _licensesOwner = _context;
        _isDirty = false;
      }
      catch (Exception ex)
      {
        LogActivity.ReportException("Unable to refresh licenses state.", ex);
      }
    }

    /// <summary>
    /// Installs every file in the directory whatever its extension, sends the serial numbers to
    /// telemetry, reinitialises licensing through ReflectionProxy and then waits three seconds. A
    /// missing directory only logs a warning.
    /// </summary>
    public void InstallLicenses(string dirPath)
    {
      if (Directory.Exists(dirPath))
      {
        string[] licenses = Directory.GetFiles(dirPath, "*.*");

        foreach (string licPath in licenses)
        {
          InstallLicense(licPath, false);
        }

        //Before File cleanup call telemetry to store certificate serial no.
        AddOldCertificateSerialNumbersToTelemtry();

        ReflectionProxy.Instance.ReinitLicenes();
        Thread.Sleep(3000);
      }
      else
      {
        LogActivity.ReportWarning(String.Format("Could not apply licenses for path '{0}'; directory does not exist", dirPath));
      }
    }

    /// <summary>
    /// Returns true when the file was copied or installed. When licenses go to the temp folder, the
    /// file is only copied there and overwrites any file of the same name. Otherwise its text is
    /// installed and any legacy serial number is recorded. Exceptions are logged and give false,
    /// and a missing file with checkExist set logs a warning and gives false.
    /// </summary>
    public bool InstallLicense(string fileName, bool checkExist = true)
    {
      bool isCertificateInstalled = false;
      if (checkExist == false || File.Exists(fileName))
      {
        if (this.LicensesDirectedToTempFolder)
        {
          try
          {
            File.Copy(fileName, Path.Combine(this.LocalLicenseTempPath, Path.GetFileName(fileName)), true);
            LogActivity.ReportVerbose(String.Format("License File '{0}' applied to package", fileName));
            isCertificateInstalled = true;
          }
          catch (Exception ex)
          {
            LogActivity.ReportException(String.Format("License File '{0}' failed to be added to package", fileName), ex);
            isCertificateInstalled = false;
          }
        }
        else
        {
          try
          {
            var content = File.ReadAllText(fileName);
            LicenseUtil.InstallLicenseImpl(content);
            var sn =  GetSerialNumberFromLegacyCertifcate(content);
            UpdateSerailNumberToList(sn);
            LogActivity.ReportVerbose(String.Format("License File '{0}' was installed successfully", fileName));
            isCertificateInstalled = true;
          }
          catch (Exception ex)
          {
            LogActivity.ReportException(String.Format("License File '{0}' installation failed", fileName), ex);
            isCertificateInstalled = false;
          }
        }
      }
      else
      {
        LogActivity.ReportWarning(String.Format("Could not apply licenses for path '{0}'; file does not exist", fileName));
        return false;
      }

      return isCertificateInstalled;

    }

    /// <summary>
    /// Ignores an empty serial or an empty installation id, and does not add a pair that Contains
    /// already finds in the list.
    /// </summary>
    private void UpdateSerailNumberToList(string serialNumber)
    {
      if (!string.IsNullOrEmpty(serialNumber))
      {
        string agentGuid = UniqueIdHelper.GetUniqueId(UniqueIdHelper.IdType.Installation).ToString();
        if (!string.IsNullOrEmpty(agentGuid))
        {
          NamedValue namedValue = new NamedValue()
          {
            Name = agentGuid,
            Value = serialNumber
          };
          if (!this._licenseSerailNumberNameValueList.Contains(namedValue))
          {
            this._licenseSerailNumberNameValueList.Add(namedValue);
          }


        }
      }
    }

    /// <summary>
    /// Sends the whole list as one statistic, then clears it so the next install batch starts
    /// empty; nothing is sent when the list is empty.
    /// </summary>
    public void AddOldCertificateSerialNumbersToTelemtry()
    {
      //Add license serial numbers to telemetry
      if ((this._licenseSerailNumberNameValueList != null) && (this._licenseSerailNumberNameValueList.Count > 0))
      {
       
        var statValue = new StatisticValue(Context.SIMStats.LicenseSerialNumbers.ToString(), null, SimApplicationContext.SIMUpgradeCode, this._licenseSerailNumberNameValueList);
        SimApplicationContext.Current.SIMTelemetryManager.AddUpdateStatisticValue(Context.SIMStats.LicenseSerialNumbers.ToString(), statValue, true);
        this._licenseSerailNumberNameValueList.Clear();
      }
    }

    /// <summary>
    /// Works only on plain-text certificates containing the BEGIN CERTIFICATE marker, not on the
    /// XML form with a fulfillment_id, and returns an empty string otherwise. It takes the text
    /// between the first "Reg. #" and the last "Node Count", then everything from two characters
    /// after the first colon, trimming trailing CR and LF. For example, ": 12345\r\n" has its colon
    /// at index 0, so the substring starts at 2 and gives "12345\r\n", which trims to "12345".
    /// </summary>
    private String GetSerialNumberFromLegacyCertifcate(string certificateText)
    {
      //Parse the text file and get the serial number
      String serialNumberText = String.Empty;

      if (!String.IsNullOrEmpty(certificateText) && certificateText.Contains("--- BEGIN CERTIFICATE ---"))
      {
        if (!(certificateText.StartsWith("<?xml") && certificateText.Contains("<fulfillment_id>")))
        {
          String startTag = "Reg. #";
          String endTag = "Node Count";
          int startIndex = certificateText.IndexOf(startTag, StringComparison.Ordinal);

          if (startIndex >= 0)
          {
            var endIndex = certificateText.LastIndexOf(endTag, StringComparison.Ordinal);
            if (endIndex < 0)
            {
              LogActivity.ReportVerbose("Certificate is in invalid format to get serial number - no end tag.");
              return serialNumberText;
            }

            var startPos = startIndex + startTag.Length;
            var length = endIndex - startPos;
            certificateText = certificateText.Substring(startPos, length);
            if (!String.IsNullOrEmpty(certificateText))
            {
              serialNumberText = certificateText.Substring(certificateText.IndexOf(":") + 2).TrimEnd('\r', '\n'); 

            }
          }

        }
      }
      return serialNumberText;
    }

    /// <summary>
    /// Reads and parses each file. Files that throw or yield no instances are logged and added to
    /// badFiles when one is given, and map records which file each instance id came from, with
    /// later files overwriting earlier ones. The combined list goes through
    /// LicenseUtil.FilterLicenses.
    /// </summary>
    public IEnumerable<LicenseInstance> GetLicenseInstances(string[] files, ICollection<string> badFiles = null, Dictionary<string, string> map = null)
    {
      using (var p = Progress.GetProgress())
      {
        p.SetStepsCount(files.Length);

        var result = new List<LicenseInstance>();
        foreach (var file in files)
        {
          LicenseInstance[] licenses = null;
          try
          {
            licenses = LicenseUtil.GetLicenses(File.ReadAllText(file));

            if (map != null)
            {
              foreach (var license in licenses)
              {
                map[license.InstanceId] = file;
              }
            }
          }
          catch (Exception ex)
          {
            LogActivity.ReportException(String.Format("License File '{0}' initialization failed", file), ex);
          }

          if (licenses != null && licenses.Length > 0)
          {
            result.AddRange(licenses);
          }
          else if (badFiles != null)
          {
            badFiles.Add(file);
          }

          p.Increment();
        }

        return LicenseUtil.FilterLicenses(result);
      }
    }

    /// <summary>
    /// Lazy iterator yielding one ProductLicense per product that uses licenseGuid, built with the
    /// active platform product's release date. When construction throws, the error is logged and
    /// null is yielded for that product.
    /// </summary>
    public IEnumerable<ProductLicense> GetLicenses(LicenseInstance[] instances, Guid licenseGuid)
    {
      DateTime releaseDate;
      _context.GetActivePlatformProduct(out releaseDate);

      foreach (var product in _context.GetProductsByLicenseGuid(licenseGuid))
      {
        ProductLicense license = null;
        try
        {
          license = new ProductLicense(product, new License(licenseGuid, instances), releaseDate);
        }
        catch (Exception ex)
        {
          LogActivity.ReportException(String.Format("Cannot create license with guid '{0}'", licenseGuid), ex);
        }

        yield return license;
      }
    }

    /// <summary>
    /// Writes the same contents under the same file name into both the store and the temp folder,
    /// overwriting existing files.
    /// </summary>
    public void SaveLicenseContents(string filecontents, string filename)
    {
      if (Directory.Exists(LocalLicenseStorePath) == false)
      {
        Directory.CreateDirectory(LocalLicenseStorePath);
      }
      if (Directory.Exists(LocalLicenseTempPath) == false)
      {
        Directory.CreateDirectory(LocalLicenseTempPath);
      }
      File.WriteAllText(Path.Combine(LocalLicenseStorePath, filename), filecontents);
      File.WriteAllText(Path.Combine(LocalLicenseTempPath, filename), filecontents);
    }

    /// <summary>
    /// Gets the path of the local license repository.
    /// 
    /// This is the location where SIm will store applicable licenses from the Brareza RuleLicenses.ini file  
    /// </summary>
    /// <returns>The local license store path</returns>
    public static string GetSavedLicenseStorePath()
    {
      // When the setting is empty, it defaults to InstallDir plus "Licenses\\" and saves that
      // back, so later calls read the stored value. The folder is created if missing.
      string licensestore = (string)SimRegistry.GetSimSetting(SimLicensingSetting.LocalRepository);
      if (licensestore == string.Empty)
      {
        licensestore = (string)SimRegistry.GetSimSetting(SimSetting.InstallDir);
        licensestore = licensestore + "Licenses\\";
        SimRegistry.SetSimSetting(SimLicensingSetting.LocalRepository, licensestore);
      }
      if (Directory.Exists(licensestore) == false)
      {
        Directory.CreateDirectory(licensestore);
      }
      return licensestore;
    }

    /// <summary>
    /// Get the file names of all the licenses present in a given directory 
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    public static String[] GetLicenseFiles(string location)
    {
      // Only top-level .txt and .slf files are returned, with the .txt files listed first.
      return Directory.EnumerateFiles(location, "*.txt").Concat(Directory.EnumerateFiles(location, "*.slf")).ToArray();
    }

    /// <summary>
    /// Used for Validating Licesning During Product Installation
    /// </summary>
    public void ProcessInstallLicensingValidation()
    {
      // Skipped in disaster recovery mode. It refreshes with every loading method allowed, keeps
      // licenses that have a count and apply, and removes the installed licenses when they do not
      // allow installation. SetDirty then forces the next read to reload.
      if(!Instance.DisasterRecoveryMode)
      {
        //Do Licensing Check for both on Box and Off Box
        Instance.RefreshLicenses(true, true);
        var licenses = Instance.Licenses.Values.Where(l => l.Count > 0 && l.IsApplicable).ToList();
        if(!SimLicenseContext.LicensingAllowsProductInstallationForOffBox(licenses))
        {
          //remove added off box licenses becasue product installtion will fail after SIM UI exit
          RemoveInstalledLicenses();
          Instance.SetDirty();
        }
      }
    }

    /// <summary>
    /// Remove added off box licenses
    /// </summary>
    private static void RemoveInstalledLicenses()
    {
      // Removes every raw instance of every license in the current map, rebuilding each with a
      // count of 1. SLIC-signed instances go through RemoveSlic and the rest through
      // RemoveCertificate. A failure on one instance is logged and the loop continues.
      try
      {
        foreach (var license in Instance.Licenses.Values)
        {
          foreach (var licInstance in license.LicenseInstancesRaw)
          {
            try
            {
              LicenseInstance li = new LicenseInstance(licInstance.ProductName, licInstance.LicenseGuid,
                1, licInstance.InstanceType, licInstance.IssueDate, licInstance.AupDate, licInstance.TerminationDate,
                licInstance.SerialNumber, licInstance.InstanceId, licInstance.Version.ToString(), null);
              if (licInstance.InstanceType == LicenseInstanceType.SlicSignedCert)
              {
                LicenseUtil.RemoveSlic(li);
              }
              else
              {
                LicenseUtil.RemoveCertificate(li);
              }
            }
            catch(Exception ex)
            {
              LogActivity.ReportException(LogActivity.SEVERITY_PROFILE, "Unable to remove license from server.", ex);
            }
          }
        }
      } catch (Exception ex)
      {
        LogActivity.ReportException("Unable to cleanup licenses from server.", ex);
      }
    }


    #region Implementation Details

    /// <summary>
    /// Lazy iterator, so the XML is fetched only when enumeration starts. The resolver passed to
    /// DeserializeFromXml builds a GUID-to-License map from locally installed instances the first
    /// time any node asks for one, reuses it afterwards, and returns null for a GUID with no
    /// installed instances.
    /// </summary>
    private IEnumerable<ProductLicenseInfo> LoadLicensesFromServer(Func<String> getLicXml)
    {
      Dictionary<Guid, License> licenses;
      var xml = getLicXml();
      var doc = new XmlDocument();
      doc.LoadXml(xml);

      XmlNodeList pliNodeList = doc.SelectNodes("//productLicenseInfo");
      if (pliNodeList == null)
      {
        yield break;
      }

      licenses = null;

      foreach (XmlNode node in pliNodeList)
      {
        yield return ProductLicenseInfo.DeserializeFromXml(node, g =>
        {
          if (licenses == null)
          {
            licenses = LicenseUtil.GetInstalledLicenseInstances()
              .GroupBy(li => li.LicenseGuid)
              .Select(i => new License(i.Key, i.ToArray()))
              .ToDictionary(l => l.Guid);
          }

          License license;
          if (licenses == null || !licenses.TryGetValue(g, out license))
          {
            return null;
          }

          return license;
        });
      }
    }

    /// <summary>
    /// Groups the instances found in the temp folder's license files by license GUID and turns each
    /// group into product licenses through GetLicenses and AddLicense.
    /// </summary>
    private IEnumerable<KeyValuePair<Guid, ProductLicense>> LoadFromTempFolder()
    {
      using (PerformanceLogger.Start("LoadLicensesFromTempDir"))
      {
        var licenses = new Dictionary<Guid, ProductLicense>();
        var licenseFiles = GetLicenseFiles(this.LocalLicenseTempPath);
        using (var p = Progress.GetProgress())
        {
          p.SetStepsCount(2);
          if (licenseFiles.Length > 0)
          {
            var li = this.GetLicenseInstances(licenseFiles).GroupBy(l => l.LicenseGuid).ToList();
            using (var subProgress = Progress.GetProgress())
            {
              subProgress.SetStepsCount(li.Count);
              foreach (var rawLicense in li)
              {
                var list = GetLicenses(rawLicense.ToArray(), rawLicense.Key);
                foreach (var license in list)
                {
                  this.AddLicense(licenses, license);
                }

                subProgress.Increment();
              }
            }
          }
        }

        return licenses;
      }
    }

    /// <summary>
    /// Turns each server record into a ProductLicense for its product. The lookup filter rules out
    /// the PCA product when it needs no license, as well as extensions and add-ins.
    /// </summary>
    private IEnumerable<KeyValuePair<Guid, ProductLicense>> LoadFromServer(Func<String> getLicXml)
    {
      using (PerformanceLogger.Start("LoadLicensesFromServer"))
      {
        using (var p = Progress.GetProgress())
        {
          var licenses = new Dictionary<Guid, ProductLicense>();

          p.SetCurrent(5);

          var list = LoadLicensesFromServer(getLicXml).ToList();

          p.SetCurrent(20);

          if (list.Count > 0)
          {
            using (var subProgress = Progress.GetProgress())
            {
              DateTime releaseDate;
              _context.GetActivePlatformProduct(out releaseDate);
              subProgress.SetStepsCount(list.Count);
              foreach (var rawLicense in list)
              {
                var license = new ProductLicense(
                  this._context.GetProductByProductGuid(
                    rawLicense.ProductGuid,
                    product => !((product.ProductGuid == Utils.PCAGuid && !product.LicenseRequired) ||
                         product.ProductType == ProductType.Extension ||
                         product.ProductType == ProductType.Addin)),
                  rawLicense,
                  releaseDate);

                this.AddLicense(licenses, license);
                subProgress.Increment();
              }
            }
          }

          return licenses;
        }
      }
    }


    /// <summary>
    /// Groups installed instances by license GUID. When loadForMissingProducts is set and no
    /// product uses a GUID, one entry with a null product is added so the license still appears;
    /// otherwise there is one entry per matching product, and none when no product matches.
    /// </summary>
    private IEnumerable<KeyValuePair<Guid, ProductLicense>> LoadFromStore(bool loadForMissingProducts)
    {
      using (PerformanceLogger.Start("GetInstalledLicenseInstances"))
      {
        using (var p = Progress.GetProgress())
        {
          var licenses = new Dictionary<Guid, ProductLicense>();

          p.SetCurrent(5);

          var groups = LicenseUtil.GetInstalledLicenseInstances().GroupBy(li => li.LicenseGuid).ToList();

          p.SetCurrent(20);

          if (groups.Count > 0)
          {
            using (var subProgress = Progress.GetProgress())
            {
              subProgress.SetStepsCount(groups.Count);

              DateTime releaseDate;
              _context.GetActivePlatformProduct(out releaseDate);

              foreach (var group in groups)
              {
                var license = new License(group.Key, group.ToArray());

                var products = this._context.GetProductsByLicenseGuid(license.Guid);

                if (loadForMissingProducts)
                {
                  if (products == null || !products.Any())
                  {
                    var missingProduct = new ProductLicense(null, license, releaseDate);
                    this.AddLicense(licenses, missingProduct);
                    subProgress.Increment();
                    continue;
                  }
                }

                foreach (var product in this._context.GetProductsByLicenseGuid(license.Guid))
                {
                  var entry = new ProductLicense(product, license, releaseDate);
                  this.AddLicense(licenses, entry);
                }

                subProgress.Increment();
              }
            }
          }

          return licenses;
        }
      }
    }

    /// <summary>
    /// Licenses with the unlimited GUID are skipped. Entries are keyed by licensing policy GUID, so
    /// when two products share a policy, the one added last replaces the earlier one and a warning
    /// is logged.
    /// </summary>
    private void AddLicense(IDictionary<Guid, ProductLicense> collection, ProductLicense license)
    {
      if (License.unlimitedLicenseGuid == license.LicenseGuid)
      {
        return;
      }

      ProductLicense comparable;
      if (collection.TryGetValue(license.LicensingPolicyGuid, out comparable))
      {
        LogActivity.ReportWarning(
          "License[" + comparable.ToLocalizedString(true) + "] replaced with license[" + license.ToLocalizedString(true) +
          "], license GUID[" + license.LicenseGuid.ToString() + "], licensing policy GUID[" +
          license.LicensingPolicyGuid.ToString() + "]");
      }

      collection[license.LicensingPolicyGuid] = license;
    }

    /// <summary>
    /// Returns the temp-folder licenses when redirected. Otherwise it tries the web service when
    /// both AeXSvc and W3SVC are running, then ReflectionProxy when AeXSvc exists, then the local
    /// store. Without tryAllMethods, the first source reached wins even if empty; with it, an empty
    /// result falls through to the next source, and failures are logged at trace rather than error
    /// severity.
    /// </summary>
    private IEnumerable<KeyValuePair<Guid, ProductLicense>> LoadLicenses(bool tryAllMethods)
    {
      using (var p = Progress.GetProgress())
      {
        p.SetMessage(UIStrings.LicenseCheck_Status_Running);

        if (this.LicensesDirectedToTempFolder)
        {
          return this.LoadFromTempFolder();
        }

        p.SetStepsCount(3);

        // broker service (both ITMS and CBRN)
        try
        {
          using (var subProgress = Progress.GetProgress())
          {
            if (ServicesManager.IsServiceRunning(ServicesManager.Service.AeXSvc) && ServicesManager.IsServiceRunning(ServicesManager.Service.W3SVC))
            {
              var ns = LoadFromServer(
                () =>
                {
                  NsConfigureParameters p2 = NsConfigureParameters.Load();
                  // Authenticates with the user name and password from the saved configuration
                  // parameters.
                  var proxy = new LicensingWebServiceProxy(p2) { Credentials = new NetworkCredential(p2.NsUserName, p2.NsPassword) };
                  return proxy.GetLicenseStatus();
                }).ToList();
              if (tryAllMethods == false || ns.Any())
              {
                return ns;
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogActivity.ReportException(tryAllMethods ? LogActivity.SEVERITY_TRACE : LogActivity.SEVERITY_ERROR, "Unable to load licenses from NS server.", ex);
        }

        // ReflectionProxy
        try
        {
          using (var subProgress = Progress.GetProgress())
          {
            if (ServicesManager.ServiceExists(ServicesManager.Service.AeXSvc))
            {
              var refProxy = LoadFromServer(() => ReflectionProxy.Instance.GetLicenses()).ToList();
              if (tryAllMethods == false || refProxy.Any())
              {
                return refProxy;
              }
            }
          }
        }
        catch (Exception ex)
        {
          LogActivity.ReportException(tryAllMethods ? LogActivity.SEVERITY_TRACE : LogActivity.SEVERITY_ERROR, "Unable to load licenses via Brareza.NS.", ex);
        }

        // tuam or tslic/vxml
        try
        {
          return this.LoadFromStore(tryAllMethods);
        }
        catch (Exception ex)
        {
          LogActivity.ReportException(tryAllMethods ? LogActivity.SEVERITY_TRACE : LogActivity.SEVERITY_ERROR, "Unable to load licenses from certificate store.", ex);
        }
      }

      // Reached only when the certificate store load throws as well.
      return _emptyLicenses;
    }

    /// <summary>
    /// Hands every subscriber the same task, starting a new one only when there is none or the last
    /// has completed, and checks again under the lock. A subscriber that is already cancelled gets
    /// the current task unchanged. The new task waits _delay, which cancellation can cut short,
    /// then refreshes unless cancelled, with progress output suppressed.
    /// </summary>
    private Task RefreshLicensesTask(CancellationToken subscriberToken)
    {
      if (subscriberToken.IsCancellationRequested)
      {
        return _task; // do not change current task - cancelled simd
      }

      if (_task == null || _task.IsCompleted) // cheap check - allow fast exit without sync
      {
        lock (_taskSync)
        {
          if (subscriberToken.IsCancellationRequested)
          {
            return _task; // do not change current task - cancelled simd
          }

          if (_task == null || _task.IsCompleted) // cheap recheck inside the sync
          {
            if (_task != null)
            {
              _task.Dispose();
            }

            if (_cancelRefresh == null || _cancelRefresh.IsCancellationRequested)
            {
              _cancelRefresh = new CancellationTokenSource();
            }

            var task = Task.Run(() => //use token for no-body cancellation - simply do not start
            {
              using (Progress.Supress())
              {
                if (_cancelRefresh != null) //try use token for cancelling running task
                {
                  // On cancellation, Wait throws and ends the task before the refresh runs;
                  // subscribers await it through Task.WhenAny, which does not rethrow.
                  Task.Delay(_delay, _cancelRefresh.Token).Wait(_cancelRefresh.Token);
                }
                else //no tocken - simple waiting
                {
                  Task.Delay(_delay);
                }

                //check can be usefull if there is some new subscribers after waiting
                if (!_cancelRefresh.Token.IsCancellationRequested)
                {
                  this.RefreshLicenses(false, false);
                }
              }
            }, _cancelRefresh.Token);

            // Makes the writes above complete before _task is published, because the unlocked
            // check at the top reads _task without the lock.
            Thread.MemoryBarrier();

            _task = task;
          }
        }
      }

      return _task;
    }

    #endregion

    #region Subscriptions

    /// <summary>
    /// Returns at once for an action that is already subscribed. Each pass waits for the shared
    /// refresh or for cancellation, then calls the subscriber unless cancelled. Because a completed
    /// task is replaced on the next call, the subscriber is called about every 30 seconds until
    /// Unsubscribe cancels it.
    /// </summary>
    public async Task Subscribe(Action subscriber)
    {
      using (var cancel = new CancellationTokenSource())
      {
        if (!_subscribers.TryAdd(subscriber, cancel))
        {
          return;
        }

        var subscriberTask = new TaskCompletionSource<bool>();
        // Completes subscriberTask when cancel fires, so WhenAny wakes up at once instead of
        // waiting for the refresh to finish.
        using (var c = cancel.Token.Register(o => ((TaskCompletionSource<bool>)o).TrySetResult(true), subscriberTask))
        {
          using (var cancelSignal = subscriberTask.Task)
          {
            while (!cancel.IsCancellationRequested)
            {
              using (var t = Task.WhenAny(RefreshLicensesTask(cancel.Token), cancelSignal))
              {
                await t;
              }
              if (!cancel.IsCancellationRequested)
              {
                subscriber();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// An unknown subscriber is ignored. Otherwise its loop is cancelled, and when it was the last
    /// one, the shared refresh is also cancelled and its source set to null, so the next refresh
    /// creates a fresh source.
    /// </summary>
    public void Unsubscribe(Action subscriber)
    {
      CancellationTokenSource cancel;
      if (!_subscribers.TryRemove(subscriber, out cancel))
      {
        return;
      }

      cancel.Cancel();

      if (_subscribers.Count != 0)
      {
        return;
      }

      lock (_taskSync)
      {
        if (_cancelRefresh != null)
        {
          using (var cancelSource = this._cancelRefresh)
          {
            cancelSource.Cancel();
          }
          this._cancelRefresh = null;
        }
      }
    }

    public void UnsubscribeAll()
    {
      // ConcurrentDictionary.Keys returns a snapshot, so removing entries inside the loop is
      // allowed.
      foreach (var subscriber in _subscribers.Keys)
      {
        Unsubscribe(subscriber);
      }
    }

    #endregion
    #endregion
  }
}
