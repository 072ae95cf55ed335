// Stands in for Brareza.NS.Licensing.LicensingPolicy, which gives the licensing policies of the
// licences installed for a product (none: no licence is installed here), and its ProductLicenseInfo,
// the licence state of one product as the NS reports it: a productLicenseInfo element
// <productLicenseInfo productGuid="" licensingPolicyGuid="" licenseGuid="" licenseName=""
// type="Aup" status="Enabled" issuedCount="10" inUseCount="3" issued="2024-01-31"
// aup="2025-01-31" expires="2026-01-31" allowUpgrade="false" /> (dates yyyy-MM-dd, each optional).
using System;
using System.Globalization;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class LicensingPolicy
	{
		/// <summary>
		/// One policy per licence installed for the product: none, as no licence is installed.
		/// </summary>
		public static ILicensingPolicy[] GetInstancesByProduct(Guid productGuid)
		{
			return new ILicensingPolicy[0];
		}

		public class ProductLicenseInfo
		{
			public Guid ProductGuid { get; private set; }

			public Guid LicensingPolicyGuid { get; private set; }

			public Guid LicenseGuid { get; private set; }

			public string LicenseName { get; private set; }

			public LicenseType Type { get; private set; }

			public LicensePolicyStatus Status { get; private set; }

			public int IssuedLicenseCount { get; private set; }

			public int LicenseInUseCountForProduct { get; private set; }

			public DateTime? IssuedDate { get; private set; }

			public DateTime? AupDate { get; private set; }

			public DateTime? TerminationDate { get; private set; }

			public bool AllowUpgrade { get; private set; }

			/// <summary>
			/// The grants of the product's licence, from getLicense (none when it gives null).
			/// </summary>
			public ILicenseInstance[] LicenseInstances { get; private set; }

			public static ProductLicenseInfo DeserializeFromXml(XmlNode node, Func<Guid, License> getLicense)
			{
				XmlElement element = (XmlElement)node;
				Func<string, DateTime?> date = name => element.HasAttribute(name)
					? DateTime.ParseExact(element.GetAttribute(name), "yyyy-MM-dd", CultureInfo.InvariantCulture)
					: (DateTime?)null;
				Guid licenseGuid = new Guid(element.GetAttribute("licenseGuid"));
				License license = getLicense(licenseGuid);
				return new ProductLicenseInfo
				{
					ProductGuid = new Guid(element.GetAttribute("productGuid")),
					LicensingPolicyGuid = new Guid(element.GetAttribute("licensingPolicyGuid")),
					LicenseGuid = licenseGuid,
					LicenseName = element.GetAttribute("licenseName"),
					Type = element.HasAttribute("type") ? (LicenseType)Enum.Parse(typeof(LicenseType), element.GetAttribute("type"), true) : LicenseType.Normal,
					Status = element.HasAttribute("status") ? (LicensePolicyStatus)Enum.Parse(typeof(LicensePolicyStatus), element.GetAttribute("status"), true) : LicensePolicyStatus.Enabled,
					IssuedLicenseCount = element.HasAttribute("issuedCount") ? int.Parse(element.GetAttribute("issuedCount"), CultureInfo.InvariantCulture) : 0,
					LicenseInUseCountForProduct = element.HasAttribute("inUseCount") ? int.Parse(element.GetAttribute("inUseCount"), CultureInfo.InvariantCulture) : 0,
					IssuedDate = date("issued"),
					AupDate = date("aup"),
					TerminationDate = date("expires"),
					AllowUpgrade = element.HasAttribute("allowUpgrade") && XmlConvert.ToBoolean(element.GetAttribute("allowUpgrade")),
					LicenseInstances = license != null ? license.LicenseInstances : new ILicenseInstance[0]
				};
			}
		}
	}
}
