// Stands in for Brareza.NS.Licensing.LicensingPolicy, which gives the licensing policies of the
// licences installed for a product (Products.xml, see ProductManager).
using System;
using System.Linq;
using System.Xml;

namespace Brareza.NS.Licensing
{
	public class LicensingPolicy : ILicensingPolicy
	{
		private LicensingPolicy(License license)
		{
			License = license;
		}

		public License License { get; private set; }

		public Guid LicenseGuid
		{
			get { return License.Guid; }
		}

		/// <summary>
		/// One policy per licence installed for the product; none for a product not installed.
		/// </summary>
		public static ILicensingPolicy[] GetInstancesByProduct(Guid productGuid)
		{
			return ProductManager.Products()
				.Where(p => new Guid(p.GetAttribute("guid")) == productGuid)
				.SelectMany(p => p.SelectNodes("license").Cast<XmlElement>())
				.Select(l => (ILicensingPolicy)new LicensingPolicy(new License(l)))
				.ToArray();
		}
	}
}
