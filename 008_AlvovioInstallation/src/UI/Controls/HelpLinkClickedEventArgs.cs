using System.Windows.Forms;

namespace Alvovio.Installation.UI.Controls
{
    /// <summary>
    /// Create the event for help link clicked
    /// </summary>
    public class HelpLinkClickedEventArgs : LinkLabelLinkClickedEventArgs
    {
        /// <summary>
        /// Set only by the constructors, so the values stay fixed once the event is raised.
        /// </summary>
        string _helpContent = string.Empty;
        string _name = string.Empty;

        /// <summary>
        /// Constructor for Help link clicked
        /// </summary>
        public HelpLinkClickedEventArgs(LinkLabel.Link link, string name, string helpcontent) : base(link)
        {
            // The string.Empty default is overwritten here, so a null argument makes HelpContent
            // return null.
            _helpContent = helpcontent;
            _name = name;
        }

        /// <summary>
        /// Constructor for Help link clicked
        /// </summary>
        public HelpLinkClickedEventArgs(LinkLabel.Link link, MouseButtons button, string name, string helpcontent) : base(link, button)
        {
            // This overload also passes the clicked mouse button on to the base LinkLabel event.
            _helpContent = helpcontent;
            _name = name;
        }

        /// <summary>
        ///  Get help content
        /// </summary>
        public string HelpContent
        {
            get
            {
                return _helpContent;
            }
        }

        /// <summary>
        ///  Get the readiness check name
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
