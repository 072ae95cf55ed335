/*
 * Runs product uninstalls through a PerformUninstall worker, relays its progress, completion and
 * error events as this manager's own events, and records the task state. BeginPerformUninstall and
 * BeginPerformUninstallAll start a background thread using the environment culture, and that
 * thread calls PerformUninstall(bool). This stops the reflection proxy and wires the handlers. In
 * Update or CriticalUpdate mode it waits for downloads, and for uninstall-all it adds the platform
 * product. It then uninstalls everything in ComponentsToUninstallDictionary. Relay-server products
 * no longer InstalledAndConfigured are then marked not installed. Configuration changes raised by
 * the worker are applied to the current install-and-configure session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Resources;

using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.Context;
using Alvovio.Installation.Xml;

using Alvovio.Installation.Helpers;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.Managers {
    [Serializable]
    public sealed class UninstallManager : ManagerBase<UninstallManagerTask> {
        /// <summary>
        /// Replaced on each Begin call; the previous thread is not joined or tracked.
        /// </summary>
        private Thread _performUninstallThread;
        public event EventHandler<UninstallProgressEventArgs> UninstallProgressEvent;
        public event EventHandler<UninstallProgressEventArgs> UninstallCompleteEvent;
        public event EventHandler<UninstallErrorEventArgs> UninstallFailedEvent;
        /// <summary>
        /// Keyed by ProductInstallGuid. Callers fill it before starting, and a duplicate key makes
        /// Add throw ArgumentException.
        /// </summary>
        private readonly Dictionary<Guid, Product> _componentsForUninstall = new Dictionary<Guid, Product>();

        public UninstallManager(SimContext context)
            : base(context) { }

        public Dictionary<Guid, Product> ComponentsToUninstallDictionary
        {
            get { return _componentsForUninstall; }
        }

        public void BeginPerformUninstallAll() {
            // The culture is copied so formatting and resource lookups on the worker thread match
            // EnvironmentInfo.Culture.
            _performUninstallThread = new Thread(() =>
                PerformUninstall(true)) {
                    CurrentCulture = EnvironmentInfo.Culture,
                    CurrentUICulture = EnvironmentInfo.Culture
                };
            _performUninstallThread.Start();
        }

        public void BeginPerformUninstall() {
            _performUninstallThread = new Thread(() =>
                PerformUninstall(false)) {
                CurrentCulture = EnvironmentInfo.Culture,
                CurrentUICulture = EnvironmentInfo.Culture
            };
            _performUninstallThread.Start();
        }

        public void PerformUninstall(bool uninstallAll) {
            ReflectionProxy.StopServer();

            PerformUninstall pu = new PerformUninstall();
            pu.UninstallProgressEvent += performUninstall_UninstallProgressEvent;
            pu.UninstallCompleteEvent +=
                (sender, e) => {
                    // Only a partial uninstall feeds the worker's repair and reconfigure results
                    // back to the install manager before the completion event is forwarded.
                    if (!uninstallAll) {
                        PerformUninstall s = (PerformUninstall)sender;

                        Guid g;
                        // Popping empties the worker's stack, so its products are queued once; a
                        // Guid that GetProduct cannot resolve adds whatever GetProduct returns.
                        while (s.ProductsToRepairGuids.Count > 0) {
                            g = s.ProductsToRepairGuids.Pop();
                            SimWizardContext.Current.InstallManager.ComponentsToRepair.Add(
                                SimApplicationContext.Current.ProductListingManager.GetProduct(g));
                        }

                        if (SimWizardContext.Current.InstallManager.ComponentsToRepair.Count > 0) {
                            SimWizardContext.Current.InstallManager.PerformRepairAndConfig();
                        }

                        // Reconfigure products go into the same ComponentsToRepair list, and
                        // PerformReConfig runs if that list is non-empty at this point.
                        while (s.ProductsToReconfigGuids.Count > 0) {
                            Guid guid = s.ProductsToReconfigGuids.Pop();
                            SimWizardContext.Current.InstallManager.ComponentsToRepair.Add(
                                SimApplicationContext.Current.ProductListingManager.GetProduct(guid));
                        }

                        if (SimWizardContext.Current.InstallManager.ComponentsToRepair.Count > 0) {
                            SimWizardContext.Current.InstallManager.PerformReConfig();
                        }
                    }

                    // Forwarded last, so UninstallCompleteEvent subscribers run after any repair
                    // or reconfigure call has returned.
                    performUninstall_UninstallCompleteEvent(sender, e);
                };
            pu.UninstallErrorEvent += performUninstall_UninstallErrorEvent;
            pu.ModifyConfigurationEvent += performUninstall_ModifyConfigurationEvent;
            // The worker is treated as a critical update in either critical wizard mode.
            pu.IsCriticalUpdate = SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdate || SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdateUninstall;
            pu.NSRootUrl = SimWizardContext.Current.InstallManager.ConfigParams.GetNsRootUrl();

            if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.Update || 
                SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.CriticalUpdate) {
                //We should wait for download to complete 
                //before "PerformUninstall"  ends download thread and prune dependencies.
                SimWizardContext.Current.DownloadManager.WaitForDownloadToComplete();
            }

            if (uninstallAll) {
                //If we are running uninstall all.  We need to put the platform into the
                //products to uninstall list
                foreach (Product product in DependencyWalker.BuildComponentSelectionFromInstalledList(false,false)) {
                    if (product.IsPlatform) {
                        // If the platform product is already in the dictionary, this Add throws
                        // ArgumentException on the worker thread.
                        SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
                        // Stops after the first platform product, so at most one is added.
                        break;
                    }
                }
            }

            // The worker receives the dictionary's values in its enumeration order.
            pu.UninstallProduct(SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Values.ToList());

            //if a relay server doesn't have any configurations left then mark it as uninstalled
            foreach (Product product in SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values)
            {
                if (product.ProductType == ProductType.ImpacRelayServer && !product.InstalledAndConfigured)
                {
                    SimApplicationContext.Current.ProductListingManager.MarkProductAsNotInstalled(product);
                }
            }
        }

        /// <summary>
        /// This overload uninstalls packages straight from the given stack. It subscribes only the
        /// progress, completion and configuration handlers and sets no critical-update flag.
        /// </summary>
        public void PerformUninstall(Stack<Package> componentStack) {
            ReflectionProxy.StopServer();

            PerformUninstall pu = new PerformUninstall();
            pu.UninstallProgressEvent += performUninstall_UninstallProgressEvent;
            pu.UninstallCompleteEvent += performUninstall_UninstallCompleteEvent;
            pu.ModifyConfigurationEvent += performUninstall_ModifyConfigurationEvent;
            pu.NSRootUrl = SimWizardContext.Current.InstallManager.ConfigParams.GetNsRootUrl();

            pu.UninstallPackages(componentStack);
        }

        private void performUninstall_ModifyConfigurationEvent(object sender, InstallConfigurationEventArgs e) {
            // Configuration requests are ignored unless the current session is an
            // InstallAndConfigureSession.
            if (SimWizardContext.Current.InstallManager.SessionQueue.CurrentSession is
                InstallAndConfigureSession) {
                var session = (InstallAndConfigureSession)
                    SimWizardContext.Current.InstallManager.CurrentSession;

                switch (e.Action) {
                    case InstallConfigurationEventArgs.InstallConfigurationAction.Add:
                        int count = 0;
                        foreach (ConfigurationInfo info in e.Info) {
                            // Keys take the form "<guid>_<index>" in lower case, so two infos for
                            // one Guid become "…_0" and "…_1".
                            session.AddConfiguration(
                                string.Format("{0}_{1}", e.Guid, count).ToLower(), info);
                            count++;
                        }
                        break;
                    case InstallConfigurationEventArgs.InstallConfigurationAction.Remove:
                        string searchStr = e.Guid.ToString().ToLower();
                        // Every key containing the Guid text is matched, case-insensitively,
                        // through lowering. ToList copies the matches first so removing does not
                        // alter the collection being enumerated.
                        foreach (string key in
                            session.Configurations.Keys.Select((key) =>
                                key.ToLower()).Where((k) => k.Contains(searchStr)).
                                                ToList()) {
                            session.RemoveConfiguration(key);
                        }
                        break;
                    case InstallConfigurationEventArgs.InstallConfigurationAction.RemoveAll:
                        session.RemoveAllConfigurations();
                        break;
                }
            }
        }

        private void performUninstall_UninstallCompleteEvent(object sender, UninstallProgressEventArgs e) {
            // Success is recorded before subscribers are notified, so handlers already see
            // CompletedSuccess.
            SetTaskState(
                UninstallManagerTask.PerformUninstall,
                ManagerTaskState.CompletedSuccess);

            if (UninstallCompleteEvent != null) {
                UninstallCompleteEvent(sender, e);
            }
        }

        private void performUninstall_UninstallProgressEvent(object sender, UninstallProgressEventArgs e) {
            if (UninstallProgressEvent != null) {
                UninstallProgressEvent(sender, e);
            }
        }

        private void performUninstall_UninstallErrorEvent(object sender, UninstallErrorEventArgs e) {
            // Failure is recorded before UninstallFailedEvent is raised, so handlers already see
            // CompletedFailed.
            SetTaskState(
                UninstallManagerTask.PerformUninstall,
                ManagerTaskState.CompletedFailed);

            if (UninstallFailedEvent != null) {
                UninstallFailedEvent(sender, e);
            }
        }
    }
}
