// Stands in for System.ServiceProcess.ServiceController, the Windows service manager's control calls, which
// Mono only throws NotImplementedException for. The service manager is the folder the vendor library's
// stand-in keeps (stubs/Brareza.DotNetLib/Utilities/WindowsService.cs): BRAREZA_SERVICES_DIR (default
// <temp>/brareza-services), one file per known service, named after it in lower case, holding its state
// (Stopped, Running, ...). No program runs behind a service: starting it records it running, stopping it
// records it stopped. Only the members the installer calls are here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus
	{
		Stopped = 1,
		StartPending = 2,
		StopPending = 3,
		Running = 4,
		ContinuePending = 5,
		PausePending = 6,
		Paused = 7
	}

	public class TimeoutException : SystemException
	{
		public TimeoutException(string message) : base(message)
		{
		}
	}

	public class ServiceController : IDisposable
	{
		public ServiceController(string name)
		{
			ServiceName = name;
		}

		private static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("BRAREZA_SERVICES_DIR");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "brareza-services") : folder;
			}
		}

		private string StateFile => Path.Combine(Folder, ServiceName.ToLowerInvariant());

		public string ServiceName { get; }

		/// <summary>The recorded state; a service the folder does not hold is not installed.</summary>
		public ServiceControllerStatus Status
		{
			get
			{
				if (!File.Exists(StateFile))
				{
					throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
				}
				return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(StateFile).Trim(), true);
			}
		}

		public bool CanStop => Status == ServiceControllerStatus.Running || Status == ServiceControllerStatus.Paused;

		/// <summary>Every service the folder holds.</summary>
		public static ServiceController[] GetServices()
		{
			IEnumerable<string> files = Directory.Exists(Folder) ? Directory.GetFiles(Folder) : new string[0];
			return files.Select(file => new ServiceController(Path.GetFileName(file))).ToArray();
		}

		public void Start()
		{
			if (Status != ServiceControllerStatus.Stopped)
			{
				throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.");
			}
			File.WriteAllText(StateFile, ServiceControllerStatus.Running.ToString());
		}

		public void Stop()
		{
			if (!CanStop)
			{
				throw new InvalidOperationException("Cannot stop " + ServiceName + " service on computer '.'.");
			}
			File.WriteAllText(StateFile, ServiceControllerStatus.Stopped.ToString());
		}

		public void Continue()
		{
			if (Status != ServiceControllerStatus.Paused)
			{
				throw new InvalidOperationException("Cannot resume " + ServiceName + " service on computer '.'.");
			}
			File.WriteAllText(StateFile, ServiceControllerStatus.Running.ToString());
		}

		/// <summary>Polls the recorded state until it is the one asked for or the time is up.</summary>
		public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
		{
			DateTime end = DateTime.UtcNow + timeout;
			while (Status != desiredStatus)
			{
				if (DateTime.UtcNow >= end)
				{
					throw new TimeoutException("Time out has expired and the operation has not been completed.");
				}
				Thread.Sleep(250);
			}
		}

		public void Dispose()
		{
		}
	}
}
