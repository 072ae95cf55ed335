/*
 * Builds the path of a "SIMTelemetry" folder under the install directory read from the registry,
 * and of subfolders under it, creating missing folders on request. The one-argument overloads
 * always create them, and a child lookup resolves the root first, so the root may be created too.
 */
using System.IO;
using Alvovio.Installation.Win32Registry;

namespace Alvovio.Installation
{
    public static class DirectoryHelper
    {
        public static string GetRootDirectory()
        {
            return GetRootDirectory(true);
        }

        public static string GetRootDirectory(bool createIfNotExists)
        {
            string rootDirectory = Path.Combine((string)SimRegistry.GetSimSetting(SimSetting.InstallDir), "SIMTelemetry");

            if (createIfNotExists && Directory.Exists(rootDirectory) == false)
            {
                Directory.CreateDirectory(rootDirectory);
            }
            return rootDirectory;
        }

        public static string GetChildDirectory(string childFolderName)
        {
            return GetChildDirectory(childFolderName, true);
        }

        public static string GetChildDirectory(string childFolderName, bool createIfNotExists)
        {
            string rootDirectory = GetRootDirectory(createIfNotExists);

            string path = Path.Combine(rootDirectory, childFolderName);

            // A child is created only when its full path is longer than the root's, so a name such
            // as "" or "..", which resolves to the root or above it, is returned but not created.
            if ((!Directory.Exists(path)) && createIfNotExists && new DirectoryInfo(path).FullName.Length > rootDirectory.Length)
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

    }
}
