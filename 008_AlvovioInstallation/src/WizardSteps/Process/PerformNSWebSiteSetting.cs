/*
 * In silent mode, configures HTTPS for the configured NS web site. It finds or creates a server
 * certificate, verifies it against the configured host, places it in the local machine store and
 * binds it to the site's HTTPS port. Verification turns certificate problems into a readable list.
 * Critical problems stop the setup by rethrowing, while non-critical ones are only logged. Any
 * other failure is logged and rethrown, which also stops navigation.
 */
using AIM_InstallReadinessCheck;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.NSConfiguration;
using Alvovio.Installation.PlatformInterface;
using Alvovio.Installation.Xml;
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Utils = Alvovio.Installation.InstallClasses.Utils.Utils;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Perform NS web site setting
	/// </summary>
	internal class PerformNSWebSiteSetting : WizardStep
	{
		/// <summary>
		/// The expected HTTPS port; a binding on any other port is treated as needing
		/// reconfiguration.
		/// </summary>
		private int sslPort=443;
		public PerformNSWebSiteSetting()
		{
		}

		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep (WizardStepEventArgs e)
		{
            
            // Website setup is skipped once the wizard is in error, but navigation still follows.
            if (SimWizardContext.Current.WizardStatus != WizardStatus.Error) {

                try {

                    if (SimApplicationContext.Current.InteractivityMode == InteractivityMode.silent) {

                        Automation.NsConfig nsConfig = SimApplicationContext.Current.Configuration.NsConfig;


                        // The custom host takes precedence over the plain host; when both are
                        // empty no binding is changed.
                        if (!String.IsNullOrEmpty (nsConfig.WebSiteConfig.WebSiteCustomHost)) {

                            ValidateWebSiteSetting (nsConfig.WebSiteConfig.WebSite,nsConfig.WebSiteConfig.WebSiteCustomHost);

                        } else if (!String.IsNullOrEmpty (nsConfig.WebSiteConfig.WebSiteHost)) {

                            ValidateWebSiteSetting (nsConfig.WebSiteConfig.WebSite,nsConfig.WebSiteConfig.WebSiteHost);
                        }
                    }

                } catch (Exception exception) {
                    Output.ReportError ("Exception occured at PerformNSWebSiteSetting.cs ::" + exception.Message);
                    // Rethrowing means the navigation below is not reached for this step.
                    throw;
                }
            }
            this.Manager.Navigate (this, e);
		}

        #region Create Certificate,Verify Certificate and Set Certificate

        #region "Private Methods"
        private void ValidateWebSiteSetting (string webSiteName,string webSiteCustomeHostOrHost)
		{	
			// A null configuration means the site was not found, and the method then does nothing.
			IrcIISManagement.IssSiteConfig siteConfiguration = IrcIISManagement.DetectWebSiteConfiguration (webSiteName);

			if (siteConfiguration != null)	{
                try{
				X509Certificate2 cert;

					// This branch runs when HTTPS is not bound, or is bound to a port other than
					// 443.
					if (!siteConfiguration.HttpsBindingConfigured || siteConfiguration.HttpsPort != sslPort) {

						// An existing HTTPS port is kept, and -1 (none) falls back to 443; a site
						// on 8443 stays on 8443.
						int port = siteConfiguration.HttpsPort != -1 ? siteConfiguration.HttpsPort : sslPort;

                        // When the port is not available, nothing is bound and nothing is
                        // reported.
                        if (Utils.CheckPortAvailabilityStatus(port))
                        {
                            // Check to see if there is an existing certificate that can be used.                            

                            try
                            {
                                cert = CertificateManager.GetCertificate();
                            }
                            catch (Exception ex)
                            {
                                // A failed read is treated like a missing certificate, so a new
                                // one is created below.
                                Output.ReportVerbose($"Failed to read default certificate: {ex}");
                                cert = null;
                            }

                            // Otherwise create a new one.

                            if (cert == null)
                            {
                                cert = CertificateManager.CreateCertificate(webSiteCustomeHostOrHost);
                            }

                            // Verification throws on critical problems, which leaves the site
                            // unbound.
                            VerifyCertificate(cert, webSiteCustomeHostOrHost);

                            // make it a local machine certificate so the NS services can
                            // access the certificate private key
                            IrcCertificateManager.SetCertificateToStore(cert, (cert.Subject == cert.Issuer));

                            // The site is bound on the port chosen above, not necessarily 443.
                            IrcIISManagement.SetPortBinding(webSiteName, "https", port, cert, StoreName.My.ToString());
                            Output.ReportWarning(string.Format(UIStrings.WebSite_Binding_SSLPort_And_Certificate, webSiteName, port));

                        }
					} else {

						// If the site already has the correct binding configured. 

						// Check to see if there is already a valid configuration.
						if (siteConfiguration.Certificate == null) {

							// Create a new certificate.
							cert = CertificateManager.CreateCertificate (webSiteCustomeHostOrHost);

							// Only a newly created certificate is verified; an existing bound
							// certificate is reused unchecked.
							VerifyCertificate (cert, webSiteCustomeHostOrHost);

                            // The subject/issuer comparison passes whether the certificate is
                            // self-signed.
                            CertificateManager.SetCertificate(cert, (cert.Subject == cert.Issuer));
						} else {
							cert = siteConfiguration.Certificate;
						}

						// make it a local machine certificate
						IrcCertificateManager.SetCertificateToStore(cert, (cert.Subject == cert.Issuer));

						// The binding is refreshed on 443 with the certificate in the local
						// machine personal store.
						IrcIISManagement.SetPortBinding (webSiteName, "https", sslPort,cert, StoreName.My.ToString ());
					}
                }
                catch(Exception)

                {
                    // Any failure in the setup is logged with the site name and 443, then rethrown
                    // to ExecuteStep.
                    Output.ReportError(String.Format(UIStrings.Output_Certificate_Delete_Error_Message, webSiteName, sslPort));
                    throw;
                }
			}	
		}

        /// <summary>
		/// Verify a certificate
		/// </summary>
		/// <param name="cert"></param>
		private void VerifyCertificate(X509Certificate2 cert,string webSiteCustomeHostOrHost)
		{	
				try {
					Output.ReportInfo ("Verifying certificate...");
					CertificateManager.VerifyCertificate (cert,webSiteCustomeHostOrHost);
					Output.ReportInfo ("Certificate verified.");
				} catch (BadCertificateException exception) {

					bool critical 		= false;
					bool nonCritical 	= false;
					bool noPrivateKey 	= false;

					StringBuilder issues = new StringBuilder ();
                    issues.Append ("\n");
                    issues.Append ("\n");

					// Each problem becomes one bullet line; ids not listed in the switch get a
					// bullet with no text.
					foreach (CertificateProblem problem in exception.Problems) {

                        issues.Append ("\r");
						issues.Append ("❏ ");

						switch (problem.Id) {

							case CertificateProblemId.NotValid:
								issues.Append (UIStrings.CertificateProblem_NotValid);
								break;
							case CertificateProblemId.Expired:
								issues.Append (UIStrings.CertificateProblem_Expired);
								break;
							case CertificateProblemId.BadSignatureAlgorithm:
								issues.Append (UIStrings.CertificateProblem_UnsupportedSignatureAlgorithm);
								break;
							case CertificateProblemId.BadKeyAlgorithm:
								issues.Append (UIStrings.CertificateProblem_UnsupportedKeyExchangeAlgorithm);
								break;
							case CertificateProblemId.WrongName:
								issues.Append (UIStrings.CertificateProblem_IncorrectCertificateName);
								break;
							case CertificateProblemId.WeakCrypto:
								issues.Append (UIStrings.CertificateProblem_KeySizeToSmall);
								break;
							case CertificateProblemId.MissingServerAuth:
								// The format argument supplies a line break and an indent for the
								// second line of the message.
								issues.Append (String.Format (UIStrings.CertificateProblem_MissingServerAuthEKU, "\r     "));
								break;
							case CertificateProblemId.MissingClientAuth:
								issues.Append (String.Format (UIStrings.CertificateProblem_MissingClientAuthEKU, "\r     "));
								break;
						}

						if (problem.Critical) {
							issues.Append (" ");
							issues.Append (UIStrings.Paren_Critical);
							critical = true;
						} else {
							nonCritical = true;
						}

						issues.Append ("\n");
					}
					issues.Append ("\n\n");

					// A single critical problem rethrows the original exception, so the text built
					// here is not logged.
					if (critical) {
						issues.Append (UIStrings.Critical_Explanation);
						if (nonCritical) { issues.Append (UIStrings.Additional_Noncritical_Explanation); }
						throw;
					} else {
						issues.Append (UIStrings.NonCritical_Explanation);
					}


					if (issues != null) { issues.Append (String.Format (UIStrings.CorrectCertificate_Solution, "\n", "❏ ")); }

					if (!noPrivateKey) {
						// With only non-critical problems the text is logged and the caller
						// continues with the certificate.
						Output.ReportError (String.Format ("Could not verify certificate '{0}'. Problem list: {1}", cert.FriendlyName, issues) + exception.Message);
					} else {
						throw;
					}
				}
			}
        #endregion
        #endregion
    }
}
