// Stands in for Brareza.NS.Licensing.LicenseUtil: reads licence files, filters grants, and installs
// and removes licences on the NS. The installed licences are those of Products.xml (see
// ProductManager); a licence file is one licence element (see LicenseInstance). Installing goes
// through the licensing server, whose stand-in here cannot verify any issuer's signature and so
// refuses every licence: nothing this stand-in does makes a licence installed or valid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Brareza.NS.Configuration;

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
		/// The grants in force of every installed licence.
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
		/// Removes an installed licence certificate (the grant with the instance's id).
		/// </summary>
		public static void RemoveCertificate(LicenseInstance instance)
		{
			RemoveInstance(instance);
		}

		/// <summary>
		/// Removes an installed SLIC grant (the grant with the instance's id).
		/// </summary>
		public static void RemoveSlic(LicenseInstance instance)
		{
			RemoveInstance(instance);
		}

		private static void RemoveInstance(LicenseInstance instance)
		{
			string file = Path.Combine(Core.ConfigFolder, "Products.xml");
			if (!File.Exists(file))
			{
				return;
			}

			XmlDocument document = new XmlDocument { XmlResolver = null };
			document.Load(file);
			foreach (XmlElement license in document.DocumentElement.SelectNodes("product/license").Cast<XmlElement>().ToList())
			{
				if (new Guid(license.GetAttribute("guid")) != instance.LicenseGuid)
				{
					continue;
				}
				// FromLicense gives one grant per instance element, in the same order.
				List<XmlElement> elements = license.SelectNodes("instance").Cast<XmlElement>().ToList();
				List<LicenseInstance> grants = LicenseInstance.FromLicense(license).ToList();
				for (int i = 0; i < grants.Count; i++)
				{
					if (string.Equals(grants[i].InstanceId, instance.InstanceId, StringComparison.OrdinalIgnoreCase))
					{
						license.RemoveChild(elements[i]);
					}
				}
			}
			document.Save(file);
		}
	}
}
