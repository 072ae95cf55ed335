/*
 * Gathers installer diagnostics into a timestamped zip in the Support folder under the install
 * directory. The constructor reads the install directory from the registry and prepares a temp
 * folder and the Support folder. CreatePackage collects the log folders and files that exist,
 * exports a registry root, and writes an info text file into the temp folder. It then zips
 * everything and deletes the two temporary files. BuildSupportPackage runs this and raises the
 * completion event with the package folder and a null or failure message; BeginBuildSupportPackage
 * does the same on a new thread.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Threading;
using System.Collections.Generic;

using Alvovio.Installation.Context;
using Alvovio.Installation.Xml;
using Alvovio.Installation.Win32Registry;
using Alvovio.Installation.Logging;


namespace Alvovio.Installation.InstallClasses
{
    public class SupportPackageBuilder
    {
        /// <summary>
        /// Cached zip name. CreatePackage clears it at the start of each build so the property
        /// generates a fresh one.
        /// </summary>
        private string _supportpkgFilename;
        private string _infoTextFile;
        private string _simRegistryRootFile;
        /// <summary>
        /// Subfolder and file names are appended to this by plain concatenation, with no separator
        /// added.
        /// </summary>
        private string _simInstallDir;

        /// <summary>
        /// Each entry gives a file's name, its size in bytes and its last-write date, written as
        /// day, abbreviated month and four-digit year with no separators.
        /// </summary>
        private const string INFO_MESSAGE_FORMAT = "Name:{0}\tSize:{1}\tDate:{2:ddMMMyyyy}";
        private const string SIMTEMP_TEXT = "SIM_temp";
        private const string SIMINFO_TEXT = "SIM_Info.txt";
        private const string AIMROOTFILE_TEXT = "AIMRoot.reg";
        private const string SUPPORTFOLDER_TEXT = "Support";

        /// <summary>
        /// Raised once per BuildSupportPackage call, on whichever thread ran it; a null Message
        /// means the package was created.
        /// </summary>
        public event EventHandler<SupportPackageEventArgs> SupportPackageCreationCompleteEvent;

        /// <summary>
        /// Reads the registry and may create directories, so construction itself can throw on IO or
        /// permission errors.
        /// </summary>
        public SupportPackageBuilder() 
        {
            _simInstallDir = null;
            InitializePackageBuilder();
        }

        #region Properties (2) 

        public string SupportPackageFileName
        {
            get
            {
                // The name is built once per package build and cached, so reads after a build
                // return that build's file name.
                if (string.IsNullOrEmpty(_supportpkgFilename))
                {
                    // Local time in the pattern MMddyyyy_HHmmss; month, day, hour, minute and
                    // second are zero-padded to two digits, and the year is written as is.
                    DateTime supportPkgTimestamp = DateTime.Now;
                    string timestamp = supportPkgTimestamp.Month.ToString("00") +
                                       supportPkgTimestamp.Day.ToString("00") +
                                       supportPkgTimestamp.Year +
                                       "_" + supportPkgTimestamp.Hour.ToString("00") +
                                       supportPkgTimestamp.Minute.ToString("00") +
                                       supportPkgTimestamp.Second.ToString("00");
                    _supportpkgFilename = "support_" + timestamp + ".zip";
                }
                return _supportpkgFilename;
            }
        }

        /// <summary>
        /// Set in InitializePackageBuilder to the Support folder with a trailing backslash; the zip
        /// name is concatenated straight onto it.
        /// </summary>
        public string SupportPackagePath { get; private set; }

        #endregion Properties
        #region Methods (10) 

        // Public Methods (2) 

        public void BeginBuildSupportPackage()
        {
            // The thread gets the shared culture so localized strings and formatted dates match
            // the installer. The thread is not joined, so the caller learns the outcome only
            // through the event.
            Thread th = new Thread(BuildSupportPackage) { CurrentCulture = EnvironmentInfo.Culture, CurrentUICulture = EnvironmentInfo.Culture };
            th.Start();
        }

        public void BuildSupportPackage()
        {
            // The package path is reported on failure too, even though the partial zip has already
            // been deleted by then.
            if (CreatePackage())
            {
                if (SupportPackageCreationCompleteEvent != null)
                {
                    SupportPackageCreationCompleteEvent.Invoke(this, new SupportPackageEventArgs(SupportPackagePath, null));
                }
            }
            else
            {
                if (SupportPackageCreationCompleteEvent != null)
                {
                    SupportPackageCreationCompleteEvent.Invoke(this, new SupportPackageEventArgs(SupportPackagePath, UIStrings.Package_Build_Failed));
                }
            }
        }

        // Internal Methods (1) 

        internal bool CreatePackage()
        {
            // folderPaths are zipped recursively, fileList entries go in at the archive root, and
            // tempFileList marks the files this build created so they can be removed afterwards.
            List<string> folderPaths = new List<string>();
            List<string> fileList = new List<string>();
            List<string> tempFileList = new List<string>();
            // Each build takes a new timestamped name, so a later build does not open the earlier
            // package.
            _supportpkgFilename = null;

            // An empty registry result skips this folder instead of testing a path relative to the
            // current directory.
            string smpLogFolder = GetSMPLogDirectoryPath();
            if (!string.IsNullOrEmpty(smpLogFolder) && Directory.Exists(smpLogFolder))
            {
                folderPaths.Add(smpLogFolder);
            }

            // GetTempPath ends with a separator, so the folder name can be appended directly.
            if (Directory.Exists(Path.GetTempPath() + @"SIM Logs"))
            {
                folderPaths.Add(Path.GetTempPath() + @"SIM Logs");
            }

            if (!string.IsNullOrEmpty(_simInstallDir) && Directory.Exists(_simInstallDir + @"InstallHistory"))
            {
                folderPaths.Add(_simInstallDir + @"InstallHistory");
            }

            if (!string.IsNullOrEmpty(_simInstallDir) && Directory.Exists(_simInstallDir) && File.Exists(_simInstallDir + @"InstallHistoryPl.xml"))
            {
                fileList.Add(_simInstallDir + @"InstallHistoryPl.xml");
            }


            // A failed export is logged and the file is left out, so the package is still built
            // without it.
            try
            {
                SimRegistry.ExportSIMRoot(_simRegistryRootFile);
                fileList.Add(_simRegistryRootFile);
                tempFileList.Add(_simRegistryRootFile);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("BuildSupportPackage :Export SIM root from registry to specified path failed", ex);
            }
            
            // Added only when the text file was written; a failure there also leaves it out
            // without stopping the build.
            if (CreateInfoTextFile())
            {
                fileList.Add(_infoTextFile);
                tempFileList.Add(_infoTextFile);
            }

            bool packageCreated = CreateSupportPackage(folderPaths, fileList);
            // Temporary files are removed whether or not zipping succeeded, because the cleanup
            // does not depend on packageCreated.
            DeleteTempFiles(tempFileList);
            return packageCreated;
        }

        // Private Methods (7) 

        static void AddFolderToZIP(ZipArchive archive, string path, String folderEntryNamePrefix)
        {
            // example path : c:\temp
            // example folderEntryNamePrefix : myFolderInZIP\
            Queue<string> folderQueue = new Queue<string>();
            folderQueue.Enqueue(path);
            
            // Entry names keep the folder's own name. For C:\temp\logs the parent C:\temp is
            // stripped, so C:\temp\logs\a.txt becomes "logs\a.txt" after the prefix.
            string stripToThisPoint = Path.GetDirectoryName(path.TrimEnd('\\'));
            // When the path has no parent directory, GetDirectoryName returns null and the whole
            // folder is skipped.
            if (stripToThisPoint == null)
            {
                return;
            }
            
            // Walks breadth first with a queue; empty folders yield no
            // entries.
            while (folderQueue.Count > 0) 
            {
                // dequeue 
                string currentFolder = folderQueue.Dequeue();
                
                // process files  
                IEnumerable<string> files = Directory.EnumerateFiles(currentFolder);
                foreach (string fileElement in files)
                {
                    // create zip entry for file 
                    // example of file entry name: "myFolderInZIP\file1.txt, myFolderInZIP\file2.txt"
                    string entryName = folderEntryNamePrefix + fileElement.Replace(stripToThisPoint, string.Empty).TrimStart('\\');
                    // CreateEntryFromFile opens each file for reading. A file that cannot be
                    // opened throws, and that ends the whole build in CreateSupportPackage.
                    ZipFileExtensions.CreateEntryFromFile(archive, fileElement, entryName);
                }
                
                // enqueue subfolders for processing 
                IEnumerable<string> subDirectories = Directory.EnumerateDirectories(currentFolder);
                foreach (string subfolder in subDirectories)
                {
                    folderQueue.Enqueue(subfolder);
                }
            }
        }

        /// <summary>
        /// The zip path is SupportPackagePath plus SupportPackageFileName. The name is generated on
        /// first read here, because CreatePackage cleared it.
        /// </summary>
        private bool CreateSupportPackage(IEnumerable<string> folderPaths, IEnumerable<string> filePath)
        {
            try
            {
                LogActivity.ReportInfo("CreateSupportPackage: Create Support Package started");
                // Create mode throws if the file already exists, which the timestamped name taken
                // for each build normally avoids.
                using (ZipArchive zipFile = ZipFile.Open(SupportPackagePath + SupportPackageFileName, ZipArchiveMode.Create))
                {
                    foreach (string path in folderPaths)
                    {
                        // Only the Notification Server logs folder gets the "NS " prefix, which
                        // turns ...\Notification Server\Logs\x.log into "NS Logs\x.log"; the test
                        // is an exact, case-sensitive string match. Other folders go in under
                        // their own folder name.
                        AddFolderToZIP(zipFile, Path.GetFullPath(path), path.Equals(SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + @"Notification Server\Logs") ? "NS " : string.Empty);
                    }

                    foreach (string path in filePath)
                    {
                        // Single files sit at the archive root under their bare file name, without
                        // any folder part.
                        ZipFileExtensions.CreateEntryFromFile(zipFile, path, Path.GetFileName(path));
                    }
                }
                LogActivity.ReportInfo("CreateSupportPackage: Create Support Package Completed");
                return true;
            }
            catch (Exception exception)
            {
                // Any failure deletes the partial zip, so no broken package stays in the Support
                // folder; the cached name is kept until the next build clears it.
                if (File.Exists(SupportPackagePath + SupportPackageFileName))
                {
                    File.Delete(SupportPackagePath + SupportPackageFileName);
                }

                LogActivity.ReportException("CreateSupportPackage :Exception while Create Support Package", exception);
            }

            return false;
        }

        /// <summary>
        /// Builds the text in memory and creates the file only at the end, so a failure while
        /// querying products or files never reaches the file and returns false.
        /// </summary>
        private bool CreateInfoTextFile()
        {
            StreamWriter streamWriter = null;
            try
            {
                StringBuilder info = new StringBuilder();
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                // A null setting casts to a null string, and concatenation then adds nothing after
                // the label.
                info.Append("SIM Version\t\t" + (string)SimRegistry.GetSimSetting(SimSetting.ProductVersion));
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                info.Append("Installed Products list");
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);

                // Keyed by PackageCode, so a package shared by several products is listed once.
                Dictionary<Guid, Package> installedPackages = new Dictionary<Guid, Package>(); 
                Dictionary<Guid, Product> installedProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.INSTALLED);
                foreach (Product item in installedProducts.Values)
                {
                    info.Append(Environment.NewLine);
                    info.Append(item);
                    // Fills installedPackages as a side effect, and the next section prints that
                    // collection.
                    GetInstalledProductComponents(item, installedPackages); 
                }

                info.Append(Environment.NewLine);
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                info.Append("List of Packages Installed");
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                foreach (Package pkg in installedPackages.Values)
                {
                    info.Append(Environment.NewLine);
                    info.Append(pkg);
                }
                info.Append(Environment.NewLine);
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                info.Append(@"List of files in Installs\Brareza folder");
                info.Append(Environment.NewLine);
                info.Append("--------------------------------------------------------------------------------------");
                info.Append(Environment.NewLine);
                // Only top-level files are listed; subfolders of this directory are not searched.
                if (Directory.Exists(_simInstallDir + @"Installs\Brareza\"))
                {
                    string[] installFiles = Directory.GetFiles(_simInstallDir + @"Installs\Brareza\");

                    foreach (string installFile in installFiles)
                    {
                        FileInfo fileInfo = new FileInfo(installFile);
                        info.Append(Environment.NewLine);
                        // Culture-dependent month abbreviation comes from the thread culture set
                        // in BeginBuildSupportPackage when run that way.
                        info.Append(string.Format(INFO_MESSAGE_FORMAT, fileInfo.Name, fileInfo.Length, fileInfo.LastWriteTime));
                    }
                }

                // Write SIM info to text file.
                streamWriter = new StreamWriter(new FileStream(_infoTextFile, FileMode.Create, FileAccess.ReadWrite));
                streamWriter.Write(info.ToString());
            }
            catch (Exception exception)
            {
                LogActivity.ReportError(string.Format("Could not write to info text File. {0}", exception.Message));
                return false;
            }
            finally
            {
                // Closing the writer also closes the FileStream it wraps, on success and on
                // failure alike.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Each file's existence is checked first, so a file that was never created, such as a
        /// failed registry export, is skipped.
        /// </summary>
        private static void DeleteTempFiles(IEnumerable<string> filesToDelete)
        {
            foreach (string file in filesToDelete)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Both branches set the same two temp paths and the same Support path; they differ only in
        /// creating the missing folder first.
        /// </summary>
        private void InitializePackageBuilder()
        {
            // Read once here, and every later path in the class is built from this value.
            _simInstallDir = (string)SimRegistry.GetSimSetting(SimSetting.InstallDir);
            
            // Check for presence of SIM_Temp folder, create one if absent.
            if (Directory.Exists(Path.GetTempPath() + SIMTEMP_TEXT))
            {
                _infoTextFile = Path.GetTempPath() + @"SIM_temp\SIM_Info.txt";
                _simRegistryRootFile = Path.GetTempPath() + @"SIM_temp\AIMRoot.reg";
            }
            else
            {
                Directory.CreateDirectory(Path.GetTempPath() + SIMTEMP_TEXT);
                _infoTextFile = Path.GetTempPath() + @"SIM_temp\SIM_Info.txt";
                _simRegistryRootFile = Path.GetTempPath() + @"SIM_temp\AIMRoot.reg";
            }

            // Verifies existence of support folder else create one
            if (Directory.Exists(_simInstallDir + SUPPORTFOLDER_TEXT))
            {
                SupportPackagePath = _simInstallDir + @"Support\";
            }
            else
            {
                Directory.CreateDirectory(_simInstallDir + @"Support\");
                SupportPackagePath = _simInstallDir + @"Support\";
            }
        }

        /// <summary>
        /// gets product components and packages from the product listing manager and adds unique packages to dictionary 
        /// </summary>
        /// <param name="product"></param>
        /// <param name="installedPackages"></param>
        private static void GetInstalledProductComponents(Product product, Dictionary<Guid, Package> installedPackages)
        {
            // Nested products are followed recursively, so packages of sub-products are collected
            // into the same dictionary.
            foreach (IProductComponentBase productComponent in product.ProductComponents)
            {
                if (productComponent.Type == ProductComponentType.Product)
                {
                    GetInstalledProductComponents( SimApplicationContext.Current.ProductListingManager.GetProduct( productComponent.ComponentGuid ), installedPackages ); 
                }
                else
                {
                    // Every non-product component is cast to a package component. If the cast
                    // fails it throws, and CreateInfoTextFile catches that and returns false.
                    Package pkg = ( ( ProductComponentPackage )productComponent ).GetEntity();
                    // Packages in any state other than NOT_INSTALLED are kept, and a package code
                    // already present is not added again.
                    if (SimApplicationContext.Current.ProductListingManager.PackageInstalled(pkg, null, false) != InstallState.NOT_INSTALLED && !installedPackages.ContainsKey(pkg.PackageCode))
                    {
                        installedPackages.Add(pkg.PackageCode, pkg);
                    }
                }
            }
        }

        private static string GetSMPLogDirectoryPath()
        {
            RegistryHelper reg = new RegistryHelper(SimRegistry.BaseKey);
            object folderPath = reg.ReadValue(@"SOFTWARE\Brareza\eXpress\Event Logging\LogFile", "FilePath");
            // A missing value gives an empty string, which CreatePackage treats as having no log
            // folder.
            if (folderPath == null)
            {
                return string.Empty;
            }

            return (string)folderPath;
        }

        #endregion Methods
    }
}
