// Stands in for Brareza.NS.Licensing.LicenseInUseCountManager, which counts the computers using a
// licence. No licence is installed here, so none is in use.
using System;

namespace Brareza.NS.Licensing
{
	public class LicenseInUseCountManager
	{
		public static LicenseInUseCountManager Instance { get; } = new LicenseInUseCountManager();

		private LicenseInUseCountManager()
		{
		}

		/// <summary>
		/// The number of licences in use: 0, as no licence is installed.
		/// </summary>
		public int GetLicenseInUseCount(Guid licenseGuid)
		{
			return 0;
		}
	}
}
