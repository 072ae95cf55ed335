/*
 * Starts, stops and checks Windows services through ServiceController, by name. A flags enum picks
 * services, and a name table plus two fixed order arrays turn a set of flags into names in start
 * or stop order. StartServices and StopServices walk those names with progress reporting, skipping
 * or killing by process whatever isn't installed, and call the single-service routines. Those
 * routines wait up to five minutes and retry once after 20 seconds on InvalidOperationException.
 * Public wrappers cover the core, configuration and full sets, plus a registry-controlled restart
 * of the Windows Installer service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Model;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.NSConfiguration
{
    public static class ServicesManager
    {
        /// <summary>
        /// Pause between attempts in milliseconds: 20000 ms is the 20 seconds named in the retry
        /// log messages.
        /// </summary>
        private const int DefaultRetrySleepTimeout = 20000;
        /// <summary>
        /// Total attempts, not extra retries: the single-service loops run while the count is above
        /// zero and decrement it on each failure, so 2 means one first try and one retry.
        /// </summary>
        private const int DefaultRetryCount = 2;

        public static void StartCoreNSServices()
        {
            // Starts BrarezaReceiverService, BrarezaClientMsgDispatcher and AeXSvc, in start-flow
            // order.
            StartServices(Service.CoreServerServices);
        }

        public static void StartCoreServices()
        {
            // The core set is the server set plus AeXNSClient and BrarezaSupportService.
            StartServices(Service.CoreServices);
        }

        public static void StopCoreServices()
        {
            StopServices(Service.CoreServices);
        }

        public static void StartITMSServices()
        {
            // Service.All overlaps every service bit, so this walks the whole start flow.
            StartServices(Service.All);
        }
        public static void StopITMSServices()
        {
            // Walks the whole stop flow, including the task tray process.
            StopServices(Service.All);
        }

        public static void RestartMSIExecService(bool force = false)
        {
            // Registry.GetValue yields null when the key is absent, and Convert.ToBoolean turns
            // that into false. The restart therefore runs only when forced or when MsiExecRestart
            // converts to true, such as a DWORD of 1.
            if (!force && !Convert.ToBoolean(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim", "MsiExecRestart", 0)))
            {
                LogActivity.ReportVerbose("MSIExec restart skipped.");
                return;
            }

            var msiExecRestartDelay = 10*1000;
            // Delay in milliseconds, 10000 when the value is missing. int.TryParse sets the out
            // variable to 0 when the text doesn't parse, so an unparsable value means no pause.
            int.TryParse((Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim", "MsiExecRestartDelay", 10*1000) ?? 10*1000).ToString(), out msiExecRestartDelay);
            // The Windows Installer service is stopped, then started again after the delay, each
            // with the usual two attempts.
            StopService("msiserver", DefaultRetryCount);
            Thread.Sleep(msiExecRestartDelay);
            StartService("msiserver", DefaultRetryCount);
        }

        private static void StartServices(Service services)
        {
            var startServices = GetStartServices(services).ToArray();
            using (var progress = Progress.GetProgress(1d, null))
            {
                progress.SetStepsCount(startServices.Length);
                foreach (var simService in startServices)
                {
                    // Services that aren't installed are skipped without a progress increment.
                    if (!ServiceExists(simService))
                        continue;

                    LogActivity.ReportInfo($"Attempting to start service {simService}...");

                    try
                    {
                        // StartService handles InvalidOperationException itself. What reaches the
                        // catch below is anything else, such as the
                        // System.ServiceProcess.TimeoutException that WaitForStatus throws after
                        // five minutes.
                        StartService(simService, DefaultRetryCount);
                    }
                    catch(Exception ex)
                    {
                        // Only AeXSvc, and only outside the uninstall modes, aborts the loop with
                        // an ApplicationException. Any other failure is logged as a warning and
                        // the next service is tried.
                        if (simService != "AeXSvc" || 
                            SimWizardContext.Current.CurrentWizardMode == Context.WizardProcess.WizardMode.Uninstall
                            || SimWizardContext.Current.CurrentWizardMode == Context.WizardProcess.WizardMode.UninstallAll)
                        {
                            LogActivity.ReportException(LogActivity.SEVERITY_WARNING, $"Failure starting service {simService} (this is normal during uninstall of the platform).", ex);                           
                        }
                        else
                        {
                            throw new ApplicationException($"Failed while starting service: {simService}. Installation cannot continue.", ex);
                        }
                    }
                    
                    progress.Increment();
                }
            }
        }

        /// <summary>
        /// Kills only the first process with this name; GetProcessesByName expects the name without
        /// its .exe extension. Errors are logged, never thrown.
        /// </summary>
        private static void StopProcess(string processName)
        {
            try
            {
                var processes = System.Diagnostics.Process.GetProcessesByName(processName);
                if (processes.Length > 0)
                {
                    processes[0].Kill();
                    LogActivity.ReportInfo($"Process {processName} stopped.");
                }
            }
            catch (Exception e)
            {
                LogActivity.ReportWarning($"Could not stop process {processName}. ex: {e}");
            }
        }

        private static void StopServices(Service services)
        {
            var stopServices = GetStopServices(services).ToArray();
            using (var progress = Progress.GetProgress(1d, null))
            {
                progress.SetStepsCount(stopServices.Length);
                foreach (var simService in stopServices)
                {
                    // A name with no installed service is treated as a process name, which is how
                    // LogicBase.Local.TaskTray gets stopped. This path also skips the progress
                    // increment.
                    if (!ServiceExists(simService))
                    {
                        StopProcess(simService);
                        continue;
                    }

                    try
                    {
                        StopService(simService, DefaultRetryCount);
                    }
                    catch (Exception ex)
                    {
                        // Stop failures are only logged, so one failing service doesn't keep the
                        // rest from being stopped.
                        LogActivity.ReportException($"Failed while stopping service: {simService}", ex);
                    }

                    progress.Increment();
                }
            }
        }

        /// <summary>
        /// Each pass opens a fresh ServiceController so Status is current. Trace with retryCount 2:
        /// the first InvalidOperationException drops it to 1, logs and sleeps 20 s. The second
        /// drops it to 0 and falls back to Utils.KillService, rethrowing if that returns false.
        /// </summary>
        private static void StopService(string service, int retryCount)
        {
            while (retryCount > 0)
            {
                using (var controller = new ServiceController(service))
                {
                    if (controller.Status == ServiceControllerStatus.Stopped)
                    {
                        LogActivity.ReportVerbose($"Service {service} already stopped.");
                        break;
                    }

                    // A service already stopping is only waited on. One that is running but
                    // reports CanStop false is left alone with a warning and no kill.
                    if (controller.CanStop || controller.Status == ServiceControllerStatus.StopPending)
                    {
                        try
                        {
                            if (controller.Status != ServiceControllerStatus.StopPending)
                                controller.Stop();
                            // Waits up to five minutes; a timeout throws
                            // System.ServiceProcess.TimeoutException, which the catch below
                            // doesn't handle.
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(5));

                            if (controller.Status == ServiceControllerStatus.Stopped)
                            {
                                LogActivity.ReportInfo($"Service {service} stopped.");
                            }
                            else
                            {
                                LogActivity.ReportError($"Could not stop service {service}. Service will be terminated.");
                                Utils.KillService(service);
                            }

                            break;
                        }
                        catch (InvalidOperationException ioex)
                        {
                            retryCount--;
                            if (retryCount != 0)
                            {
                                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, $"Failure stopping service: {service}. Trying again in 20 seconds....", ioex);
                                Thread.Sleep(DefaultRetrySleepTimeout);
                            }
                            else
                            {
                                LogActivity.ReportWarning($"Service {service} will be terminated.");
                                if (!Utils.KillService(service))
                                    throw;
                            }
                        }
                    }
                    else
                    {
                        LogActivity.ReportWarning($"Service {service} returned CanStop = false.");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Follows StopService but has no kill fallback. After the last InvalidOperationException
        /// the loop ends, the failure is logged as an error, and nothing is thrown.
        /// </summary>
        private static void StartService(string service, int retryCount)
        {
            while (retryCount > 0)
            {
                using (var controller = new ServiceController(service))
                {
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        LogActivity.ReportInfo($"Service {service} already running.");
                        break;
                    }

                    try
                    {
                        // A service already starting isn't sent Start again; the code just waits
                        // for it to reach Running.
                        if (controller.Status != ServiceControllerStatus.StartPending)
                            controller.Start();

                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(5));

                        if (controller.Status == ServiceControllerStatus.Running)
                        {
                            LogActivity.ReportInfo($"Service {service} started.");
                        }
                        else
                        {
                            LogActivity.ReportError($"Could not start service {service}.");
                        }

                        break;
                    }
                    catch (InvalidOperationException ioex)
                    {
                        retryCount--;
                        LogActivity.ReportException(
                            retryCount != 0 ? LogActivity.SEVERITY_WARNING : LogActivity.SEVERITY_ERROR,
                            retryCount != 0
                                ? $"Failure starting service: {service}. Trying again in 20 seconds...."
                                : $"Could not start service {service}. Continuing...",
                            ioex);

                        if(retryCount != 0)
                            Thread.Sleep(DefaultRetrySleepTimeout);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing. For example, an AeXSvc start failure outside
        /// uninstall, raised as ApplicationException by StartServices, ends here as false after
        /// StopITMSServices has already run.
        /// </summary>
        public static bool RestartITMSServices()
        {
            try
            {
                using (var progress = Progress.GetProgress(1d, null))
                {
                    progress.SetStepsCount(2);
                    StopITMSServices();
                    StartITMSServices();
                    LogActivity.ReportInfo("Restarting NS services complete.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Services restart failed.", ex);
            }

            return false;
        }

        public static bool ServiceExists(string serviceName)
        {
            var result = false;
            if (!string.IsNullOrEmpty(serviceName))
            {
                try
                {
                    // Enumerates all installed services and compares names case-insensitively, so
                    // "aexsvc" matches AeXSvc. Null or empty names and enumeration errors give
                    // false.
                    result = ServiceController.GetServices().FirstOrDefault(s => serviceName.Equals(s.ServiceName, StringComparison.CurrentCultureIgnoreCase)) != null;
                }
                catch (Exception ex)
                {
                    LogActivity.ReportException("Failed check IsServiceExist", ex);
                }
            }

            return result;
        }

        public static bool ServiceExists(Service service)
        {
            string serviceName;
            // Only single-service flags are keys in the name table, so a combined value such as
            // CoreServices or All finds no name and returns false.
            return _serviceNames.TryGetValue(service, out serviceName) && ServiceExists(serviceName);
        }

        /// <summary>
        /// ConfigurationServicesTask calls this; failures are logged here rather than passed to the
        /// caller.
        /// </summary>
        public static void StartConfigurationServices(Service service = Service.ConfigurationServices)
        {
            try
            {
                StartServices(service);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Start configuration services failed.", ex);
            }
        }

        public static void StopConfigurationServices(Service service = Service.ConfigurationServices)
        {
            try
            {
                StopServices(service);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Stop configuration services failed.", ex);
            }
        }

        /// <summary>
        /// Each service owns one bit so sets can be combined with |; for example CoreServerServices
        /// is 4 | 8 | 16 = 28. All is Int32.MaxValue, every bit but the sign bit, so it overlaps
        /// every defined service.
        /// </summary>
        [Flags]
        public enum Service
        {
            AeXIRMSvc = 1,
            AeXNSClient = 1 << 1,
            BrarezaReceiverService = 1 << 2,
            BrarezaClientMsgDispatcher = 1 << 3,
            AeXSvc = 1 << 4,
            BrarezaAgentProvider = 1 << 5,
            BrarezaServiceHoster = 1 << 6,
            AMTRedirectionService = 1 << 7,
            AtrsHost = 1 << 8,
            ctdataloader = 1 << 9,
            SWFSVR = 1 << 10,
            EventEngine = 1 << 11,
            EventReceiver = 1 << 12,
            W3SVC = 1 << 13,
            MetricProvider = 1 << 14,
            UHS = 1 << 15,
            BrarezaSupportService = 1 << 16,
            WorkflowLogicBaseTaskTray = 1 << 17,

            CoreServices = AeXNSClient | BrarezaReceiverService | BrarezaClientMsgDispatcher | AeXSvc | BrarezaSupportService,
            CoreServerServices = BrarezaReceiverService | BrarezaClientMsgDispatcher | AeXSvc,
            ConfigurationServices = AeXSvc | W3SVC,
            
            All = Int32.MaxValue
        }

        /// <summary>
        /// Maps each single flag to the name used with ServiceController or process lookup. Every
        /// name matches its enum member except the task tray entry.
        /// </summary>
        private static readonly IReadOnlyDictionary<Service, string> _serviceNames = new ReadOnlyDictionary<Service, string>(new Dictionary<Service, string>
        {
            {Service.AeXIRMSvc, "AeXIRMSvc"},
            {Service.AeXNSClient, "AeXNSClient"},
            {Service.BrarezaReceiverService, "BrarezaReceiverService"},
            {Service.BrarezaClientMsgDispatcher, "BrarezaClientMsgDispatcher"},
            {Service.AeXSvc, "AeXSvc"},
            {Service.BrarezaAgentProvider, "BrarezaAgentProvider"},
            {Service.BrarezaServiceHoster, "BrarezaServiceHoster"},
            {Service.AMTRedirectionService, "AMTRedirectionService"},
            {Service.AtrsHost, "AtrsHost"},
            {Service.ctdataloader, "ctdataloader"},
            {Service.SWFSVR, "SWFSVR"},
            {Service.EventEngine, "EventEngine"},
            {Service.EventReceiver, "EventReceiver"},
            {Service.W3SVC, "W3SVC"},
            {Service.MetricProvider, "MetricProvider"},
            {Service.UHS, "UHS"},
            {Service.BrarezaSupportService, "BrarezaSupportService"},
            {Service.WorkflowLogicBaseTaskTray, "LogicBase.Local.TaskTray"}
        }); 

        /// <summary>
        /// Start order, which GetStartServices keeps whatever order the flags were combined in. The
        /// task tray entry is absent, so no start call covers it.
        /// </summary>
        private static readonly Service[] _startFlow = new[]
        {
            Service.AeXIRMSvc,
            Service.AeXNSClient,
            Service.BrarezaReceiverService,
            Service.BrarezaClientMsgDispatcher,
            Service.AeXSvc,
            Service.BrarezaAgentProvider,
            Service.BrarezaServiceHoster,
            Service.AMTRedirectionService,
            Service.AtrsHost,
            Service.ctdataloader,
            Service.SWFSVR,
            Service.EventEngine,
            Service.EventReceiver,
            Service.W3SVC,
            Service.MetricProvider,
            Service.UHS,
            Service.BrarezaSupportService
        };

        /// <summary>
        /// Stop order. It begins with BrarezaSupportService, which comes last when starting, and
        /// adds WorkflowLogicBaseTaskTray, which has no matching service and so is killed as a
        /// process.
        /// </summary>
        private static readonly Service[] _stopFlow = new[]
        {
            Service.BrarezaSupportService,
            Service.AeXIRMSvc,
            Service.AeXNSClient,
            Service.BrarezaReceiverService,
            Service.BrarezaClientMsgDispatcher,
            Service.AeXSvc,
            Service.BrarezaAgentProvider,
            Service.BrarezaServiceHoster,
            Service.AMTRedirectionService,
            Service.AtrsHost,
            Service.ctdataloader,
            Service.SWFSVR,
            Service.EventEngine,
            Service.EventReceiver,
            Service.W3SVC,
            Service.MetricProvider,
            Service.UHS,
            Service.WorkflowLogicBaseTaskTray
        };

        private static IEnumerable<string> GetStartServices(Service service)
        {
            // Keeps the flow entries whose bit is in the requested set. Example: CoreServices
            // yields AeXNSClient, BrarezaReceiverService, BrarezaClientMsgDispatcher, AeXSvc,
            // BrarezaSupportService, while the stop query puts BrarezaSupportService first.
            return (from cs in _startFlow
                where (cs & service) != 0
                select _serviceNames[cs]);
        }

        private static IEnumerable<string> GetStopServices(Service service)
        {
            return (from cs in _stopFlow
                where (cs & service) != 0
                select _serviceNames[cs]);            
        }

        /// <summary>
        /// Takes one service flag. Combined flags have no name and give false, and any error
        /// reading the status, such as the service not being installed, is swallowed as false.
        /// </summary>
        public static bool IsServiceRunning(Service service)
        {
            string serviceName;
            if (!_serviceNames.TryGetValue(service, out serviceName))
                return false;

            try
            {
                using (var scm = new ServiceController(serviceName))
                {
                    return scm.Status == ServiceControllerStatus.Running;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
