// Stands in for the remoting request service types of the vendor's .NET platform library
// (Brareza.DotNetLib): a WCF service that hands named requests to a logic object. 001's only subclass is
// obsolete and nothing hosts it.
using System;
using System.Collections;

namespace Brareza.DotNetLib
{
	/// <summary>
	/// Handles one named request (signature as 001's handler, OnReportStatusXml).
	/// </summary>
	public delegate void RemotingRequestDelegate(Hashtable input, out Hashtable output);

	public interface IRemotingRequestServiceLogic
	{
		RemotingRequestDelegate GetService(string service);

		Type GetServiceType();
	}

	public class RemotingRequestService
	{
		private readonly string m_name;
		private readonly IRemotingRequestServiceLogic m_logic;

		public RemotingRequestService(string name, IRemotingRequestServiceLogic logic)
		{
			m_name = name;
			m_logic = logic;
		}
	}
}
