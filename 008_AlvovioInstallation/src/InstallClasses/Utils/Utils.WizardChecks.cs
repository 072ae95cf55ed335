using System.Globalization;
using System.Windows.Forms;
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The member of Utils that checks the wizard's NS settings before the install.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// The NS web site port of the wizard's settings can be used: without SSL, or with the
        /// site already bound to https, or with the port free so that the https binding can be
        /// made on it. Otherwise the user is told and false is returned.
        /// </summary>
        public static bool ValidateWebSitePortSetting()
        {
            NsConfigureParameters nsParams = SimWizardContext.Current.InstallManager.ConfigParams;
            if (!nsParams.NsWebSiteSSL)
                return true;
            IrcIISManagement.IssSiteConfig site = IrcIISManagement.DetectWebSiteConfiguration(nsParams.NsWebSite);
            if ((site != null && site.HttpsBindingConfigured) || CheckPortAvailabilityStatus(nsParams.NsWebSitePort))
                return true;
            LogActivity.ReportError(string.Format(CultureInfo.InvariantCulture, "The https port {0} of web site '{1}' is in use by another program.", nsParams.NsWebSitePort, nsParams.NsWebSite));
            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.InvalidPortNumber, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
            return false;
        }
    }
}
