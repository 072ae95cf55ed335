/*
 * Checks license files a user picks and decides which of them to apply. InstallLicenses opens a
 * file dialog and hands the chosen files to CheckInstalledFiles. CheckInstalledFiles runs
 * CheckFiles on a worker task, builds a summary of what will and will not be applied, shows it in
 * a message box, and returns the file paths to apply. CheckFiles classifies each license by
 * comparing it with the installed license of the same licensing policy in LicenseManager. The
 * _licenseFiles map, filled during CheckFiles, links license instance ids back to the files they
 * came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.View;
using Alvovio.Installation.Managers;
using Alvovio.Installation.ViewModel;

namespace Alvovio.Installation.Model
{
    public class LicenseInstaller
    {
        /// <summary>
        /// Signature of the optional hook that LicensingAllowsProductInstallation uses in place of
        /// the AllowProductUpgrade test.
        /// </summary>
        public delegate bool LicensingAllowsProductInstallationCheck(List<LicenseResult> results);
        
        /// <summary>
        /// Chooses wording only: Package selects the include-in-package texts, and Update selects
        /// the Installed word in the no-applicable-licenses text.
        /// </summary>
        private readonly LicensingViewModelType _type;
        public LicensingAllowsProductInstallationCheck LicensingValidationForInstall { get; set; }
        /// <summary>
        /// Filled by GetLicenseInstances; its keys are compared with license instance ids and its
        /// values are returned as file paths.
        /// </summary>
        private readonly Dictionary<string, string> _licenseFiles = new Dictionary<string, string>();

        public LicenseInstaller(LicensingViewModelType type)
        {
            _type = type;
        }

        /// <summary>
        /// Parses files into license instances, groups them by LicenseGuid and builds the licenses
        /// of each group. Unreadable files go to badFiles. Each non-null license gets one result:
        /// NoProduct when not applicable, NotStarted when issued in the future, BadLicense when the
        /// installed license of the same policy takes precedence, otherwise Ok.
        /// </summary>
        public void CheckFiles(string[] files, out List<LicenseResult> results, out List<string> badFiles)
        {
            results = new List<LicenseResult>();
            badFiles = new List<string>();

            var installGroups = LicenseManager.Instance.GetLicenseInstances(files, badFiles, _licenseFiles).GroupBy(li => li.LicenseGuid);
            foreach (var installGroup in installGroups)
            {
                foreach (var license in LicenseManager.Instance.GetLicenses(installGroup.ToArray(), installGroup.Key))
                {
                    if (license == null)
                    {
                        continue;
                    }
                    if (!license.IsApplicable)
                    {
                        results.Add(new LicenseResult(LicenseInstallState.NoProduct, license));
                    }
                    else
                    {
                        ProductLicense replacedLicense;
                        // The issue date is converted to UTC before it is compared with the
                        // current UTC time.
                        if (license.IssuedDate.ToUniversalTime() > DateTime.UtcNow)
                        {
                            results.Add(new LicenseResult(LicenseInstallState.NotStarted, license));
                        }
                        else if (LicenseManager.Instance.Licenses.TryGetValue(license.LicensingPolicyGuid, out replacedLicense)
                                 &&
                                 (((replacedLicense.LicenseType == Brareza.NS.Licensing.LicenseType.OEM ||
                                    replacedLicense.LicenseType == Brareza.NS.Licensing.LicenseType.UpgradeOEM) &&
                                   (license.LicenseType == Brareza.NS.Licensing.LicenseType.Normal ||
                                    ((license.LicenseType == Brareza.NS.Licensing.LicenseType.OEM ||
                                      license.LicenseType == Brareza.NS.Licensing.LicenseType.UpgradeOEM) &&
                                     replacedLicense.IssuedDate >= license.IssuedDate)))
                                  ||
                                  (replacedLicense.LicenseType != Brareza.NS.Licensing.LicenseType.OEM &&
                                   replacedLicense.LicenseType != Brareza.NS.Licensing.LicenseType.UpgradeOEM &&
                                   (license.LicenseType == Brareza.NS.Licensing.LicenseType.OEM ||
                                    license.LicenseType == Brareza.NS.Licensing.LicenseType.UpgradeOEM ||
                                    (replacedLicense.IssuedDate > license.IssuedDate &&
                                     license.LicenseType != Brareza.NS.Licensing.LicenseType.Normal &&
                                     !license.IsSlicLicense())))
                                  ||
                                  (license.IsSlicLicense() &&
                                   (replacedLicense.Equals(license) ||
                                    replacedLicense.ContainsInstances(license) || replacedLicense.OverrideInstances(license)))))
                        {
                            // Rejected when an installed license shares the policy and one of
                            // three cases holds. First, the installed one is OEM or UpgradeOEM and
                            // the new one is Normal, or is OEM/UpgradeOEM issued no later than it
                            // (an equal date counts). Second, the installed one is neither OEM
                            // type and the new one is OEM/UpgradeOEM, or is older, not Normal and
                            // not SLIC. Third, the new one is SLIC and equals, is contained in, or
                            // is overridden by the installed one. With no installed license of
                            // that policy, the result is Ok.
                            results.Add(new LicenseResult(LicenseInstallState.BadLicense, license));
                        }
                        else
                        {
                            results.Add(new LicenseResult(LicenseInstallState.Ok, license));
                        }
                    }
                }
            }
        }
        private bool LicensingAllowsProductInstallation(List<LicenseResult> results)
        {
            // The hook, when set, replaces the default rule; with no hook, an empty results list
            // gives false.
            return LicensingValidationForInstall?.Invoke(results) ?? results.Any(l => l.License.AllowProductUpgrade);
        }
        public async Task<ICollection<string>> CheckInstalledFiles(string[] files)
        {
            var resFiles = new Brareza.Common.Collections.Generic.Set<string>(files.Length);

            List<LicenseResult> results = null;
            List<string> badFiles = null;

            // CheckFiles runs off the calling thread; ConfigureAwait(true) resumes on the captured
            // context so the message boxes below are shown from it.
            await Task.Run(() => CheckFiles(files, out results, out badFiles)).ConfigureAwait(true);

            // Unreadable files are reported first; when no license could be read at all, an empty
            // set is returned without the summary dialog.
            if (badFiles.Count > 0)
            {
                SIMServices.ShowMessageBox(
                    string.Format(UIStrings.License_File_Not_Valid, string.Join(", ", from f in badFiles select System.IO.Path.GetFileName(f))),
                    SIMServices.MessageBoxType.Warning);
                if (results.Count == 0)
                {
                    return resFiles;
                }
            }

            var message = new StringBuilder();
            // The second test already covers BadLicense and NotStarted, so the attempt header is
            // used whenever any result is not NoProduct.
            if (results.Any(l => l.State == LicenseInstallState.Ok) || results.Any(l => l.State == LicenseInstallState.BadLicense || l.State == LicenseInstallState.NotStarted))
            {
                message.AppendLine(_type == LicensingViewModelType.Package ? UIStrings.Apply_LicenseAttempt_IncludeInPackage : UIStrings.Apply_LicenseAttempt_ApplyToCertStore);
                message.AppendLine();
            }
            else
            {
                message.AppendLine(string.Format(UIStrings.ApplyLicense_No_Applicable_Licenses, (_type == LicensingViewModelType.Update ? UIStrings.Installed : UIStrings.Selected)));
                message.AppendLine();
            }

            // When this is false, no Ok license gets an apply line or contributes files; the
            // non-short-circuit & still gives the same filter.
            var atLeastOneAupIsOk = LicensingAllowsProductInstallation(results);
            foreach (var lr in results.Where(l => l.State == LicenseInstallState.Ok & atLeastOneAupIsOk))
            {
                var license = lr.License;
                String applyMessage;
                ProductLicense replacedLicense;
                if (LicenseManager.Instance.Licenses.TryGetValue(license.LicensingPolicyGuid, out replacedLicense))
                {
                    // For two SLIC licenses the shown count adds instances. With a new Count of 10
                    // and an installed, unexpired Count of 4, it is (10-4)+4 = 10 when the new one
                    // overrides and 10+4 = 14 when it does not. When the installed one has
                    // expired, it is 10+0 = 10.
                    applyMessage = String.Format(license.IsSlicLicense() && replacedLicense.IsSlicLicense() ? UIStrings.Apply_License_Will_Be_Added : UIStrings.Apply_License_Will_Apply,
                                                    replacedLicense.ProductName,
                                                    String.Format(UIStrings.Effective_License_Descriptor, license.ToLocalizedString(false)),
                                                    String.Format(UIStrings.Effective_License_Descriptor, replacedLicense.ToLocalizedString(false)),
                                                    string.Empty,
                                                    license.IsSlicLicense() && replacedLicense.IsSlicLicense()
                                                        ? ((license.OverrideInstances(replacedLicense) && !replacedLicense.Expired) ? license.Count - replacedLicense.Count : license.Count) + (replacedLicense.Expired ? 0 : replacedLicense.Count)
                                                        : license.Count);
                }
                else
                {
                    applyMessage = String.Format(_type == LicensingViewModelType.Package ? UIStrings.Apply_License_None_Included : UIStrings.Apply_License_None_Installed, license.ProductName,
                                                    String.Format(UIStrings.Effective_License_Descriptor, license.ToLocalizedString(false)),
                                                    license.Count);
                }
                message.AppendLine(applyMessage);
                message.AppendLine();

                // Every file that supplied an instance of this license is queued for installation.
                foreach (var licenseFile in _licenseFiles.Where(l => license.LicenseInstancesRaw.Any(li => li.InstanceId.Equals(l.Key, StringComparison.InvariantCultureIgnoreCase))).Select(l => l.Value))
                {
                    resFiles.Add(licenseFile);
                }
            }

            foreach (var license in results.Where(l => l.State == LicenseInstallState.BadLicense || l.State == LicenseInstallState.NotStarted).Select(l => l.License))
            {
                var wontApplyMessage = string.Empty;

                ProductLicense replacedLicense;
                // Without an installed license of the same policy, the won't-apply line stays
                // empty and only blank lines are added.
                if (LicenseManager.Instance.Licenses.TryGetValue(license.LicensingPolicyGuid, out replacedLicense))
                {
                    wontApplyMessage = string.Format(
                        license.IsSlicLicense() && replacedLicense.IsSlicLicense() ? UIStrings.Apply_License_Wont_Be_Added : UIStrings.Apply_License_Wont_Apply,
                        replacedLicense.ProductName,
                        string.Format(UIStrings.Effective_License_Descriptor, license.ToLocalizedString(false)),
                        string.Format(UIStrings.Effective_License_Descriptor, replacedLicense.ToLocalizedString(false)));
                }
                message.AppendLine(wontApplyMessage);
                message.AppendLine();
            }

            if (results.Any(l => l.State == LicenseInstallState.BadLicense || l.State == LicenseInstallState.NotStarted))
            {
                message.AppendLine(UIStrings.License_Wont_Apply_Help);
                message.AppendLine(UIStrings.License_Wont_Apply_Help_Extended_Trial);
                message.AppendLine();
            }

            if (results.Any(l => l.State == LicenseInstallState.NoProduct))
            {
                message.AppendLine(UIStrings.License_Not_Applicable_Help);
                message.AppendLine();
            }

            // The OK/Cancel prompt is offered only when something will be applied. An upgrade
            // refusal turns it off and adds an explanation plus, when known, the newest platform
            // version that the most recent Ok license fits.
            var showMessage = results.Any(l => l.State == LicenseInstallState.Ok);
            if (showMessage && !atLeastOneAupIsOk)
            {
                showMessage = false;
                message.AppendLine(UIStrings.License_Not_Applicable_Aup);
                message.AppendLine();

                //Some of licensesInstanses were issued for other product versions \ wrong uid
                var newestPlatformProductVersionForLicense = SimLicenseContext.GetNewestPlatformVersionForLicense(
                    SimLicenseContext.GetMostRecentLicense(
                        results.Where(l => l.State == LicenseInstallState.Ok).Select(x => x.License).ToList()));

                if (!string.IsNullOrEmpty(newestPlatformProductVersionForLicense))
                {
                    message.AppendLine(string.Format(UIStrings.License_Applicable_ByAup, newestPlatformProductVersionForLicense));
                    message.AppendLine();
                }
            }

            if (showMessage)
            {
                message.Append(_type == LicensingViewModelType.Package ? UIStrings.Apply_License_ProceedIncludeInPackage : UIStrings.Apply_License_ProceedApplyToCertStore);
            }

            // NotStarted licenses have their files queued after the proceed text was decided, and
            // any such result switches the box to OK/Cancel even when no Ok license is applied.
            foreach (var license in results.Where(l => l.State == LicenseInstallState.NotStarted))
            {
                foreach (var licenseFile in _licenseFiles.Where(l => license.License.LicenseInstancesRaw.Any(li => li.InstanceId.Equals(l.Key, StringComparison.InvariantCultureIgnoreCase))).Select(l => l.Value))
                {
                    if (!resFiles.Contains(licenseFile)) resFiles.Add(licenseFile);
                }
                showMessage = true;
            }

            // A false result from the message box empties the set, so no files are returned.
            if (!message.ToString().ShowMessageBox(showMessage
                ? SIMServices.MessageBoxType.OkCancel
                : SIMServices.MessageBoxType.Ok))
            {
                resFiles.Clear();
            }

            return resFiles;
        }
        /// <summary>
        /// Opens a file dialog that starts in the local license store, with .txt and .slf added to
        /// the filter, and passes CheckInstalledFiles to check the picked files.
        /// </summary>
        public ICollection<string> InstallLicenses()
        {
            return SIMServices.OpenFilesDialog(WpfLicensingViewResources.FileDialogTitle, WpfLicensingViewResources.FileDialogFilter + "|*.txt;*.slf", "txt", LicenseManager.Instance.LocalLicenseStorePath, CheckInstalledFiles);
        }
    }

    /// <summary>
    /// Pairs one checked license with the state CheckFiles gave it; both values are set only by the
    /// constructor.
    /// </summary>
    public class LicenseResult
    {
        public LicenseResult(LicenseInstallState state, ProductLicense license)
        {
            State = state;
            License = license;
        }
        public LicenseInstallState State { get; private set; }
        public ProductLicense License { get; private set; }
    }
}
