// Stands in for Brareza.DotNetLib.ServiceBaseWrapperForLongStartStop of the vendor's .NET platform library:
// a Windows service base whose start and stop run ProcessStart and ProcessStop, the stop allowed
// StopTimeout milliseconds. Mono's host (mono-service) calls OnStart and OnStop and has no use for
// RequestAdditionalTime (it throws there), so the allowance is kept here: a stop still running past it is
// logged and left behind. The service's state goes to the service-manager stand-in (WindowsService).
using System;
using System.ServiceProcess;
using System.Threading;
using Brareza.DotNetLib.Logging;
using Brareza.DotNetLib.Utilities;

namespace Brareza.DotNetLib
{
	public abstract class ServiceBaseWrapperForLongStartStop : ServiceBase
	{
		protected ServiceBaseWrapperForLongStartStop(string serviceName)
		{
			ServiceName = serviceName;
			CanStop = true;
			CanShutdown = true;
		}

		public string DisplayName
		{
			get { return ServiceName; }
		}

		/// <summary>
		/// Milliseconds the stop may take.
		/// </summary>
		protected virtual int StopTimeout
		{
			get { return 30000; }
		}

		protected abstract void ProcessStart();

		protected abstract void ProcessStop();

		/// <summary>
		/// A failing start is reported to the service manager as stopped and thrown on to the host.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			WindowsService.SetState(ServiceName, ServiceControllerStatus.StartPending);
			try
			{
				ProcessStart();
			}
			catch
			{
				WindowsService.SetState(ServiceName, ServiceControllerStatus.Stopped);
				throw;
			}
			WindowsService.SetState(ServiceName, ServiceControllerStatus.Running);
		}

		protected override void OnStop()
		{
			StopWithin();
		}

		protected override void OnShutdown()
		{
			StopWithin();
		}

		private void StopWithin()
		{
			WindowsService.SetState(ServiceName, ServiceControllerStatus.StopPending);
			Thread stopThread = new Thread(ProcessStop);
			stopThread.Name = ServiceName + " stop";
			stopThread.IsBackground = true;
			stopThread.Start();
			if(!stopThread.Join(StopTimeout))
			{
				AtrsLog.ReportWarning("The service " + DisplayName + " did not stop within " + StopTimeout + " ms.");
			}
			WindowsService.SetState(ServiceName, ServiceControllerStatus.Stopped);
		}
	}
}
