namespace Alvovio.Telemetry.Helpers
{
	/// <summary>
	/// A list of field names and groups.
	/// </summary>
	internal class TypedMetricFields
	{
		/// <summary>
		/// Represents the name of the statistic.
		/// </summary>
		internal const string StatisticName = "**use_statistic_name";

		/// <summary>
		/// Known typed data fields, collected for "Alvovio Management Platform" statistic;
		/// if any is not defined, stat should be omitted.
		/// </summary>
		internal const string ProductName = "product";
		/// <summary>
		/// These product fields are required; a Product statistic that lacks any of them should be
		/// left out.
		/// </summary>
		internal const string ProductInstance = "instance_id";
		internal const string ProductDate = "date_collected";
		internal const string ProductDays = "period_days";
		internal const string ProductVersion = "product_version";
		internal const string ProductScore = "protection_score";
		internal const string ProductSite = "site_id";
		internal const string ProductDomain = "domain_name";
		internal const string ProductPla = "pla_enabled";
		internal const string ProductChargeBack = "chargeback_id";

		/// <summary>
		/// Known typed data fields, collected for "license" statistics;
		/// if any is not defined, stat should be omitted.
		/// </summary>
		internal const string LicenseName = "license_name";
		/// <summary>
		/// These license fields are required; a license statistic that lacks any of them should be
		/// left out.
		/// </summary>
		internal const string LicenseSerial = "license_serial";
		internal const string LicenseSku = "license_sku";
		internal const string LicenseSkuDesc = "license_sku_desc";
		internal const string LicenseExpires = "license_expires";
		internal const string LicenseCount = "license_count";
		internal const string LicenseUsage = "license_usage";

		/// <summary>
		/// Known typed data fields, collected for "features" statistics.
		/// </summary>
		internal const string FeatureEnabled = "enabled";
		/// <summary>
		/// Each feature state name is a separate field key, alongside "enabled".
		/// </summary>
		internal const string FeatureDisabled = "disabled";
		internal const string FeatureMalfunction = "malfunction";
		internal const string FeatureNotInstalled = "notinstalled";
		internal const string FeatureNotSupported = "notsupported";
		internal const string FeatureNotLicensed = "notlicensed";
		internal const string FeatureUnknown = "unknown";
		internal const string FeatureOther = "other";

	}
}
