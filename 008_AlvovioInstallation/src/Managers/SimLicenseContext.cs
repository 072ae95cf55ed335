/*
 * Answers product and license lookups over a fixed product list and a given platform GUID, and
 * decides whether newly added licenses permit an installation. Release dates come first from the
 * static ReleasedPlatforms table keyed by platform GUID, then from a product's own ReleasedDate
 * converted to UTC, and are MinValue when neither is known. The static helpers compare license
 * AupDates against the table dates to find the newest platform a license covers. The off-box check
 * reads the current wizard install manager. It allows installation when any license permits
 * upgrades, or when the target version equals the existing database version and a matching license
 * is already recorded there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Model;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Managers
{
    internal class SimLicenseContext : SimContext
    {
        /// <summary>
        /// Dictionary of valid platform definitions below that we use to check
        /// if a new product is eligible to be installed with the current license
        /// </summary>
        internal class PlatformDefinition
        {
            /// <summary>
            /// The UTC platform release date used to check against IssueTimes of a product license
            /// </summary>
            internal DateTime PlatformReleaseDate { get; set; }

            /// <summary>
            /// String representation of the platform, used to display on GUI
            /// when license check fails
            /// </summary>
            internal string PlatformDescription { get; set; }
        }

        /// <summary>
        ///  A dictionary of all the released platform guids and definitions
        /// </summary>
        internal static readonly Dictionary<Guid, PlatformDefinition> ReleasedPlatforms = new Dictionary<Guid, PlatformDefinition>
        { // see GetReleaseTimeForPlatform() method for where this is used
            {new Guid("1297EC02-EBC1-4DB5-8E68-7D3DFEB89067"), new PlatformDefinition { 
                PlatformReleaseDate = new DateTime(2014, 6, 2),
                PlatformDescription = "7.5 SP1"}},
            {new Guid("38565394-ACF1-49F6-BBB6-958420920D36"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2015, 3, 2),
                PlatformDescription = "7.6"}},
            {new Guid("6E12C635-4383-41AB-BFE9-BDD6BF475236"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2016, 3, 7),
                PlatformDescription = "8.0"}},
            {new Guid("9FD5C5FE-3B0F-44FB-9AF1-08B693CC4724"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2017, 4, 3),
                PlatformDescription = "8.1"}},
            {new Guid("FB6B4F24-7F74-4CA4-A3BB-0F6BB6BADFAE"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2018, 9, 28),
                PlatformDescription = "8.5"}},
            {new Guid("2162A3A7-3549-473D-8CAB-F8B0A0D88D22"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2019, 1, 15),
                PlatformDescription = "8.5 RU1"}},
            {new Guid("322C90DD-6B82-47CC-B675-BB115047961A"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2019, 5, 2),
                PlatformDescription = "8.5 RU2"}},
            {new Guid("4DA90605-0AF3-4E67-AA18-553D443F1005"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2019, 10, 22),
                PlatformDescription = "8.5 RU3"}},
            {new Guid("367617E6-F936-4416-A7D3-136ECAA2733F"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2020, 7, 9),
                PlatformDescription = "8.5 RU4"}},
            {new Guid("9A0FA064-9DB6-49C8-9A84-482571710D1B"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2021, 1, 14),
                PlatformDescription = "8.6"}},
            {new Guid("624CE168-617C-4508-A07A-711961F3DFA4"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2021, 7, 13),
                PlatformDescription = "8.6 RU1"}},
            {new Guid("05B21A80-793C-4622-8D47-4B7A51299834"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2022, 1, 30),
                PlatformDescription = "8.6 RU2"}},
            {new Guid("96A920AC-49DC-47FC-8B63-9FC296AB6DFD"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2022, 1, 30),
                PlatformDescription = "8.6 RU3"}},
            {new Guid("3461DDEE-E55F-4EC5-9B61-BC680ECB8BF8"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2023, 2, 14),
                PlatformDescription = "8.7"}},
            {new Guid("505163E4-2D84-4CC7-8D0B-B36FCFBCD7CB"), new PlatformDefinition {
                PlatformReleaseDate = new DateTime(2022, 1, 30),
                PlatformDescription = "Trunk"}}
        };

        private readonly List<Product> _productList;
        /// <summary>
        /// The platform whose release date GetActivePlatformProduct reports.
        /// </summary>
        private readonly Guid _platformGuid;

        public SimLicenseContext(List<Product> productList, Guid platformGuid)
        {
            _productList = productList;
            _platformGuid = platformGuid;
        }

        /// <summary>
        /// Returns the first product, in list order, that has this GUID and passes the optional
        /// filter, or null when none does.
        /// </summary>
        public override Product GetProductByProductGuid(Guid productGuid, Func<Product, bool> filter = null)
        {
            return _productList.FirstOrDefault(p => p.ProductGuid == productGuid && (filter == null || filter(p)));
        }

        /// <summary>
        /// Lazily yields each product carrying a license with this GUID, once per ProductGuid. When
        /// several list entries share a ProductGuid, only the first in list order is returned.
        /// </summary>
        public override IEnumerable<Product> GetProductsByLicenseGuid(Guid licenseGuid)
        {
            var foundProductGuids = new HashSet<Guid>();
            foreach (var product in _productList.Where(p => p.Licenses.Any(l => l.LicenseGuid == licenseGuid)))
            {
                if (!foundProductGuids.Contains(product.ProductGuid))
                {
                    foundProductGuids.Add(product.ProductGuid);
                    yield return product;
                }
            }
        }

        /// <summary>
        /// A table date takes precedence over the product's own ReleasedDate. The returned product
        /// can be null while releaseDate is still set from the table.
        /// </summary>
        public override Product GetActivePlatformProduct(out DateTime releaseDate)
        {
            releaseDate = DateTime.MinValue;
            var platformProduct = GetProductByProductGuid(_platformGuid);

            if (ReleasedPlatforms.ContainsKey(_platformGuid))
            {
                releaseDate = ReleasedPlatforms[_platformGuid].PlatformReleaseDate;
            }
            else if (platformProduct != null)
            {
                releaseDate = platformProduct.ReleasedDate.ToUniversalTime();
            }

            return platformProduct;
        }

        /// <summary>
        /// Same lookup order as GetActivePlatformProduct, but for any platform GUID and returning
        /// only the date. MinValue means the GUID is in neither the table nor the product list.
        /// </summary>
        internal DateTime GetReleaseTimeForPlatform(Guid platformGuid)
        {
            DateTime releaseDate = DateTime.MinValue;
            var platformProduct = GetProductByProductGuid(platformGuid);

            if (ReleasedPlatforms.ContainsKey(platformGuid))
            {
                releaseDate = ReleasedPlatforms[platformGuid].PlatformReleaseDate;
            }
            else if (platformProduct != null)
            {
                releaseDate = platformProduct.ReleasedDate.ToUniversalTime();
            }

            return releaseDate;
        }

        /// <summary>
        /// Picks the latest table platform released strictly before the license's AupDate, or from
        /// all platforms if the license has no AupDate, and returns its description. Returns an
        /// empty string for a null license or when no platform qualifies.
        /// </summary>
        internal static string GetNewestPlatformVersionForLicense(ProductLicense prodLic)
        {
            if (prodLic == null)
            {
                return String.Empty;
            }

            var newestVersion = String.Empty;
            var newestAcceptableDate = DateTime.MinValue;

            foreach (PlatformDefinition relPlatform in ReleasedPlatforms.Values)
            {
                if (prodLic.AupDate == Brareza.NS.Licensing.License.NoAupDate ||
                    relPlatform.PlatformReleaseDate < prodLic.AupDate)
                {
                    // The strict comparison keeps the first entry met among equal dates, so ties
                    // between table rows depend on enumeration order.
                    if (newestAcceptableDate < relPlatform.PlatformReleaseDate)
                    {
                        newestAcceptableDate = relPlatform.PlatformReleaseDate;
                        newestVersion = relPlatform.PlatformDescription;
                    }
                }
            }

            return newestVersion;
        }

        /// <summary>
        /// Only Standard licenses are considered. One with no AupDate is returned at once and ends
        /// the scan; otherwise the comparison below chooses among the rest. Returns null for an
        /// empty list or a list without Standard licenses.
        /// </summary>
        internal static ProductLicense GetMostRecentLicense(List<ProductLicense> licenses)
        {
            ProductLicense recentLicense = null;
            foreach (var license in licenses)
            {
                if (license.LicenseType == Brareza.NS.Licensing.LicenseType.Standard)
                {
                    if (license.AupDate == Brareza.NS.Licensing.License.NoAupDate)
                    {
                        return license;
                    }
                    else if (recentLicense == null || recentLicense.AupDate > license.AupDate)
                    {
                        recentLicense = license;
                    }
                }
            }
            return recentLicense;
        }

        /// <summary>
        /// Checks if any of the new licenses have the AllowProductUpgrade flag set
        /// Also checks if the platform version to install matches the existing database version
        /// and the new licenses are already present there
        /// </summary>
        /// <param name="newLicenses">The newly added licenses</param>
        /// <returns>True if the license will allow an install</returns>
        public static bool LicensingAllowsProductInstallationForOffBox(List<LicenseResult> newLicenses)
        {
            // Projects each result to its ProductLicense and applies the list overload.
            return LicensingAllowsProductInstallationForOffBox(newLicenses.Select(x => x.License).ToList());
        }

        /// <summary>
        /// Drops the last truncate decimal digits. For example, RoundVersion(1234, 2) gives 1234 /
        /// 100 truncated to 12. A number with fewer digits than truncate, such as 5, gives 0, and
        /// zero for either argument returns version unchanged.
        /// </summary>
        static int RoundVersion(int version, int truncate)
        {            
            if (version == 0 || truncate == 0)
                return version;

            if ((int)Math.Floor(Math.Log10(version) + 1) < truncate)
                return 0;

            return (int)Math.Truncate((double)version / Math.Pow(10, truncate));
        }

        /// <summary>
        /// Any license flagged AllowProductUpgrade permits installation at once. Otherwise
        /// installation needs a known target version, an existing database version and a matching
        /// existing license.
        /// </summary>
        public static bool LicensingAllowsProductInstallationForOffBox(List<ProductLicense> newLicenses)
        {
            if (newLicenses.Any(x => x.AllowProductUpgrade))
                return true;

            // Debug.Assert runs only in debug builds; the code below dereferences InstallManager
            // regardless.
            System.Diagnostics.Debug.Assert(SimWizardContext.Current.InstallManager != null);

            var ourToBeProductVersion = default(Version);
            var truncateVersionBy = 0;

            // First source for the target version is the platform's package component whose entity
            // has the fixed upgrade code below. It is compared at full build precision, since
            // truncate stays 0.
            var platform = ProductListingManager.GetPlatform(SimWizardContext.Current.InstallManager.ComponentsToInstall);
            if (platform != null)
            {
                var platformUpgradeCode = new Guid("CD5A2A3A-55A9-4386-8674-D141EDA5B6E0");
                var packageWithPlatformUpgradeCode = platform.ProductComponents.FirstOrDefault(x => 
                    x.Type == ProductComponentType.Package && 
                    ((ProductComponentPackage)x).GetEntity().UpgradeCode == platformUpgradeCode);

                if (packageWithPlatformUpgradeCode != null)
                {
                    ourToBeProductVersion = new Version(((ProductComponentPackage)packageWithPlatformUpgradeCode).GetEntity().Version);
                }
            }

            // Fallback source is the platform version of the components to install, with build
            // numbers rounded by two digits. An unknown version allows installation.
            if (ourToBeProductVersion == null)
            {
                truncateVersionBy = 2;
                ourToBeProductVersion = Utils.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall);
                if (ourToBeProductVersion == Utils.SmpUnknownVersion)
                    return true;
            }

            // With no existing database version, the result is false.
            if (SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion != null)
            {
                // Both sides take the database's Revision, so equality rests on Major, Minor and
                // the rounded Build. For example, with truncate 2, builds 1234 and 1299 both
                // become 12 and match.
                ourToBeProductVersion = new Version(ourToBeProductVersion.Major, ourToBeProductVersion.Minor, RoundVersion(ourToBeProductVersion.Build, truncateVersionBy), SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion.Revision);
                var instalProductVersion = new Version(
                   SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion.Major,
                   SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion.Minor,
                   RoundVersion(SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion.Build, truncateVersionBy),
                   SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBVersion.Revision);

                if (ourToBeProductVersion == instalProductVersion)
                {
                    foreach (var license in newLicenses)
                    {
                        // A new license counts only if the database already lists one with the
                        // same product GUID, licensing policy GUID and AupDate; a single such
                        // license is enough.
                        if (SimWizardContext.Current.InstallManager.ConfigParams.ExistingLicenses.Any(x => x.ProductGuid == license.ProductGuid && x.LicensePolicyGuid == license.LicensingPolicyGuid && x.AupDate == license.AupDate))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
