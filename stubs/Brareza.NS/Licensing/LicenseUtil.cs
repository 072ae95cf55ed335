// Stands in for Brareza.NS.Licensing.LicenseUtil: reads licence files, filters grants, and installs
// and removes licences on the NS. A licence file is one licence element (see LicenseInstance); it
// may be read and shown for what it says. Installing goes through the licensing server, whose
// stand-in here cannot verify any issuer's signature and so refuses every licence: no licence is
// ever installed, whatever files or settings exist, so none is ever in force.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public static class LicenseUtil
	{
		/// <summary>
		/// The grants of a licence file; throws for text that is no licence.
		/// </summary>
		public static LicenseInstance[] GetLicenses(string content)
		{
			XmlDocument document = new XmlDocument { XmlResolver = null };
			document.LoadXml(content);
			if (document.DocumentElement.Name != "license")
			{
				throw new FormatException("The file holds no licence.");
			}
			return LicenseInstance.FromLicense(document.DocumentElement).ToArray();
		}

		/// <summary>
		/// The grants in force of every installed licence: none.
		/// </summary>
		public static IEnumerable<LicenseInstance> GetInstalledLicenseInstances()
		{
			return LicenseInstance.InstalledLicenses.FilterLicenses();
		}

		/// <summary>
		/// Drops repeated grants (same instance id) and grants replaced by a later issue of the same
		/// serial number of the same licence; the order is kept.
		/// </summary>
		public static IEnumerable<T> FilterLicenses<T>(this IEnumerable<T> instances) where T : ILicenseInstanceEx
		{
			List<T> unique = instances
				.GroupBy(i => i.InstanceId, StringComparer.OrdinalIgnoreCase)
				.Select(g => g.First())
				.ToList();
			return unique
				.Where(i => string.IsNullOrEmpty(i.SerialNumber) || !unique.Any(o =>
					o.LicenseGuid == i.LicenseGuid && o.SerialNumber == i.SerialNumber && o.IssueDate > i.IssueDate))
				.ToList();
		}

		/// <summary>
		/// Sends the licence to the licensing server, which refuses it: the stand-in cannot verify
		/// the issuer's signature of any licence.
		/// </summary>
		public static void InstallLicenseImpl(string content)
		{
			LicenseInstance[] instances = GetLicenses(content);
			throw new UnauthorizedAccessException(string.Format(
				"The licensing server refused licence {0}: its signature cannot be verified.",
				instances.Length > 0 ? instances[0].LicenseGuid.ToString("B") : "(no grant)"));
		}

		/// <summary>
		/// Removes an installed licence certificate; throws, as no licence is installed.
		/// </summary>
		public static void RemoveCertificate(LicenseInstance instance)
		{
			RemoveInstance(instance);
		}

		/// <summary>
		/// Removes an installed SLIC grant; throws, as no licence is installed.
		/// </summary>
		public static void RemoveSlic(LicenseInstance instance)
		{
			RemoveInstance(instance);
		}

		private static void RemoveInstance(LicenseInstance instance)
		{
			throw new InvalidOperationException(string.Format("Licence grant {0} is not installed.", instance.InstanceId));
		}
	}
}
