// Stands in for Brareza.DotNetLib.CoreLibrary of the vendor's .NET platform library: its Stop ends the
// library's work in the process. The only work this stand-in does in the background is logging, which
// writes at once, so stopping only says so.
using Brareza.DotNetLib.Logging;

namespace Brareza.DotNetLib
{
	public static class CoreLibrary
	{
		public static void Stop()
		{
			AtrsLog.ReportProfile("Core library stopped");
		}
	}
}
