// Stands in for Brareza.NS.Licensing.LicenseInstance, one installed instance (serial) of a licence
// (an instance element under a license of Products.xml, see ProductManager).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class LicenseInstance
	{
		public Guid LicenseGuid { get; private set; }

		public LicenseInstanceType InstanceType { get; private set; }

		public string SerialNumber { get; private set; }

		/// <summary>
		/// The instances of every installed licence.
		/// </summary>
		public static IEnumerable<LicenseInstance> InstalledLicenses
		{
			get
			{
				return ProductManager.Products()
					.SelectMany(p => p.SelectNodes("license/instance").Cast<XmlElement>())
					.Select(i => new LicenseInstance
					{
						LicenseGuid = new Guid(((XmlElement)i.ParentNode).GetAttribute("guid")),
						InstanceType = (LicenseInstanceType)Enum.Parse(typeof(LicenseInstanceType), i.GetAttribute("type"), true),
						SerialNumber = i.GetAttribute("serial")
					})
					.ToList();
			}
		}
	}
}
