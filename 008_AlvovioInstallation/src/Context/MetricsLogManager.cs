/*
 * Writes tab-separated timing lines to a per-run log file and tracks MetricTransaction objects.
 * When enabled, the constructor creates the directory, deletes old files with the same prefix,
 * builds a timestamped path and writes the header line. BeginTransaction starts and records a
 * transaction and logs a BEGIN line. EndTransaction ends it and logs an END line with its
 * duration, and Summary-category durations are added to a running total. LogSummary later lists
 * transactions that never completed and writes that total, then resets it. Writes are serialized
 * by one static lock shared by every instance, and write failures become warnings instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.Context {
    public class MetricsLogManager {
        private string _metricsLogPath = string.Empty;
        private bool _enabled = true;
        /// <summary>
        /// Date and time fill the DATE and TIMESTAMP header columns: day, abbreviated month and
        /// four-digit year run together, a tab, then the time with seven fractional-second digits,
        /// followed by category and message.
        /// </summary>
        private const string LOG_MESSAGE_FORMAT = "{0:ddMMMyyyy\tHH:mm:ss.fffffff}\t{1}\t{2}";
        /// <summary>
        /// Appends one more tab-separated column, used for the duration and for each data Guid.
        /// </summary>
        private const string LOG_MESSAGE_SUFFIX = "\t{0}";

        /// <summary>
        /// Every transaction started here is added under its Guid key and never removed, so
        /// LogSummary scans all of them.
        /// </summary>
        private Dictionary<Guid, MetricTransaction> _loggedTransactions;
        /// <summary>
        /// Lets one caller register a transaction under a string key and another fetch it later;
        /// fetching removes the entry.
        /// </summary>
        private Dictionary<string, MetricTransaction> _globalTransactions;
        private TimeSpan _totalDuration; 

        /// <summary>
        /// Not a const because the constructor extends it with the caller's extra column names.
        /// </summary>
        private string LOG_MESSAGE_HEADER = "DATE\tTIMESTAMP\tCATEGORY\tOPERATION\tDURATION";
        /// <summary>
        /// Once set, this flag is never cleared, so every later LogSummary repeats the
        /// incomplete-transactions warning.
        /// </summary>
        private bool _incompleteTransactions;

        public MetricsLogManager(string filePrefix, string metricsLogDir, bool enabled, int purgeMaxDays, params string[] dataHeaders) {

            this._enabled = enabled;
                    
            _loggedTransactions = new Dictionary<Guid,MetricTransaction>();
            _globalTransactions = new Dictionary<string, MetricTransaction>();
            _totalDuration = TimeSpan.Zero; 

            if (this._enabled) {
                // CreateDirectory returns the existing directory if it is already there, and
                // purging runs before the new file exists, so the current run's file is never
                // deleted here.
                PurgeExpiredLogFiles(filePrefix
                                    , Directory.CreateDirectory(metricsLogDir)
                                    , purgeMaxDays);
                // Parts are joined with no separator added, so metricsLogDir must end with a path
                // separator. With prefix "Metrics" the name has the form Metrics_YYYY_MM_DD
                // hh_mm_ss.log. Two managers created in the same second share a file, and it is
                // opened for append.
                _metricsLogPath =
                    string.Concat(
                        metricsLogDir, filePrefix, "_"
                        , DateTime.Now.Year.ToString(), "_"
                        , DateTime.Now.Month.ToString("00"), "_"
                        , DateTime.Now.Day.ToString("00"), " "
                        , DateTime.Now.Hour.ToString("00"), "_"
                        , DateTime.Now.Minute.ToString("00"), "_"
                        , DateTime.Now.Second.ToString("00"), ".log");

                StringBuilder b = new StringBuilder();
                b.Append(LOG_MESSAGE_HEADER);
                // Each extra header becomes another tab-separated column after DURATION.
                foreach (string metric in dataHeaders) {
                    b.Append("\t");
                    b.Append(metric);
                }
                LOG_MESSAGE_HEADER = b.ToString(); 

                //Call write to make sure we can write to file. 
                WriteToFile(LOG_MESSAGE_HEADER);
                LogActivity.ReportInfo(string.Format("Metrics log {0} initialized.", _metricsLogPath));
            }
        }
        
         public bool Enabled { get { return _enabled; } }

        /// <summary>
        /// Static, so writes from all MetricsLogManager instances in the process are serialized
        /// together.
        /// </summary>
        private static object locker = new object();

        private void PurgeExpiredLogFiles(string filePrefix, DirectoryInfo directory, int maxAgeDays) {
            try {
                int totalCount = 0;
                foreach (FileInfo file in directory.GetFiles(filePrefix + "*.log")) {
                    // A file is deleted once its last write is at least maxAgeDays old. With 7, a
                    // file last written exactly seven days ago goes. With 0, every matching file
                    // is deleted.
                    if (DateTime.UtcNow.Subtract(file.LastWriteTimeUtc) >= TimeSpan.FromDays(maxAgeDays)) {
                        file.Delete();
                        totalCount++;
                    }
                }

                if (totalCount > 0)
                    LogActivity.ReportInfo(
                        String.Format("Purged {0} expired metrics log messages from {1} (>= {2} Days old)",
                                      totalCount, directory.FullName, maxAgeDays));
            } catch (Exception e) {
                LogActivity.ReportWarning(
                    String.Format("Failed to purge metrics log directory {0}: {1}", directory.FullName, e.Message));
            }
        }

        /// <summary>
        /// Opens the file in append mode and closes it for each message, so no handle stays open
        /// between writes. It takes no lock itself; callers other than the constructor lock first.
        /// </summary>
        private void WriteToFile(string message) {
            try {
                using (StreamWriter writer = new StreamWriter(_metricsLogPath, true, Encoding.UTF8)) {
                    WriteToWriter(writer, message);
                }
            } catch (Exception e) {
                LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
            }
        }

        private void WriteToWriter(TextWriter writer, string message) {
            writer.WriteLine(message);
        }

        private void UpdateSummaryDuration(MetricCategory category, TimeSpan duration) {
            // Only Summary-category durations count toward the TOTAL OVERALL TIME line.
            if (category == MetricCategory.Summary) {
                _totalDuration = _totalDuration.Add(duration);
            }
        }
        
        /// <summary>
        /// Writes one summary block through a single writer: a line for each still-incomplete
        /// transaction, a blank line, an optional warning, the total Summary duration and a closing
        /// blank line. It does nothing when disabled.
        /// </summary>
        public void LogSummary() {
            if (this._enabled) {
                try {
                    using (StreamWriter writer = new StreamWriter(_metricsLogPath, true, Encoding.UTF8)) {
                        lock (MetricsLogManager.locker) {
                            try {
                                //Incomplete transactions.
                                foreach (MetricTransaction t in _loggedTransactions.Values) {
                                    // Completed transactions were already logged by
                                    // EndTransaction, so only incomplete ones are reported here.
                                    if (!t.Complete) {
                                        StringBuilder b = new StringBuilder();
                                        _incompleteTransactions = true;
                                        b.Append(string.Format(LOG_MESSAGE_FORMAT, DateTime.Now, "Summary", "***INCOMPLETE TRANSACTION*** END   " + t.Name));
                                        // Transactions created without data carry an empty array
                                        // from the params argument, so this loop simply adds
                                        // nothing.
                                        foreach (object dataItem in t.Data) {
                                            string transactionData = string.Empty;
                                            //BDP Guids
                                            if (dataItem is Guid && (Guid)dataItem != Guid.Empty) {
                                                transactionData = ((Guid)dataItem).ToString();
                                            }
                                            if (!string.IsNullOrEmpty(transactionData))
                                                b.Append(string.Format(LOG_MESSAGE_SUFFIX, transactionData));
                                        }
                                        WriteToWriter(writer, b.ToString());
                                    }
                                }
                                
                                WriteToWriter(writer, string.Empty);
                                if (_incompleteTransactions) {
                                    WriteToWriter(writer, string.Format(LOG_MESSAGE_FORMAT, DateTime.Now, "Summary", "***INCOMPLETE TRANSACTIONS IN LOG*** Summary data may not be accurate"));
                                }

                                StringBuilder logMessage = new StringBuilder();
                                logMessage.Append(string.Format(LOG_MESSAGE_FORMAT, DateTime.Now, "Summary", "TOTAL OVERALL TIME"));
                                // TimeSpan's default text is used, so 1 minute 2.5 seconds prints
                                // as 00:01:02.5000000.
                                logMessage.Append(string.Format(LOG_MESSAGE_SUFFIX, _totalDuration));
                                WriteToWriter(writer, logMessage.ToString());
                                
                                //Reset total Summary time. 
                                _totalDuration = TimeSpan.Zero;
                                WriteToWriter(writer, string.Empty);
                            } catch (Exception e) {
                                LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                            } 
                        }
                    }
                } catch (IOException e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                } catch (Exception e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Writes a free-form line stamped with the current time and the given category. Failures
        /// are reported as warnings.
        /// </summary>
        public void LogMessage(string message, MetricCategory category) {
            if (this._enabled) {
                try {
                    lock (MetricsLogManager.locker) {
                        string transaction = string.Format(LOG_MESSAGE_FORMAT, DateTime.Now, category.ToString(), message);
                        WriteToFile(transaction);
                    }
                } catch (IOException e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                } catch (Exception e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                }
            }
        }

        /// <summary>
        /// Fetching removes the entry, so a second fetch with the same key throws
        /// KeyNotFoundException until the key is registered again.
        /// </summary>
        public MetricTransaction FetchGlobalTransaction(string key) { 
            lock (MetricsLogManager.locker) { 
                if (_globalTransactions.ContainsKey(key)) { 
                    MetricTransaction transaction = _globalTransactions[key];
                    _globalTransactions.Remove(key);
                    return transaction;
                } else {
                    throw new KeyNotFoundException(string.Format("Transaction with key '{0}' not found.", key));
                }
            }
        }

        /// <summary>
        /// A key can hold only one transaction at a time. Registering it again throws
        /// ArgumentException until the key is fetched.
        /// </summary>
        public void RegisterGlobalTransaction(string key, MetricTransaction transaction) {
            lock (MetricsLogManager.locker) {
                if (!_globalTransactions.ContainsKey(key)) {
                    _globalTransactions.Add(key, transaction);
                }
                else {
                    throw new ArgumentException(string.Format("Transaction with key '{0}' already exists.", key), "key");
                }
            }
        }

        /// <summary>
        /// Begin must run before LogBeginTransaction, because the BEGIN line is stamped with
        /// BeginTime. The transaction is recorded even when logging is disabled.
        /// </summary>
        public MetricTransaction BeginTransaction(string transactionName, MetricCategory category) {
            MetricTransaction newTransaction = new MetricTransaction(transactionName, category);
            newTransaction.Begin();
            LogBeginTransaction(newTransaction);
            _loggedTransactions.Add(newTransaction.Key, newTransaction);
            return newTransaction; 
        }

        public MetricTransaction BeginTransaction(string transactionName, MetricCategory category, params object[] data) {
            MetricTransaction newTransaction = new MetricTransaction(transactionName, category, data);
            newTransaction.Begin();
            LogBeginTransaction(newTransaction);
            _loggedTransactions.Add(newTransaction.Key, newTransaction);
            return newTransaction; 
        }

        /// <summary>
        /// A transaction that has already ended is not pending, so End is skipped but an END line
        /// is still written. For Summary, its duration is counted again. A transaction that never
        /// began logs as incomplete.
        /// </summary>
        public void EndTransaction(MetricTransaction transaction) {
            if (transaction.Pending)
                transaction.End();

            LogEndTransaction(transaction);
        }

        private void LogBeginTransaction(MetricTransaction transaction) {
            if (this._enabled) {
                try {
                    lock (MetricsLogManager.locker) {
                        StringBuilder sb = new StringBuilder();
                        sb.Append(string.Format(LOG_MESSAGE_FORMAT, transaction.BeginTime, transaction.Category.ToString(), "BEGIN " + transaction.Name));
                        foreach (object dataItem in transaction.Data) {
                            string transactionData = string.Empty;
                            //BDP Guids
                            if (dataItem is Guid && (Guid)dataItem != Guid.Empty) {
                                transactionData = ((Guid)dataItem).ToString();
                            }
                            if (!string.IsNullOrEmpty(transactionData))
                                sb.Append(string.Format(LOG_MESSAGE_SUFFIX, transactionData));
                        }
                        WriteToFile(sb.ToString());
                    }
                } catch (IOException e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                } catch (Exception e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                }
            }
        }

        private void LogEndTransaction(MetricTransaction transaction) {
            if (this._enabled) {
                try {
                    lock (MetricsLogManager.locker) {
                        StringBuilder sb = new StringBuilder();
                        // Duration comes from the high-resolution timer, not from EndTime minus
                        // BeginTime.
                        if (transaction.Complete) {
                            TimeSpan ts = TimeSpan.FromMilliseconds(transaction.TotalMilliseconds); 
                            UpdateSummaryDuration(transaction.Category, ts); 
                            sb.Append(string.Format(LOG_MESSAGE_FORMAT, transaction.EndTime, transaction.Category.ToString(), "END   " + transaction.Name));
                            sb.Append(string.Format(LOG_MESSAGE_SUFFIX, ts));
                        } else {
                            // Marks the log so LogSummary adds its accuracy warning.
                            _incompleteTransactions = true;
                            sb.Append(string.Format(LOG_MESSAGE_FORMAT, DateTime.Now, transaction.Category.ToString(), "***INCOMPLETE TRANSACTION*** END   " + transaction.Name));
                        }
                        foreach (object dataItem in transaction.Data) {
                            string transactionData = string.Empty;
                            //BDP Guids
                            if (dataItem is Guid && (Guid)dataItem != Guid.Empty) {
                                transactionData = ((Guid)dataItem).ToString();
                            }
                            if (!string.IsNullOrEmpty(transactionData))
                                sb.Append(string.Format(LOG_MESSAGE_SUFFIX, transactionData));
                        }
                        WriteToFile(sb.ToString());
                    }
                } catch (IOException e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                } catch (Exception e) {
                    LogActivity.ReportWarning(string.Format("Could not write to metrics log. {0}", e.Message));
                }
            }
        }
    }
}
