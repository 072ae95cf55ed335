// Stands in for Brareza.NS.Licensing.LicenseType, the kind of a licence.
namespace Brareza.NS.Licensing
{
	public enum LicenseType
	{
		Normal,
		Trial,
		ModifiableTrial,
		Aup,
		OEM,
		UpgradeOEM,
		Standard,
		DepPackage
	}
}
