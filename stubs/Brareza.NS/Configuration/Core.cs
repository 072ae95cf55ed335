// Stands in for Brareza.NS.Configuration.Core, the NS core configuration: its core settings and
// its proxy. The core settings live in CoreSettings.config in the NS configuration folder, which
// is the folder named by the environment variable BRAREZA_NS_CONFIG, else the program's folder.
using System;
using System.IO;
using System.Net;

namespace Brareza.NS.Configuration
{
	public static class Core
	{
		/// <summary>
		/// The folder that holds the NS configuration files.
		/// </summary>
		public static string ConfigFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("BRAREZA_NS_CONFIG");
				return string.IsNullOrEmpty(folder) ? AppDomain.CurrentDomain.BaseDirectory : folder;
			}
		}

		public static ConfigurationSettings Settings
		{
			get { return new ConfigurationSettings(Path.Combine(ConfigFolder, "CoreSettings.config")); }
		}

		/// <summary>
		/// The proxy set by the core settings ProxyServer (host:port) and ProxyBypassLocal; null
		/// (a direct connection) when no proxy server is set.
		/// </summary>
		public static IWebProxy GetDefaultProxy()
		{
			ConfigurationSettings settings = Settings;
			string server = settings.GetString("ProxyServer", string.Empty);
			if (server.Length == 0)
			{
				return null;
			}
			return new WebProxy(server, !"false".Equals(settings.GetString("ProxyBypassLocal", "true"), StringComparison.OrdinalIgnoreCase));
		}
	}
}
