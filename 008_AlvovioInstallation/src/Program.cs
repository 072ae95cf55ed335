using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.UI;

namespace Alvovio.Installation
{
	/// <summary>
	/// The installer's start: reads the command options, sets up the application context, loads the
	/// product listing behind the launching dialog and then runs the main window.
	/// Options are /name or /name:value (also -name, -name=value): licensing, installoptions and
	/// kmsbackup open their wizard at start (MainForm); installlist, saveconfig, saveresults, config,
	/// silent, unattended, nons, verbose, prepostconfig, kmsbackuppath, kmspassword, kmsrestorepath and
	/// kmsrestorepassword set the application context.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Thread.CurrentThread.CurrentCulture = EnvironmentInfo.Culture;
			Thread.CurrentThread.CurrentUICulture = EnvironmentInfo.Culture;
			Brareza.Diagnostics.Logging.EventLog.Logger = new LogActivityEventLog();

			List<CommandOption> options = ParseOptions(args);
			SimApplicationContext context = SimApplicationContext.Current;
			ApplyOptions(context, options);

			ConsoleEvents consoleEvents = new ConsoleEvents();
			context.Properties["console_events"] = consoleEvents;
			consoleEvents.AddContextEvents(context);

			if (SimContextExecution.ContextExecFileExists)
			{
				context.Configuration = SimContextExecution.LoadContextExecFile();
			}

			// The launching dialog closes itself once the context is initialized (or has failed, which it
			// shows); the initialization starts once the dialog listens.
			bool initialized = false;
			context.Initialized += (s, e) => initialized = true;
			using (LaunchingDialog launching = new LaunchingDialog())
			{
				launching.Shown += (s, e) => context.BeginInitialize();
				Application.Run(launching);
			}

			int exitCode = 1;
			if (initialized)
			{
				Application.Run(new MainForm(options.ToArray()));
				exitCode = 0;
			}
			SimApplicationContext.FreeContext();
			return exitCode;
		}

		internal static List<CommandOption> ParseOptions(string[] args)
		{
			List<CommandOption> options = new List<CommandOption>();
			foreach (string arg in args)
			{
				string option = arg.TrimStart('/', '-');
				int separator = option.IndexOfAny(new[] { ':', '=' });
				List<string> values = new List<string>();
				if (separator > 0)
				{
					values.Add(option.Substring(separator + 1));
					option = option.Substring(0, separator);
				}
				options.Add(new CommandOption(option.ToLowerInvariant(), values));
			}
			return options;
		}

		internal static void ApplyOptions(SimApplicationContext context, IEnumerable<CommandOption> options)
		{
			foreach (CommandOption option in options)
			{
				string value = option.Arguments.Count > 0 ? option.Arguments[0] : string.Empty;
				switch (option.Command)
				{
					case "installlist":
						context.InstallListFileName = value;
						break;
					case "saveconfig":
						context.ConfigurationSavePath = value;
						break;
					case "saveresults":
						context.ResultsSavePath = value;
						break;
					case "config":
						context.Configuration = SimConfiguration.Load(value);
						break;
					case "silent":
						context.InteractivityMode = InteractivityMode.Silent;
						break;
					case "unattended":
						context.InteractivityMode = InteractivityMode.Unattended;
						break;
					case "nons":
						context.NoNS = true;
						break;
					case "verbose":
						context.EnableVerboseLogging = true;
						break;
					case "prepostconfig":
						context.EnablePrePostConfiguration = true;
						break;
					case "kmsbackuppath":
						context.KMSBackupPath = value;
						break;
					case "kmspassword":
						context.KMSPassword = value;
						break;
					case "kmsrestorepath":
						context.KMSRestorePath = value;
						break;
					case "kmsrestorepassword":
						context.KMSRestorePassword = value;
						break;
				}
			}
			LogActivity.ReportInfo("Installer started with options: " + string.Join(" ", new List<CommandOption>(options).ConvertAll(o => o.Command).ToArray()));
		}
	}
}
