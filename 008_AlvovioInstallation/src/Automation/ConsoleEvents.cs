/*
 * Relays installer events to the console and the log through Output, so an unattended run reports
 * its progress. A caller subscribes the handlers with one AddContextEvents overload per context.
 * The application-context handlers also signal a static event that WaitForInitialization blocks
 * on. Most progress handlers share _prevStatusOutput and print a message only when it differs from
 * the last one any of them printed, so repeated progress ticks collapse into one line. Readiness
 * results and download statuses are raised to warning or error level when they are not good;
 * everything else is written as info or verbose.
 */
using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Managers;
using System.Threading;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Automation
{
    class ConsoleEvents
    {
        /// <summary>
        /// Holds the last line written by any deduplicating handler. It is shared by all of them,
        /// so only back-to-back repeats are suppressed, and a different message in between lets the
        /// repeat print again.
        /// </summary>
        private string _prevStatusOutput = string.Empty;
        /// <summary>
        /// Static, so every instance and WaitForInitialization share one signal. As a
        /// ManualResetEvent it stays set once set, so later waits return at once.
        /// </summary>
        static ManualResetEvent _initializedEvent = new ManualResetEvent(false);

        #region Context Events
        /// <summary>
        /// Handlers are added with +=, so calling this twice on one context attaches each handler
        /// twice.
        /// </summary>
        public void AddContextEvents(SimApplicationContext context)
        {
            context.Initialized += new EventHandler(AppContext_Initialized);
            context.InitializationFailure += new EventHandler(AppContext_InitializationFailure);
            context.UserPromptResultEvent += new EventHandler<PromptEventArgs>(AppContext_UserPromptResultEvent);
            context.FreeContextEvent += new EventHandler<EventArgs> (AppContext_FreeContextEvent);
        }

        /// <summary>
        /// Every manager property is dereferenced here, so each must be non-null when this runs, or
        /// a NullReferenceException is thrown partway through subscribing.
        /// </summary>
        public void AddContextEvents(SimWizardContext context)
        {
            context.PackageBuildManager.PackageItemProgressEvent += new EventHandler<PackageItemProgressEventArgs>(PackageBuildManager_PackageItemProgressEvent);
            context.InstallManager.InstallProgressEvent += new EventHandler<InstallProgressEventArgs>(InstallManager_InstallProgressEvent);
            context.UninstallManager.UninstallProgressEvent += new EventHandler<UninstallProgressEventArgs>(UninstallManager_UninstallProgressEvent);
            context.ReadinessCheckManager.InstallReadinessCheckStartEvent += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_InstallReadinessCheckStartEvent);
            context.ReadinessCheckManager.InstallReadinessCheckCompleteEvent += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_InstallReadinessCheckCompleteEvent);
            context.InstallManager.ConfigureProgressEvent += new EventHandler<ConfigureProgressEventArgs>(InstallManager_ConfigureProgressEvent);
            context.DownloadManager.FileValidationCompleteEvent += new EventHandler<FileValidationCompleteEventArgs>(DownloadManager_FileValidationCompleteEvent);
            context.DownloadManager.FileDownloadStatusEvent += new EventHandler<FileDownloadStatusEventArgs>(DownloadManager_FileDownloadStatusEvent);
            context.WizardManager.WizardRequestCancelEvent += new EventHandler<EventArgs>(WizardManager_WizardRequestCancelEvent);
            context.WizardManager.WizardRequestCloseEvent += new EventHandler<EventArgs>(WizardManager_WizardRequestCloseEvent);
            context.WizardManager.WizardRequestShutdownEvent += new EventHandler<ShutdownEventArgs>(WizardManager_WizardRequestShutdownEvent);
            context.FreeContextEvent += new EventHandler<EventArgs>(WizardContext_FreeContextEvent);
        }

        /// <summary>
        /// Polls in 500 ms slices until the timeout passes, logging a waiting line before each
        /// slice, and returns on the first slice in which the event is signalled. A slice may start
        /// just before the deadline, so the wait can overrun: with timeout 1200, slices start at
        /// about 0, 500 and 1000 ms, so the call can last about 1500 ms. A timeout of zero or less
        /// skips the loop and reports failure without checking the event. Nothing is returned, so a
        /// caller cannot tell a timeout from completion except by the output.
        /// </summary>
        internal static void WaitForInitialization(int timeout)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeout);
            while (DateTime.UtcNow < until)
            {
                Output.ReportInfo("Waiting for initialization...");
                if (_initializedEvent.WaitOne(500))
                {
                    Output.ReportInfo("Waiting for initialization completed.");
                    return;
                }
            }
            Output.ReportInfo("Waiting for initialization failed.");
        }

        void AppContext_InitializationFailure(object sender, EventArgs e)
        {
            Output.ReportInfo("Application Context failed to initialize");
            // Sets the same event as the success handler, so WaitForInitialization is released on
            // failure too and does not distinguish the two outcomes.
            _initializedEvent.Set();
        }

        void AppContext_Initialized(object sender, EventArgs e)
        {
            // Resolves the loaded configuration before the event is set, so a thread released by
            // WaitForInitialization only resumes after this step has finished.
            SimConfiguration.ResolveLoadedConfiguration(SimApplicationContext.Current.Configuration);
  
            Output.ReportInfo("Application Context initialized");
            _initializedEvent.Set();
        }
 
        void AppContext_FreeContextEvent(object sender, EventArgs e)
        {
            Output.ReportInfo("Freeing Application Context");
        }

        void AppContext_UserPromptResultEvent(object sender, PromptEventArgs e)
        {
            // The default suffix assumes no one answered the prompt. It is replaced when
            // EventHandled shows that a handler supplied the result.
            string strSuffix = string.Format(" (automatically selected default result '{0}')", e.DefaultResult);
            if (e.EventHandled)
            {
                strSuffix = " (handled by user)";
            }

            // Written at verbose level, so prompt outcomes appear in dark gray on the console and
            // go to the verbose log.
            Output.ReportVerbose(string.Format("User prompt request: '{0}': Result: {1}{2}",
                            e.Dialog.Message, e.Result.ToString(), strSuffix));
        }
        #endregion

        #region Wizard Events

        void WizardContext_FreeContextEvent(object sender, EventArgs e)
        {
            Output.ReportInfo("Freeing Wizard Context");
        }

        void WizardManager_WizardRequestShutdownEvent(object sender, EventArgs e)
        {
            Output.ReportInfo("Wizard has requested a Shutdown event");
        }

        void WizardManager_WizardRequestCloseEvent(object sender, EventArgs e)
        {
            Output.ReportInfo("Wizard is requesting a Close event");
        }

        void WizardManager_WizardRequestCancelEvent(object sender, EventArgs e)
        {
            Output.ReportInfo("Wizard is requesting a Cancel event");
        }

        void ReadinessCheckManager_InstallReadinessCheckStartEvent(object sender, ProgressEventArgs e)
        {
            // Start messages are compared with the shared field, so a status text repeated back to
            // back prints once.
            if (_prevStatusOutput != e.Message)
            {
                Output.ReportInfo(e.Message);
                _prevStatusOutput = e.Message;
            }
        }

        void ReadinessCheckManager_InstallReadinessCheckCompleteEvent(object sender, ProgressEventArgs e)
        {
            // Reads the results from the current wizard context rather than from the event
            // arguments. With no current context, nothing is printed.
            if (SimWizardContext.Current != null)
            {
                foreach (AIM_InstallReadinessCheck.InstallReadinessCheckData irData in SimWizardContext.Current.ReadinessCheckManager.Results)
                {
                    string msg = string.Format("Install Readiness Check '{0}' {1}: {2}, Result '{3}'",
                        irData.Name, irData.Result, irData.ShortDisplayString, irData.Strings.Result);

                    // A FAIL result is reported as an error, WARN as a warning, and any other
                    // result as info.
                    if (irData.Result == AIM_InstallReadinessCheck.InstallReadinessCheckResult.FAIL)
                    {
                        Output.ReportError(msg);
                    }

                    else if (irData.Result == AIM_InstallReadinessCheck.InstallReadinessCheckResult.WARN)
                    {
                        Output.ReportWarning(msg);
                    }

                    else
                    {
                        Output.ReportInfo(msg);
                    }
                }
            }
        }

        void DownloadManager_FileDownloadStatusEvent(object sender, FileDownloadStatusEventArgs e)
        {
            // Source and status together form the dedup key, so the same package reported with a
            // new status prints again.
            string strOutput = string.Format("Downloaded package '{0}': Status: {1}", e.Source, e.Status.ToString());

            if (_prevStatusOutput != strOutput)
            {
                // Any status other than Success is written at error level, not only explicit
                // failures.
                if (e.Status != FileDownloadResult.Success)
                {
                    Output.ReportError(strOutput);
                }
                else
                {
                    Output.ReportInfo(strOutput);
                }
                _prevStatusOutput = strOutput;
            }
        }

        void TradeComplianceManager_DetermineLocalComponentsProgressEvent(object sender, ProgressEventArgs e)
        {
            if (_prevStatusOutput != e.Message)
            {
                Output.ReportInfo(e.Message);
                _prevStatusOutput = e.Message;
            }
        }

        void TradeComplianceManager_VerificationStartEvent(object sender, ProgressEventArgs e)
        {
            if (_prevStatusOutput != e.Message)
            {
                Output.ReportInfo(e.Message);
                _prevStatusOutput = e.Message;
            }
        }

        void DownloadManager_FileValidationCompleteEvent(object sender, FileValidationCompleteEventArgs e)
        {
            // While validation is incomplete, only a generic downloading line is printed and no
            // file details; this handler does not use the shared dedup field.
            if (e.Validated)
                Output.ReportInfo("File Download/Validation Complete");
            else
                Output.ReportInfo("Downloading files...");
        }

        void InstallManager_ConfigureProgressEvent(object sender, ConfigureProgressEventArgs e)
        {
            // For example, CurrentTask 2, TotalTasks 5 and Message "Registering" give "Configuring
            // task 2 of 5: Registering". The whole string is the dedup key.
            string strOutput =  string.Format("Configuring task {0} of {1}: {2}",
                                        e.CurrentTask, e.TotalTasks, e.Message);

            if (_prevStatusOutput != strOutput)
            {
                Output.ReportInfo(strOutput);
                _prevStatusOutput = strOutput;
            }
        }

        void InstallManager_InstallProgressEvent(object sender, InstallProgressEventArgs e)
        {
            string strOutput = string.Empty;
            // A CurrentComponent of zero prints the overall message alone, without counts.
            // Otherwise, OverallMessage "Installing" with component 2 of 4 and Message "Core"
            // gives "Installing 2 of 4 components: Core".
            if (e.CurrentComponent == 0)
            {
                strOutput = e.OverallMessage;
            }
            else
            {
                strOutput = string.Format("{0} {1} of {2} components: {3}",
                                e.OverallMessage, e.CurrentComponent, e.TotalComponents, e.Message);
            }

            if (_prevStatusOutput != strOutput)
            {
                Output.ReportInfo(strOutput);
                _prevStatusOutput = strOutput;
            }
        }

        void UninstallManager_UninstallProgressEvent(object sender, UninstallProgressEventArgs e)
        {
            // Unlike install progress there is no zero case, so a CurrentComponent of 0 prints as
            // "0 of N components".
            string strOutput = string.Format("{0} {1} of {2} components: {3}",
                e.OverallMessage, e.CurrentComponent, e.TotalComponents, e.Message);

            if (_prevStatusOutput != strOutput)
            {
                Output.ReportInfo(strOutput);
                _prevStatusOutput = strOutput;
            }
        }

        void PackageBuildManager_PackageItemProgressEvent(object sender, PackageItemProgressEventArgs e)
        {
            // Items are also labelled "components" in the output, and the formatted line is the
            // dedup key.
            string strOutput = string.Format("{0} {1} of {2} components: {3}",
                                e.OverallMessage, e.CurrentItem, e.TotalItems, e.Message);

            if (_prevStatusOutput != strOutput)
            {
                Output.ReportInfo(strOutput);
                _prevStatusOutput = strOutput;
            }
        }
        #endregion
    }
}
