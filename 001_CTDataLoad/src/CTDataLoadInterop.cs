using System;
using System.Net.Security;
using System.Data.SqlClient;
#pragma warning disable 612
using System.Runtime.InteropServices;
#pragma warning restore 612
using System.Xml.Serialization;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Collections;
using Microsoft.VisualBasic;
using System.Threading;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using Brareza.DotNetLib.Data;
using Brareza.DotNetLib.Logging;
using Brareza.DotNetLib.Utilities;
using Brareza.DotNetLib;
using Brareza.DotNetLib.Threading;
using Brareza.DotNetLib.Exceptions;
using Brareza.DotNetLib.Configuration.Client;
using Brareza.TaskManagement.Common;
using Brareza.TaskManagement.Common.Configuration;
using Brareza.TaskManagement.Common.ClientTask.Configuration;
using Brareza.TaskManagement.Common.ClientTask.Configuration.Client;
using Brareza.TaskManagement.Common.ClientTask.Interfaces.Data;
using Brareza.Microsoft.Win32;
using Brareza.TaskManagement.Common.ClientTask;

namespace CTDataLoad
{
	/// <summary>
	/// Status Event Arguments.
	/// </summary>
	[Obsolete( "Do not use. Obsoleted in release 8.0")]
	public class AgentStateEventArgs : EventArgs
	{
		/// <summary>
		/// Status Event Arguments.
		/// </summary>
		public AgentStateEventArgs(ClientRegistrationStatus status)
		{
			// Any Int64 cast to the enum is accepted, including values with no named member.
			AgentState = status;
		}

		/// <summary>
		/// Property that defines the ICT (Integrated CoreTech) state.
		/// </summary>
		public ClientRegistrationStatus AgentState
		{
			private set;
			get;
		}
	}

	/// <summary>
	/// This COM Interface is used to pass client registration statuses.
	/// </summary>
	[ComVisible(true)]
	[Guid("50858B29-7FBD-47FE-BDFC-4351D538400D")]
	[Obsolete( "Not in use. Will be removed after release 7.6.")]
	public interface ICTDataLoadInterop
	{
		/// <summary>
		/// Raises the client registration state changed event.
		/// </summary>
		/// <param name="state">
		/// New state of the client registration. Refer to ClientRegistrationStatus.
		/// </param>
		void OnClientRegistrationStatusChanged(Int64 state);
	}

	/// <summary>
	/// Events handler that is raised on newly posted event.
	/// </summary>
	[Obsolete( "Do not use. Obsoleted in release 8.0")]
	public delegate void AgentStateChangedEventHandler(object sender, AgentStateEventArgs e);

	/// <summary>
	/// This is a COM Callable wrapper to the DataLoad classes.
	/// </summary>
	[ComVisible(true)]
	[Guid("56CCB68C-2B7B-41F2-8EAD-C5D169F5E638")]
	[Obsolete( "Not in use. Will be removed after release 7.6.")]
	public class CTDataLoadInterop : ICTDataLoadInterop
	{
		#region Events and delegates

		/// <summary>
		/// Agent state changed event.
		/// </summary>
		public static event AgentStateChangedEventHandler AgentState;

		/// <summary>
		/// This method raises the agent state changed event.
		/// </summary>
		/// <param name="e">
		/// Event argument.
		/// </param>
		[ComVisible(false)]
		protected virtual void AgentStateChanged(AgentStateEventArgs e)
		{
			//Using a temp variable for thread-safety.
			AgentStateChangedEventHandler temp = AgentState;
			// The handler is copied to a local so that an unsubscribe between the check and the
			// call cannot null it.
			if (temp != null)
				temp(this, e);
		}
		#endregion

		/// <summary>
		/// Method to raise client registration state status changed.
		/// </summary>
		/// <param name="status"></param>
		public void OnClientRegistrationStatusChanged(Int64 status)
		{
			// This event is static, so handlers attached through any instance receive it.
			AgentStateEventArgs args = new AgentStateEventArgs((ClientRegistrationStatus)status);
			AgentStateChanged(args);
		}
	}

	/// <summary>
	/// Provides the functionality of loading the client tasks data.
	/// </summary>
	[Obsolete( "Obsoleted in 8.0. Will be removed in a future release. Please use the type Brareza.TaskManagement.ClientTask.Data.LocalClientTaskReporting if we are running on Notification Server or if we are running on remote computer then Brareza.ClientTask.Server.Data.RemoteClientTaskReporting.")]
	public class DataLoaderThread : AtrsThread, IRemotingRequestServiceLogic
	{
		// configuration object for Data Loader
		protected CTDataConfiguration m_config;

		/// <summary>
		/// The members below are kept for compatibility only. The constructor always throws, so no
		/// instance is ever created and these fields are never set.
		/// </summary>
		protected IClientTaskStatusReporting m_statusReporting;

		/// <summary>
		/// Signal to indicate shutdown.
		/// </summary>
		protected System.Threading.ManualResetEvent m_eventTerminate = new System.Threading.ManualResetEvent(false);

		/// <summary>
		/// Thread to monitor the Brareza Object Host Service.
		/// </summary>
		protected System.Threading.Thread m_hostServiceWatchThread;

		///<summary>
		///Constructor for DataLoaderThread.
		///</summary>
		public DataLoaderThread( CTDataConfiguration config ) : base()
		{
			// Every member throws NotSupportedException. Callers must switch to the replacement
			// types named in the attribute.
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		/// <summary>
		/// Called when thread initializes.
		/// </summary>
		protected override void OnInitThread()
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		/// <summary>
		/// Called when thread stops.
		/// </summary>
		protected override void OnStopThread()
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		/// <summary>
		/// Reports agent task data to the Task Server.
		/// </summary>
		protected void OnReportStatusXml(System.Collections.Hashtable input, out System.Collections.Hashtable output)
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		/// <summary>
		/// Thread processing.
		///</summary>
		protected override void OnExecute()
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		public void AddService( string service, RemotingRequestDelegate handler )
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		/// <summary>
		/// Explicit implementations of the interface. They throw like the public members.
		/// </summary>
		RemotingRequestDelegate IRemotingRequestServiceLogic.GetService( string service )
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}

		Type IRemotingRequestServiceLogic.GetServiceType()
		{
			throw new System.NotSupportedException( "The type 'CTDataLoad.DataLoaderThread' is obsolete. Please follow the recomendations for obsolete type." );
		}
	}
}
