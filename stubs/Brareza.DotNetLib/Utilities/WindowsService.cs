// Stands in for Brareza.DotNetLib.Utilities.WindowsService of the vendor's .NET platform library, the
// wrapper over the Windows service manager, which these machines lack. Its stand-in is a folder, named by
// BRAREZA_SERVICES_DIR (default: <temp>/brareza-services), that any process can read and change: a file
// per known service, named after the service in lower case, holds its state (Stopped, StartPending,
// Running, StopPending ...). No program runs behind a service: starting it only records it running.
using System;
using System.IO;
using System.ServiceProcess;

namespace Brareza.DotNetLib.Utilities
{
	public static class WindowsService
	{
		public static class ServiceName
		{
			public const string CTDataLoader = "CTDataLoader";
			public const string AtrsHost = "AtrsHost";
		}

		internal static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("BRAREZA_SERVICES_DIR");
				return String.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "brareza-services") : folder;
			}
		}

		public static bool IsServiceRunning(string name)
		{
			return GetState(name) == ServiceControllerStatus.Running;
		}

		public static bool IsServiceStartingOrRunning(string name)
		{
			ServiceControllerStatus? state = GetState(name);
			return state == ServiceControllerStatus.Running || state == ServiceControllerStatus.StartPending || state == ServiceControllerStatus.ContinuePending;
		}

		public static void StartService(string name)
		{
			if(!IsServiceStartingOrRunning(RequireKnown(name)))
			{
				SetState(name, ServiceControllerStatus.Running);
			}
		}

		public static void StopService(string name)
		{
			if(GetState(RequireKnown(name)) != ServiceControllerStatus.Stopped)
			{
				SetState(name, ServiceControllerStatus.Stopped);
			}
		}

		/// <summary>
		/// Records a service's state, as a service reports it to the service manager.
		/// </summary>
		internal static void SetState(string name, ServiceControllerStatus state)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(StateFile(name), state.ToString());
		}

		/// <summary>
		/// The recorded state, or null for a service the service manager does not know.
		/// </summary>
		private static ServiceControllerStatus? GetState(string name)
		{
			string file = StateFile(name);
			if(!File.Exists(file))
			{
				return null;
			}
			return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(file).Trim(), true);
		}

		private static string RequireKnown(string name)
		{
			if(GetState(name) == null)
			{
				throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
			}
			return name;
		}

		private static string StateFile(string name)
		{
			return Path.Combine(Folder, name.ToLowerInvariant());
		}
	}
}
