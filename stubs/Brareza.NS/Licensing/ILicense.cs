// Stands in for Brareza.NS.Licensing.ILicense, a licence as the licensing policies see it: the
// grants (instances) of one licence GUID taken together.
using System;

namespace Brareza.NS.Licensing
{
	public interface ILicense
	{
		Guid Guid { get; }

		string ProductName { get; }

		LicenseType LicenseType { get; }

		LicenseStatus Status { get; }

		int Count { get; }

		bool Expired { get; }

		bool AllowUpgrade { get; }

		DateTime NotBefore { get; }

		DateTime TerminationDate { get; }

		DateTime AupDate { get; }

		ILicenseInstance[] LicenseInstances { get; }
	}
}
