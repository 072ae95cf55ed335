using System;
using System.IO;
using System.Xml.Serialization;
using Brareza.DotNetLib.Configuration;

namespace CTDataLoad
{
	/// <summary>
	/// Configuration of the data loader service, read from CTDataLoadConfiguration.xml beside this assembly.
	/// </summary>
	[XmlRoot("CTDataLoadConfiguration")]
	public class CTDataLoadConfiguration
	{
		private const string FileName = "CTDataLoadConfiguration.xml";

		/// <summary>
		/// Milliseconds the service may take to stop.
		/// </summary>
		public int StopTimeout { get; set; }

		/// <summary>
		/// Objects started and stopped with the service.
		/// </summary>
		[XmlArrayItem("HostedObject")]
		public HostedObjectConfiguration[] HostedObjects { get; set; }

		/// <summary>
		/// Reads the configuration file.
		/// </summary>
		public void Load()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(CTDataLoadConfiguration).Assembly.Location), FileName);
			CTDataLoadConfiguration loaded;
			using(FileStream stream = File.OpenRead(path))
			{
				loaded = (CTDataLoadConfiguration)new XmlSerializer(typeof(CTDataLoadConfiguration)).Deserialize(stream);
			}
			StopTimeout = loaded.StopTimeout;
			HostedObjects = loaded.HostedObjects;
		}
	}
}
