using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils about the NS web site: its https port in the saved NS settings and
    /// whether a port can be bound.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Brings the NS settings in line with the NS web site: when they use SSL and the site's
        /// https binding is on another port, the settings take the site's port. True when a setting
        /// changed (the caller saves them then).
        /// </summary>
        public static bool UpdateAlvovioWebSiteSettings(NsConfigureParameters nsParams)
        {
            IrcIISManagement.IssSiteConfig site = IrcIISManagement.DetectWebSiteConfiguration(nsParams.NsWebSite);
            if (site == null || !site.HttpsBindingConfigured || site.HttpsPort == -1
                || !nsParams.NsWebSiteSSL || nsParams.NsWebSitePort == site.HttpsPort)
                return false;
            LogActivity.ReportInfo(string.Format(CultureInfo.InvariantCulture, "Web site '{0}' is bound to https port {1}; the NS settings had port {2}.",
                nsParams.NsWebSite, site.HttpsPort, nsParams.NsWebSitePort));
            nsParams.NsWebSitePort = site.HttpsPort;
            return true;
        }

        /// <summary>
        /// True when nothing on this machine listens on the port, so a site can be bound to it.
        /// </summary>
        public static bool CheckPortAvailabilityStatus(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (SocketException ex)
            {
                LogActivity.ReportWarning(string.Format(CultureInfo.InvariantCulture, "Port {0} is not available: {1}", port, ex.Message));
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
