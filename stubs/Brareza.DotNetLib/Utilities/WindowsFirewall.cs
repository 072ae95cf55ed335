// Stands in for Brareza.DotNetLib.Utilities.WindowsFirewall of the vendor's .NET platform library. These
// machines have no Windows Firewall, so no exception is added: the call is logged and returns.
using Brareza.DotNetLib.Logging;

namespace Brareza.DotNetLib.Utilities
{
	public static class WindowsFirewall
	{
		/// <summary>
		/// Adds a firewall exception for this program if the firewall runs and the exception does not exist yet.
		/// </summary>
		public static void AddExceptionNE(string name)
		{
			AtrsLog.ReportInformational("No Windows Firewall on this machine; the exception '" + name + "' is not added.");
		}
	}
}
