// Stands in for Brareza.NS.Licensing.LicenseInstanceType, the kind of an installed licence instance.
namespace Brareza.NS.Licensing
{
	public enum LicenseInstanceType
	{
		OnlineLicensingSlicSerialNumber,
		SlicServer,
		SlicSignedCert
	}
}
