using System;
using Brareza.DotNetLib.Logging;
using System.Runtime.InteropServices;
using Brareza.DotNetLib;
using System.ServiceModel;

namespace CTDataLoad
{	
	/// <summary>
	/// Remoting request service of the data loader.
	/// </summary>
	[ServiceBehavior(InstanceContextMode=InstanceContextMode.Single, ConcurrencyMode=ConcurrencyMode.Multiple)]
	[Guid("b7f05166-3dda-4ab2-b84b-a4897979e33b")]
	[Obsolete( "Obsoleted in 8.0. Will be removed in a future release. Please use the type 'Brareza.TaskManagement.Common.Data.ClientTaskDataReportingRemotingRequestService' instead.")]
	public class DataLoaderRemotingRequestService : RemotingRequestService
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Service name.</param>
		/// <param name="container">Service logic.</param>
		public DataLoaderRemotingRequestService( string name, IRemotingRequestServiceLogic container ) : base( name, container )
		{

		}
	}
}
