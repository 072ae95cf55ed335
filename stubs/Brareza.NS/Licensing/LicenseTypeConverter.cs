// Stands in for Brareza.NS.Licensing.LicenseTypeConverter, which names a licence type for display.
namespace Brareza.NS.Licensing
{
	public static class LicenseTypeConverter
	{
		public static string GetLicenseTypeString(LicenseType licenseType)
		{
			switch (licenseType)
			{
				case LicenseType.Aup:
					return "AUP";
				case LicenseType.OEM:
					return "OEM";
				case LicenseType.UpgradeOEM:
					return "Upgrade OEM";
				case LicenseType.Trial:
				case LicenseType.ModifiableTrial:
					return "Trial";
				case LicenseType.DepPackage:
					return "Dependency package";
				case LicenseType.Standard:
					return "Standard";
				default:
					return "Subscription";
			}
		}
	}
}
