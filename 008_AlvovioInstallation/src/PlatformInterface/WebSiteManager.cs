using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Web.Administration;

namespace Alvovio.Installation.PlatformInterface
{
	/// <summary>
	/// The platform's IIS web applications, as IIS's configuration (applicationHost.config) holds them.
	/// </summary>
	public static class WebSiteManager
	{
		/// <summary>
		/// Removes the virtual directories older platform versions made for single packages below the
		/// folder (e.g. "/Packages/{guid}"); the folder's own virtual directory stays.
		/// </summary>
		public static void RemoveLegacyPackageVirtualDirectories(string folder)
		{
			string configPath = ServerManager.DefaultConfigurationPath;
			XDocument config = XDocument.Load(configPath);
			string prefix = "/" + folder.Trim('/') + "/";
			var legacy = config.Descendants("virtualDirectory")
				.Where(v => ((string)v.Attribute("path") ?? string.Empty).StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				.ToList();
			if (legacy.Count == 0)
			{
				return;
			}
			foreach (XElement directory in legacy)
			{
				directory.Remove();
			}
			config.Save(configPath);
			Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Removed {0} legacy package virtual directories below {1}.", legacy.Count, prefix));
		}
	}
}
