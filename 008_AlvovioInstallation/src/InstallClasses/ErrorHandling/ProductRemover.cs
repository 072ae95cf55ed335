/*
 * Drives the clean-up of a product after its package is removed, in two calls.
 * InitializeRemoveOperation reads the install folder from the registry into ProductPath, and
 * FinalizeRemoveOperation later runs the selected deletions of services, files, empty folders and
 * registry entries. Derived removers set the registry location and the SuportedOperations flags
 * and override the list methods. Every deletion catches and logs its own failures, so one stuck
 * item never stops the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.ErrorHandling
{
    /// <summary>
    /// Cleans up after the uninstall of a product's package: the derived removers only name what
    /// their product leaves behind (trash files, registry keys, services) and which of those
    /// cleanups run. The install folder is read when the removal starts, while the product's
    /// registry entries still exist; the cleanup runs when the removal is finalized.
    /// </summary>
    internal abstract class ProductRemover
    {
        protected ProductRemover()
        {
            // Default value name; a derived remover may set another before
            // InitializeRemoveOperation reads it.
            ProductLocationRegistryValue = "InstallPath";
        }

        #region Properties
        /// <summary>
        /// File name of the package this remover was registered for.
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// Key below HKLM holding the product's install folder.
        /// </summary>
        protected string ProductLocationRegistryPath { get; set; }

        /// <summary>
        /// Value of ProductLocationRegistryPath holding the install folder.
        /// </summary>
        protected string ProductLocationRegistryValue { get; set; }

        /// <summary>
        /// Flags combined with |; FinalizeRemoveOperation runs only the steps whose bits are set,
        /// and with none set it deletes nothing.
        /// </summary>
        protected SupportedOperations SuportedOperations { get; set; }

        /// <summary>
        /// The product's install folder, empty when it is not known.
        /// </summary>
        protected string ProductPath { get; private set; }
        #endregion

        #region Remove operation
        public void InitializeRemoveOperation()
        {
            try
            {
                // Null from the registry, as when the key or value is missing, becomes empty. An
                // empty ProductPath also makes the empty-folder pass skip.
                ProductPath = GetInstallationPath() ?? string.Empty;
            }
            catch (Exception ex)
            {
                LogActivity.ReportWarning(string.Format("Install folder of {0} not found: {1}", PackageName, ex.Message));
                ProductPath = string.Empty;
            }
        }

        public void FinalizeRemoveOperation()
        {
            if ((SuportedOperations & SupportedOperations.kServicesCleanup) != 0)
            {
                DeleteServices(GetServicesToDeleteList());
            }
            if ((SuportedOperations & SupportedOperations.kTrashFilesCleanup) != 0)
            {
                DeleteFiles(GetTrashFilesList());
            }
            // The empty-folder pass follows the file pass, so folders the file pass emptied go as
            // well. Directory.Exists is false for an empty or null ProductPath, so an unknown
            // folder is never walked.
            if ((SuportedOperations & SupportedOperations.kEmptyFoldersCleanup) != 0 && Directory.Exists(ProductPath))
            {
                DeleteEmptyFolders(ProductPath);
            }
            if ((SuportedOperations & SupportedOperations.kRegistryCleanup) != 0)
            {
                DeleteRegistry(GetRegistryToDeleteList());
            }
        }

        /// <summary>
        /// Called before the retry of a failed package removal.
        /// </summary>
        internal virtual void ResolvePackageUninstallConflicts(Package failedPackage, Product product, Action<Package, bool, string> packageProcessor)
        {
            // Nothing is changed here; the base version only writes this info line.
            LogActivity.ReportInfo(string.Format("Resolving uninstall conflicts of {0} ({1}).", failedPackage.FileName, PackageName));
        }

        /// <summary>
        /// Called after the package was removed.
        /// </summary>
        internal virtual void CompletePackageUninstall(Product product, Action<Package, bool, string> packageProcessor)
        {
            LogActivity.ReportInfo(string.Format("Uninstall of {0} complete.", PackageName));
        }

        /// <summary>
        /// Called before the package is installed.
        /// </summary>
        internal virtual void PerformPackagePreInstall()
        {
        }
        #endregion

        #region What the product leaves behind
        /// <summary>
        /// The install folder from HKLM\ProductLocationRegistryPath, value ProductLocationRegistryValue.
        /// </summary>
        protected virtual string GetInstallationPath()
        {
            if (string.IsNullOrEmpty(ProductLocationRegistryPath))
            {
                // With no registry path set, the install folder stays unknown and ProductPath ends
                // up empty.
                return null;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductLocationRegistryPath))
            {
                // The key is opened read-only; a missing key, a missing value, or a value that is
                // not a string all give null.
                return key == null ? null : key.GetValue(ProductLocationRegistryValue) as string;
            }
        }

        protected virtual IEnumerable<TrashFileDefinition> GetTrashFilesList()
        {
            // Empty by default, so a remover that does not override these lists finds nothing to
            // delete even when its flag is set.
            return new TrashFileDefinition[0];
        }

        protected virtual IEnumerable<RegistryDefinition> GetRegistryToDeleteList()
        {
            return new RegistryDefinition[0];
        }

        protected virtual IEnumerable<string> GetServicesToDeleteList()
        {
            return new string[0];
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Deletes the files the definitions name; a relative definition is skipped while the
        /// install folder is not known. Failures are logged and the rest still goes.
        /// </summary>
        protected void DeleteFiles(IEnumerable<TrashFileDefinition> files)
        {
            foreach (TrashFileDefinition file in files)
            {
                string root;
                if (file.Type == TrashFileDefinition.FilePathType.kAbsolute)
                {
                    // Absolute roots may hold environment variables such as %ProgramFiles%, which
                    // are expanded first.
                    root = Environment.ExpandEnvironmentVariables(file.RootPath ?? string.Empty);
                }
                else if (string.IsNullOrEmpty(ProductPath))
                {
                    continue;
                }
                else
                {
                    // Relative roots hang below ProductPath: with ProductPath C:\Prod and RootPath
                    // Logs, the root is C:\Prod\Logs.
                    root = Path.Combine(ProductPath, LocalPath(file.RootPath ?? string.Empty));
                }
                // GetFullPath normalizes the root, resolving parts such as .. into a plain
                // absolute path.
                root = Path.GetFullPath(LocalPath(root));

                try
                {
                    // Full-content definitions remove the root with everything inside it;
                    // DeletePath plays no part for them.
                    if (file.Type == TrashFileDefinition.FilePathType.kProductRootRelativeFullContent)
                    {
                        if (Directory.Exists(root))
                        {
                            Directory.Delete(root, true);
                        }
                    }
                    else if (string.IsNullOrEmpty(file.DeletePath))
                    {
                        // Without DeletePath only the root folder itself goes, and only when it is
                        // empty.
                        if (Directory.Exists(root) && !Directory.EnumerateFileSystemEntries(root).Any())
                        {
                            Directory.Delete(root);
                        }
                    }
                    else
                    {
                        // With RootPath Logs and DeletePath *.log, every .log file directly in
                        // C:\Prod\Logs is matched.
                        foreach (string path in Expand(root, LocalPath(file.DeletePath)))
                        {
                            LogActivity.ReportVerbose("Deleting " + path);
                            // Clearing the attributes first lets read-only files be deleted, which
                            // File.Delete refuses otherwise.
                            File.SetAttributes(path, FileAttributes.Normal);
                            File.Delete(path);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogActivity.ReportWarning(string.Format("Failed to delete {0} of {1}: {2}", file.DeletePath ?? root, PackageName, ex.Message));
                }
            }
        }

        /// <summary>
        /// The files matching a pattern whose folder parts may hold wildcards too.
        /// </summary>
        private static IEnumerable<string> Expand(string root, string pattern)
        {
            // RemoveEmptyEntries drops leading, trailing and doubled separators. Every part but
            // the last selects folders and the last selects files: for bin\*\*.tmp the folders go
            // root, root\bin, then each subfolder of bin, and the .tmp files in those come back.
            string[] parts = pattern.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<string> folders = new[] { root };
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string part = parts[i];
                // ToList evaluates each level at once, so the folder set is fixed before any
                // deletion starts. Where(Directory.Exists) drops a root that does not exist
                // instead of letting GetDirectories throw.
                folders = folders.Where(Directory.Exists).SelectMany(f => Directory.GetDirectories(f, part)).ToList();
            }
            // A pattern with no parts, such as one made only of separators, makes Last throw once
            // a folder exists; DeleteFiles logs that as a failed deletion.
            return folders.Where(Directory.Exists).SelectMany(f => Directory.GetFiles(f, parts.Last())).ToList();
        }

        private static string LocalPath(string path)
        {
            // Definitions use backslashes; on Windows this changes nothing, and elsewhere it maps
            // them to the local separator.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private void DeleteEmptyFolders(string folder)
        {
            try
            {
                // Children go first, so a parent holding only empty subfolders is empty by the
                // time it is checked; ProductPath itself is removed too if nothing is left.
                foreach (string sub in Directory.GetDirectories(folder))
                {
                    DeleteEmptyFolders(sub);
                }
                if (!Directory.EnumerateFileSystemEntries(folder).Any())
                {
                    Directory.Delete(folder);
                }
            }
            catch (Exception ex)
            {
                // Each call has its own catch, so a failing subfolder stops only its own branch
                // while its siblings are still visited.
                LogActivity.ReportWarning(string.Format("Failed to delete empty folder {0}: {1}", folder, ex.Message));
            }
        }

        private void DeleteRegistry(IEnumerable<RegistryDefinition> entries)
        {
            foreach (RegistryDefinition entry in entries)
            {
                try
                {
                    // The key is opened writable so deletions are allowed. RegistryView.Default
                    // follows the process bitness, so a 32-bit process works in the 32-bit view.
                    using (RegistryKey hive = RegistryKey.OpenBaseKey(entry.Hive, RegistryView.Default))
                    using (RegistryKey key = hive.OpenSubKey(entry.Path, true))
                    {
                        if (key == null)
                        {
                            // A missing parent key means there is nothing to delete; continue
                            // still disposes both keys through the using blocks.
                            continue;
                        }
                        if (entry.RegType == RegistryDefinition.Type.kKey)
                        {
                            // The false arguments make a missing subkey or value no error.
                            key.DeleteSubKeyTree(entry.Name, false);
                        }
                        else
                        {
                            key.DeleteValue(entry.Name, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogActivity.ReportWarning(string.Format("Failed to delete registry {0}\\{1} of {2}: {3}", entry.Path, entry.Name, PackageName, ex.Message));
                }
            }
        }

        /// <summary>
        /// Deletes the services through the service control manager.
        /// </summary>
        private void DeleteServices(IEnumerable<string> services)
        {
            IntPtr manager = IntPtr.Zero;
            try
            {
                // One manager handle serves all services and is closed in finally, whatever
                // happens in the loop.
                manager = ServiceApiWrapper.OpenSCManager(null, null, ServiceApiWrapper.ServiceControlAccessRights.AllAccess);
                if (manager == IntPtr.Zero)
                {
                    LogActivity.ReportWarning("Failed to open the service control manager; services of " + PackageName + " stay.");
                    return;
                }
                foreach (string name in services)
                {
                    // A service that cannot be opened, for example because it is not installed, is
                    // passed over without a warning.
                    IntPtr service = ServiceApiWrapper.OpenService(manager, name, ServiceApiWrapper.ServiceRights.SERVICE_ALL_ACCESS);
                    if (service == IntPtr.Zero)
                    {
                        continue;
                    }
                    // DeleteService reports failure as 0, and the service handle is closed either
                    // way.
                    if (ServiceApiWrapper.DeleteService(service) == 0)
                    {
                        LogActivity.ReportWarning("Failed to delete service " + name);
                    }
                    ServiceApiWrapper.CloseServiceHandle(service);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportWarning(string.Format("Failed to delete the services of {0}: {1}", PackageName, ex.Message));
            }
            finally
            {
                if (manager != IntPtr.Zero)
                {
                    ServiceApiWrapper.CloseServiceHandle(manager);
                }
            }
        }
        #endregion
    }
}
