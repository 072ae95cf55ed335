/*
 * Runs install work one task at a time. Sessions, each a queue of parameterless task delegates,
 * are enqueued up front. Every call to ExecuteNextTask runs the next task of the current session,
 * and moves on to the next queued session when the current one is empty. Once a task has run, the
 * queue refuses new sessions until the last session drains and InstallSessionsComplete fires.
 * Counters record totals at enqueue time for progress messages. A static dictionary, shared by all
 * instances, separately maps config file keys to product names.
 */
using System;
using System.Collections.Generic;

using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    /// <summary>
    /// This class is used to provide the interface to provider to defer installation.
    /// </summary>
    public class InstallSessionQueue
    {
        /// <summary>
        /// Shared by every instance. The first product name stored for a key is kept, and later
        /// names for the same key are ignored.
        /// </summary>
        private static Dictionary<string, string> dictInstalledProductsConfigFiles = new Dictionary<string, string>();
        private int _origQueuedSessionCount;
        private int _curInstallTask;
        /// <summary>
        /// These totals are only ever increased, never reset, so after a later round of enqueues
        /// they still include sessions and tasks from earlier runs.
        /// </summary>
        private int _origQueuedInstallTasks;

        private InstallSession _current;
        private Queue<InstallSession> _sessions = new Queue<InstallSession>();
        /// <summary>
        /// Set when a task starts and cleared only after the completion event, so it blocks Enqueue
        /// for the whole run.
        /// </summary>
        private bool _inProgress;

        public InstallSessionQueue()
        {

        }

        public static void AddEntryToConfigFilesDict(string keyConfigFile, string productName)
        {
            // A null or empty key or name is silently ignored.
            if (!string.IsNullOrEmpty(keyConfigFile) && !string.IsNullOrEmpty(productName))
            {
                if (!dictInstalledProductsConfigFiles.ContainsKey(keyConfigFile))
                {
                    dictInstalledProductsConfigFiles.Add(keyConfigFile, productName);
                }
            }
        }

        public static string GetConfigFileProductName(string keyConfigFile)
        {
            if (!string.IsNullOrEmpty(keyConfigFile))
            {
                if (dictInstalledProductsConfigFiles.ContainsKey(keyConfigFile))
                {
                    return dictInstalledProductsConfigFiles[keyConfigFile];
                }
            }
            // A missing, null or empty key all yield an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Enqueues a session for installation.
        /// </summary>
        /// <param name="session">The install session you would like to enqueue.</param>
        /// <exception cref="InstallSessionPendingException">Occurs if there is already install sessions in progress.</exception>
        public void Enqueue(InstallSession session)
        {
            if (!_inProgress)
            {
                _sessions.Enqueue(session);
                // Counts the tasks present now. Tasks added to the session's queue after
                // enqueueing still run but are not in this total, so CurrentTask can exceed
                // TotalInstallTasks.
                _origQueuedInstallTasks += session.Tasks.Count;
                _origQueuedSessionCount++;

                LogActivity.ReportInfo(string.Format("Enqueuing install session #{0} (containing {1} tasks)", _origQueuedSessionCount, session.Tasks.Count));
            }
            else
            {
                throw new InstallSessionPendingException(string.Format("There is already {0} pending install sessions in progress; Additional sessions cannot be enqueued until execution is complete.", RemainingSessions));
            }
        }

        /// <summary>
        /// Clears any remaining sessions.
        /// </summary>
        public void ClearRemainingSessions()
        {
            while (HasRemainingSessions)
            {
                // Only queued sessions are dropped. The current session keeps its remaining tasks,
                // and the counters and in-progress flag stay as they were.
                _sessions.Dequeue();
            }

            LogActivity.ReportInfo(string.Format("Dequeued remaining install sessions"));

        }

        /// <summary>
        /// Executes the next task.
        /// </summary>
        /// <remarks>Opens the next session if there are remaining sessions in the queue.</remarks>
        public void ExecuteNextTask()
        {
            if (_current != null && _current.Tasks.Count > 0)
            {
                _inProgress = true;
                _curInstallTask++;
                InstallTask task = CurrentSession.Tasks.Dequeue();

                LogActivity.ReportInfo(string.Format("Session {0}: Executing next install task (overall task {2}/{3})", (TotalSessions - RemainingSessions), TotalSessions, CurrentTask, TotalInstallTasks));
                Console.WriteLine(string.Format("Session {0}/{1}: Executing next install task (overall task {2}/{3})", (TotalSessions - RemainingSessions), TotalSessions, CurrentTask, TotalInstallTasks));
                // One task runs per call and nothing here advances further, so each next step
                // needs another call to ExecuteNextTask.
                task.ExecuteTask();
            }
            else
            {
                if(HasRemainingSessions)
                {
                    // Example: with A (1 task) and B (2 tasks) queued, the first call finds no
                    // current session, dequeues A and recurses, running task 1/3 as session 2-1=1.
                    // The next call finds A empty, dequeues B and runs task 2/3 as session 2-0=2.
                    // A dequeued session with no tasks just recurses to the session after it.
                    _current = _sessions.Dequeue();
                    ExecuteNextTask();
                }
                else
                {
                    _current = null;
                    LogActivity.ReportInfo(string.Format("Install sessions complete - install session queue is empty."));
                    // If any task has run, the in-progress flag is still set while handlers run,
                    // so calling Enqueue from a handler throws InstallSessionPendingException.
                    if (null != InstallSessionsComplete)
                    {
                        InstallSessionsComplete(this, EventArgs.Empty);
                    }
                    _inProgress = false;
                }
            }
        }

        public event EventHandler InstallSessionsComplete;

        public InstallSession CurrentSession
        {
            get
            {
                return _current;
            }
        }

        public bool HasRemainingSessions
        {
            get
            {
                return _sessions.Count > 0;
            }
        }

        public int RemainingSessions
        {
            get
            {
                return _sessions.Count;
            }
        }

        public int TotalSessions
        {
            get
            {
                return _origQueuedSessionCount;
            }
        }

        public int TotalInstallTasks
        {
            get
            {
                return _origQueuedInstallTasks;
            }
        }

        public int CurrentTask
        {
            get
            {
                return _curInstallTask;
            }
        }
    }

    public class InstallSessionPendingException : Exception
    {
        public InstallSessionPendingException() { }
        public InstallSessionPendingException(string message) : base(message) { }
    }   

    public class InstallTask
    {
        private InstallTaskMethod _method;

        public InstallTask(InstallTaskMethod method)
        {
            _method = method;
        }

        public void ExecuteTask()
        {
            _method();
        }
    }

    public class InstallSession
    {
        private ProductsCollection _compsToInstall;
        /// <summary>
        /// Protected so the derived session can append its own task. ExecuteNextTask dequeues from
        /// this same queue, so a session is consumed as it runs.
        /// </summary>
        protected Queue<InstallTask> _tasks = new Queue<InstallTask>();

        public InstallSession(ProductsCollection comps, InstallTask task)
        {
            _compsToInstall = comps;
            // Every session therefore starts with at least this one task.
            _tasks.Enqueue(task);
        }

        public Queue<InstallTask> Tasks
        {
            get
            {
                return _tasks;
            }
        }

        public ProductsCollection Components
        {
            get
            {
                return _compsToInstall;
            }
        }
    }

    public class InstallAndConfigureSession : InstallSession
    {
        private Dictionary<string, ConfigurationInfo> _configurations;

        public InstallAndConfigureSession(ProductsCollection comps, InstallTask installTask, InstallTask configureTask)
            : base(comps, installTask)
        {
            _configurations = new Dictionary<string, ConfigurationInfo>();
            // Enqueued after the base constructor's install task, so configuration runs after
            // installation within this session.
            _tasks.Enqueue(configureTask);
        }

        public Dictionary<string, ConfigurationInfo> Configurations
        {
            get { return _configurations; }
            set { _configurations = value; }
        }

        public void AddConfiguration(string key, ConfigurationInfo configInfo)
        {
            // A duplicate key keeps the existing configuration, and the new one is dropped without
            // error.
            if (!_configurations.ContainsKey(key))
            {
                _configurations.Add(key, configInfo);
            }
        }

        public void RemoveConfiguration(string key)
        {
            if (_configurations.ContainsKey(key))
            {
                _configurations.Remove(key);
            }
        }

        public void RemoveAllConfigurations()
        {
            _configurations.Clear();
        }

        public bool ContainsConfiguration(string key)
        {
            return _configurations.ContainsKey(key);
        }
    }

    /// <summary>
    /// Pairs a product configuration path with its type. Both are fixed at construction and exposed
    /// read-only.
    /// </summary>
    public class ConfigurationInfo
    {
        string _prodConfigPath;
        ConfigurationType _configType;

        public ConfigurationInfo(string productConfigPath, ConfigurationType configType)
        {
            _prodConfigPath = productConfigPath;
            _configType = configType;
        }

        public string ProductConfigPath
        {
            get
            {
                return _prodConfigPath;
            }
        }

        public ConfigurationType ConfigType
        {
            get
            {
                return _configType;
            }
        }

    }

}
