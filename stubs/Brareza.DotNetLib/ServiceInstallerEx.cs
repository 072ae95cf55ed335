// Stands in for the service installer of the vendor's .NET platform library (Brareza.DotNetLib): a
// ServiceInstaller that also carries the service's failure (recovery) actions. Mono's ServiceInstaller
// cannot install (NotImplementedException), so the actions are only kept.
using System.Collections.Generic;
using System.ServiceProcess;

namespace Brareza.DotNetLib
{
	public enum RecoverAction
	{
		None = 0,
		Restart = 1,
		Reboot = 2,
		RunCommand = 3
	}

	public class FailureAction
	{
		public FailureAction(RecoverAction type, int delay)
		{
			Type = type;
			Delay = delay;
		}

		public RecoverAction Type { get; private set; }

		/// <summary>
		/// Milliseconds before the action runs.
		/// </summary>
		public int Delay { get; private set; }
	}

	public class ServiceInstallerEx : ServiceInstaller
	{
		private readonly List<FailureAction> m_failureActions = new List<FailureAction>();

		/// <summary>
		/// Seconds without failure after which the failure count starts again.
		/// </summary>
		public int FailCountResetTime { get; set; }

		public List<FailureAction> FailureActions
		{
			get { return m_failureActions; }
		}

		public string FailRunCommand { get; set; }
	}
}
