// Stands in for Brareza.NS.Licensing.LicensePolicyStatus, the state of the licensing policy of a
// product (the default, Enabled, is a licence in force).
namespace Brareza.NS.Licensing
{
	public enum LicensePolicyStatus
	{
		Enabled,
		Disabled,
		Expired
	}
}
