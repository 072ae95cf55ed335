// Stands in for the hosted-object entry of the vendor's .NET platform library configuration
// (Brareza.DotNetLib.Configuration): an object a service creates by type name and starts with a path.
using System.Xml.Serialization;

namespace Brareza.DotNetLib.Configuration
{
	public class HostedObjectConfiguration
	{
		/// <summary>
		/// Type name, "Namespace.Type, Assembly".
		/// </summary>
		[XmlAttribute("type")]
		public string Type { get; set; }

		/// <summary>
		/// Passed to the object's Start(string).
		/// </summary>
		[XmlAttribute("configPath")]
		public string ConfigPath { get; set; }
	}
}
