// Stands in for Brareza.DotNetLib.Configuration.OperatingLimits of the vendor's .NET platform library: the
// process's operating limits, set up before a service starts its hosted objects. No limits are configured
// on these machines, so it only records that the set-up ran.
namespace Brareza.DotNetLib.Configuration
{
	public static class OperatingLimits
	{
		private static bool s_initialized;

		public static void Initialize()
		{
			s_initialized = true;
		}
	}
}
