// Stands in for Brareza.NS.Licensing.ILicenseInstance, one grant of a licence (a licence file or
// an instance element of a licence, see LicenseUtil).
using System;

namespace Brareza.NS.Licensing
{
	public interface ILicenseInstance
	{
		Guid LicenseGuid { get; }

		string ProductName { get; }

		LicenseInstanceType InstanceType { get; }

		int Count { get; }

		DateTime IssueDate { get; }

		bool HasAupDate { get; }

		DateTime AupDate { get; }

		bool HasTerminationDate { get; }

		DateTime TerminationDate { get; }
	}
}
