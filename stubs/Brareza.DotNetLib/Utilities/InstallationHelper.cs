// Stands in for Brareza.DotNetLib.Utilities.InstallationHelper of the vendor's .NET platform library:
// registers a service's metadata with the management platform at install time. Here the metadata is kept
// beside the service's state in the service-manager stand-in folder (see WindowsService), as
// <name>.metadata; the meaning of the two flags is not known, so they are kept as given.
using System.IO;

namespace Brareza.DotNetLib.Utilities
{
	public static class InstallationHelper
	{
		public static void RegisterSmpServiceMetadata(string serviceName, bool flag1, bool flag2)
		{
			Directory.CreateDirectory(WindowsService.Folder);
			File.WriteAllText(MetadataFile(serviceName), flag1 + " " + flag2);
		}

		public static void UnregisterSmpServiceMetadata(string serviceName)
		{
			File.Delete(MetadataFile(serviceName));
		}

		private static string MetadataFile(string serviceName)
		{
			return Path.Combine(WindowsService.Folder, serviceName.ToLowerInvariant() + ".metadata");
		}
	}
}
