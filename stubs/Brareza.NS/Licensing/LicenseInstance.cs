// Stands in for Brareza.NS.Licensing.LicenseInstance, one grant (instance) of a licence. Grants are
// the instance elements of the licence element of a licence file (see LicenseUtil):
// <license guid="" name="" type="Aup" count="10" issued="2024-01-31" aup="2025-01-31"
// expires="2026-01-31" allowUpgrade="false" status="Enabled"><instance id="" serial=""
// type="SlicSignedCert" version="1.0" /></license>; an instance attribute that is missing is taken
// from its licence. Dates are yyyy-MM-dd; a grant is in force through its last day.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class LicenseInstance : ILicenseInstanceEx
	{
		/// <summary>
		/// license is the licence element the grant was read from (its type, upgrade right and
		/// status); null for a grant built from values alone.
		/// </summary>
		public LicenseInstance(string productName, Guid licenseGuid, int count, LicenseInstanceType instanceType,
			DateTime issueDate, DateTime aupDate, DateTime terminationDate, string serialNumber, string instanceId,
			string version, XmlElement license)
		{
			ProductName = productName;
			LicenseGuid = licenseGuid;
			Count = count;
			InstanceType = instanceType;
			IssueDate = issueDate;
			AupDate = aupDate;
			TerminationDate = terminationDate;
			SerialNumber = serialNumber ?? string.Empty;
			InstanceId = instanceId ?? string.Empty;
			Version = string.IsNullOrEmpty(version) ? new Version(1, 0) : new Version(version);
			LicenseType = license != null && license.HasAttribute("type")
				? (LicenseType)Enum.Parse(typeof(LicenseType), license.GetAttribute("type"), true)
				: LicenseType.Normal;
			AllowUpgrade = license != null && license.HasAttribute("allowUpgrade") && XmlConvert.ToBoolean(license.GetAttribute("allowUpgrade"));
			Status = license != null && license.HasAttribute("status")
				? (LicenseStatus)Enum.Parse(typeof(LicenseStatus), license.GetAttribute("status"), true)
				: LicenseStatus.Enabled;
		}

		public Guid LicenseGuid { get; private set; }

		public string ProductName { get; private set; }

		public LicenseInstanceType InstanceType { get; private set; }

		public string SerialNumber { get; private set; }

		public string InstanceId { get; private set; }

		public Version Version { get; private set; }

		public int Count { get; private set; }

		public DateTime IssueDate { get; private set; }

		public DateTime AupDate { get; private set; }

		public DateTime TerminationDate { get; private set; }

		public bool HasAupDate
		{
			get { return AupDate != License.NoAupDate; }
		}

		public bool HasTerminationDate
		{
			get { return TerminationDate != License.NoTerminationDate; }
		}

		internal LicenseType LicenseType { get; private set; }

		internal bool AllowUpgrade { get; private set; }

		internal LicenseStatus Status { get; private set; }

		/// <summary>
		/// The instances of every installed licence: none, as no licence is ever installed here.
		/// </summary>
		public static IEnumerable<LicenseInstance> InstalledLicenses
		{
			get { return Enumerable.Empty<LicenseInstance>(); }
		}

		/// <summary>
		/// The time left until the licence ends: the AUP date for an AUP licence, the termination
		/// date otherwise; TimeSpan.MaxValue when that date is not set, TimeSpan.MinValue once it has
		/// passed.
		/// </summary>
		public static TimeSpan GetDaysLeft(DateTime aupDate, DateTime terminationDate, LicenseType licenseType)
		{
			DateTime end = licenseType == LicenseType.Aup ? aupDate : terminationDate;
			if (end == License.NoTerminationDate || end == License.NoAupDate)
			{
				return TimeSpan.MaxValue;
			}

			TimeSpan left = end.Date.AddDays(1) - DateTime.Now;
			return left > TimeSpan.Zero ? left : TimeSpan.MinValue;
		}

		public static TimeSpan GetDaysLeft(ILicenseInstance instance, LicenseType licenseType)
		{
			return GetDaysLeft(instance.AupDate, instance.TerminationDate, licenseType);
		}

		/// <summary>
		/// The time left until the grant terminates.
		/// </summary>
		public static TimeSpan GetDaysLeft(ILicenseInstance instance)
		{
			return GetDaysLeft(instance, LicenseType.Normal);
		}

		public static bool Expired(ILicenseInstance instance, LicenseType licenseType)
		{
			return GetDaysLeft(instance, licenseType) == TimeSpan.MinValue;
		}

		public static bool Expired(ILicenseInstance instance)
		{
			return GetDaysLeft(instance) == TimeSpan.MinValue;
		}

		/// <summary>
		/// The grants (instance elements) of a licence element.
		/// </summary>
		internal static IEnumerable<LicenseInstance> FromLicense(XmlElement license)
		{
			Guid licenseGuid = new Guid(license.GetAttribute("guid"));
			int position = 0;
			foreach (XmlElement instance in license.SelectNodes("instance"))
			{
				Func<string, string> value = name => instance.HasAttribute(name) ? instance.GetAttribute(name) : license.GetAttribute(name);
				string serial = value("serial");
				string id = instance.HasAttribute("id") ? instance.GetAttribute("id")
					: !string.IsNullOrEmpty(serial) ? serial : licenseGuid.ToString("N") + "-" + position;
				position++;
				yield return new LicenseInstance(
					license.GetAttribute("name"),
					licenseGuid,
					string.IsNullOrEmpty(value("count")) ? 1 : int.Parse(value("count"), CultureInfo.InvariantCulture),
					instance.HasAttribute("type")
						? (LicenseInstanceType)Enum.Parse(typeof(LicenseInstanceType), instance.GetAttribute("type"), true)
						: LicenseInstanceType.SlicSignedCert,
					ParseDate(value("issued"), DateTime.MinValue),
					ParseDate(value("aup"), License.NoAupDate),
					ParseDate(value("expires"), License.NoTerminationDate),
					serial,
					id,
					instance.GetAttribute("version"),
					license);
			}
		}

		private static DateTime ParseDate(string text, DateTime none)
		{
			return string.IsNullOrEmpty(text) ? none : DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}
	}
}
