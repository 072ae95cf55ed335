// Stands in for Brareza.NS.Server, the facts about the machine that hosts the NS.
using System.Net.NetworkInformation;

namespace Brareza.NS
{
	public static class Server
	{
		/// <summary>
		/// The DNS domain of the host ("" when it belongs to none).
		/// </summary>
		public static string HostDomain
		{
			get { return IPGlobalProperties.GetIPGlobalProperties().DomainName ?? string.Empty; }
		}
	}
}
