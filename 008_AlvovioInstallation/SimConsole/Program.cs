using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.WizardSteps;

using InstallerProgram = Alvovio.Installation.Program;

namespace Alvovio.Installation.Automation
{
	/// <summary>
	/// The automation console that the console wrapper launches: takes the installer's options (see
	/// Alvovio.Installation.Program), runs the wizard mode of the configuration's operation (or of
	/// /operation:mode, /licensing, /installoptions, /kmsbackup) without its pages and exits with the
	/// ApplicationReturnReason code.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			Thread.CurrentThread.CurrentCulture = EnvironmentInfo.Culture;
			Thread.CurrentThread.CurrentUICulture = EnvironmentInfo.Culture;
			Brareza.Diagnostics.Logging.EventLog.Logger = new LogActivityEventLog();

			ApplicationReturnReason reason = ApplicationReturnReason.Failure;
			try
			{
				List<CommandOption> options = InstallerProgram.ParseOptions(args);
				SimApplicationContext context = SimApplicationContext.Current;
				InstallerProgram.ApplyOptions(context, options);
				if (context.InteractivityMode == InteractivityMode.Normal)
				{
					context.InteractivityMode = InteractivityMode.Unattended;
				}

				ConsoleEvents consoleEvents = new ConsoleEvents();
				context.Properties["console_events"] = consoleEvents;
				consoleEvents.AddContextEvents(context);

				if (SimContextExecution.ContextExecFileExists)
				{
					context.Configuration = SimContextExecution.LoadContextExecFile();
				}

				WizardMode mode = GetMode(context, options);
				if (mode == WizardMode.Undefined)
				{
					return (int)reason;
				}

				bool initialized = false;
				context.Initialized += (s, e) => initialized = true;
				context.Initialize();
				if (initialized)
				{
					reason = RunWizard(mode);
				}
			}
			catch (Exception ex)
			{
				Output.ReportError("Automation console failed: " + ex.Message);
				LogActivity.ReportException("Automation console failed", ex);
			}
			finally
			{
				SimApplicationContext.FreeContext();
			}
			Output.ReportInfo(string.Format("Exiting with '{0}' ({1})", reason, (int)reason));
			return (int)reason;
		}

		/// <summary>
		/// The mode the main window would launch for the same options; Undefined (reported) when a
		/// configuration file was named but did not load, or nothing names a mode.
		/// </summary>
		private static WizardMode GetMode(SimApplicationContext context, List<CommandOption> options)
		{
			WizardMode mode = WizardMode.Undefined;
			CommandOption operation = options.LastOrDefault(o => o.Command == "operation");
			if (options.Any(o => o.Command == "config") && context.Configuration == null)
			{
				Output.ReportError("The configuration file could not be loaded");
			}
			else if (operation != null)
			{
				string name = operation.Arguments.Count > 0 ? operation.Arguments[0] : string.Empty;
				if (!Enum.IsDefined(typeof(WizardMode), name) || !Enum.TryParse(name, out mode))
				{
					Output.ReportError(string.Format("Unknown operation '{0}'; valid operations: {1}", name, string.Join(", ", Enum.GetNames(typeof(WizardMode)))));
				}
			}
			else if (context.Configuration != null)
			{
				mode = context.Configuration.AutomationOperation != null ? context.Configuration.AutomationOperation.Command : WizardMode.Install;
			}
			else if (options.Any(o => o.Command == "licensing"))
			{
				mode = WizardMode.UpdateLicenses;
			}
			else if (options.Any(o => o.Command == "installoptions"))
			{
				mode = WizardMode.InstallOptions;
			}
			else if (options.Any(o => o.Command == "kmsbackup"))
			{
				mode = WizardMode.KMSKeyBackup;
			}
			else
			{
				Output.ReportError("No operation: give /config:<file> with an <operation>, /operation:<mode>, /licensing, /installoptions or /kmsbackup");
			}
			return mode;
		}

		/// <summary>
		/// Runs the mode's non-UI steps until the wizard asks to close, cancel or shut down, then frees
		/// the wizard context (which saves the configuration and results where the options say).
		/// </summary>
		private static ApplicationReturnReason RunWizard(WizardMode mode)
		{
			ApplicationReturnReason reason = ApplicationReturnReason.Success;
			ManualResetEvent finished = new ManualResetEvent(false);

			SimWizardContext.CreateContext(mode);
			SimWizardContext wizard = SimWizardContext.Current;
			WizardManager manager = wizard.WizardManager;
			manager.WizardRequestCloseEvent += (s, e) =>
			{
				if (manager.State(WizardManagerTask.ManageWizardNavigation) == ManagerTaskState.CompletedFailed || wizard.WizardStatus == WizardStatus.Error)
				{
					reason = ApplicationReturnReason.Failure;
				}
				finished.Set();
			};
			manager.WizardRequestCancelEvent += (s, e) =>
			{
				reason = ApplicationReturnReason.Canceled;
				finished.Set();
			};
			manager.WizardRequestShutdownEvent += (s, e) =>
			{
				reason = e.Reason;
				finished.Set();
			};
			// The wizard window shows this message; the wizard goes on by itself (unless a later close,
			// cancel or shutdown says otherwise, the run has failed).
			manager.WizardStatusEvent += (s, e) =>
			{
				if (e.Status == WizardStepStatus.CannotContinue)
				{
					Output.ReportError(e.Message);
					reason = ApplicationReturnReason.Failure;
				}
			};
			manager.BeginWizardProcess();
			finished.WaitOne();

			if (wizard.WizardStatus == WizardStatus.Error && !string.IsNullOrEmpty(wizard.WizardErrorMessage))
			{
				Output.ReportError(wizard.WizardErrorMessage);
			}
			SimWizardContext.FreeContext();
			SimWizardContext.WaitOnCurrentContext();
			return reason;
		}
	}
}
