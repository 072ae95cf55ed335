/*
 * Drives an installer wizard. For the chosen mode it walks a fixed, ordered list of step types,
 * creating each step on first use and running it as the caller moves Next or Back. WizardManager
 * keeps one WizardSequence per mode, all built in the constructor, and a stack of the steps
 * entered so far, whose depth doubles as the index of the next step to fetch. Navigate is the
 * single entry point: it records the navigation task state and turns Cancel, Close, Shutdown, a
 * finished sequence or any exception into one of three request events for the host. Status events
 * raised by steps are relayed through their sequence to WizardStatusEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alvovio.Installation.WizardSteps.Process;
using Alvovio.Installation.WizardSteps.UIProcess;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.UI;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Context.WizardProcess
{
    /// <summary>
    /// Owns navigation for one wizard run. Sequences are fixed after construction, while the step
    /// stack grows and shrinks as Navigate handles Next and Back.
    /// </summary>
    [Serializable]
    public sealed class WizardManager : ManagerBase<WizardManagerTask>
    {
        #region Private Members
        /// <summary>
        /// One sequence per mode, filled only by RegisterBaseSequence and RegisterForkedSequence.
        /// Registering a mode twice throws, so each key maps to exactly one sequence.
        /// </summary>
        private Dictionary<WizardMode, WizardSequence> _sequences = new Dictionary<WizardMode, WizardSequence>();
        /// <summary>
        /// Backing field for CurrentWizardMode. Writes go through the property so that every change
        /// is also persisted to the registry setting and logged.
        /// </summary>
        private WizardMode _wizardmode;
        /// <summary>
        /// When true, steps that implement IWizardUIStep are skipped. The chained constructor sets
        /// it only after RegisterSequences has run, so it is still false during registration.
        /// </summary>
        private bool _nonUImode = false;
        /// <summary>
        /// Handed to each UI step just before it runs. Nothing in this class assigns it, so the
        /// host must set WizardForm first or UI steps receive null.
        /// </summary>
        private WizardForm _form;
        /// <summary>
        /// Steps entered so far, with the current step on top. Its Count is both CurrentStep and
        /// the index of the next step GetStep returns.
        /// </summary>
        private Stack<IWizardStep> _currentsteps = new Stack<IWizardStep>();
        #endregion

        #region Constructor
        /// <summary>
        /// Assigns the mode through the property, which writes the registry setting and logs the
        /// change from the default enum value, then builds every sequence. A duplicate or malformed
        /// registration throws from here.
        /// </summary>
        public WizardManager(SimWizardContext context, WizardMode mode)
            : base(context)
        {
            CurrentWizardMode = mode;
            RegisterSequences();
        }

        /// <summary>
        /// Runs the other constructor first, so sequences are registered before the non-interactive
        /// flag takes effect.
        /// </summary>
        public WizardManager(SimWizardContext context, WizardMode mode, bool nonInteractiveMode)
            : this(context, mode)
        {
            _nonUImode = nonInteractiveMode;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Changing the mode does not reset the step stack. A later Next indexes the new mode's
        /// sequence with the old stack depth.
        /// </summary>
        public WizardMode CurrentWizardMode
        {
            get
            {
                return _wizardmode;
            }
            set
            {
                WizardMode oldMode = _wizardmode;
                _wizardmode = value;
                // Persisted as the enum's integer value.
                SimRegistry.SetSimSetting(SimSetting.WizardMode, (int)_wizardmode);
                LogActivity.ReportInfo(String.Format("Wizard Mode changed/set from mode '{0}' to mode '{1}'", oldMode, _wizardmode.ToString()));
            }
        }

        /// <summary>
        /// One-based position of the current step, or 0 before BeginWizardProcess. For example,
        /// three Next actions followed by one Back leave it at 2.
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return _currentsteps.Count;
            }
        }

        /// <summary>
        /// Falls back to the stack depth when the current mode has no registered sequence, so a
        /// progress display reads as complete rather than failing.
        /// </summary>
        public int TotalSteps
        {
            get
            {
                if (!Sequences.ContainsKey(CurrentWizardMode))
                {
                    return _currentsteps.Count;
                }
                return Sequences[CurrentWizardMode].TotalSteps;
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Handles one navigation request and runs the chosen step synchronously, so the whole
        /// step's work happens inside this call. Any exception, whether from GetStep, a step's
        /// ExecuteStep or a nested Navigate, is logged and turned into a fatal close.
        /// </summary>
        public void Navigate(object sender, WizardStepEventArgs e)
        {
            LogActivity.ReportInfo(sender.GetType().Name + " navigating to " + e.Action);
            // Only 1 attempt to navigate should succeed at a time..
            SetTaskState(WizardManagerTask.ManageWizardNavigation, ManagerTaskState.Running);

            try
            {
                WizardStepAction d = e.Action;
                switch (d)
                {
                    case WizardStepAction.Back:
                        IWizardStep previousStep = null;
                        if (_currentsteps.Count > 1)
                        {
                            // Back pops the current step and re-runs the one now on top without
                            // pushing it again, so the stack depth stays equal to the index of the
                            // next step to fetch. With only one step on the stack, Back does
                            // nothing and the wizard stays on the first step.
                            _currentsteps.Pop();
                            previousStep = _currentsteps.Peek();
                            ExecuteWizardStep(previousStep, e.Action);
                        }
                        break;
                    // The next step's index is the current stack depth. With three steps on the
                    // stack, GetStep(3) returns the fourth step, which is pushed before it runs so
                    // CurrentStep already counts it.
                    case WizardStepAction.Next:
                        IWizardStep nextStep = null;
                        // A mode with no registered sequence cannot advance, so the wizard is
                        // closed as failed.
                        if (!Sequences.ContainsKey(CurrentWizardMode))
                        {
                            FireFatalWizardClose();
                        }
                        else
                        {
                            WizardSequence sequence = Sequences[CurrentWizardMode];
                            // Past the last step, Next in UI mode does nothing. The wizard stays
                            // on its final step until a Close, Cancel or Shutdown action arrives.
                            if (_currentsteps.Count < sequence.TotalSteps)
                            {
                                nextStep = sequence.GetStep(_currentsteps.Count);
                                _currentsteps.Push(nextStep);
                                ExecuteWizardStep(nextStep, e.Action);
                            }
                            else
                            {
                                // In non-interactive mode there is no user to press Close, so
                                // running off the end counts as successful completion.
                                if (_nonUImode)
                                {
                                    FireExpectedWizardClose();
                                }
                            }
                        }
                        break;
                    case WizardStepAction.Cancel:
                        FireWizardCancel();
                        break;
                    case WizardStepAction.Close:
                        FireExpectedWizardClose();
                        break;
                    // The reason comes from the event args and is Failure unless the args were
                    // built with WizardStepEventArgs.Shutdown(reason).
                    case WizardStepAction.Shutdown:
                        FireAppShutdown(e.ShutdownReason);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred in WizardManager.Navigate", ex);
                FireFatalWizardClose();
            }
        }

        /// <summary>
        /// Starts the wizard only when no step has been entered yet, so a second call does nothing.
        /// </summary>
        public void BeginWizardProcess()
        {
            if (_currentsteps.Count == 0)
            {
                Navigate(this, WizardStepEventArgs.Next);
            }
        }

        public event EventHandler<WizardStepStatusEventArgs> WizardStatusEvent;

        public Func<bool> HandleCancelRequest { get; set; }
        #endregion

        #region Private Members
        /// <summary>
        /// Prepares and runs one step. It gives the step a reference to this manager and, for UI
        /// steps, the current form. In non-interactive mode a UI step is skipped by re-entering
        /// Navigate in the same direction.
        /// </summary>
        private void ExecuteWizardStep(IWizardStep s, WizardStepAction dir)
        {
            LogActivity.ReportInfo(String.Format("Wizard (in mode '{0}') navigating {1} to step '{2}'", _wizardmode.ToString(), dir.ToString(), s.GetType().Name.ToString()));
            s.Manager = this;
            // check to see if we have a graphic interface..
            bool HasUIInterface = false;
            // GetInterfaces also returns interfaces inherited from base classes or other
            // interfaces, so a step that gets IWizardUIStep indirectly is still treated as a UI
            // step.
            foreach (Type IntType in s.GetType().GetInterfaces())
            {
                if (IntType == typeof(IWizardUIStep))
                {
                    ((IWizardUIStep)s).Form = this.WizardForm;
                    HasUIInterface = true;
                    break;
                }
            }
            // if we are in non-gui mode, attempt to only run non-gui steps
            if (_nonUImode)
            {
                if (HasUIInterface)
                {
                    LogActivity.ReportInfo("Wizard skipping UI step " + s.GetType().Name);
                    // The skip recurses. Going Next, the skipped step stays on the stack and the
                    // following step is pushed. Going Back, it is popped too. Take A (non-UI), B
                    // (UI), C (non-UI): Next from A pushes B, skips it, then pushes and runs C,
                    // leaving a stack depth of 3. If Back reaches a UI step that is the only one
                    // on the stack, the nested Back does nothing and no step runs.
                    Navigate(this, new WizardStepEventArgs(dir));
                }
                else
                {
                    // Non-interactive runs report progress on the console as well as through the
                    // log.
                    Console.WriteLine(string.Format("Wizard mode: {0} - Executing step {1}", CurrentWizardMode.ToString(), s.GetType().Name));
                    s.ExecuteStep(new WizardStepEventArgs(dir));
                }
            }
            else
            {
                // in full gui mode, execute whatever steps we have..
                s.ExecuteStep(new WizardStepEventArgs(dir));
            }
        }

        /// <summary>
        /// Raises the same close event as a normal finish with identical empty arguments. Only the
        /// CompletedFailed task state set first tells handlers the close was unexpected.
        /// </summary>
        private void FireFatalWizardClose()
        {
            LogActivity.ReportInfo(String.Format("Wizard (in mode '{0}') unexpectedly closed", _wizardmode.ToString()));
            SetTaskState(WizardManagerTask.ManageWizardNavigation, ManagerTaskState.CompletedFailed);
            if (WizardRequestCloseEvent != null)
            {
                WizardRequestCloseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Cancellation is recorded as a successful completion of the navigation task. Handlers
        /// learn it was a cancel from the event they receive.
        /// </summary>
        private void FireWizardCancel()
        {
            LogActivity.ReportInfo(String.Format("Wizard (in mode '{0}') cancelled", _wizardmode.ToString()));
            SetTaskState(WizardManagerTask.ManageWizardNavigation, ManagerTaskState.CompletedSuccess);
            if (WizardRequestCancelEvent != null)
            {
                WizardRequestCancelEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Used both for an explicit Close and for running past the last step in non-interactive
        /// mode.
        /// </summary>
        private void FireExpectedWizardClose()
        {
            LogActivity.ReportInfo(String.Format("Wizard (in mode '{0}') complete", _wizardmode.ToString()));
            SetTaskState(WizardManagerTask.ManageWizardNavigation, ManagerTaskState.CompletedSuccess);
            if (WizardRequestCloseEvent != null)
            {
                WizardRequestCloseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The state is set before raising the event, so handlers already see the navigation task
        /// as finished.
        /// </summary>
        private void FireAppShutdown(ApplicationReturnReason reason)
        {
            LogActivity.ReportInfo(String.Format("Wizard (in mode '{0}') shutting down application", _wizardmode.ToString()));
            SetTaskState(WizardManagerTask.ManageWizardNavigation, ManagerTaskState.CompletedSuccess);
            if (WizardRequestShutdownEvent != null)
            {
                WizardRequestShutdownEvent(this, new ShutdownEventArgs(reason));
            }
        }

        /// <summary>
        /// Raised only through the Fire methods above, each after the navigation task state has
        /// been updated.
        /// </summary>
        public event EventHandler<EventArgs> WizardRequestCancelEvent;
        public event EventHandler<EventArgs> WizardRequestCloseEvent;
        public event EventHandler<ShutdownEventArgs> WizardRequestShutdownEvent;

        /// <summary>
        /// Subscribed to every sequence at registration. It passes the original sender through, so
        /// subscribers see the step that raised the status, not the sequence.
        /// </summary>
        private void step_WizardStepStatusEvent(object sender, WizardStepStatusEventArgs e)
        {
            if(WizardStatusEvent != null)
            {
                WizardStatusEvent(sender, e);
            }
        }
        #endregion

        #region Sequence Definitions
        /// <summary>
        /// A running download always allows cancel. Otherwise the top step's WizardStepAttribute
        /// decides, and a step without the attribute is cancellable. At least one step must be on
        /// the stack, because Stack.Peek throws InvalidOperationException when it is empty.
        /// </summary>
        public bool CurrentStepCancellable
        {
            get
            {
                // Return true if we're in the middle of a download; it's safe to cancel
                if (SimWizardContext.Current.DownloadManager.State(DownloadManagerTask.DownloadAndValidateFiles) == ManagerTaskState.Running)
                {
                    return true;
                }

                // Otherwise, check the WizardStepAttribute
                object[] cs = _currentsteps.Peek().GetType().GetCustomAttributes(typeof(WizardStepAttribute), false);
                if (cs.Length > 0)
                {
                    // Only the first attribute found is consulted. The lookup passes false, so
                    // attributes on base classes are not considered.
                    if (!((WizardStepAttribute) cs[0]).AllowCancel)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
        }

        private Dictionary<WizardMode, WizardSequence> Sequences
        {
            get
            {
                return _sequences;
            }
        }

        /// <summary>
        /// Read-only after construction. Only the three-argument constructor can set it.
        /// </summary>
        public bool NonUImode
        {
            get
            {
                return _nonUImode;
            }
        }

        public WizardForm WizardForm
        {
            get
            {
                return _form;
            }
            set
            {
                _form = value;
            }
        }

        /// <summary>
        /// Creates a sequence straight from the given step types and stores it under the mode. The
        /// relay handler is attached before the duplicate check, so a rejected sequence is simply
        /// discarded when the exception propagates.
        /// </summary>
        private WizardSequence RegisterBaseSequence(WizardMode mode, Type[] steps)
        {
            WizardSequence sequence = new WizardSequence(steps);
            sequence.WizardStepStatusEvent += new EventHandler<WizardStepStatusEventArgs>(step_WizardStepStatusEvent);
            if (!_sequences.ContainsKey(mode))
            {
                _sequences.Add(mode, sequence);
            }
            else
            {
                throw new ArgumentException("A sequence for mode '" + mode.ToString() + "' has already been registered");
            }
            return sequence;
        }

        /// <summary>
        /// Same as RegisterBaseSequence, but the steps are the base sequence's up to and including
        /// transitionalStep, followed by newPath. The new sequence creates its own step instances,
        /// so no step object is shared with the base mode.
        /// </summary>
        private WizardSequence RegisterForkedSequence(WizardMode mode, WizardSequence baseSequence, Type transitionalStep, Type[] newPath)
        {
            WizardSequence sequence = new WizardSequence(baseSequence, transitionalStep, newPath);
            sequence.WizardStepStatusEvent += new EventHandler<WizardStepStatusEventArgs>(step_WizardStepStatusEvent);
            if (!_sequences.ContainsKey(mode))
            {
                _sequences.Add(mode, sequence);
            }
            else
            {
                throw new ArgumentException("A sequence for mode '" + mode.ToString() + "' has already been registered");
            }
            return sequence;
        }

        /// <summary>
        /// Builds every mode's sequence. The base Install, CriticalUpdate and Update sequences are
        /// kept in locals so forked modes can reuse their opening steps. Each forked sequence must
        /// be registered after its base.
        /// </summary>
        private void RegisterSequences()
        {
            // Many modes share this base install path..
            // Need to do it and save a reference..
            WizardSequence BaseInstallMode = RegisterBaseSequence(WizardMode.Install, new Type[] 
            {   
                typeof(CheckForPlatformInstall),
                typeof(ShowInstallNewProductsView),
                typeof(ShowInstallOptionsView),
                typeof(ShowInstallLocationView),
                typeof(PerformRemoveSupersededComponents),
                typeof(ShowEulaAcceptView),
                typeof(CheckForSIMUpgrade),
                typeof(CheckForMajorUpgrade),
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles),                
                typeof(ShowAnalysisServerConfigurationView),
                typeof(ShowReportServerConfigurationView),
                typeof(SaveITAConfigParameters),
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformBuildMigrationPackage),
                typeof(PerformRemoveLegacyPackageVirtualDirectories),
                typeof(PerformInstallAndConfig),
                typeof(ShowBackupSelectionView),
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            RegisterBaseSequence(WizardMode.CreateInstallList, new Type[]
            {
                typeof(CheckForPlatformInstall),
                typeof(ShowInstallNewProductsView),
                typeof(ShowInstallOptionsView),
                typeof(PerformRemoveSupersededComponents),
                typeof(ShowSummaryView),
                typeof(PerformCreateInstallList),
                typeof(ShowFinishedView)
            });

            // Keeps Install's first 10 steps, ending at ShowInstallReadinessCheckView, then
            // appends 17 new steps, for 27 in total.
            RegisterForkedSequence(WizardMode.PlatformInstall, BaseInstallMode, typeof(ShowInstallReadinessCheckView), new Type[] 
            {                
                typeof(PerformNSWebSiteSetting),
                typeof(ShowNSApplicationIdentityView),
                typeof(ShowDBSettingsView),                
                typeof(ShowDRLicensingView),
                typeof(BeginDownloadFiles),
                typeof(ShowKMSKeyRestore),
                typeof(SaveNsConfigParams),
                typeof(ShowAnalysisServerConfigurationView),
                typeof(ShowReportServerConfigurationView),
                typeof(SaveITAConfigParameters),
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformBuildMigrationPackage),
                typeof(PerformInstallAndConfig),
                typeof(ShowBackupSelectionView),
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            RegisterBaseSequence(WizardMode.InstallOptions, new Type[]
            {
                typeof(ShowInstallOptionsView),
                typeof(PerformRemoveSupersededComponents),
                typeof(ShowEulaAcceptView),
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles),                
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformBuildMigrationPackage),
                typeof(PerformInstallAndConfig),
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            // Keeps Install's first 7 steps, ending at CheckForSIMUpgrade, then appends 4 new
            // steps, for 11 in total.
            RegisterForkedSequence(WizardMode.UpgradeSIM, BaseInstallMode, typeof(CheckForSIMUpgrade), new Type[] 
            {                
                typeof(BeginDownloadFiles), 
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformUpgradeSIM)
            });

            RegisterBaseSequence(WizardMode.Uninstall, new Type[] 
            {
                typeof(ShowProductSelectionView),   
                typeof(ShowSummaryView), 
                typeof(ShowBillboardView),        
                typeof(WizardSteps.Process.PerformUninstall), 
                typeof(ShowFinishedView) 
            });

            RegisterBaseSequence(WizardMode.UninstallAll, new Type[]
            {
                typeof(ShowBillboardView), 
                typeof(PerformUninstallAll), 
                typeof(ShowFinishedView)
            });

            // Critical Update modes
            WizardSequence BaseCriticalUpdate = RegisterBaseSequence(WizardMode.CriticalUpdate, new Type[]
            {
                typeof(PrepareCriticalUpdate), 
                typeof(ShowEulaAcceptView),
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles), 
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),                                
                typeof(WizardSteps.Process.PerformUninstall),
                typeof(PerformInstallAndConfig), 
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            RegisterBaseSequence(WizardMode.CriticalUpdateUninstall, new Type[]
            {
                typeof(PrepareCriticalUpdate),
                typeof(ShowBillboardView),                                
                typeof(WizardSteps.Process.PerformUninstall),
                typeof(ShowFinishedView)
            });

            // Keeps only PrepareCriticalUpdate, the first step of the critical update sequence,
            // then appends 7 steps, for 8 in total.
            RegisterForkedSequence(WizardMode.CriticalSIMUpdate, BaseCriticalUpdate, typeof(PrepareCriticalUpdate), new Type[]
            {
                typeof(ShowEulaAcceptView),
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles), 
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),                                
                typeof(PerformUpgradeSIM)
            });

            RegisterBaseSequence(WizardMode.CreatePackage, new Type[] 
            {                
                typeof(ShowCreateInstallPackageView),
                typeof(ShowInstallOptionsView), 
                typeof(CheckForIncludedSIM),
                typeof(ShowEulaAcceptView),                
                typeof(BeginDownloadFiles), 
                typeof(ShowLicensingView),
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformBuildInstallPackage), 
                typeof(ShowFinishedView)
            });

            // Kept in a local like the other base sequences. No forked sequence here uses it.
            WizardSequence BaseUpdateMode = RegisterBaseSequence(WizardMode.Update, new Type[]
            {
                typeof(ShowUpdateView),
                typeof(PerformRemoveSupersededComponents),
                typeof(ShowEulaAcceptView),
                typeof(CheckForSIMUpgrade), 
                typeof(ShowUpgradeLicensingView), 
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles),                
                typeof(ShowAnalysisServerConfigurationView),
                typeof(ShowReportServerConfigurationView),
                typeof(SaveITAConfigParameters),
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformBuildMigrationPackage),
                typeof(PerformRemoveLegacyPackageVirtualDirectories),
                typeof(WizardSteps.Process.PerformUninstall),
                typeof(PerformInstallAndConfig),
                typeof(ShowBackupSelectionView),
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            RegisterBaseSequence(WizardMode.HotFixes, new Type[]
            {
                typeof(ShowHotFixesView),
                typeof(PerformRemoveSupersededComponents),
                typeof(ShowEulaAcceptView),
                typeof(CheckForSIMUpgrade), 
                typeof(PerformInstallReadinessChecks),
                typeof(ShowInstallReadinessCheckView),
                typeof(BeginDownloadFiles),                
                typeof(ShowSummaryView),  
                typeof(ShowBillboardView),      
                typeof(PerformBuildMigrationPackage),
                typeof(PerformInstallAndConfig),
                typeof(ShowLicensingView),
                typeof(ShowFinishedView)
            });

            // Standalone modes
            RegisterBaseSequence(WizardMode.UpdateLicenses, new Type[] 
            {
                typeof(ShowUpdateLicensesView)
            });

            // A single-step mode: TotalSteps is 1, so after the first Next only Close, Cancel or
            // Shutdown can end it in UI mode.
            RegisterBaseSequence(WizardMode.KMSKeyBackup, new Type[]
            {
                typeof(ShowBackupSelectionView)
            });

            RegisterBaseSequence(WizardMode.ReconfigureDatabase, new Type[] 
            {
                typeof(ShowConfigSelectionView),
                typeof(ShowNSApplicationIdentityView),
                typeof(ShowDBSettingsView),
                typeof(ShowBackupSelectionView),
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(SaveNsConfigParams),
                typeof(PerformDatabaseReConfiguration),
                typeof(ShowFinishedView)
            });

            RegisterBaseSequence(WizardMode.RepairITMS, new Type[]
            {
                typeof(ShowRepairSelectionView),
                typeof(ShowProductSelectionView),
                typeof(ShowDBSettingsView),
                typeof(ShowBackupSelectionView),                
                typeof(BeginDownloadFiles),                
                typeof(ShowSummaryView),
                typeof(ShowBillboardView),
                typeof(PerformRepairAndReConfiguration),
                typeof(ShowFinishedView)
            });
        }
        #endregion

    }
    #region Wizard Sequence
    /// <summary>
    /// An ordered list of step types for one mode. Each step is created lazily on first request and
    /// then cached, so returning with Back re-runs the same object with whatever state it kept.
    /// </summary>
    public class WizardSequence
    {
        private Type[] _steps;
        /// <summary>
        /// Allocated on the first GetStep call with one slot per step type. A slot stays null until
        /// that index is requested.
        /// </summary>
        private IWizardStep[] _stepInstances;

        /// <summary>
        /// Stores the array reference as given, so later changes to the caller's array would change
        /// this sequence.
        /// </summary>
        public WizardSequence(Type[] steps)
        {
            _steps = steps;
        }

        public event EventHandler<WizardStepStatusEventArgs> WizardStepStatusEvent;

        /// <summary>
        /// Shares the base's type array but not its cached instances or its event subscribers.
        /// </summary>
        public WizardSequence(WizardSequence baseSequence)
        {
            _steps = baseSequence._steps;
        }

        public WizardSequence(WizardSequence baseSequence, Type transitionalStep, Type[] newPath)
        {
            _steps = MergeSteps(baseSequence, transitionalStep, newPath);
        }


        /// <summary>
        /// Copies base steps up to and including the first match of transitionalStep, then appends
        /// newPath. For base [A, B, C, D] with transitional B and new path [X, Y], the result is
        /// [A, B, X, Y]. Steps after the match in the base are dropped.
        /// </summary>
        private Type[] MergeSteps(WizardSequence baseSequence, Type transitionalStep, Type[] newPath)
        {
            List<Type> steps = new List<Type>();
            bool foundStep = false;

            foreach (Type type in baseSequence._steps)
            {
                // Only the first occurrence counts. Later duplicates of the transitional type in
                // the base are never reached.
                if (type == transitionalStep)
                {
                    steps.Add(type);
                    foundStep = true;
                    break;
                }
                else
                {
                    steps.Add(type);
                }
            }

            // A transitional step absent from the base would otherwise copy the whole base and
            // append newPath silently, so it is rejected instead.
            if (!foundStep)
            {
                throw new Exception(String.Format("Could not create a merged WizardSequence with the given base sequence. You must specify a base sequence that contains the transitional step '{0}'", transitionalStep));
            }

            foreach (Type type in newPath)
            {
                steps.Add(type);
            }

            return steps.ToArray();
        }       

        public int TotalSteps
        {
            get
            {
                return _steps.Length;
            }
        }

        /// <summary>
        /// Returns the cached step at index, creating it on first use with the type's public
        /// parameterless constructor. An index outside 0 to TotalSteps minus 1 throws, as does a
        /// type that does not implement IWizardStep.
        /// </summary>
        public IWizardStep GetStep(int index)
        {
            if (_stepInstances == null)
            {
                _stepInstances = new WizardStep[_steps.Length];
            }

            if (index >= 0 && index < _steps.Length)
            {
                if (_stepInstances[index] == null)
                {
                    // The check runs only when the slot is empty, so each type is validated at
                    // most once per sequence.
                    Type[] interfaces = _steps[index].GetInterfaces();
                    bool ValidType = false;
                    foreach (Type t in interfaces)
                    {
                        if (t == typeof(IWizardStep))
                        {
                            ValidType = true;
                            break;
                        }
                    }

                    if (ValidType)
                    {
                        _stepInstances[index] = (IWizardStep)Activator.CreateInstance(_steps[index]);
                        // Each new instance is wired once to this sequence's relay, so its status
                        // events reach the manager through WizardStepStatusEvent.
                        _stepInstances[index].WizardStepStatusEvent += new EventHandler<WizardStepStatusEventArgs>(WizardSequence_WizardStepStatusEvent);
                    }
                    else
                    {
                        // This is an error because the Steps have to implement IWizardStep..
                        throw new InvalidCastException("Type specified is of type '" + _steps[index].FullName + "'; type must be of type WizardStep");
                    }
                }
                return _stepInstances[index];
            }
            else
            {
                // Navigate only calls this with the stack depth after checking it against
                // TotalSteps, so this branch guards against other callers.
                throw new IndexOutOfRangeException("The index specified for the wizard step is outside the range of defined steps for this sequence");
            }
        }

        private void WizardSequence_WizardStepStatusEvent(object sender, WizardStepStatusEventArgs e)
        {
            if (WizardStepStatusEvent != null)
            {
                WizardStepStatusEvent(sender, e);
            }
        }
    }
    #endregion

    #region WizardEvent Args

    /// <summary>
    /// Navigation args that also carry a target step. Navigate itself reads only the inherited
    /// Action.
    /// </summary>
    public class WizardNavigateStepEventArgs : WizardStepEventArgs
    {
        private WizardStep _step;

        public WizardNavigateStepEventArgs(WizardStep step, WizardStepAction action) : base(action)
        {
           _step = step; 
        }

        public WizardStep NavigateTo
        {
            get
            {
                return _step;
            }
        }
    }

    /// <summary>
    /// Carries one navigation action and, for Shutdown, the reason passed to the application. The
    /// action is fixed at construction.
    /// </summary>
    public class WizardStepEventArgs : EventArgs
    {
        private WizardStepAction _action;
        /// <summary>
        /// Stays Failure for every action except when built with Shutdown(reason).
        /// </summary>
        private ApplicationReturnReason _reason = ApplicationReturnReason.Failure;

        public WizardStepEventArgs(WizardStepAction action)
        {
            _action = action;
        }

        public ApplicationReturnReason ShutdownReason
        {
            get
            {
                return _reason;  
            }
        }

        public WizardStepAction Action
        {
            get
            {
                return _action;
            }
        }

        /// <summary>
        /// Each of these static properties returns a new instance on every access, so callers never
        /// share or alter a common args object.
        /// </summary>
        public static WizardStepEventArgs Next
        {
            get
            {
                return new WizardStepEventArgs(WizardStepAction.Next);
            }
        }

        public static WizardStepEventArgs Cancel
        {
            get
            {
                return new WizardStepEventArgs(WizardStepAction.Cancel);
            }
        }

        public static WizardStepEventArgs Back
        {
            get
            {
                return new WizardStepEventArgs(WizardStepAction.Back);
            }
        }

        public static WizardStepEventArgs Close
        {
            get
            {
                return new WizardStepEventArgs(WizardStepAction.Close);
            }
        }

        /// <summary>
        /// The object initializer can set the private field because it is written inside this
        /// class. This is the only way to give the args a reason other than Failure.
        /// </summary>
        public static WizardStepEventArgs Shutdown(ApplicationReturnReason reason)
        {
            return new WizardStepEventArgs(WizardStepAction.Shutdown){_reason = reason};            
        }
    }
    #endregion
}
