// Stands in for Brareza.NS.Licensing.License, a licence installed for a product (a license
// element of Products.xml, see ProductManager).
using System;
using System.Globalization;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class License
	{
		/// <summary>
		/// The termination date of a licence that never ends.
		/// </summary>
		public static readonly DateTime NoTerminationDate = DateTime.MaxValue.Date;

		internal License(XmlElement license)
		{
			Guid = new Guid(license.GetAttribute("guid"));
			ProductName = license.GetAttribute("name");
			Count = license.HasAttribute("count") ? int.Parse(license.GetAttribute("count"), CultureInfo.InvariantCulture) : -1;
			TerminationDate = license.HasAttribute("expires")
				? DateTime.ParseExact(license.GetAttribute("expires"), "yyyy-MM-dd", CultureInfo.InvariantCulture)
				: NoTerminationDate;
			LicenseType = license.HasAttribute("type") ? (LicenseType)Enum.Parse(typeof(LicenseType), license.GetAttribute("type"), true) : LicenseType.Normal;
			Trial = license.HasAttribute("trial") && XmlConvert.ToBoolean(license.GetAttribute("trial"));
		}

		public Guid Guid { get; private set; }

		public string ProductName { get; private set; }

		/// <summary>
		/// The number of licences (-1 unlimited, -2 a product the licence does not know).
		/// </summary>
		public int Count { get; private set; }

		public DateTime TerminationDate { get; private set; }

		public LicenseType LicenseType { get; private set; }

		public bool Trial { get; private set; }
	}
}
