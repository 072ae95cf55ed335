using System;
using System.ComponentModel;
using System.Net.Security;
#pragma warning disable 612
#pragma warning restore 612
using System.Xml.Serialization;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Collections;
using System.Threading;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using Brareza.DotNetLib.Data;
using Brareza.DotNetLib.Logging;
using Brareza.DotNetLib.Utilities;
using Brareza.DotNetLib;
using Brareza.DotNetLib.Threading;
using Brareza.DotNetLib.Configuration;
using Brareza.DotNetLib.Configuration.Client;
using Brareza.TaskManagement.Common;
using Brareza.TaskManagement.Common.Configuration;
using Brareza.TaskManagement.Common.ClientTask.Configuration;
using Brareza.TaskManagement.Common.ClientTask.Configuration.Client;
using Brareza.TaskManagement.Common.ClientTask;

namespace CTDataLoad
{
	/// <summary>
	/// MainClass that inherits the ServiceBase
	/// </summary>
	public class MainClass : ServiceBaseWrapperForLongStartStop
	{		
		#region constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public MainClass() : base(WindowsService.ServiceName.CTDataLoader)
		{
		}
		#endregion

		/// <summary>
		/// Main function that starts running the Data Loader.
		/// </summary>
		/// <param name="args">
		/// Command line arguments (Technically this could be a vital environment setting, however
		/// this service is to be controlld by a Service Control Manager (SCM) and so should never
		/// actually be invoked from any command prompt or from the system() POSIX call -
		/// in either of which args will actually be filled in).
		/// </param>
		static void Main(string[] args)
		{
			// Set up before anything else so that exceptions thrown while the service object is
			// built are covered too.
			UnhandledExceptionPatcher.Initialize();
			MainClass service = new MainClass();
			service.Startup(args);
		}				

		[Obsolete( "Obsoleted in 8.0. Will be removed in a future release.")]
		protected bool m_bServiceDebug;

		[Obsolete( "Obsoleted in 8.0. Will be removed in a future release.")]
		protected CTDataConfiguration m_config;

		[Obsolete( "Obsoleted in 8.0. Will be removed in a future release.")]
		protected DataLoaderThread m_loaderThread;

		/// <summary>
		/// Collection of objects to be started/stopped with this service.
		/// </summary>
		protected System.Collections.ArrayList m_hostedObjects = new System.Collections.ArrayList();

		/// <summary>
		/// Holds the configuration for the data loader service system.
		/// </summary>
		protected CTDataLoadConfiguration m_serviceConfig = new CTDataLoadConfiguration();
		
		/// <summary>
		/// Signal to indicate shutdown.
		/// </summary>
		[Obsolete( "Obsoleted in 8.0. Will be removed in a future release.")]
		protected System.Threading.ManualResetEvent m_eventTerminate = new System.Threading.ManualResetEvent(false);

       #region COM Support Members
		/// <summary>
		///  Class ID for this COM Interop wrapper for the managed code
		/// </summary>
		[Obsolete( "Not in use. Will be removed after release 7.6.")]
		internal const string ClassId = "56CCB68C-2B7B-41F2-8EAD-C5D169F5E638";
        /// <summary>
		///  Interface ID
		/// </summary>
		[Obsolete( "Not in use. Will be removed after release 7.6.")]
		internal const string InterfaceId = "50858B29-7FBD-47FE-BDFC-4351D538400D";
        #endregion

		/// <summary>
		/// Returns the amount of time allowed the service to shut itself down, in milliseconds.
		/// </summary>
		protected override int StopTimeout
		{
			get
			{
				// The base class reads this as the stop allowance in milliseconds. It comes from
				// the loaded configuration.
				return m_serviceConfig.StopTimeout;
			}
		}

		/// <summary>
		/// This function is called by Main's startup function.  It loads the configuration and runs this service.
		/// </summary>
		/// <param name="args">
		/// Command line arguments (Technically this could be a vital environment setting, however
		/// this service is to be controlld by a Service Control Manager (SCM) and so should never
		/// actually be invoked from any command prompt or from the system() POSIX call -
		/// in either of which args will actually be filled in).
		/// </param>
		public void Startup(string [] args)
		{
			// Load the configuration and run the service within a try catch.
			try
			{
				// Loaded here so that the stop timeout and hosted objects are available before the
				// service is handed to the SCM.
				m_serviceConfig.Load();

				System.ServiceProcess.ServiceBase[] services = {this};
				// Blocks until the service stops. Exceptions are logged here only because no
				// handler above Main is shown.
				System.ServiceProcess.ServiceBase.Run(services);
			}
			catch (Exception e)
			{
				AtrsLog.ReportException(e, "Failed to start the service "+DisplayName);
			}
		}

		/// <summary>
		/// Startup Function for the service Main() processes. 
		/// </summary>
		protected override void ProcessStart()
		{
			// Loaded again on each start, so configuration changes take effect on restart without
			// a new process.
			m_serviceConfig.Load();

			// Add a firewall exception if the firewall is running and if the exception did not
			// exist before.
			WindowsFirewall.AddExceptionNE("Brareza Client Task Data Loader Service");

			// Limits are initialised before hosted objects start, since those objects may depend
			// on them.
			OperatingLimits.Initialize();

			// Start all the objects that we are supposed to host.
			ThreadUtils.StartObjects(m_serviceConfig.HostedObjects, ref m_hostedObjects);

			AtrsLog.ReportInformational("Brareza Client Task Data Loader is started");
		}

		/// <summary>
		/// Handles the stop command to the service.
		/// </summary>		
		protected override void ProcessStop()
		{
			try
			{
				// The shutdown flag is raised first, so watchdog loops and hosted threads see it
				// before they are stopped.
				AtrsPerformance.Shutdown();
			}
			catch
			{}
			// Each stop step has its own try, so a failure in one still lets the remaining steps
			// run.
			try
			{
				ThreadUtils.StopObjects(m_hostedObjects, true);
			}
			catch
			{}
			try
			{
				CoreLibrary.Stop();
			}
			catch
			{}
		}
	}
}
