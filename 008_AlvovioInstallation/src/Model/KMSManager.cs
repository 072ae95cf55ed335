/*
 * Backs up and restores KMS keys for the installer. Export runs PerformBackup → ZipKmsPackage →
 * ExportKey: the keys are written to a temporary KMSKeys.kmb in the export folder and packed into
 * a timestamped zip, and the loose file is then deleted. Import runs PerformValidation or
 * PerformRestore → PerformKMSFileOperation: a .zip is first unpacked into a KmsPackageUnzipFolder
 * beside the running assembly and the key file is checked with KmsHelper. Then either the given
 * operation runs, or the path and password are kept in SimApplicationContext for a later restore.
 * The last export folder is shared through SimApplicationContext and a registry setting.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using Alvovio.Installation.Context;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using System.IO.Compression;
using System.Text;
using Alvovio.Installation.Helpers;
using Utils = Alvovio.Installation.InstallClasses.Utils.Utils;

namespace Alvovio.Installation.Model
{
    internal class KMSManager
    {
        /// <summary>
        /// Subfolder under the running assembly's directory that receives the key file taken from
        /// an imported zip; CleanupKMSFolder deletes it as a whole.
        /// </summary>
        private const string KmsUnzipFolder = "KmsPackageUnzipFolder";

        /// <summary>
        /// Fixed name of the exported key file, used both for the temporary file written beside the
        /// zip and for the single entry inside the zip.
        /// </summary>
        private const string KmsKeysFile = "KMSKeys.kmb";

        /// <summary>
        /// Export folder with exactly one trailing separator, set by PerformBackup and read by
        /// CleanupKMSExportFolder.
        /// </summary>
        internal string ExportPath { get; set; }

        internal string ImportPath { get; set; }

        #region Export Keys

        /// <summary>
        /// This method returns the last export path used for KMS key export.
        /// If empty returns Desktop folder.
        /// </summary>
        /// <returns>Export location for the KMS backup</returns>
        internal static string GetExportLocation()
        {
            // The value held in the current session wins over the registry, and the registry wins
            // over the Desktop fallback.
            if (!string.IsNullOrEmpty(SimApplicationContext.Current.KMSBackupPath))
            {
                return SimApplicationContext.Current.KMSBackupPath;
            }

            var location = (string)SimRegistry.GetSimSetting(SimSetting.KMSBackupPath);
            if (!string.IsNullOrEmpty(location))
            {
                return location;
            }

            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        /// <summary>
        /// Reports whether a KMS folder holds at least one file. The ProgramData location is
        /// checked first, and the folder under the platform install directory is looked at only
        /// when the first folder does not exist. So an existing but empty first folder yields false
        /// even if the second folder has files.
        /// </summary>
        internal static bool IsKeyAvailableForBackup()
        {
            string[] files = null;
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Alvovio\\SMP\\KMS"))
            {
                files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Alvovio\\SMP\\KMS");
            }
            else if (Directory.Exists(SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + "\\Notification Server\\KMS"))
            {
                files = Directory.GetFiles(SimRegistry.GetSimSetting(SimSetting.PlatformInstallDir) + "\\Notification Server\\KMS");
            }

            return files != null && files.Length > 0;
        }

        internal bool PerformBackup(string exportLocation, SecureString password)
        {
            string zipPath;
            return this.PerformBackup(exportLocation, password, out zipPath);
        }

        internal bool PerformBackup(string exportLocation, SecureString password, out string package)
        {
            package = string.Empty;

            // Normalizes to one trailing separator: "D:\Keys\\" and "D:\Keys" both become
            // "D:\Keys\". The path is saved to the session and the registry before zipping, so
            // GetExportLocation offers it next time even if the backup fails.
            ExportPath = exportLocation.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            SimApplicationContext.Current.KMSBackupPath = ExportPath;
            SimRegistry.SetSimSetting(SimSetting.KMSBackupPath, ExportPath);

            var result = false;
            try
            {
                // Exceptions are logged and reported as false. checkLastBackupTime is passed as
                // false, so the backup is attempted even when IsKeyAvailableForBackup would find
                // no keys, and the backup date setting is not updated.
                result = ZipKmsPackage(ExportPath, Utils.GetPassword(password), false, out package);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("CreateBackup :Exception while Create KMS Backup Zip", ex);
            }
            return result;
        }

        #endregion Export Keys

        #region Import Keys

        internal bool PerformValidation(string importPath, SecureString password, out string message)
        {
            return PerformKMSFileOperation(importPath, false, password, out message, ValidateKey);
        }

        internal bool PerformRestore(string importPath, bool postponeRestore, SecureString password, out string message)
        {
            return PerformKMSFileOperation(importPath, postponeRestore, password, out message, ImportKey);
        }

        /// <summary>
        /// Shared import path: it finds the file to check (unpacking a .zip first), validates it
        /// with the supplied password, then either runs operation or defers the restore. Returns
        /// true only when the file is valid and, if run, operation succeeded; message carries the
        /// text to show.
        /// </summary>
        private bool PerformKMSFileOperation(string importPath, bool postponeRestore, SecureString password, out string message,
            Func<string, string, bool> operation)
        {
            message = string.Empty;
            ImportPath = importPath;
            var path = importPath;
            // Directory of the running assembly without a trailing backslash; the unzip folder is
            // created under it.
            var filePath = (Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty).TrimEnd('\\');
            var needRemove = true;
            var isPackage = path.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase);
            if (isPackage)
            {
                try
                {
                    // Removes a leftover unzip folder from an earlier run, because ExtractToFile
                    // does not overwrite and would throw on an existing KMSKeys.kmb.
                    CleanupKMSFolder(filePath);
                    path = UnZipKmsPackage(path, filePath);
                    if (string.IsNullOrEmpty(path))
                    {
                        message = UIStrings.InvalidZipFile;
                        return false;
                    }
                    // Extraction succeeded, so the finally block keeps the extracted file for
                    // validation; on every failure path the folder is removed.
                    needRemove = false;
                }
                catch (Exception exception)
                {
                    LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "ZIP extraction failed: ", exception);
                    message = UIStrings.InvalidZipFile;
                    return false;
                }
                finally
                {
                    if (needRemove) CleanupKMSFolder(filePath);
                }
            }

            var isValid = false;
            // From here the temporary folder is removed after validation only when it came from a
            // zip, unless a deferred restore still needs the file.
            needRemove = isPackage;
            // An unpacked zip always yields a .kmb path, so isStore is true only for a directly
            // chosen .adb file.
            var isStore = path.EndsWith(".adb", StringComparison.InvariantCultureIgnoreCase);
            try
            {
                isValid = isStore
                    ? KmsHelper.ValidateADBFile(path, Utils.GetPassword(password))
                    : KmsHelper.ValidateKMSFile(path, Utils.GetPassword(password));

                // Deferred restore: the validated path and the plain password are kept in the
                // session, operation is not run here, and message stays empty.
                if (isValid && postponeRestore)
                {
                    // Do not remove temporary file on restore operation
                    SimApplicationContext.Current.KMSRestorePath = path;
                    SimApplicationContext.Current.KMSRestorePassword = Utils.GetPassword(password);
                    needRemove = false;
                }

                if (isValid && !postponeRestore)
                {
                    isValid = operation(path, Utils.GetPassword(password));
                    // If operation returned false, this text is replaced below by the
                    // invalid-store message.
                    message = UIStrings.KMSRestoreCompleted;
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the validators or from operation (ImportKey rethrows) land here
                // and count as invalid.
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Invalid KMS File store: ", exception);
                isValid = false;
            }
            finally
            {
                if (needRemove)
                {
                    CleanupKMSFolder(filePath);
                }
            }

            if (!isValid)
            {
                message = isStore ? UIStrings.InvalidADBStore : UIStrings.InvalidKMSStore;
            }

            return isValid;
        }

        private static void CleanupKMSFolder(string path)
        {

            if (Directory.Exists(Path.Combine(path, KmsUnzipFolder)))
            {
                Directory.Delete(Path.Combine(path, KmsUnzipFolder), true);
            }

        }

        /// <summary>
        /// Deletes a leftover KMSKeys.kmb from the export folder. Does nothing when ExportPath is
        /// unset or missing, since Directory.Exists returns false for null.
        /// </summary>
        internal void CleanupKMSExportFolder()
        {
            if (!Directory.Exists(ExportPath))
            {
                return;
            }

            if (File.Exists(Path.Combine(ExportPath, KmsKeysFile)))
            {
                File.Delete(Path.Combine(ExportPath, KmsKeysFile));
            }
        }

        /// <summary>
        /// Writes the keys to KMSKeys.kmb in path, packs that file into
        /// Package_&lt;ddMMyyyy_HHmmss&gt;.zip and deletes the loose file, returning the zip path
        /// in package. With checkLastBackupTime set, it returns true without creating anything when
        /// no keys are found, and it stores the backup time in the registry on success. Any
        /// exception removes both the key file and the partial zip and yields false.
        /// </summary>
        internal static bool ZipKmsPackage(string path, string password, bool checkLastBackupTime, out string package)
        {
            package = string.Empty;

            if (checkLastBackupTime && !IsKeyAvailableForBackup())
            {
                return true;
            }

            var kmbKeyPath = Path.Combine(path, KmsKeysFile);
            var dt = DateTime.Now;
            var backupDate = dt.ToString("ddMMyyyy_HHmmss");

            var zipFilePath = Path.Combine(path, "Package_" + backupDate + ".zip");

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // ExportKey returns 0 when the export failed or threw, which ends the backup
                // without creating a zip.
                var rc = ExportKey(kmbKeyPath, password);
                if (rc == 0)
                {
                    return false;
                }

                using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(kmbKeyPath, KmsKeysFile);
                }

                File.Delete(kmbKeyPath);
                LogActivity.ReportInfo("CreateKMSZip: Create KMS Key Backup Completed");

                if (checkLastBackupTime)
                {
                    SimRegistry.SetSimSetting(SimSetting.KMSBackupDate, dt);
                }

                package = zipFilePath;

                return true;
            }
            catch (Exception ex)
            {
                if (File.Exists(kmbKeyPath))
                {
                    File.Delete(kmbKeyPath);
                }

                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                LogActivity.ReportException("ZipKmsPackage :Exception while Create KMS Package", ex);
            }

            return false;
        }

        /// <summary>
        /// Extracts the key file of a package into the unzip folder and returns its path, or an
        /// empty string when no .kmb is found. Only the first entry is examined: if its name does
        /// not end in .kmb, the loop stops without extracting. An empty archive or an I/O error is
        /// logged and rethrown to PerformKMSFileOperation.
        /// </summary>
        private static string UnZipKmsPackage(string sourcePath, string unZipFilePath)
        {
            var unzipFolder = Path.Combine(unZipFilePath, KmsUnzipFolder);

            if (!Directory.Exists(unzipFolder))
            {
                Directory.CreateDirectory(unzipFolder);
            }

            try
            {
                var hasKmbFile = false;
                using (var archive = ZipFile.Open(sourcePath, ZipArchiveMode.Read, Encoding.UTF8))
                {
                    if (archive.Entries.Count == 0)
                    {
                        throw new Exception("Empty archive.");
                    }

                    foreach (var zipArchiveEntry in archive.Entries)
                    {
                        if (!zipArchiveEntry.Name.EndsWith(".kmb"))
                        {
                            break;
                        }

                        zipArchiveEntry.ExtractToFile(Path.Combine(unzipFolder, KmsKeysFile));
                        hasKmbFile = true;
                        break;
                    }
                }

                if (!hasKmbFile)
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("UnZipKmsPackage ZIP extraction failed: ", ex);
                throw;
            }

            return Path.Combine(unzipFolder, KmsKeysFile);
        }

        /// <summary>
        /// Returns false without importing when path or password is empty. Import errors are logged
        /// and rethrown, so callers see an exception rather than false.
        /// </summary>
        internal static bool ImportKey(string path, string pass)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(pass))
                {
                    return false;
                }

                ReflectionProxy.Instance.ImportKMSKeys(path, pass);

                return true;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Failed to import KMS keys.", ex);
                throw;
            }
        }

        private static bool ValidateKey(string path, string pass)
        {
            return true;
        }

        /// <summary>
        /// Returns the value from ExportKMSKeys, or 0 after logging when that call throws;
        /// ZipKmsPackage treats 0 as failure.
        /// </summary>
        internal static int ExportKey(string path, string pass)
        {
            var result = 0;
            try
            {
                result = ReflectionProxy.Instance.ExportKMSKeys(path, pass);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Unable to export KMS keys.", ex);
            }

            return result;
        }

        #endregion Import Keys
    }
}
