// Stands in for Brareza.NS.Licensing.ILicensingPolicy, the licensing policy of one installed licence.
using System;

namespace Brareza.NS.Licensing
{
	public interface ILicensingPolicy
	{
		License License { get; }

		Guid LicenseGuid { get; }
	}
}
