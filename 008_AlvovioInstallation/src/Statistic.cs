/*
 * Describes one statistic: its name, value type, summarization, identifiers, instance, product,
 * collector and extra parameters. The name setter removes every "__", so a name cannot contain the
 * separator used to join statistic and instance names in telemetry posts.
 */
using Alvovio.Installation.Logging;
using Alvovio.Telemetry;

namespace Alvovio.Installation
{
    /// <summary>
    /// Base class for statistics
    /// </summary>
    public class Statistic
    {
        #region Properties

        /// <summary>
        /// Separator the uploader places between a statistic name and an instance name.
        /// </summary>
        internal static readonly string NAME_SEPARATOR = "__";

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                // For example, "Disk__Free" is stored as "DiskFree" and the rename is logged; null
                // throws ArgumentNullException.
                _Name = value;
                if (_Name != null)
                {
                    _Name = _Name.Replace(NAME_SEPARATOR, string.Empty);
                    if (_Name.Length != value.Length)
                    {
                        LogActivity.ReportInfo(string.Format("Statistic '{0}' uses special string '{1}' and has been renamed to '{2}'", value, NAME_SEPARATOR, _Name));
                    }
                }
                else
                {
                    throw new System.ArgumentNullException("Name cannot be null");
                }
            }
        }

        public StatisticValueType ValueType
        {
            get;
            set;
        }

        public System.Guid ProviderId
        {
            get;
            set;
        }

        public System.Guid ValueId
        {
            get;
            set;
        }

        public StatisticSummarization Summarization
        {
            get;
            set;
        }

        public string Instance
        {
            get;
            set;
        }

        public string Product
        {
            get;
            set;
        }

        public System.Guid Collector
        {
            get;
            set;
        }

        public string ExtraParameters
        {
            get;
            set;
        }

        #endregion

        #region Constructor

        public Statistic()
        {
            // An empty name passes through the setter without a log entry.
            Name = string.Empty;
            ExtraParameters = string.Empty;
        }
        #endregion
    }
}
