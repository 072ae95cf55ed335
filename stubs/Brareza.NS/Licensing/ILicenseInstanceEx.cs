// Stands in for Brareza.NS.Licensing.ILicenseInstanceEx, a licence grant with its identity: the
// instance id, the serial number and the version of the grant.
using System;

namespace Brareza.NS.Licensing
{
	public interface ILicenseInstanceEx : ILicenseInstance
	{
		string InstanceId { get; }

		string SerialNumber { get; }

		Version Version { get; }
	}
}
