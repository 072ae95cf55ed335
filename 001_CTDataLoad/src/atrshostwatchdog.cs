using System;
using System.Threading;

using Brareza.DotNetLib.Configuration;
using Brareza.DotNetLib.Utilities;
using Brareza.DotNetLib.IO;
using Brareza.DotNetLib.Logging;
using Brareza.DotNetLib.Threading;

namespace CTDataLoad
{
	/// <summary>
	/// The class to monitor the Brareza Object Host Service running.
	/// </summary>
	public class AtrsHostWatchDog
	{
		private const string LogCategory = "AtrsHostWatchDog";
		/// <summary>
		/// The flag to signal the shutdown event.
		/// </summary>
		protected ManualResetEvent m_eventTerminate = new ManualResetEvent(false);
		/// <summary>
		/// Processing thread.
		/// </summary>
		protected Thread m_atrsHostWatchDogThread;

		/// <summary>
		/// Starts this object.
		/// </summary>
		public void Start(string configPath)
		{
			// Create and launch all supporting threads.
			m_atrsHostWatchDogThread = new Thread(AtrsHostWatchDogThreadProcessing);
			m_atrsHostWatchDogThread.Name = LogCategory;
			// Background thread, so a stuck watchdog never keeps the process alive after the
			// service returns from stop.
			m_atrsHostWatchDogThread.IsBackground = true;
			m_atrsHostWatchDogThread.Start();
		}

		private static void ShutdownAtrsHost()
		{
			if(WindowsService.IsServiceRunning(WindowsService.ServiceName.AtrsHost))
			{
				AtrsLog.ReportInformational("The service Brareza Object Host Service is running, stopping it ...");
				WindowsService.StopService(WindowsService.ServiceName.AtrsHost);
			}
		}

		private void AtrsHostWatchDogThreadProcessing()
		{
			if(AtrsLog.IsProfile)
			{
				AtrsLog.ReportProfile("The service Brareza Object Host Service watch dog thread started");
			}
			try
			{
				// A stop that arrived before the thread ran goes straight to stopping the host
				// service, so it is never started during shutdown.
				if(AtrsPerformance.IsShuttingDown || SafeOps.WaitOne(m_eventTerminate, 0, true))
				{
					// Terminating, exiting.
					ShutdownAtrsHost();
					return;
				}

				// The first check starts the host at once. Later checks wait out a grace period
				// before restarting.
				if(!WindowsService.IsServiceStartingOrRunning(WindowsService.ServiceName.AtrsHost))
				{
					AtrsLog.ReportInformational("The service Brareza Object Host Service is not running, starting...");
					try
					{
						WindowsService.StartService(WindowsService.ServiceName.AtrsHost);
					}
					catch(ThreadAbortException)
					{
						// Handled above.
						throw;
					}
					catch(Exception e)
					{
						// Shutdown exceptions go up to the outer handler, which exits quietly. Any
						// other start failure is only logged, and the loop below tries again.
						if(e.IsShutdownException())
						{
							// Handled above.
							throw;
						}

						AtrsLog.ReportWarning(AtrsLog.ExceptionMessage("Failed to start service Brareza Object Host Service, will try again later.", e));
					}
				}

				// Polls once a minute. The wait returns true as soon as Stop sets the event, so
				// the loop exits without waiting out the rest of the 60 seconds.
				while(!AtrsPerformance.IsShuttingDown && !SafeOps.WaitOne(m_eventTerminate, 60000, true))
				{
					try
					{
						if(WindowsService.IsServiceStartingOrRunning(WindowsService.ServiceName.AtrsHost))
						{
							continue;
						}

						// Sleep until restart is required.
						var needRestart = DateTime.UtcNow.AddMinutes(5.0d);
						AtrsLog.ReportInformational("The service Brareza Object Host is not running, will restart in " + 5 + " minutes.");
						while(!AtrsPerformance.IsShuttingDown && !SafeOps.WaitOne(m_eventTerminate, 60000, true))
						{
							if(WindowsService.IsServiceStartingOrRunning(WindowsService.ServiceName.AtrsHost))
							{
								// Running again, no restart required.
								AtrsLog.ReportInformational("The service Brareza Object Host Service is running again.");
								// Recovery within the grace period cancels the pending restart,
								// and the outer loop goes back to plain polling.
								break;
							}
							else if(DateTime.UtcNow > needRestart)
							{
								// Not running after so many minutes. Time to restart.
								AtrsLog.ReportInformational("The service Brareza Object Host Service has not been running for " + 5 + " minutes, restarting...");
								WindowsService.StartService(WindowsService.ServiceName.AtrsHost);
								// Gives the started service 15 seconds before the next poll,
								// unless shutdown is signalled first.
								SafeOps.WaitOne(m_eventTerminate, 15000, true);
								break;
							}
						}
					}
					catch(ThreadAbortException)
					{
						// Just exiting on Abort, must not swallow the exception.
						throw;
					}
					catch(Exception e)
					{
						// Other failures are logged and the outer loop keeps polling, so one
						// failed check or restart does not end the watchdog.
						if(e.IsShutdownException())
							// Handled above.
							throw;
						else
							AtrsLog.ReportWarning(AtrsLog.ExceptionMessage("The service Brareza Object Host Service watch dog thread loop failed" + AtrsPerformance.ShutdownSuffix, e));
					}
				}

				// The host service is stopped together with this one on a normal exit from the
				// loop.
				ShutdownAtrsHost();
			}
			catch(ThreadAbortException)
			{
				// Just exiting on Abort.
				Thread.ResetAbort();
			}
			catch(Exception e)
			{
				if(e.IsShutdownException())
				{
					// Nothing. Just exit on shutdown.
				}
				else
				{
					// During shutdown an unexpected exit is logged only as a warning.
					AtrsLog.ReportExceptionWithSource(AtrsPerformance.IsShuttingDown ? AtrsLog.SeverityWarning : AtrsLog.SeverityError, LogCategory, e, "The service Brareza Object Host Service watch dog thread terminating unexpectedly" + AtrsPerformance.ShutdownSuffix);
				}
			}
			finally
			{
				if(AtrsLog.IsProfile) AtrsLog.ReportProfile("The service Brareza Object Host Service watch dog thread stopped" + AtrsPerformance.ShutdownSuffix);
			}
		}

		/// <summary>
		/// Stops this object.
		/// </summary>
		public void Stop()
		{
			// Stop all supporting threads.
			SafeOps.Set(m_eventTerminate);
			// The event is set first so the thread can leave its waits by itself within the
			// 120-second limit.
			SafeOps.Shutdown(ref m_atrsHostWatchDogThread, 120000);
		}
	}
}
