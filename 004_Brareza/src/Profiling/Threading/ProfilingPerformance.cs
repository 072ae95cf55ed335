/*
 * Holds process-wide state for the profiling code: a shutdown flag with a matching event, waits
 * that end early on shutdown, exception reporting to Trace, and cached facts about the current
 * process. The static constructor hooks the AppDomain's unhandled-exception, unload and
 * process-exit events. Unload and exit set IsShuttingDown, which signals ShutdownEvent so that
 * threads blocked in Sleep or WaitOne wake up. Exception output goes through Trace.WriteLine,
 * prefixed with ProcessName. The process properties compute their values on first use and keep
 * them in static fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using Brareza.LogViewer.Framework;

namespace Brareza.Profiling.Threading
{
	public static class ProfilingPerformance
	{
		static ProfilingPerformance()
		{
			AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
			AppDomain.CurrentDomain.DomainUnload += CurrentDomainDomainUnload;
			AppDomain.CurrentDomain.ProcessExit += CurrentDomainProcessExit;
		}

		/// <summary>
		/// Volatile, so a flag set on the exit or unload thread is seen by waiting threads without
		/// a lock.
		/// </summary>
		private static volatile bool _shuttingDown;
		public static readonly ManualResetEvent ShutdownEvent = new ManualResetEvent(false);
		public static bool IsShuttingDown
		{
			get { return _shuttingDown; }
			set
			{
				// Only a change from false to true signals ShutdownEvent; setting the flag back to
				// false leaves the event as it is.
				if (_shuttingDown == value)
					return;
				_shuttingDown = value;
				if(value)
					ShutdownEvent.Set();
			}
		}

		private static void CurrentDomainProcessExit(object sender, EventArgs e)
		{
			IsShuttingDown = true;
		}

		private static void CurrentDomainDomainUnload(object sender, EventArgs e)
		{
			IsShuttingDown = true;
		}

		/// <summary>
		/// Writes one Trace entry: a header with the process name and message, then type, source,
		/// message and stack trace for the exception and each InnerException in turn, then the
		/// stack of the reporting caller. A null exception writes nothing.
		/// </summary>
		public static void ReportException(string message, Exception ex)
		{
			if (ex == null)
				return;

			var sb = new StringBuilder(2048);
			sb.AppendLine("[" + ProcessName + "]: " + (message ?? "<exception>"));
			for (Exception curr = ex; curr != null; curr = curr.InnerException)
			{
				sb.AppendLine();
				sb.AppendLine(curr.GetType() + " (" + curr.Source + "): " + curr.Message + Environment.NewLine + curr.StackTrace);
			}
			sb.AppendLine();
			try
			{
				// StackTrace(true) asks for file and line information; if building it throws, a
				// placeholder line is written instead.
				sb.AppendLine("Exception logged from: " + Environment.NewLine + new StackTrace(true));
			}
			catch
			{
				sb.AppendLine("Exception log location unavailable.");
			}
			Trace.WriteLine(sb);
		}

		private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			var ex = e.ExceptionObject as Exception;
			// ExceptionObject need not be an Exception, so any other object is written through
			// string concatenation, with "<null>" for null.
			if (ex != null)
				ReportException("IsTerminating=" + e.IsTerminating + ", IsShuttingDown=" + IsShuttingDown, ex);
			else
				Trace.WriteLine("!module: [" + ProcessName + "]: " +
				                "IsTerminating=" + e.IsTerminating + ", IsShuttingDown=" + IsShuttingDown + "\n" +
				                (e.ExceptionObject ?? "<null>"));
		}

		/// <summary>
		/// Returns true only if the full interval passes without shutdown. On shutdown before or
		/// during the wait it returns false, or throws ProfilingShutdownException when
		/// throwOnShutdown is set.
		/// </summary>
		public static bool Sleep(int ms, bool throwOnShutdown)
		{
			if (!IsShuttingDown)
			{
				if (!ShutdownEvent.WaitOne(ms, false))
					return true;
				if (throwOnShutdown)
					throw new ProfilingShutdownException();
				return false;
			}

			if (throwOnShutdown)
				throw new ProfilingShutdownException();
			return false;
		}

		public static bool WaitOne(WaitHandle h, int ms, bool throwOnShutdown)
		{
			// WaitAny returns 0 for h, 1 for ShutdownEvent or WaitHandle.WaitTimeout, so the
			// result is true only when h was signaled. With throwOnShutdown, a set shutdown flag
			// throws even when h was signaled.
			int i = WaitHandle.WaitAny(new[] {h, ShutdownEvent}, ms);
			if (throwOnShutdown && (i == 1 || IsShuttingDown))
				throw new ProfilingShutdownException();
			return i == 0;
		}

		#region ProcessSpecific Data

		private static string _processName;
		private static string _processInstanceName;
		private static int _cpuCount;
		private static bool ? _inDesign;
		private static int _currentProcessId;

		public static bool InDesign
		{
			get
			{
				if (!_inDesign.HasValue)
					_inDesign = string.Compare(ProcessName, "devenv", StringComparison.OrdinalIgnoreCase) == 0;
				return _inDesign.Value;
			}
		}

		public static int CurrentProcessorCount
		{
			get
			{
				// A value of zero or less means the count has not been read yet.
				if (_cpuCount <= 0)
					_cpuCount = Environment.ProcessorCount;
				return _cpuCount;
			}
		}

		public static string CurrentUserName
		{
			get
			{
				// current currentPrincipal
				IIdentity identity = Thread.CurrentPrincipal.Identity;
				// Only authenticated identities count; an authenticated identity with a null Name
				// gives an empty string instead of falling through.
				if (identity != null && identity.IsAuthenticated)
					return identity.Name ?? string.Empty;

				// IIS request
				HttpContext c = HttpContext.Current;
				// HttpContext.Current is null outside a web request, which skips this step.
				identity = c != null ? c.User.Identity : null;
				if (identity != null && identity.IsAuthenticated)
					return identity.Name ?? string.Empty;

				// With no authenticated identity the result is the account's user name.
				return Environment.UserName;
			}
		}

		public static int ProcessId
		{
			get
			{
				if (_currentProcessId == 0)
					_currentProcessId = Process.GetCurrentProcess().Id;
				return _currentProcessId;
			}
		}

		public static string ProcessName
		{
			get
			{
				// Double-checked: the unlocked read covers the usual case, and the second check
				// under the lock stops two threads from resolving the name at once.
				if (_processName != null)
				{
					return _processName;
				}

				lock (typeof (ProfilingPerformance))
				{
					if (_processName != null)
					{
						return _processName;
					}

					// Set before the lookups so that, if both attempts throw, the name stays
					// "<unknown>" and is not looked up again.
					_processName = "<unknown>";
					try
					{
						_processName = Process.GetCurrentProcess().ProcessName;
					}
					catch
					{
						try
						{
							string filename = Process.GetCurrentProcess().MainModule.ModuleName;
							if (filename != null)
								_processName = Path.GetFileNameWithoutExtension(filename);
						}
						catch
						{
						}
					}
				}

				return _processName;
			}
		}

		public static string ProcessInstanceName
		{
			get
			{
				if (_processInstanceName != null)
					return _processInstanceName;

				Process current = Process.GetCurrentProcess();
				try
				{
					// Scans the "Process" performance counter instances for the one whose "ID
					// Process" raw value equals this process's id. If none matches, null is
					// returned and not cached, so the next read scans again. If the scan throws,
					// the plain process name is cached instead.
					var counterCat = new PerformanceCounterCategory("Process");
					string[] names = counterCat.GetInstanceNames();
					foreach (string name in names)
					{
						using (var counter = new PerformanceCounter("Process", "ID Process", name, true))
						{
							int val = (int) counter.RawValue;
							if (val != current.Id)
								continue;
							_processInstanceName = name;
							return name;
						}
					}
				}
				catch
				{
					_processInstanceName = current.ProcessName;
				}

				return _processInstanceName;
			}
		}

		#endregion
	}
}
