using System.Windows.Forms;
using AIM_InstallReadinessCheck;

namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    ///  Create the event for fix link clicked
    /// </summary>
    public class FixLinkClickedEventArgs : LinkLabelLinkClickedEventArgs
    {
        /// <summary>
        /// These fields are assigned only in the constructors, so a handler sees the values fixed
        /// when the link was clicked.
        /// </summary>
        private InstallReadinessCheckRunner _runner;
        private ReadinessCondition _condition;
        private string _name = string.Empty;

        /// <summary>
        /// Constructor for Fix link clicked
        /// </summary>
        public FixLinkClickedEventArgs(LinkLabel.Link link, string name, InstallReadinessCheckRunner runner, ReadinessCondition condition)
            : base(link)
        {
            // Runner and condition are kept as given with no null check, so a handler must not
            // assume either is set.
            _runner = runner;
            // The string.Empty default is replaced here, so passing null makes ReadinessCheckName
            // return null.
            _name = name;
            _condition = condition;
        }

        /// <summary>
        /// Constructor for Fix link clicked
        /// </summary>
        public FixLinkClickedEventArgs(LinkLabel.Link link, MouseButtons button, string name, InstallReadinessCheckRunner runner, ReadinessCondition condition)
            : base(link, button)
        {
            // Same as the other constructor, except the mouse button is also recorded on the base
            // event.
            _runner = runner;
            _name = name;
            _condition = condition;
        }

        /// <summary>
        /// Get the ReadinessCondition
        /// </summary>
        public ReadinessCondition ReadinessCondition
        {
            get
            {
                return _condition;
            }
        }

        /// <summary>
        /// Get the ReadinessCheckRunner
        /// </summary>
        public InstallReadinessCheckRunner ReadinessCheckRunner
        {
            get
            {
                return _runner;
            }
        }

        /// <summary>
        /// Get the readiness check name
        /// </summary>
        public string ReadinessCheckName
        {
            get
            {
                return _name;
            }
        }
    }
}
