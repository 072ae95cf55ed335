/*
 * Combines a license record, taken either from a licensing-policy product entry or from an
 * ILicense, with the optional installed Product into one read-only view: names, guids, dates,
 * status, seat counts and upgrade eligibility. Each constructor sets the plain values first,
 * because Expired, InUse and the upgrade flags read LicenseType, AupDate and ExpiredDate. It then
 * finds the latest AUP date across the instances and hands the in-use count to InitIntances, which
 * spreads it over the instances. Equality and hashing cover these values plus the instance array,
 * and the last two methods compare instance sets between two licenses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brareza.Common.Collections.Generic;
using Brareza.NS.Licensing;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Model
{
	#region ProductLicense

	public class ProductLicense
	{
		#region Private fields
		private readonly ProductLicenseInstance[] _licenseInstances;
		#endregion

		#region Public properties
		public bool IsApplicable { get; private set; }
		public string ProductName { get; private set; }
		public string LicenseName { get; private set; }
		public Guid ProductGuid { get; private set; }
		public Guid LicenseGuid { get; private set; }
		public Guid LicensingPolicyGuid { get; private set; }
		public LicenseType LicenseType { get; private set; }
		public LicensePolicyStatus Status { get; private set; }
		public int InUse { get; private set; }
		/// <summary>
		/// Set by the constructors: 1 for a server-model product, otherwise the issued license
		/// count.
		/// </summary>
		public int Count { get; }
		public DateTime ExpiredDate { get; }
		public DateTime IssuedDate { get; }
		public DateTime AupDate { get; }
		public DateTime MostRecentAupDate { get; }
		public bool AllowUpgrade { get; }
		public bool NotYetActive { get; }
		public bool AllowProductUpgrade { get; }

		public TimeSpan DaysLeft
		{
			get { return LicenseInstance.GetDaysLeft(AupDate, ExpiredDate, LicenseType); }
		}

		public bool Expired
		{
			// GetDaysLeft signals expiry with TimeSpan.MinValue, so only that exact value makes
			// this true.
			get { return DaysLeft == TimeSpan.MinValue; }
		}

		public ProductLicenseInstance[] LicenseInstances
		{
			get
			{
				// With zero or one instance, callers get the shared empty array, so a breakdown
				// appears only when there are two or more instances; LicenseInstancesRaw returns
				// the array as stored.
				return _licenseInstances.Length <= 1
					? _emptyInstances
					: _licenseInstances;
			}
		}

		public ProductLicenseInstance[] LicenseInstancesRaw
		{
			get
			{
				return _licenseInstances;
			}
		}
		#endregion

		#region License Instancs methods

		/// <summary>
		/// Spreads inUseCount over the instances, giving seats first to those with the latest issue
		/// date plus remaining time. For example, 7 in use over active instances with counts 5 and
		/// 10 gives 5 to the first, which leaves 2 for the second.
		/// </summary>
		private ProductLicenseInstance[] InitIntances(ILicenseInstance[] instances, int inUseCount, bool server)
		{
			if (instances.Length == 0)
			{
				return EmptyArray<ProductLicenseInstance>.Instance;
			}

			// Only ILicenseInstanceEx instances take part. The lambda lowers the captured
			// inUseCount, so ToArray must run the whole chain before the check below.
			var prodLicInstances = instances.OfType<ILicenseInstanceEx>()
				.OrderByDescending(li => li.IssueDate.Ticks + LicenseInstance.GetDaysLeft(li, LicenseType).Ticks)
				.Select(li =>
				{
					// Expired non-Aup instances and instances issued in the future get 0. A Count
					// of 0 takes everything still left, so it acts as unlimited.
					var cnt = LicenseType != LicenseType.Aup && LicenseInstance.Expired(li, LicenseType)
						? 0
						: li.IssueDate <= DateTime.Now
							? inUseCount > li.Count && li.Count > 0 ? li.Count : inUseCount
							: 0;

					var prodLicInstance = new ProductLicenseInstance(li, cnt, server);

					inUseCount -= cnt;
					return prodLicInstance;
				})
				.OrderBy(li => li.IssueDate)
				.ToArray();

			// A remainder means some seats could not be placed, for example when every instance is
			// expired. It is only logged, and the instances are still returned.
			if (inUseCount != 0)
			{
				Logging.LogActivity.ReportWarning(
					"License \"in use\" count was not corectly calculated. remaining count: " + inUseCount +
					", license: " + ToLocalizedString(true));
			}

			return prodLicInstances;
		}
		#endregion

		[Obsolete]
		public ProductLicense(Product product, LicensingPolicy.ProductLicenseInfo prodLicInfo, DateTime releaseDate)
		{
			// A product with any Server-model license counts as one seat: Count is 1 and InUse is
			// 0 or 1.
			var isServerLicense = product != null && product.Licenses.Any(l => l.LicenseModel == LicenseModelType.Server);

			IsApplicable = product != null;
			// When no product is known, the name falls back to the product guid in braced "B"
			// format.
			ProductName = product != null ? product.Name : prodLicInfo.ProductGuid.ToString("B");
			// The license name is kept only for the English neutral culture and for non-trial
			// licenses.
			LicenseName = (EnvironmentInfo.CurrentNeutralCultureCode == "en" && (prodLicInfo.Type != LicenseType.Trial)) ? prodLicInfo.LicenseName : string.Empty;
			ProductGuid = prodLicInfo.ProductGuid;
			LicensingPolicyGuid = prodLicInfo.LicensingPolicyGuid;
			LicenseGuid = prodLicInfo.LicenseGuid;
			Status = prodLicInfo.Status;
			LicenseType = prodLicInfo.Type;
			ExpiredDate = prodLicInfo.TerminationDate.GetValueOrDefault(License.NoTerminationDate);
			AupDate = prodLicInfo.AupDate.GetValueOrDefault(License.NoAupDate);
			IssuedDate = prodLicInfo.IssuedDate.GetValueOrDefault(DateTime.MinValue);
			// A server license is in use once issued, unless it has expired and is not Aup, so an
			// Aup license past its date still counts.
			InUse = isServerLicense ? IssuedDate <= DateTime.Now && !(Expired && LicenseType != LicenseType.Aup) ? 1 : 0 : prodLicInfo.LicenseInUseCountForProduct;
			Count = (isServerLicense ? 1 : prodLicInfo.IssuedLicenseCount);
			// Upgrades are blocked only for an Aup license without the upgrade flag whose known
			// product was released after AupDate.
			AllowUpgrade = LicenseType != LicenseType.Aup || prodLicInfo.AllowUpgrade || product == null || product.ReleasedDate.ToUniversalTime() <= AupDate.ToUniversalTime();
			// A missing issue date (MinValue) also counts as not yet active.
			NotYetActive = IssuedDate == DateTime.MinValue || IssuedDate.CompareTo(DateTime.Now) > 0;

			MostRecentAupDate = GetMostRecentAupDate(AupDate, prodLicInfo.LicenseInstances.ToList());

			// A releaseDate of MinValue means the product's own release date is used. The
			// NoAupDate sentinel always passes the date test.
			AllowProductUpgrade = LicenseType == LicenseType.Aup
				&& !NotYetActive
				&& product != null
				&& ((releaseDate == DateTime.MinValue ? product.ReleasedDate.ToUniversalTime() : releaseDate) <= MostRecentAupDate.ToUniversalTime()
					|| MostRecentAupDate == License.NoAupDate);

			// Runs last because it reads LicenseType, and its warning path formats the other
			// properties.
			_licenseInstances = InitIntances(prodLicInfo.LicenseInstances, InUse, isServerLicense);
		}

		/// <summary>
		/// Unlike the policy path, the guids come from the product or license, and InUse starts at
		/// 0 for non-server licenses.
		/// </summary>
		public ProductLicense(Product product, ILicense license, DateTime releaseDate)
		{
			var isServerLicense = product != null && product.Licenses.Any(l => l.LicenseModel == LicenseModelType.Server);

			IsApplicable = product != null;
			ProductName = product != null ? product.Name : license.ProductName;
			LicenseName = (EnvironmentInfo.CurrentNeutralCultureCode == "en" && (license.LicenseType != LicenseType.Trial)) ? license.ProductName : string.Empty;
			ProductGuid = product != null ? product.ProductGuid : license.Guid;
			LicensingPolicyGuid = ProductGuid;
			LicenseGuid = license.Guid;
			LicenseType = license.LicenseType;
			// Status is left at its default enum value when the license is enabled and not
			// expired.
			if (LicenseStatus.Enabled != license.Status)
			{
				Status = LicensePolicyStatus.Disabled;
			}
			else if (license.Expired)
			{
				Status = LicensePolicyStatus.Expired;
			}
			NotYetActive = license.NotBefore.CompareTo(DateTime.Now) > 0;
			ExpiredDate = license.TerminationDate;
			IssuedDate = license.NotBefore;
			AupDate = license.AupDate;
			InUse = isServerLicense ? IssuedDate <= DateTime.Now && !(Expired && LicenseType != LicenseType.Aup) ? 1 : 0 : 0;
			Count = (isServerLicense ? 1 : license.Count);
			AllowUpgrade = LicenseType != LicenseType.Aup || license.AllowUpgrade || product == null || product.ReleasedDate.ToUniversalTime() <= AupDate.ToUniversalTime();

			MostRecentAupDate = GetMostRecentAupDate(AupDate, license.LicenseInstances.ToList());

			AllowProductUpgrade = LicenseType == LicenseType.Aup
				&& !NotYetActive
				&& product != null
				&& ((releaseDate == DateTime.MinValue ? product.ReleasedDate.ToUniversalTime() : releaseDate) <= MostRecentAupDate.ToUniversalTime()
					|| MostRecentAupDate == License.NoAupDate);

			_licenseInstances = InitIntances(license.LicenseInstances, InUse, isServerLicense);
		}

		/// <summary>
		/// Returns the later of the license's own AUP date and the newest instance AUP date. If the
		/// license has no AUP date, or there are no instances, the license's own date is returned
		/// unchanged.
		/// </summary>
		private static DateTime GetMostRecentAupDate(DateTime aupDate, List<ILicenseInstance> instances)
		{
			if (aupDate == License.NoAupDate || instances == null || !instances.Any())
			{
				return aupDate;
			}

			instances = instances.OrderByDescending(x => x.AupDate).ToList();

			return aupDate > instances[0].AupDate ? aupDate : instances[0].AupDate;
		}

		#region Object overrides

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Matching requires the exact runtime type, so a derived instance never equals a base
			// one.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((ProductLicense)obj);
		}

		protected bool Equals(ProductLicense other)
		{
			// MostRecentAupDate, NotYetActive and AllowProductUpgrade are left out. Instances are
			// compared element by element on the raw array.
			return IsApplicable.Equals(other.IsApplicable) && string.Equals(ProductName, other.ProductName) && string.Equals(LicenseName, other.LicenseName) && ProductGuid.Equals(other.ProductGuid) && LicenseGuid.Equals(other.LicenseGuid) && LicensingPolicyGuid.Equals(other.LicensingPolicyGuid) && LicenseType == other.LicenseType && Status == other.Status && InUse == other.InUse && Count == other.Count && ExpiredDate.Equals(other.ExpiredDate) && IssuedDate.Equals(other.IssuedDate) && AupDate.Equals(other.AupDate) && AllowUpgrade.Equals(other.AllowUpgrade) && (_licenseInstances == other._licenseInstances || _licenseInstances.SequenceEqual(other._licenseInstances));
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = IsApplicable.GetHashCode();
				hashCode = (hashCode * 397) ^ (ProductName != null ? ProductName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (LicenseName != null ? LicenseName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ ProductGuid.GetHashCode();
				hashCode = (hashCode * 397) ^ LicenseGuid.GetHashCode();
				hashCode = (hashCode * 397) ^ LicensingPolicyGuid.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)LicenseType;
				hashCode = (hashCode * 397) ^ (int)Status;
				hashCode = (hashCode * 397) ^ InUse;
				hashCode = (hashCode * 397) ^ Count;
				hashCode = (hashCode * 397) ^ ExpiredDate.GetHashCode();
				hashCode = (hashCode * 397) ^ IssuedDate.GetHashCode();
				hashCode = (hashCode * 397) ^ AupDate.GetHashCode();
				hashCode = (hashCode * 397) ^ AllowUpgrade.GetHashCode();
				// Folds the instance hashes into the running hash, using the LicenseInstances
				// view, which is empty for a single instance.
				hashCode = (hashCode * 397) ^ (LicenseInstances != null ? LicenseInstances.Aggregate(hashCode, (current, instance) => (current * 397) ^ instance.GetHashCode()) : 0);
				return hashCode;
			}
		}
		#endregion

		#region methods
		public string ToLocalizedString(bool includeProductName)
		{
			// Trial licenses get the short "none" descriptor with only the product name. Other
			// types show the type, count and issue date, plus the AUP date for Aup licenses or the
			// expiry date otherwise.
			return LicenseType == LicenseType.Trial
				? string.Format(UIStrings.ProductLicense_Descriptor_None, ProductName)
				: string.Format(includeProductName
					? UIStrings.ProductLicense_Descriptor_Full
					: UIStrings.ProductLicense_Descriptor_Full_Short,
						ProductName,
						LicenseTypeConverter.GetLicenseTypeString(LicenseType),
						Count,
						IssuedDate.ToShortDateString(),
						LicenseType == LicenseType.Aup ?
							AupDate.ToShortDateString() :
							ExpiredDate.ToShortDateString()
				);
		}

		public bool IsSlicLicense()
		{
			// True when any instance is a SlicServer instance.
			return _licenseInstances.Any(li => li.InstanceType == LicenseInstanceType.SlicServer);
		}
		#endregion

		public bool ContainsInstances(ProductLicense pl)
		{
			// True when each of pl's instances has an equal instance here; an empty pl gives true.
			return pl._licenseInstances.All(li => _licenseInstances.Any(l => l.Equals(li)));
		}

		public bool OverrideInstances(ProductLicense pl)
		{
			// True when filtering the union of both instance sets drops at least one of pl's
			// instances.
			var filteredLi = _licenseInstances.Union(pl._licenseInstances).FilterLicenses();
			return pl._licenseInstances.Any(li => !filteredLi.Any(f => f.Equals(li)));
		}

		/// <summary>
		/// A shared zero-length array, so LicenseInstances avoids allocating on each call.
		/// </summary>
		private static readonly ProductLicenseInstance[] _emptyInstances = new ProductLicenseInstance[0];
	}
	#endregion
}
