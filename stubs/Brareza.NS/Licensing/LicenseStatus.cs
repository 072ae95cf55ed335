// Stands in for Brareza.NS.Licensing.LicenseStatus, whether an installed licence is in force.
namespace Brareza.NS.Licensing
{
	public enum LicenseStatus
	{
		Enabled,
		Disabled
	}
}
