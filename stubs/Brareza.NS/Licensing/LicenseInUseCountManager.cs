// Stands in for Brareza.NS.Licensing.LicenseInUseCountManager, which counts the computers using a
// licence; here the count is the inUse attribute of the licence in Products.xml (see ProductManager).
using System;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class LicenseInUseCountManager
	{
		public static LicenseInUseCountManager Instance { get; } = new LicenseInUseCountManager();

		private LicenseInUseCountManager()
		{
		}

		/// <summary>
		/// The number of licences in use; 0 for a licence that is not installed.
		/// </summary>
		public int GetLicenseInUseCount(Guid licenseGuid)
		{
			XmlElement license = ProductManager.Products()
				.SelectMany(p => p.SelectNodes("license").Cast<XmlElement>())
				.FirstOrDefault(l => new Guid(l.GetAttribute("guid")) == licenseGuid);
			return license == null || !license.HasAttribute("inUse") ? 0 : int.Parse(license.GetAttribute("inUse"), CultureInfo.InvariantCulture);
		}
	}
}
