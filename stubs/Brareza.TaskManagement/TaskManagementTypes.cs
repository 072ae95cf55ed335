// Stands in for the types of the vendor's task platform library (Brareza.TaskManagement) that 001 names.
// 001 only declares fields and parameters of them and casts a number to the status, so they have no members.
namespace Brareza.TaskManagement.Common
{
	/// <summary>
	/// Registration status of the client (agent); its members are not known.
	/// </summary>
	public enum ClientRegistrationStatus : long
	{
	}
}

namespace Brareza.TaskManagement.Common.ClientTask.Configuration
{
	public class CTDataConfiguration
	{
	}
}

namespace Brareza.TaskManagement.Common.ClientTask.Interfaces.Data
{
	public interface IClientTaskStatusReporting
	{
	}
}
